/*
 * Runs a promo code dialog: the entered code is checked locally and handed to the player's
 * RedeemPromocode, and a wait indicator stays up until the outcome arrives. A failed request
 * reported to RedeemResponse lowers the indicator. Otherwise the server reply comes through
 * GUIEventManager's redeem event to PromoCodeRedeeem, which on status "ok" closes the dialog and
 * opens either a premium purchase receipt or a chest receipt. The input field is cleared after a
 * successful send and before any close or hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace FENNOVO
{
    public class GUICanvasPromoCode : GUICanvasDialogBox
    {
        public CommonButton m_BtnEscape;
        public Text m_Header;
        public Text m_Message;
        public CustomInputField m_MessageField;
        public TextButton m_BtnUsePromoCode;

        /// <summary>
        /// These length messages are static, so every instance shares them and they are filled only
        /// when Localize runs; the 1 and 20 baked into them match the bounds UsePromoCode checks.
        /// </summary>
        static string m_MaxS;
        static string m_MinS;
        string m_Empty;

        protected override void Awake()
        {
            m_WType = WindowType.PromoCode;


            base.Awake();

            //buttons in event subscribes
            m_BtnUsePromoCode.m_OnBtnClickClbck += UsePromoCode;

            m_BtnEscape.onClick.AddListener(OnBtnExit);

            //events hand's
            GUIEventManager.m_OnPromoCodeRedeemClbck += PromoCodeRedeeem;
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_pc_h");
            m_Message.text = LocalizationManager.GetLocalization("win_pc_ep");
            m_Empty = LocalizationManager.GetLocalization("win_pc_ep");
            m_BtnUsePromoCode.SetText(LocalizationManager.GetLocalization("win_pc_us"));

            m_MinS = string.Format(LocalizationManager.GetLocalization("win_mn_s"), (short)1);
            m_MaxS = string.Format(LocalizationManager.GetLocalization("win_mx_s"), (short)20);

        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Enter follows the same validation and send path as the button, with no button passed.
        /// </summary>
        public override void HandleEnter()
        {
            UsePromoCode(null);
        }

        void UsePromoCode(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Checks run in order and stop at the first failure with a single message:
                    // empty text, then more than 20 characters (a 21-character code shows m_MaxS),
                    // then IsPromoCodeOk.
                    if (string.IsNullOrEmpty(m_MessageField.text))
                    {
                        GUIEventManager.OnMessageShow(m_Empty, GUICanvasMessage.Kind.Normal);
                        return;
                    }

                    if (m_MessageField.text.Length < 1)
                    {
                        GUIEventManager.OnMessageShow(m_MinS, GUICanvasMessage.Kind.Normal);
                        return;
                    }

                    if (m_MessageField.text.Length > 20)
                    {
                        GUIEventManager.OnMessageShow(m_MaxS, GUICanvasMessage.Kind.Normal);
                        return;
                    }

                    if (!CommonParameters.IsPromoCodeOk(m_MessageField.text))
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_pc_ul"), GUICanvasMessage.Kind.Normal);
                        return;
                    }

                    // A status other than Ok means nothing was sent, so only its error message
                    // appears and the typed code stays for editing.
                    var status = GUIManager.m_MyGameManager.m_MyPlayer.RedeemPromocode(m_MessageField.text, RedeemResponse);

                    if (status != InstanceErrors.Ok)
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(status), GUICanvasMessage.Kind.Normal);
                    }
                    else
                    {
                        // The wait indicator raised here is lowered by PromoCodeRedeeem or, on a
                        // failed request, by RedeemResponse.
                        m_MessageField.text = string.Empty;
                        GUIManager.m_Instance.SwitchWait(true);
                    }
                    
                }
            });
        }

        void PromoCodeRedeeem(SimpleJSONExt.JSONClass json)
        {
            // Only an active dialog handles the reply; an inactive one leaves the wait indicator
            // as it is. A status other than "ok" only lowers the indicator.
            if (gameObject.activeSelf)
            {
                GUIManager.m_Instance.SwitchWait(false);
                var status = (string)json["status"];
                if (status.Equals("ok"))
                {
                    Close();
                    var value = json["value"].AsObject;
                    
                    // A premium reward needs both inapp_name and code; if either is missing, it
                    // logs an error after the dialog has already closed and opens nothing.
                    // premiumGroup may be absent and is then passed on as null.
                    if (value.ContainsKey("premium") && value["premium"].AsBool)
                    {
                        var premiumName = (string)(value.ContainsKey("inapp_name") ? value["inapp_name"] : null);
                        var premiumCode = (string)(value.ContainsKey("code") ? value["code"] : null);

                        if (string.IsNullOrEmpty(premiumName) || string.IsNullOrEmpty(premiumCode))
                        {
                            Debug.LogError("PromoCodeRedeeem: no inapp name or code for premium promocode");
                            return;
                        }

                        var premiumGroup = (string)(value.ContainsKey("premiumGroup") ? value["premiumGroup"] : null);

                        // The purchase is looked up by name and cast with as, so a name that is
                        // not an in-app purchase passes null to OpenReceivePurchase.
                        var premiun = ShopParameters.GetPurchaseByName(premiumName) as ShopParameters.InAppPurchase;
                        GUIManager.m_Instance.OpenReceivePurchase(premiun, premiumCode, premiumGroup);
                    }
                    else
                    {
                        // Any non-premium reward is handed over whole as the value object.
                        GUIManager.m_Instance.OpenReceiveChest(value);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Only a failed request is handled here; success waits for the redeem event.
        /// </summary>
        void RedeemResponse(BaseRequest request)
        {
            if(request.m_Status == RequestStatus.Failed)
            {
                GUIManager.m_Instance.SwitchWait(false);
            }
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    CloseAndOpenPrev();
                }
            });
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();

            // Clearing here makes the dialog open empty next time, however it was left.
            m_MessageField.text = string.Empty;
        }
    }
}
