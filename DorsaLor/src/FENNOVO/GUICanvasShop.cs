/*
 * Runs the full-screen shop window: resource counters for magic, crystals and unics, in-app
 * product buttons, and a button for buying another builder. Awake subscribes to global GUI events,
 * player wallet callbacks and market refreshes, and none of these are removed in this class.
 * Counter changes refresh the product buttons and can spawn a 3D resource animation at a screen
 * point derived from the counter's layout. Every purchase or navigation click first passes through
 * GUIManager.ButtonClick, and the action runs only when its callback receives true. Builder
 * purchases end asynchronously in BuilderBuy, which clears the wait indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor;

namespace FENNOVO
{
    public class GUICanvasShop : GUICanvasFullScreen
    {
        /// <summary>
        /// Scrolls is never returned by any converter in this class.
        /// </summary>
        public enum UIPriceType { None, Magic, Crystals, Unics, Scrolls }

        public ResourceButton m_BtnMagic;
        public ResourceButton m_BtnUnics;
        public ResourceButton m_BtnCrystals;

        /// <summary>
        /// Filled in order with the available products by SetProductsInfo.
        /// </summary>
        public InAppButton[] m_Buttons;

        public CommonButton m_BtnEscape;

        public HexButton m_BtnEpin;
        public BuilderButton m_BtnBuilder;

        /// <summary>
        /// Receives a Vector2 screen point, so its z component is always 0.
        /// </summary>
        private Vector3 m_TempPos;

        /// <summary>
        /// Static, so every shop instance shares them. They hold fractions of window width and
        /// height, start at the centre (0.5, 0.5) and are recomputed by CalcResAnimPos.
        /// </summary>
        private static Vector2 m_CrystalAnimScrPos = new Vector2(0.5f, 0.5f);
        private static Vector2 m_MagicAnimScrPos = new Vector2(0.5f, 0.5f);

        public float m_ResAnimScale = 0.45f;

        private const int c_AfterInAppIndex = 5;

        /// <summary>
        /// Only Crystals and Unics rewards have a UI price, and every other reward type maps to
        /// None.
        /// </summary>
        public static UIPriceType RewardToUIPrice(CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType rType)
        {
            switch (rType)
            {
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Crystals:
                    return UIPriceType.Crystals;
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Unics:
                    return UIPriceType.Unics;
                default:
                    return UIPriceType.None;
            }
        }

        public static PriceType RewardToPrice(CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType rType)
        {
            switch (rType)
            {
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Crystals:
                    return PriceType.Crystals;
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Unics:
                    return PriceType.Unics;
                default:
                    return PriceType.None;
            }
        }

        /// <summary>
        /// Magic, Crystals and Unics map one to one, and any other price type gives None.
        /// </summary>
        public static UIPriceType PriceToUI(PriceType type)
        {
            switch (type)
            {
                case PriceType.Magic:
                    return UIPriceType.Magic;
                case PriceType.Crystals:
                    return UIPriceType.Crystals;
                case PriceType.Unics:
                    return UIPriceType.Unics;
                default:
                    return UIPriceType.None;
            }
        }

        public override void ScaleChange()
        {
            base.ScaleChange();
            // activeSelf checks only this object's own flag. Inactive windows get their positions
            // from Awake or the next scale change while active.
            if (gameObject.activeSelf)
            {
                CalcResAnimPos();
            }
        }

        protected override void Awake()
        {
            // Set before base.Awake so the type is in place when the base runs.
            m_WType = WindowType.Shop;
            base.Awake();

            m_BtnEscape.onClick.AddListener(OnBtnExit);

            GUIEventManager.m_OnResourceChgClbck += ResourceChange;
            GUIEventManager.m_OnForceCrystalAnimationClbck += OnForceCrystalAnimation;

            GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
            // Called directly as well as subscribed, so the wallet hooks are attached both when
            // the player already exists at Awake and when scene initialisation happens later.
            FirstScenePlayerInit();

            GUIEventManager.m_BuilderBuyClbck += BuilderBuy;

            ShopParameters.OnMarketRefreshed += RefreshInAppProducts;

            m_BtnBack.onClick.AddListener(Back);

            for (int i = 0; i < m_Buttons.Length; i++)
            {
                InAppButton btn = m_Buttons[i];
                btn.m_OnBtnClickCbck += TryBuy;
            }

            BuilderButton bbtn = m_BtnBuilder;
            bbtn.m_OnBtnClickClbck += TryBuyBuilder;

            ShopParameters.RefreshStoreProducts();
            CalcResAnimPos();
        }

        /// <summary>
        /// Available products fill the buttons in order, and unavailable ones are skipped without
        /// using a slot. Example: products A (available), B (not), C (available) with 4 buttons put
        /// A on button 0 and C on button 1. Buttons 2 and 3 keep whatever info they had, because
        /// this loop never clears them, and products past the last button are not shown.
        /// </summary>
        private void SetProductsInfo()
        {
            int inAppInd = 0;

            inAppInd = 0;
            for (int i = 0; i < ShopParameters.m_AllProducts.Count; i++)
            {
                if (!ShopParameters.m_AllProducts[i].m_AvailableToBuy)
                    continue;

                if (inAppInd < m_Buttons.Length)
                    m_Buttons[inAppInd].SetInfo(ShopParameters.m_AllProducts[i]);

                inAppInd++;
            }
        }

        public override void Localize()
        {
            for (int i = 0; i < m_Buttons.Length; i++)
                m_Buttons[i].Localize();

            m_BtnBuilder.Localize();
        }

        /// <summary>
        /// Clears any building selection, then syncs all counters without animation before
        /// refreshing the builder and product buttons.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (InputControllerBuildings.m_Instance != null)
            {
                InputControllerBuildings.m_Instance.SelectObject(null);
            }

            ChangeMagicAmount(false);
            ChangeUnicsAmount(false);
            ChangeCrystalAmount(false);

            RefreshBuilderButton();
            RefreshInAppProducts();
            SetProductsInfo();
        }

        /// <summary>
        /// When the base refuses, no wallet callbacks are attached and the crystal counter is not
        /// synced.
        /// </summary>
        protected override bool FirstScenePlayerInit()
        {
            if (!base.FirstScenePlayerInit())
                return false;
            GUIManager.m_MyGameManager.m_LandLord.m_OnCrystalChgClbck += CrystalChange;
            GUIManager.m_MyGameManager.m_LandLord.m_OnUnicsChangeClbck += UnicsChange;

            ChangeCrystalAmount(false);
            return true;
        }

        /// <summary>
        /// Only magic storage changes reach the counter, and other storage types are ignored.
        /// </summary>
        private void ResourceChange(StorageType type, int currAmount, int maxAmount)
        {
            if (Hidden)
                return;

            if (type != StorageType.Magic)
                return;

            ChangeMagicAmount(true);
        }

        private void OnForceCrystalAnimation()
        {
            if (Hidden)
                return;
            Debug.LogError("OnForceCrystalAnimation");
            ChangeCrystalAmount(true);
        }

        /// <summary>
        /// Reacts only when the new amount is below the displayed one. Example: shown 100 and new
        /// 80 updates the counter with animation, while new 120 is ignored here and appears through
        /// OnForceCrystalAnimation or the next OnEnable.
        /// </summary>
        private void CrystalChange(int amount)
        {
            if (Hidden)
                return;
            Debug.LogError("CrystalChange " + amount + " / " + m_BtnCrystals.CurrAmount);
            if (m_BtnCrystals.CurrAmount > amount)
                ChangeCrystalAmount(amount, true);
        }

        private void UnicsChange(int amount)
        {
            if (Hidden)
                return;
            ChangeUnicsAmount(amount, true);
        }

        /// <summary>
        /// x = (width/2 + anchoredX)/width and y = (height + anchoredY)/height, which measure x
        /// from the horizontal centre and y from the top edge. Example: width 1000 with anchoredX
        /// −200 gives 0.3, and height 800 with anchoredY −80 gives 0.9. A zero width or height
        /// yields non-finite values.
        /// </summary>
        private void CalcResAnimPos()
        {
            m_CrystalAnimScrPos.x = (m_WinWidth / 2f + m_BtnCrystals.m_RTransform.anchoredPosition.x) / m_WinWidth;
            m_CrystalAnimScrPos.y = (m_WinHeight + m_BtnCrystals.m_RTransform.anchoredPosition.y) / m_WinHeight;
            m_MagicAnimScrPos.x = (m_WinWidth / 2f + m_BtnMagic.m_RTransform.anchoredPosition.x) / m_WinWidth;
            m_MagicAnimScrPos.y = (m_WinHeight + m_BtnMagic.m_RTransform.anchoredPosition.y) / m_WinHeight;
        }

        private void RefreshInAppProducts()
        {
            // The shared product data refreshes even when hidden, and only the button visuals wait
            // until the window is visible.
            ShopParameters.RefreshInAppProducts();
            if (Hidden)
                return;

            for (int i = 0; i < m_Buttons.Length; i++)
                m_Buttons[i].Refresh();
        }

        /// <summary>
        /// Only Crystals and Magic have animation points, and any other type returns without
        /// creating anything.
        /// </summary>
        private void ShowResAnimation(PriceType type)
        {
            if (type == PriceType.Crystals)
            {
                m_TempPos = m_CrystalAnimScrPos;
            }
            else if (type == PriceType.Magic)
            {
                m_TempPos = m_MagicAnimScrPos;
            }
            else
                return;

            GameObject obj = GUI3DWorld.CreateResourceAnimation(type, m_TempPos, m_ResAnimScale);
            if (obj != null)
            {
                Transform t = obj.transform;
                // Keeps the x rotation of the spawned object and forces y to 0 and z to 45
                // degrees.
                Vector3 localAngles = t.localEulerAngles;
                localAngles.y = 0f;
                localAngles.z = 45f;
                t.localEulerAngles = localAngles;
            }
        }

        private void ChangeMagicAmount(bool animate)
        {
            if (Hidden)
                return;

            // Without a LandLord the counter shows 0 out of a maximum of 1.
            int amount = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Magic : 0;
            int maxAmount = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.MagicMax : 1;

            // The animation plays only for an increase over the displayed amount.
            if (animate && m_BtnMagic.CurrAmount < amount)
                ShowResAnimation(PriceType.Magic);

            m_BtnMagic.SetAmount(amount, maxAmount, animate);

            RefreshInfo();
        }

        private void ChangeCrystalAmount(bool animate)
        {
            if (Hidden)
                return;

            int amount = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Crystals : 0;
            ChangeCrystalAmount(amount, animate);
        }

        private void ChangeCrystalAmount(int amount, bool animate)
        {
            if (Hidden)
                return;

            // Crystals have no real maximum here, so 1 is passed as the max.
            m_BtnCrystals.SetAmount(amount, 1, animate);

            RefreshInfo();
        }

        private void ChangeUnicsAmount(bool animate)
        {
            if (Hidden)
                return;

            int amount = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Unics : 0;
            ChangeUnicsAmount(amount, animate);
        }

        /// <summary>
        /// Animates only on an increase, and unlike magic and crystals it leaves the product
        /// buttons unrefreshed.
        /// </summary>
        private void ChangeUnicsAmount(int amount, bool animate)
        {
            if (Hidden)
                return;

            if (animate && m_BtnUnics.CurrAmount < amount)
                ShowResAnimation(PriceType.Unics);

            m_BtnUnics.SetAmount(amount, 1, animate);

        }

        private void RefreshInfo()
        {
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i].RefreshInfo();
            }
        }

        /// <summary>
        /// Passes frame time to each counter so its own per-frame work advances.
        /// </summary>
        public override void UpdateObject(float time)
        {
            m_BtnMagic.UpdateObject(time);
            m_BtnCrystals.UpdateObject(time);
            m_BtnUnics.UpdateObject(time);
        }

        private void TryBuy(ShopParameters.ProductPurchase product)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    // Products without a price and currency do nothing. In-app purchases go to the
                    // store with a timed wait indicator and an analytics event, and every other
                    // product opens the crystal-spending dialog.
                    if (product.m_PriceAndCurrency != null)
                    {
                        if (product is ShopParameters.InAppPurchase)
                        {
                            GUIManager.m_Instance.SwitchWaitWithTimer(true);
                            ShopParameters.BuyItem(product.m_PurchaseId);
                            AnalyticsEvents.InAppButtonClicked(product.m_PurchaseId);
                        }
                        else
                        {
                            GUIManager.m_Instance.OpenUseCrystalsForProduct(product);
                        }
                    }
                }
            }, false);
        }

        private void TryBuyBuilder(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    // Runs only if the player confirms the crystal dialog. An error is shown as a
                    // localized message, while success shows the wait indicator until the
                    // BuilderBuy reply clears it.
                    void act()
                    {
                        InstanceErrors err = GUIManager.m_MyGameManager.m_BuildingManager.BuyNextBuilder();
                        if (err != InstanceErrors.NoError)
                        {
                            GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err));
                        }
                        else
                        {
                            GUIManager.m_Instance.SwitchWait(true);
                        }
                    }

                    GUIManager.m_Instance.OpenBuyBuilderForCrystals(act);
                }
            }, true);
        }

        /// <summary>
        /// The wait indicator is cleared for every status, but the button refreshes only on
        /// success.
        /// </summary>
        private void BuilderBuy(RequestStatus status)
        {
            GUIManager.m_Instance.SwitchWait(false);

            if (status == RequestStatus.Success)
                RefreshBuilderButton();
        }

        private void RefreshBuilderButton()
        {
            m_BtnBuilder.GiveData();

            CommonParameters.BuildersInfo inf = CommonParameters.GetBuildersInfo();
            // Hidden once the builder count reaches the maximum. Example: with a maximum of 5, a
            // count of 5 hides the button.
            bool hide = GUIManager.m_MyGameManager.m_BuildingManager.m_BuildersCount >= inf.GetMaxBuildersCount();
            m_BtnBuilder.SwitchElement(hide);
        }

        /// <summary>
        /// Returns to the previous window only when the click gate allows it.
        /// </summary>
        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                    CloseAndOpenPrev();
            }, true);
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                // Exits to the Planet window rather than the previous one.
                if (allow)
                    GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(WindowType.Planet, true);
            }, true);
        }
    }
}
