/*
 * Window for choosing an arena and, when a custom match is being created, its currency, entry fee
 * and rewards. Each open goes through one of the SelectArena overloads, which set the WindowState
 * and build the arena tiles once. The selected arena lives in the static
 * GUICanvasPreArena.SelectedArena, so tile clicks, defaults and server updates all read and write
 * that one value. In CreateCustom, pressing create closes the window and hands an ArenaConfig to
 * the stored callback. In the other two states it sends a change request to the game manager and
 * waits for the custom-match events subscribed in Awake.
 */
using System;
using System.Collections.Generic;
using DorsaLor.Info;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FENNOVO
{
    public sealed class GUICanvasSelectArena : GUICanvasBaseWindow
    {
        /// <summary>
        /// Result passed to the CreateCustom callback; the two AdminOnly values are read from the
        /// reward controls as they stand when create is pressed.
        /// </summary>
        public struct ArenaConfig
        {
            public string m_ArenaName;
            public PriceType m_PriceType;
            public int m_EntryFee;
            public int m_AdminOnlyWinReward;
            public int m_AdminOnlyLoseReward;

            public override string ToString()
            {
                return string.Format(
                    "ArenaConfig(arenaName=\"{0}\" priceType={4} entryFee={1} adminOnlyWinReward={2} adminOnlyLoseReward={3}",
                    m_ArenaName, m_EntryFee, m_AdminOnlyWinReward, m_AdminOnlyLoseReward, m_PriceType);
            }
        }

        private enum WindowState
        {
            CreateCustom,
            EditCustom,
            SelectArena
        }

        public Text m_Header;
        public ToggleGroup m_ToggleGroup;
        public TextButton m_CreateButton;
        
        public RectTransform m_FeePanel;
        public EntryFee m_EntryFee;
        public EntryFee m_WinReward;
        public EntryFee m_AdminOnlyLoseReward;
        
        public IcoButton m_ChangeResourceType;
        public Text m_ChangeResourceText;
        public PriceType m_DefaultPriceType = PriceType.Crystals;

        [Header("Disable Panels")]
        public Image m_Disabled;
        public Text m_DisabledText;
        public Graphic m_DisabledPanel;
        
        public CommonButton m_BtnEscape;

        [Header("Arena Scroll")]
        public ScrollRect m_ScrollRect;
        public RectTransform m_RTrsScrollRect;
        public RectTransform m_Content;
        private WindowState m_State;

        /// <summary>
        /// Set only by the callback overload of SelectArena and cleared after one dispatch, so a
        /// later create cannot invoke it twice.
        /// </summary>
        private Action<ArenaConfig> m_OnArenaSelected;
        /// <summary>
        /// Parallel to m_ArenaSelectInfos: index i of each list describes the same arena, as built
        /// by InitArenas.
        /// </summary>
        private List<ArenasInfo.ArenaInfo> m_AllArenas;
        private List<ArenaSelectInfo> m_ArenaSelectInfos;

        /// <summary>
        /// The three fee controls, filled in Awake, so that currency icon, step count and maximum
        /// are applied to all of them in one loop.
        /// </summary>
        private readonly List<EntryFee> m_AllFees = new List<EntryFee>();
        private PriceType m_PriceType = PriceType.Crystals;
        /// <summary>
        /// Copied from the main house in InitFees; stays 0 if no main house exists, which limits
        /// unlock checks and max bet to level 0.
        /// </summary>
        private int m_TownHallLevel;
        private bool m_CanChangePriceType;
        /// <summary>
        /// Scratch vector reused by SetElementPosition to avoid allocating one per tile.
        /// </summary>
        private Vector2 m_Position;

        /// <summary>
        /// The setter calls UpdateUI, so changing State immediately refreshes the panels and button
        /// text.
        /// </summary>
        private WindowState State
        {
            get { return m_State; }
            set
            {
                m_State = value;
                UpdateUI();
            }
        }

        /// <summary>
        /// Fee panel and create button are hidden in SelectArena. The button reads differently when
        /// creating versus editing. The disabled panel, naming the player in charge, shows whenever
        /// the state is not CreateCustom.
        /// </summary>
        private void UpdateUI()
        {
            m_FeePanel.gameObject.SetActive(State != WindowState.SelectArena);
            m_CreateButton.ShowElement(State != WindowState.SelectArena);
            m_CreateButton.SetText(State == WindowState.CreateCustom
                ? LocalizationManager.GetLocalization("win_sa_st")
                : LocalizationManager.GetLocalization("win_update"));

            m_DisabledPanel.ShowElement(State != WindowState.CreateCustom);
            if (State != WindowState.CreateCustom)
            {
                m_DisabledText.text = string.Format(LocalizationManager.GetLocalization("win_sa_ns"),
                    GUICanvasPreArena.GetInChargePlayerName());
            }
        }

        /// <summary>
        /// m_AllFees must be filled before UpdateResourceType runs, because that method loops over
        /// it to set icons and limits.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_CreateButton.m_OnBtnClickClbck += OnCreateArena;
            m_ChangeResourceType.m_OnBtnClickClbck += OnChangeResourceType;

            // Only the entry fee is listened to; the win reward is derived from it, and the lose
            // reward is set directly.
            m_EntryFee.m_OnChangeValue += OnEntryFeeChanged;
            m_EntryFee.m_OnChangeStep += OnEntryFeeStepChanged;

            m_AllFees.Add(m_EntryFee);
            m_AllFees.Add(m_WinReward);
            m_AllFees.Add(m_AdminOnlyLoseReward);

            m_PriceType = m_DefaultPriceType;
            UpdateResourceType();
            GUIEventManager.m_OnCustomMatchChangedInfo += OnCustomMatchChangedInfo;
            GUIEventManager.m_OnCustomMatchChangedInfoFailed += OnCustomMatchChangedInfoFailed;
        }

        /// <summary>
        /// On the first enable the arena lists are still null, so both calls return without effect;
        /// on later enables they reapply the toggles.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            CheckForCustomMatch();

            SelectArenaInGUI(GUICanvasPreArena.SelectedArena);
        }

        public override void Localize()
        {
            base.Localize();
            m_Header.text = LocalizationManager.GetLocalization("win_pa_a");
            m_CreateButton.SetText(LocalizationManager.GetLocalization("win_sa_st"));
            m_EntryFee.SetText(LocalizationManager.GetLocalization("win_sa_fee"));
            m_WinReward.SetText(LocalizationManager.GetLocalization("win_sa_vr"));
            m_AdminOnlyLoseReward.SetText(LocalizationManager.GetLocalization("win_sa_lr"));
            m_ChangeResourceText.text = LocalizationManager.GetLocalization("win_sa_cr");
        }

        /// <summary>
        /// Clears the wait overlay that ChangeCustomMatchInfo turned on, and shows the raw error
        /// text.
        /// </summary>
        private void OnCustomMatchChangedInfoFailed(string arg0)
        {
            GUIEventManager.OnMessageShow("Error " + arg0, GUICanvasMessage.Kind.Normal);
            GUIManager.m_Instance.SwitchWait(false);
        }

        /// <summary>
        /// On success the arena is read back from the party info and selected; without a party only
        /// the wait overlay is cleared.
        /// </summary>
        private void OnCustomMatchChangedInfo()
        {
            GUIManager.m_Instance.SwitchWait(false);

            if (!GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty(true))
            {
                return;
            }

            GUICanvasPreArena.SelectedArena = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().GetArenaName();
            SelectArenaInGUI(GUICanvasPreArena.SelectedArena);
        }

        /// <summary>
        /// For premium players the reward moves in the same step as the fee; for others
        /// UpdateWinReward sets the reward value instead.
        /// </summary>
        private void OnEntryFeeStepChanged(int step)
        {
            if (CanCreatePremiumCustomMatch())
            {
                m_WinReward.CurrentStep = step;
            }
        }

        /// <summary>
        /// Premium players may always switch. Otherwise switching is allowed only when at least two
        /// of the three currencies are unlocked by town hall level. For example, if Crystals and
        /// Magic are unlocked but Unics is not, the count is 2, giving true. With one unlocked
        /// currency, cycling would always return to the same one.
        /// </summary>
        private bool CheckIfCanChangePriceType()
        {
            if (CanCreatePremiumCustomMatch())
            {
                return true;
            }

            int priceChangeCount = 0;
            if (m_TownHallLevel >= CommonParameters.GetCustomMatchInfo().GetPriceInfo(PriceType.Crystals)
                    .GetMainHouseMinLevel())
            {
                priceChangeCount++;
            }

            if (m_TownHallLevel >= CommonParameters.GetCustomMatchInfo().GetPriceInfo(PriceType.Magic)
                    .GetMainHouseMinLevel())
            {
                priceChangeCount++;
            }

            if (m_TownHallLevel >= CommonParameters.GetCustomMatchInfo().GetPriceInfo(PriceType.Unics)
                    .GetMainHouseMinLevel())
            {
                priceChangeCount++;
            }

            return priceChangeCount > 1;
        }

        private void OnEntryFeeChanged(int bet)
        {
            UpdateWinReward(bet);
            CheckIfPlayerCanPay(bet);
        }

        private void UpdateWinReward(int bet)
        {
            m_WinReward.Value = CommonParameters.GetCustomMatchInfo().GetRewardAmount(bet);
        }

        /// <summary>
        /// The create button receives !canPay, so it is switched off when the player cannot afford
        /// the fee. The fee control is marked the same way.
        /// </summary>
        private void CheckIfPlayerCanPay(int bet)
        {
            bool canPay = PlayerCanPay(m_PriceType, bet);
            m_CreateButton.SwitchButton(!canPay);
            m_EntryFee.CanBePaid = canPay;
        }

        /// <summary>
        /// Steps Crystals → Magic → Unics → Crystals, skipping locked currencies. Since
        /// m_CanChangePriceType guarantees at least two unlocked currencies, the loop stops. For
        /// example, from Crystals with Magic locked and Unics unlocked, it lands on Unics.
        /// </summary>
        private void OnChangeResourceType(ComplexButton arg0)
        {
            if (m_CanChangePriceType)
            {
                do
                {
                    m_PriceType = GetNextPriceType(m_PriceType);
                } while (!CanChangePriceType(m_PriceType));

                UpdateResourceType();
            }
        }

        /// <summary>
        /// Resets every fee's CanBePaid and icon to the new currency, then recomputes the limit,
        /// the reward and affordability for the current entry fee.
        /// </summary>
        private void UpdateResourceType()
        {
            Sprite resourceImage = GUIPool.m_Instance.GetResourceImage(m_PriceType);
            foreach (EntryFee fee in m_AllFees)
            {
                fee.CanBePaid = true;
                fee.SetCurrencyIcon(resourceImage);
            }

            m_ChangeResourceType.SetIcon(resourceImage);
            UpdateMaxBet(m_PriceType);
            UpdateWinReward(m_EntryFee.Value);
            CheckIfPlayerCanPay(m_EntryFee.Value);
        }

        private void OnCreateArena(ComplexButton arg0)
        {
            CloseAndDispatchResult();
        }

        /// <summary>
        /// Create-custom entry point. State is set before UpdateArenasData because that method
        /// passes the state to every tile. Only this overload calls InitFees.
        /// </summary>
        public void SelectArena(Action<ArenaConfig> onArenaSelected)
        {
            GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.SelectArena);

            State = WindowState.CreateCustom;
            m_Disabled.ShowElement(false);
            m_OnArenaSelected = onArenaSelected;

            TryToInitArenas();
            UpdateArenasData();
            InitFees();
            CheckForCustomMatch();
            SelectDefaultArenaIfNeeded();
        }

        /// <summary>
        /// Edit or plain-select entry point; the fee controls keep whatever InitFees last set.
        /// </summary>
        public void SelectArena(bool isEditCustom, bool isDisabled)
        {
            GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.SelectArena);

            m_Disabled.ShowElement(!isDisabled);
            State = isEditCustom ? WindowState.EditCustom : WindowState.SelectArena;

            TryToInitArenas();
            UpdateArenasData();
            SelectDefaultArenaIfNeeded();
            CheckForCustomMatch();
        }

        /// <summary>
        /// Tiles are created on the first open only; later opens reuse them and just refresh their
        /// data.
        /// </summary>
        private void TryToInitArenas()
        {
            if (m_AllArenas == null && m_ArenaSelectInfos == null)
            {
                InitArenas();
            }
        }

        private void InitFees()
        {
            bool canCreatePremiumCustomMatch = CanCreatePremiumCustomMatch();

            // Read on each create so that max bet and currency unlocks follow the current town
            // hall level.
            BuildingMainHouse townHall = GameManager.GetGameManager().m_BuildingManager.m_MainHouse;
            if (townHall != null)
            {
                m_TownHallLevel = townHall.m_Level;
            }

            // Non-premium players cannot edit the win reward, and the lose reward control is shown
            // to premium players only.
            m_WinReward.IsReadOnly = !canCreatePremiumCustomMatch;
            m_AdminOnlyLoseReward.gameObject.SetActive(canCreatePremiumCustomMatch);

            m_CanChangePriceType = CheckIfCanChangePriceType();
            m_ChangeResourceType.SwitchButton(!m_CanChangePriceType);

            int stepsCount = CommonParameters.GetCustomMatchInfo().GetStepsCount();
            foreach (EntryFee fee in m_AllFees)
            {
                fee.Steps = stepsCount;
            }

            UpdateMaxBet(m_PriceType);

            // Premium players set the reward themselves, so it is only recomputed from the entry
            // fee for others.
            if (!canCreatePremiumCustomMatch)
            {
                UpdateWinReward(m_EntryFee.Value);
            }
        }

        /// <summary>
        /// Same maximum for all three controls, looked up by currency and town hall level.
        /// </summary>
        private void UpdateMaxBet(PriceType priceType)
        {
            int maxBet = CommonParameters.GetCustomMatchInfo().GetPriceInfo(priceType).GetMaxBet(m_TownHallLevel);
            foreach (EntryFee fee in m_AllFees)
            {
                fee.MaxValue = maxBet;
            }
        }

        private void UpdateArenasData()
        {
            bool isSelectArenaState = m_State == WindowState.SelectArena;
            for (int i = 0; i < m_AllArenas.Count; i++)
            {
                ArenasInfo.ArenaInfo arenaInfo = m_AllArenas[i];
                ArenaSelectInfo arenaSelectInfo = m_ArenaSelectInfos[i];
                arenaSelectInfo.SetData(arenaInfo, isSelectArenaState);
            }
        }

        /// <summary>
        /// Picks the first arena when nothing is selected. In CreateCustom the "RandomArena" entry
        /// is replaced by the second arena. The second check also applies to a selection left over
        /// from an earlier open.
        /// </summary>
        private void SelectDefaultArenaIfNeeded()
        {
            if (string.IsNullOrEmpty(GUICanvasPreArena.SelectedArena) && m_AllArenas.Count > 0)
            {
                GUICanvasPreArena.SelectedArena = m_AllArenas[0].m_Name;
                if (m_State == WindowState.CreateCustom
                    && "RandomArena".Equals(GUICanvasPreArena.SelectedArena))
                {
                    GUICanvasPreArena.SelectedArena = m_AllArenas[1].m_Name;
                }
            }

            if (m_State == WindowState.CreateCustom
                && "RandomArena".Equals(GUICanvasPreArena.SelectedArena))
            {
                GUICanvasPreArena.SelectedArena = m_AllArenas[1].m_Name;
            }

            SelectArenaInGUI(GUICanvasPreArena.SelectedArena);
        }

        /// <summary>
        /// The "RandomArena" tile's toggle is visible only in the SelectArena state.
        /// </summary>
        private void CheckForCustomMatch()
        {
            if (m_AllArenas == null)
            {
                return;
            }

            Debug.Log("CheckForCustomMatch " + m_State);

            for (int i = 0; i < m_AllArenas.Count; i++)
            {
                if ("RandomArena".Equals(m_AllArenas[i].m_Name))
                {
                    m_ArenaSelectInfos[i].m_SelectionToggle.ShowElement(m_State == WindowState.SelectArena);
                }
            }
        }

        /// <summary>
        /// Turns the matching tile's toggle on and all others off, using a case-sensitive ordinal
        /// comparison. If no name matches, every toggle ends up off and SelectedArena is left
        /// unchanged.
        /// </summary>
        private void SelectArenaInGUI(string arena)
        {
            if (m_AllArenas == null)
            {
                return;
            }

            for (int i = 0; i < m_AllArenas.Count; i++)
            {
                if (string.CompareOrdinal(arena, m_AllArenas[i].m_Name) == 0)
                {
                    m_ArenaSelectInfos[i].m_SelectionToggle.isOn = true;
                    GUICanvasPreArena.SelectedArena = arena;
                }
                else
                {
                    m_ArenaSelectInfos[i].m_SelectionToggle.isOn = false;
                }
            }
        }

        /// <summary>
        /// One tile per arena is instantiated under m_Content, and their widths are summed so the
        /// scroll content can be sized to fit.
        /// </summary>
        private void InitArenas()
        {
            m_AllArenas = ArenasInfo.GetArenaList();

            UnityEngine.Object selectInfoTemplate = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaSelectInfo);
            m_ArenaSelectInfos = new List<ArenaSelectInfo>();

            float contentDimension = 0f;
            for (int i = 0; i < m_AllArenas.Count; i++)
            {
                GameObject createSelectionObject = Instantiate(selectInfoTemplate, m_Content) as GameObject;
                ArenaSelectInfo arenaSelectInfo = createSelectionObject.GetComponent<ArenaSelectInfo>();
                contentDimension += arenaSelectInfo.m_RTransform.sizeDelta.x;

                SetElementPosition(arenaSelectInfo.m_RTransform, i);

                arenaSelectInfo.m_SelectionToggle.group = m_ToggleGroup;
                arenaSelectInfo.m_OnSelect += OnSelect;
                m_ArenaSelectInfos.Add(arenaSelectInfo);
            }

            PlaceContent(contentDimension);
        }

        /// <summary>
        /// Tiles sit side by side, each centred in its own cell. For example, with a width of 200,
        /// index 2 gives x = 100 + 400 = 500, and a height of 80 gives y = 40.
        /// </summary>
        private void SetElementPosition(RectTransform rtrs, int index)
        {
            m_Position.x = rtrs.sizeDelta.x / 2 + index * rtrs.sizeDelta.x;
            m_Position.y = rtrs.sizeDelta.y / 2;
            rtrs.anchoredPosition = m_Position;
        }

        /// <summary>
        /// The content's right edge extends by the total width minus the viewport width. For
        /// example, five 200-wide tiles in a 600-wide view give an offsetMax.x of 400. The scroll
        /// position then resets to the left end.
        /// </summary>
        private void PlaceContent(float contentDimension)
        {
            float horizontalPos = contentDimension - m_RTrsScrollRect.rect.width;
            m_Content.offsetMin = new Vector2(0f, 0f);
            m_Content.offsetMax = new Vector2(horizontalPos, 0);
            m_ScrollRect.horizontalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Called from a tile's m_OnSelect; it only stores the name and does not touch the other
        /// toggles.
        /// </summary>
        private void OnSelect(string arena)
        {
            GUICanvasPreArena.SelectedArena = arena;
        }

        /// <summary>
        /// In CreateCustom the callback gets a snapshot of the current selection and fees, then is
        /// cleared. The other states request a server-side change of the custom match arena
        /// instead.
        /// </summary>
        private void DispatchResult()
        {
            if (m_State == WindowState.CreateCustom)
            {
                if (m_OnArenaSelected != null)
                {
                    var config = new ArenaConfig
                    {
                        m_ArenaName = GUICanvasPreArena.SelectedArena,
                        m_PriceType = m_PriceType,
                        m_EntryFee = m_EntryFee.Value,
                        m_AdminOnlyWinReward = m_WinReward.Value,
                        m_AdminOnlyLoseReward = m_AdminOnlyLoseReward.Value
                    };
                    m_OnArenaSelected(config);
                }

                m_OnArenaSelected = null;
            }
            else
            {
                ChangeCustomMatchInfo();
            }
        }

        private void ChangeCustomMatchInfo()
        {
            // An accepted request shows the wait overlay, which OnCustomMatchChangedInfo or
            // OnCustomMatchChangedInfoFailed later clears. A rejected one shows the localized
            // error.
            InstanceErrors error = GameManager.GetGameManager().ChangeCustomMatchInfo(GUICanvasPreArena.SelectedArena);
            if (error == InstanceErrors.None)
            {
                GUIManager.m_Instance.SwitchWait(true);
            }
            else
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error),
                    GUICanvasMessage.Kind.Normal);
            }
        }

        /// <summary>
        /// Fixed cycle of the three currencies; any other value restarts at Crystals.
        /// </summary>
        private PriceType GetNextPriceType(PriceType priceType)
        {
            switch (priceType)
            {
                case PriceType.Crystals:
                    return PriceType.Magic;
                case PriceType.Magic:
                    return PriceType.Unics;
                case PriceType.Unics:
                    return PriceType.Crystals;
                default:
                    return PriceType.Crystals;
            }
        }

        private bool CanChangePriceType(PriceType priceType)
        {
            int townHallReqLevel = CommonParameters.GetCustomMatchInfo().GetPriceInfo(priceType).GetMainHouseMinLevel();
            return CanCreatePremiumCustomMatch() || m_TownHallLevel >= townHallReqLevel;
        }

        private bool CanCreatePremiumCustomMatch()
        {
            return GameManager.GetGameManager().m_LandLord.GetPlayerPrivileges()
                .CanCreatePremiumCustomMatch();
        }

        /// <summary>
        /// Returns false when there is no player info, which also disables the create button
        /// through CheckIfPlayerCanPay.
        /// </summary>
        private bool PlayerCanPay(PriceType priceType, int amount)
        {
            PlayerInfo playerInfo = GameManager.GetGameManager().m_LandLord;
            if (playerInfo == null)
            {
                return false;
            }

            return playerInfo.IsResourcesEnough(new Price(priceType, amount));
        }

        /// <summary>
        /// The window closes only if the ButtonClick callback reports that the click is allowed.
        /// </summary>
        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    CloseAndOpenPrev( true);
                }
            }, true);
        }

        /// <summary>
        /// The window is closed before dispatching, so the callback or change request runs after
        /// CloseAndOpenPrev.
        /// </summary>
        private void CloseAndDispatchResult()
        {
            CloseAndOpenPrev( true);
            DispatchResult();
        }
    }
}
