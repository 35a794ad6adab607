using FENNOVO;

namespace UnityEngine.UI
{
    /// <summary>
    /// Button for displaying description, price and possibilit 
    /// of building corresponding building in shop window
    /// </summary>
    public class ShopButton : BuildingButtonBase
    {
        public Text m_Requirement; //here you can see what level your main house should have in order to build this building
        public Text m_Description; //tiny building description
        public Text m_TimeToBuild; //how long will it take to build this building
        public Image m_IcoPrice; //icon of the currency which is going to be spent on building
        public Text m_Price; //amount of spent currency
        public GameObject m_GrTime;
        public GameObject m_GrAmount;
        public GameObject m_Panel; //contains ico and price
        public GameObject m_Lock; //lock which is turned on if building is not available for build
        public WaveScroll m_ParentScroll;

        public PriceType m_PriceType;

        private Vector3 m_PivotDisp;

        private Color m_BackColor;

        /// <summary>
        /// The original back colour is saved before any state change. Dimming then multiplies this
        /// colour, not an already dimmed one.
        /// </summary>
        protected override void PreAwake()
        {
            base.PreAwake();
            if (m_Back != null)
            {
                m_BackColor = m_Back.color;
            }
            m_Description.gameObject.SetActive(false);
            m_GrAmount.SetActive(false);
        }

        /// <summary>
        /// Empty override, so the base implementation does not run for this button.
        /// </summary>
        protected override void DoLogicAfterClick()
        {

        }

        protected override void SetInfo(params object[] obj)
        {
            // The base call fills m_BuiddingInfo. If it stays null, every label keeps its previous
            // content.
            base.SetInfo(obj);
            if (m_BuiddingInfo != null)
            {
                var bManager = GUIManager.m_MyGameManager.m_BuildingManager;
                m_BType = m_BuiddingInfo.m_Type;

                // The required main house level depends on how many buildings of this type already
                // exist.
                var houseLvl = BuildingsInfo.GetRequiredMainHouseLvlToBuild(m_BuiddingInfo.m_Type, CurrentBuildingCount);

                m_TimeToBuild.text = LocalizationManager.GetTimeLocalization(m_BuiddingInfo.m_BuildTime);
                m_Description.text = LocalizationManager.GetBuildingTinyDescriptionLocalization(m_BuiddingInfo.m_Type);

                SwitchByRequirement(m_BuiddingInfo.m_Type, houseLvl);
                SetIconImage(m_BuiddingInfo.m_Type);
                SetPrice(m_BuiddingInfo.m_Price);

            }
        }


        private void SwitchByRequirement(BuildingType btype, int houseLvl)
        {
            m_Back.color = NotAvailable ? GUIColors.NON_INTER : GUIColors.DEFAULT;//dim the button, if the building is not available
            m_ImgIcon.color = NotAvailable ? GUIColors.NON_INTER : GUIColors.DEFAULT;//dim the icon, if the building is not available

            if (NotAvailable)//if the building is not available - show the required main house level to build building
            {
                if (houseLvl != 0)
                {
                    if (BuildingManager.IsHeroHouse(btype))//but, if building is hero house - say, that you should build hero altars to build this building
                    {
                        m_Requirement.text = LocalizationManager.GetBuildingUpgLocalization(BuildingType.HeroAltar, houseLvl, true);
                    }
                    else//default behaviour - main house level is needred to build corresponding building
                    {
                        m_Requirement.text = LocalizationManager.GetBuildingUpgLocalization(BuildingType.MainHouse, houseLvl, true);
                    }
                }
                else//if required level of the main house is 0, it means, that you can't build it 
                {
                    m_Requirement.text = LocalizationManager.GetLocalization("bld_maxblds");
                }
            }
            else
            {
                m_Requirement.text = string.Empty;
            }

            // The lock and the price panel are never shown together.
            m_Lock.SetActive(NotAvailable);
            m_Panel.SetActive(!NotAvailable);
        }

        protected override void UpdateVisual()
        {
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial://если блокируется для туториала - выглядим, как нормальная кнопка, иначе игрок замесит телегу, мол - почему кнопки не работает
                    if (m_Back != null)
                    {
                        m_Back.color = m_BackColor;
                    }
                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    if (m_Back != null)
                    {
                        // Component-wise product with NON_INTER, so the saved colour is darkened
                        // rather than replaced.
                        m_Back.color = m_BackColor * GUIColors.NON_INTER;
                    }
                    break;
            }
        }

        private void SetPrice(Price price)
        {
            m_PriceType = price.m_Type;
            if (m_IcoPrice != null)
            {
                m_IcoPrice.sprite = GUIPool.m_Instance.GetResourceImage(price.m_Type);
            }

            // Affordability is checked only here. Call Refresh after resources change, or the
            // colour goes stale.
            bool isEnough = GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(price);

            if (isEnough)
            {
                m_Price.color = GUIColors.DEFAULT;
            }
            else
            {
                m_Price.color = GUIColors.NENOUGH_RES;
            }

            m_Price.text = price.m_Value.ToString();
        }

        /// <summary>
        /// Refreshes only the price. Requirement text and lock keep the state from the last
        /// SetInfo.
        /// </summary>
        public void Refresh()
        {
            if (m_BuiddingInfo != null)
            {
                SetPrice(m_BuiddingInfo.m_Price);
            }
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
        }
    }
}
