/*
 * Lets the player set or change the character name. OnEnable picks one of two modes. In
 * first-naming mode the field is prefilled with a default name, the exit button is hidden and the
 * button reads OK. In rename mode the field shows the current name and the button shows either a
 * free label or the crystal price. ChangeName validates the text locally, asks for click
 * confirmation, sends the request and shows the wait indicator. NameChanged hides the indicator
 * and, on success, ApplyNewNameAndClose stores the name and then either runs the one-shot callback
 * from AddChangeNameCallback or closes with a greeting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using DorsaLor.Info;
using DorsaLor.Network.Request;
using DorsaLor.Network.Request.Planet;

namespace FENNOVO
{
    /// <summary>
    /// Changes the current character's name
    /// </summary>
    public class GUICanvasChangeName : GUICanvasWindow 
    {
        public Text m_Header;
        public Text m_Label;
        public InputField m_FldName;

        public CashButton m_BtnChange;

        /// <summary>
        /// One-shot action that runs instead of closing after a successful change. It is cleared
        /// once invoked.
        /// </summary>
        private UnityAction m_ChangeNameCallback = null;
        /// <summary>
        /// Default name placed in the field in first-naming mode. FldNameOnValueChanged compares
        /// the first edit with it.
        /// </summary>
        private string m_DefaultName = null;

        /// <summary>
        /// These are static, so the length messages are shared by all instances. Localize fills
        /// them with the same 3 and 13 limits that ChangeName checks.
        /// </summary>
        private static string m_MaxS;
        private static string m_MinS;

        private static string m_Enter;

        protected override void Awake()
        {         
            m_WType = WindowType.ChangeName;
            base.Awake();

            m_BtnChange.Init();
            m_BtnChange.m_OnBtnClickClbck += ChangeName;
        }


        public override void Localize()
        {
            m_MinS = string.Format(LocalizationManager.GetLocalization("win_mn_s"), 3);
            m_MaxS = string.Format(LocalizationManager.GetLocalization("win_mx_s"), 13);

            m_Label.text = LocalizationManager.GetLocalization("win_cn_lbl");
        }


        protected override void OnEnable()
        {
            if(GUIManager.m_MyGameManager.m_LandLord.NameWasNeverChanged())
            {
                m_BtnExit.gameObject.SetActive(false);

                m_FldName.text = m_DefaultName = AnalyticsEvents.GetDefaultName();
                m_BtnChange.m_CashIcon.gameObject.SetActive(false);
                m_BtnChange.SetText(LocalizationManager.GetLocalization("win_ok"));

                m_Header.text = LocalizationManager.GetLocalization("win_cn_hw");

                // Focusing the field and opening the touch keyboard lets the player start typing
                // right away on a touch device.
                GUIManager.m_Instance.m_EventSystem.SetSelectedGameObject(m_FldName.gameObject);
                TouchScreenKeyboard.Open(m_FldName.text, TouchScreenKeyboardType.Default);

                // The listener is added only in this mode so that the first edit can clear the
                // default name.
                m_FldName.onValueChanged.AddListener(FldNameOnValueChanged);
            }
            else
            {
                m_BtnExit.gameObject.SetActive(true);

                m_FldName.text = GUIManager.m_MyGameManager.m_MyPlayer.GetName();

                m_Header.text = LocalizationManager.GetMosaicActionLocalization(MosaicButton.MosaicAction.ChangeName);

                // A free change shows the free label and returns before a price is set, so the
                // cash icon stays hidden.
                if(GUIManager.m_MyGameManager.m_LandLord.CanChangeNameForFree())
                {
                    m_BtnChange.m_CashIcon.gameObject.SetActive(false);
                    m_BtnChange.SetText(LocalizationManager.c_Free);

                    return;
                }

                m_BtnChange.m_CashIcon.gameObject.SetActive(true);

                Price res = new Price(PriceType.Crystals, CommonParameters.GetNameChangePrice());

                m_BtnChange.SetInfo(res);
            }
        }

        private void FldNameOnValueChanged(string value)
        {
            // For example, typing after the default "Player7" gives "Player7a", which is cut to
            // "a". Deleting from the default leaves a substring of it, and the field is cleared.
            if(value.Contains(m_DefaultName))
            {
                m_FldName.text = value.Replace(m_DefaultName, string.Empty);
            }
            else if(m_DefaultName.Contains(value))
            {
                m_FldName.text = string.Empty;
            }

            // Removing the listener means this clean-up runs only on the first edit; later edits
            // keep what is typed.
            m_FldName.onValueChanged.RemoveListener(FldNameOnValueChanged);
        }


        private void ChangeName(ComplexButton cbtn)
        {
            // Checks run in this order: empty, characters accepted by IsNameNormal, length from 3
            // to 13, same as the current name, then enough crystals. The first failure shows its
            // message and stops.
            if(string.IsNullOrEmpty(m_FldName.text))
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_cn_bn"), GUICanvasMessage.Kind.Error);
                return;
            }

            if(!CommonParameters.IsNameNormal(m_FldName.text))
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_cn_ul"), GUICanvasMessage.Kind.Error);
                return;
            }

            if(m_FldName.text.Length < 3)
            {
                GUIEventManager.OnMessageShow(m_MinS, GUICanvasMessage.Kind.Error);
                return;
            }

            if(m_FldName.text.Length > 13)
            {
                GUIEventManager.OnMessageShow(m_MaxS, GUICanvasMessage.Kind.Error);
                return;
            }

            if(GUIManager.m_MyGameManager.m_LandLord.m_PlayerName.Equals(m_FldName.text))
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_cn_sn"), GUICanvasMessage.Kind.Error);
                return;
            }

            // Only a paid change needs crystals; the request is not sent when the price is above
            // the balance.
            if(!GUIManager.m_MyGameManager.m_LandLord.CanChangeNameForFree() && CommonParameters.GetNameChangePrice() > GUIManager.m_MyGameManager.m_LandLord.Crystals)
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(InstanceErrors.NotEnoughCrystals), GUICanvasMessage.Kind.Normal);
                return;
            }

            GUIManager.m_Instance.ButtonClick(delegate(bool allow) 
            {
                if(allow)
                {
                    // The reply arrives in NameChanged. The wait indicator switched on here stays
                    // up until then.
                    GUIManager.m_MyGameManager.m_RequestManager.AskToChangeName(GUIManager.m_MyGameManager.GetPlayerInfo().CurChar, m_FldName.text, NameChanged);

                    GUIManager.m_Instance.SwitchWait(true);
                };

            }, true);
        }

        /// <summary>
        /// request callback
        /// </summary>
        /// <param name="request">the request</param>
        private void NameChanged(BaseRequest request)
        {
            // The wait indicator is cleared for every reply, including failed ones. The name is
            // applied only for a successful ChangeNameRequest.
            GUIManager.m_Instance.SwitchWait(false);

            ChangeNameRequest changeReq = request as ChangeNameRequest;

            if(changeReq != null && request.m_Status == RequestStatus.Success)
            {
                // IsPaid from the request tells the local state whether crystals were spent.
                ApplyNewNameAndClose(changeReq.IsPaid());
            }
        }

        /// <summary>
        /// Replaces any earlier callback, so only the last one set will run.
        /// </summary>
        public void AddChangeNameCallback(UnityAction act)
        {
            m_ChangeNameCallback = act;
        }

        private void ApplyNewNameAndClose(bool paid)
        {
            GUIManager.m_MyGameManager.m_LandLord.ChangeName(m_FldName.text, paid);

            if(m_ChangeNameCallback != null)
            {
                // The window is not closed on this path; what follows is left to the callback.
                m_ChangeNameCallback();
                m_ChangeNameCallback = null;
            }
            else
            {
                CloseAndOpenPrev();
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_hello") + ", " + m_FldName.text, GUICanvasMessage.Kind.Normal);
            }
        }

        protected override void OnBtnExit()
        {         
            // Closing is refused until the name has been changed once, which matches the hidden
            // exit button in first-naming mode.
            if(!GUIManager.m_MyGameManager.m_LandLord.WasNameChanged())
            {
                return;
            }

            CloseAndOpenPrev();
        }
    }
}
