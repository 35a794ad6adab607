/*
 * Confirmation dialog for paying a resource price before a callback runs. GiveData receives a
 * header, a message, a Price and a UnityAction. If the player has enough, Use closes the dialog
 * and runs the callback. Otherwise it computes the shortfall, offers to buy it with crystals, and
 * on purchase runs the same callback. The callback fires at most once per GiveData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    public class GUICanvasSpendResources : GUICanvasDialogBox
    {
        public Text m_Header;
        public Text m_Message;
        public CashButton m_BtnUse;
        public ComplexButton m_BtnEscape;
        Price m_UseResources;
        Price m_PriceInCrystals;
        int m_AmountToBuy;
        UnityAction m_SpendResourcesClbck;
        private string c_Buy;

        protected override void Awake()
        {
            m_WType = WindowType.SpendResources;
            base.Awake();
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_PriceInCrystals = new Price(PriceType.Crystals, 0);
            m_BtnUse.m_OnBtnClickClbck += UseClick;
        }

        /// <summary>
        /// Expects exactly header, message, Price and callback in that order. A null array leaves
        /// the previous contents in place.
        /// </summary>
        public override void GiveData(params object[] obj)
        {
            if (obj == null)
            {
                return;
            }
            m_Header.text = (string) obj[0];
            m_Message.text = (string) obj[1];
            m_UseResources = (Price) obj[2];
            m_BtnUse.SetInfo(m_UseResources.m_Type, m_UseResources.m_Value);
            m_SpendResourcesClbck = (UnityAction) obj[3];
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        public override void Localize()
        {
            c_Buy = LocalizationManager.GetLocalization("win_buy");
        }

        /// <summary>
        /// Only Magic has a shortfall computed: required minus owned. Example: price 50, owned 30,
        /// so 20 to buy, which is then converted to a crystal price. Every other type yields 0.
        /// </summary>
        private void SetCrystalsNeededToSpend()
        {
            m_AmountToBuy = 0;
            switch (m_UseResources.m_Type)
            {
                case PriceType.Magic: m_AmountToBuy = m_UseResources.GetResourcesCount() - GUIManager.m_MyGameManager.m_LandLord.Magic; break;
                default: m_AmountToBuy = 0; break;
            }
            m_PriceInCrystals.m_Value = CommonParameters.GetPriceForResources(m_AmountToBuy);
        }

        private void UseClick(ComplexButton cbtn)
        {
            GUIManager.Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    if (GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(m_UseResources))
                    {
                        SpendEnoughtResources();
                    }
                    else
                    {
                        SetCrystalsNeededToSpend();
                        string kind = LocalizationManager.GetResourceLocalization(m_UseResources.m_Type);
                        // c_Buy is used as a format string with the resource name as its argument,
                        // and the amount and a question mark are appended.
                        string question = StringBuffer.GetConcatString(string.Format(c_Buy, kind), ": ", m_AmountToBuy.ToString(), "?");
                        GUIManager.Instance.OpenUseCrystalsForAnything(m_PriceInCrystals, SpendResources, kind, question);
                    }
                }
            });
        }

        private void SpendEnoughtResources()
        {
            CloseAndOpenPrev(true);
            OnSpend();
        }

        private void SpendResources()
        {
            CloseAndOpenPrev(true);
            // Buys the shortfall computed in UseClick, then runs the callback just as the
            // enough-resources path does.
            GUIManager.Instance.BuyResources(m_UseResources.m_Type, m_AmountToBuy, m_PriceInCrystals.m_Value, AnalyticsEvents.ResPurchasePlace.RepairTrap);
            OnSpend();
        }

        /// <summary>
        /// Clears the callback after calling it, so a later click cannot repeat the spend action.
        /// </summary>
        private void OnSpend()
        {
            if (m_SpendResourcesClbck != null)
            {
                m_SpendResourcesClbck();
                m_SpendResourcesClbck = null;
            }
        }

        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }
    }
}
