/*
 * Drives the badge window. On each enable it rebuilds three lists of pooled badge toggles (owned,
 * achievement-locked and purchasable) from shop data and the player's badge state, then selects
 * the active badge and colour. Picking a badge or colour toggle goes through the SelectBadge and
 * SelectedColor setters, which tint the chosen toggle and the preview and decide whether the
 * unlock price or the achievement hint is shown. A purchase goes through a crystal confirmation
 * and GameManager, and a successful buy callback rebuilds the lists. On disable the chosen badge
 * is saved if it is owned, and every toggle goes back to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor;
using DorsaLor.Info;
using System.Collections;
using System.Collections.Generic;
using DorsaLor.Utilities;

namespace FENNOVO
{
    public class GUICanvasBadges : GUICanvasFloat
    {

        #region Badge Member Variables
        /// <summary>
        /// Shop definitions of all badges, reloaded by each SetupBadges. Every lookup of a badge by
        /// id goes through it.
        /// </summary>
        private ShopParameters.BadgesInfo m_Badges;

        [Header("Top Panel")]
        public Text m_Header;
        public Text m_PlayerName;
        public Text m_PlayerGuildName;
        public PlayerBadgeInfo m_PlayerBadgeInfo;
        public Image m_GuildIcon;
        public ToggleGroup m_BadegColorsGroup;

        [Header("Midle Panel")]
        public RectTransform m_AllBadges;
        public Transform m_YoursBadges;
        public Transform m_AchievementsBadges;
        public Transform m_ShopBadges;
        public Text m_YoursBadgesText;
        public Text m_AchievementsBadgesText;
        public Text m_ShopBadgesText;
        public ToggleGroup m_BadegsToggleGroup;

        [Header("Bottom Panel")]
        public Text m_CompleteText;
        public Text m_AchievementText;
        public Text m_UnlockText;
        public CashButton m_UnlockButton;
        public CommonButton m_BtnHelp;
        public CommonButton m_BtnEscape;
        public List<BadgeToggle> m_ColorToggles;

        private PlayerBadgesInfo m_PlayerBadgesInfo;
        /// <summary>
        /// Maps colour id to colour and is filled once in SetupColorToggles. It is sorted by id, so
        /// the colour toggles receive their colours in ascending id order.
        /// </summary>
        private SortedDictionary<int, Color> m_BadgesColors = new SortedDictionary<int, Color>();
        /// <summary>
        /// Keyed by the three list containers, each mapping badge id to its toggle. The
        /// m_YoursBadges entry also serves as the set of badges the player owns. Awake creates the
        /// three inner dictionaries, and the rest of the class indexes them directly.
        /// </summary>
        private Dictionary<Transform, Dictionary<int, BadgeToggle>> m_BadgeToggles = new Dictionary<Transform, Dictionary<int, BadgeToggle>>();

        #region Variables get set
        public BadgeToggle SelectBadge
        {
            get { return m_SelectBadge; }
            set
            {
                // Puts the previously selected toggle back to the default tint, so that only the
                // current badge carries the chosen colour.
                SetBadgeToDefault(m_SelectBadge);
                m_SelectBadge = value;
                m_SelectBadgeId = value.m_Id;
                SetupSelectedBadge();
            }
        }

        public BadgeToggle SelectedColor
        {
            get { return m_SelectedColor; }
            // Unlike SelectBadge, this setter resets no previous toggle. It only records the new
            // colour id and refreshes the preview.
            set
            {
                m_SelectedColor = value;
                m_SelectedColorId = value.m_Id;
                SetupSelectedBadge();
            }
        }
        #endregion

        private int m_SelectedColorId;
        private int m_SelectBadgeId;
        /// <summary>
        /// Read from the active BadgeData in SetupBadges. Nothing in this class changes it
        /// afterwards; it is only used for the preview frame and passed back on save.
        /// </summary>
        private int m_SelectBorderId;
        private BadgeToggle m_SelectedColor;
        private BadgeToggle m_SelectBadge;

        /// <summary>
        /// The selected colour id must be a key of m_BadgesColors, or the indexer throws. The
        /// preview takes the chosen toggle's sprite and colour plus the border sprite for
        /// m_SelectBorderId.
        /// </summary>
        private void SetupSelectedBadge()
        {
            m_SelectBadge.m_Image.color = m_BadgesColors[m_SelectedColorId];
            m_PlayerBadgeInfo.m_Image.color = m_BadgesColors[m_SelectedColorId];
            m_PlayerBadgeInfo.m_Image.sprite = m_SelectBadge.m_Image.sprite;
            m_PlayerBadgeInfo.m_BadgeFrame.sprite = BadgesDataBase.Instance.GetBadgeBorderSprite(m_SelectBorderId);
            ShopParameters.BadgeInfo bInfo = m_Badges.GetBadge(m_SelectBadge.m_Id);
            // The unlock price appears only for a priced badge that is not yet in the owned list.
            if (bInfo.HasPrice() && ! m_BadgeToggles[m_YoursBadges].ContainsKey(bInfo.GetBadgeId()))
            {
                m_UnlockButton.Hide(false);
                m_UnlockButton.SetInfo(PriceType.Crystals, bInfo.GetPrice());
                m_UnlockText.ShowElement(true);
            }
            else
            {
                m_UnlockButton.Hide(true);
                m_UnlockText.ShowElement(false);
            }
            
            // The achievement hint and help button appear only for an unowned badge tied to an
            // achievement whose group AchievementManager can find.
            if (bInfo.HasAI() && !m_BadgeToggles[m_YoursBadges].ContainsKey(bInfo.GetBadgeId()))
            {
                AchievementGroup group = AchievementManager.GetAchieveByID(bInfo.GetAI());
                if (group != null)
                {
                    m_AchievementText.text = LocalizationManager.GetAchieveLocalization(group);
                    m_BtnHelp.ShowElement(true);
                    m_CompleteText.ShowElement(true);
                }
                else
                {
                    m_BtnHelp.ShowElement(false);
                    m_CompleteText.ShowElement(false);
                }
            }
            else
            {
                m_BtnHelp.ShowElement(false);
                m_CompleteText.ShowElement(false);
            }
        }

        private void SetBadgeToDefault(BadgeToggle toggle)
        {
            toggle.m_Image.color = GUIColors.DEFAULT;
        }
        #endregion

        protected override void Awake()
        {
            m_WType = WindowType.Badges;
            base.Awake();

            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_UnlockButton.m_OnBtnClickClbck += BuyBadge;

            // Runs once, before the first OnEnable, so the colour table already exists when
            // SetupBadges selects a colour.
            SetupColorToggles();

            GUIEventManager.m_OnBuyBadgeClbck += OnBuyBadgeClbck;
            GUIEventManager.m_OnSwitchBadgeClbck += OnSwitchBadgeClbck;
            // The three per-list dictionaries are created once here. SetupBadges and ClearDic only
            // empty and refill them.
            m_BadgeToggles[m_YoursBadges] = new Dictionary<int, BadgeToggle>();
            m_BadgeToggles[m_AchievementsBadges] = new Dictionary<int, BadgeToggle>();
            m_BadgeToggles[m_ShopBadges] = new Dictionary<int, BadgeToggle>();

            m_BtnHelp.m_OnBtnClickClbck += OnHelpClickClbck;
        }

        private void OnHelpClickClbck(ComplexButton button)
        {
            // The panel opens only when ButtonClick reports allow as true. It shows the
            // achievement group of the currently selected badge.
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    ShopParameters.BadgeInfo bInfo = m_Badges.GetBadge(m_SelectBadge.m_Id);
                    AchievementGroup group = AchievementManager.GetAchieveByID(bInfo.GetAI());
                    AbstractPanel<AchievementPanel>.Instance.Show(this, group);
                }
            }, false);
        }

        private void OnSwitchBadgeClbck(RequestStatus error)
        {
        }

        private void OnBuyBadgeClbck(RequestStatus error)
        {
            // Turns off the wait indicator that BuyBadge switched on. On success the lists are
            // rebuilt, so the bought badge moves into the owned list.
            GUIManager.m_Instance.SwitchWait(false, true);
            if(error == RequestStatus.Success)
            {
                SetupBadges();
            }
            else
            {
                GUIEventManager.OnMessageShow(error.ToString());
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetupBadges();
        }

        IEnumerator UpdateLayout()
        {
            yield return null;
            // Waits one frame so the freshly parented toggles are in place before the container's
            // layout is marked for rebuild.
            LayoutRebuilder.MarkLayoutForRebuild(m_AllBadges);
        }

        /// <summary>
        /// The owned list must be built first, because the achievement and shop lists skip every id
        /// already present in it.
        /// </summary>
        private void SetupBadges()
        {
            ClearDic(m_BadgeToggles[m_YoursBadges]);
            ClearDic(m_BadgeToggles[m_ShopBadges]);
            ClearDic(m_BadgeToggles[m_AchievementsBadges]);

            // All colour toggles are switched off here, so only the active colour is switched on
            // again in SetupPlayerBadge.
            m_BadegColorsGroup.SetAllTogglesOff();
            m_Badges = ShopParameters.GetBadges();
            m_PlayerBadgesInfo = GameManager.GetGameManager().GetPlayerInfo().GetBadgesInfo();
            // The player's packed active badge value is unpacked into its colour, badge and border
            // ids.
            BadgeData data = new BadgeData(m_PlayerBadgesInfo.GetActive());
            m_SelectedColorId = data.ColorId;
            m_SelectBadgeId = data.BadgeId;
            m_SelectBorderId = data.BorderId;

            SetupYoursBadges();
            SetupAchivenemtsBadges();
            SetupShopBadges();

            SetupGuild(GameManager.GetGameManager().GetPlayerInfo());
            SetupPlayerBadge();
            StartCoroutine(UpdateLayout());
        }

        /// <summary>
        /// Searches the three lists for the active badge id. Each id sits in at most one list,
        /// because the shop list excludes achievement badges and both skip owned ones.
        /// </summary>
        private void SetupPlayerBadge()
        {
            var dictsEnumerator = m_BadgeToggles.GetEnumerator();
            while (dictsEnumerator.MoveNext())
            {
                if (dictsEnumerator.Current.Value.ContainsKey(m_SelectBadgeId))
                {
                    // Assigned to the field directly, so the SelectBadge setter's reset of the
                    // previous toggle does not run. SetupBadge has already given every new toggle
                    // the default tint.
                    m_SelectBadge = dictsEnumerator.Current.Value[m_SelectBadgeId];
                    m_SelectBadge.m_Toggle.isOn = true;
                    m_BadegsToggleGroup.NotifyToggleOn(m_SelectBadge.m_Toggle);
                    break;
                }
            }

            // The preview refreshes only through the SelectedColor setter. If no colour toggle
            // carries the active colour id, the preview is not refreshed here.
            for (int i = 0; i < m_ColorToggles.Count; i++)
                if (m_ColorToggles[i].m_Id == m_SelectedColorId)
                {
                    SelectedColor = m_ColorToggles[i];
                    m_ColorToggles[i].m_Toggle.isOn = true;
                    break;
                }
        }

        private void SetupGuild(PlayerInfo playerInfo)
        {
            // Without a guild, both the guild name and the guild icon are hidden.
            if (playerInfo.Guild != null)
            {
                m_PlayerGuildName.ShowElement(true);
                m_GuildIcon.ShowElement(true);
                m_PlayerGuildName.text = playerInfo.Guild.GetGuildName();
                m_GuildIcon.sprite = GUIManager.GetGuildIcon(playerInfo.Guild.GetGuildId()).sprite;
            }
            else
            {
                m_PlayerGuildName.ShowElement(false);
                m_GuildIcon.ShowElement(false);
            }
            m_PlayerName.text = GUIManager.m_MyGameManager.m_MyPlayer.GetName();
        }

        private void SetupBadge(int badgeid, Transform parent)
        {
            // Takes a toggle from the pool. It registers the toggle in the list for parent under
            // badgeid, attaches it to the parent, joins it to the shared badge toggle group, and
            // sends its changes to SelectBadge.
            var badgeTypePrefab = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<BadgeToggle>(PrfUIUnsortBuffered.BadgeInfo);
            var badgeInfo = m_Badges.GetBadge(badgeid);
            badgeTypePrefab.m_Component.m_Image.sprite = BadgesDataBase.Instance.GetBadgeSprite(badgeInfo.GetBadgeId());
            m_BadgeToggles[parent][badgeid] = badgeTypePrefab.m_Component;

            badgeTypePrefab.m_GameObject.GetComponent<RectTransform>().SetParentAndReset(parent);
            badgeTypePrefab.m_Component.m_Toggle.group = m_BadegsToggleGroup;
            badgeTypePrefab.m_Component.OnBadgeToggleChangeAction = toggle => SelectBadge = toggle;
            badgeTypePrefab.m_Component.m_Id = badgeInfo.GetBadgeId();
            SetBadgeToDefault(badgeTypePrefab.m_Component);
        }

        /// <summary>
        /// The owned list holds the default badges plus the player's own badges. The ContainsKey
        /// check skips duplicates; for example, default ids 1 and 2 with player ids 2 and 5 give 1,
        /// 2 and 5.
        /// </summary>
        private void SetupYoursBadges()
        {
            var badges = m_Badges.GetBadges();
            for (int i = 0; i < badges.Count; i++)
            {
                if(badges[i].IsDefault())
                    SetupBadge(badges[i].GetBadgeId(), m_YoursBadges);
            }

            var myBadges = m_PlayerBadgesInfo.GetBadges();
            for (int i = 0; i < myBadges.Count; i++)
            {
                if(!m_BadgeToggles[m_YoursBadges].ContainsKey(myBadges[i]))
                    SetupBadge(myBadges[i], m_YoursBadges);
            }
        }

        private void SetupAchivenemtsBadges()
        {
            var badges = m_Badges.GetBadges();
            for (int i = 0; i < badges.Count; i++)
            {
                if (badges[i].HasAI())
                {
                    // A completed achievement makes its badge count as owned. An unfinished one
                    // places it in the achievement list, unless it is already owned.
                    if(GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(badges[i].GetAI()))
                    {
                        if (!m_BadgeToggles[m_YoursBadges].ContainsKey(badges[i].GetBadgeId()))
                            SetupBadge(badges[i].GetBadgeId(), m_YoursBadges);
                    }
                    else
                    {
                        if (!m_BadgeToggles[m_YoursBadges].ContainsKey(badges[i].GetBadgeId()))
                            SetupBadge(badges[i].GetBadgeId(), m_AchievementsBadges);
                    }
                }
            }
        }

        private void SetupShopBadges()
        {
            var badges = m_Badges.GetBadges();
            for (int i = 0; i < badges.Count; i++)
            {
                // The shop list gets only priced badges that are not default, not tied to an
                // achievement and not owned.
                if (!badges[i].HasAI() && !badges[i].IsDefault() &&
                    badges[i].HasPrice() && !m_BadgeToggles[m_YoursBadges].ContainsKey(badges[i].GetBadgeId()))
                {
                    SetupBadge(badges[i].GetBadgeId(), m_ShopBadges);
                }
            }
        }

        private void SetupColorToggles()
        {
            var colors = ShopParameters.GetBadgesColors();
            int i = 0;
            for (; i < colors.Count; i++)
            {
                // The first colour entry's id becomes the initial selection. Add throws if two
                // entries share an id.
                if (i == 0)
                    m_SelectedColorId = colors[i]["id"].AsInt;
                m_BadgesColors.Add(colors[i]["id"].AsInt, ((string)colors[i]["color"]).FromHex());
            }

            var dictsEnumerator = m_BadgesColors.GetEnumerator();
            i = 0;

            // Colours are dealt to the toggles in ascending id order. Colours beyond the toggle
            // count are ignored, but i keeps counting them.
            while(dictsEnumerator.MoveNext())
            {
                if(i < m_ColorToggles.Count)
                {
                    m_ColorToggles[i].m_Image.color = dictsEnumerator.Current.Value;
                    m_ColorToggles[i].m_Id = dictsEnumerator.Current.Key;
                    m_ColorToggles[i].OnBadgeToggleChangeAction = toggle => SelectedColor = toggle;
                }
                i++;
            }

            // Any leftover toggles are hidden. For example, 3 colours and 5 toggles hide toggles 3
            // and 4; 6 colours and 5 toggles leave i at 6, so nothing is hidden.
            for (; i < m_ColorToggles.Count; i++)
            {
                m_ColorToggles[i].gameObject.SetActive(false);
            }
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_bg_h");
            m_UnlockText.text = LocalizationManager.GetLocalization("win_ulock") + ":";
            m_CompleteText.text = LocalizationManager.GetLocalization("win_bg_qi") + ":";
            m_AchievementsBadgesText.text = LocalizationManager.GetLocalization("ma_Achievements") + ":";
            m_YoursBadgesText.text = LocalizationManager.GetLocalization("win_bg_yours") + ":";
            m_ShopBadgesText.text = LocalizationManager.GetLocalization("win_bg_s") + ":";
        }

        private void BuyBadge(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    // Runs only after the crystal confirmation. InstanceErrors.NONE means the buy
                    // request went out, so the wait indicator stays on until OnBuyBadgeClbck; any
                    // other result shows a localized error.
                    UnityAction callback = () =>
                    {
                        InstanceErrors error = GUIManager.m_MyGameManager.BuyBadge(m_SelectBadge.m_Id);
                        if (error == InstanceErrors.NONE)
                            GUIManager.m_Instance.SwitchWait(true, true);
                        else
                            GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error));
                    };
                    GUIManager.m_Instance.OpenUseCrystalsForBadge(m_Badges.GetBadge(m_SelectBadge.m_Id).GetPrice(), callback);
                }
            }, false);
        }
        
        private void SaveBadge()
        {
            // Only an owned badge is sent to SwitchBadge. Previewing a shop or achievement badge
            // and then leaving saves nothing.
            if (m_BadgeToggles[m_YoursBadges].ContainsKey(m_SelectBadgeId))
            {
                BadgeData data = new BadgeData(m_SelectBadgeId, m_SelectBorderId, m_SelectedColorId);
                GameManager.GetGameManager().SwitchBadge(data);
            }
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                    GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(WindowType.Planet, true, true);
            }, true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // SaveBadge must run before the lists are cleared, because it checks the owned list.
            SaveBadge();
            ClearDic(m_BadgeToggles[m_YoursBadges]);
            ClearDic(m_BadgeToggles[m_ShopBadges]);
            ClearDic(m_BadgeToggles[m_AchievementsBadges]);
        }

        protected void ClearDic(Dictionary<int, BadgeToggle> badgeToggles)
        {
            var enumerator = badgeToggles.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Each toggle's object goes back to the pool before the dictionary is emptied.
                PrefabsBuffer.LetPrefabGo(enumerator.Current.Value.gameObject, null, false);
            }
            badgeToggles.Clear();
        }
        protected override void Back()
        {
            base.Back();
            // When allowed, a parent window that is a scene window is reopened with its scene
            // behind a blur transition. Otherwise the previous window is reopened.
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    GUICanvasWindow win = m_Parent as GUICanvasWindow;
                    if (win != null)
                    {
                        var winType = GUICanvasWindow.GetBaseWType(win.m_WType);
                        if (GUIManager.isSceneWindow(winType))
                        {
                            UnityAction ProcessShow = () =>
                            {
                                GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene
                                    (true, win.m_WType);
                            };

                            GUIManager.m_Instance.m_WinWait.SwitchBlur(true, ProcessShow);
                        }
                        else
                        {
                            CloseAndOpenPrev(true);
                        }
                    }
                    else
                    {
                        CloseAndOpenPrev(true);
                    }
                }
            }, true);
        }
    }
}
