/*
 * Builds the achievements window list. It walks the initial achievement groups, keeps leaf
 * achievements that match the selected group, hero type and visibility rule, and advances each one
 * along its chain past levels already claimed. Each chain ends up as one AchievementGUIData row in
 * m_Elements. Rows are sorted by the current comparer and handed to a SmartScroll, which calls
 * back to fill each row by index and to subscribe to its claim clicks. Enabling the window, player
 * init, and completion or reward events rebuild or refresh the rows. Header clicks toggle a
 * sorter's direction and keep it for later rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace FENNOVO
{
    public class GUICanvasAchievements : GUICanvasFloat
    {
        /// <summary>
        /// One list row's data, taken from the displayed achievement and its chain root, with a
        /// default ordering used by CompareTo.
        /// </summary>
        public struct AchievementGUIData : IComparable<AchievementGUIData>
        {
            public int m_Id;
            public string m_Description;
            public string m_Title;
            public bool m_Complete;
            public bool m_Recieve;
            public int m_Scores;
            public int m_Crystals;

            public int m_Level;
            public int m_ClaimLevel;
            public int m_MaxLevel;
            
            public string m_Date;

            public int m_CurrentProgress;
            public int m_TargetProgress;

            /// <summary>
            /// achievement is the level to display (the first unclaimed one); currAchievement is
            /// the chain's starting achievement, used for the level and counts.
            /// </summary>
            public AchievementGUIData(AchievementGroup achievement, AchievementGroup currAchievement)
            {
                this.m_Id = achievement.m_AchId;
                
                var pa = achievement as AchievementProgressBase;

                this.m_Title = LocalizationManager.GetAchieveLocalization(achievement);
                this.m_Description = LocalizationManager.GetAchieveDescriptionLocalization(achievement);
                // The raw localized description is fetched first, then the achievement fills in
                // its own parameters.
                this.m_Description = achievement.InsertParametersInLocalization(m_Description);
                this.m_Complete = GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(m_Id);
                this.m_Recieve = GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsRewardReceived(m_Id);
                this.m_Scores = achievement.m_Scores;
                this.m_Crystals = achievement.m_Crystals;

                if (m_Complete)
                {
                    int accomplishedDay = GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.GetAccomlishedTime(m_Id);
                    var dt = ServerTime.GetDateFromDay(accomplishedDay);
                    // Only completed achievements get a date, built as day/month/year with no zero
                    // padding.
                    this.m_Date = "" + dt.Day + "/" + dt.Month + "/" + dt.Year;

                    // A completed progress achievement shows full progress, count of count.
                    if (pa != null)
                        this.m_CurrentProgress = this.m_TargetProgress = pa.m_Count;
                    else
                        this.m_CurrentProgress = this.m_TargetProgress = 0;
                }
                else
                {
                    if (pa != null)
                    {
                        this.m_CurrentProgress = pa.GetProgress(GUIManager.m_MyGameManager.m_LandLord);
                        this.m_TargetProgress = pa.m_Count;

                        // Live progress is kept within 0 to target; for example, progress 12
                        // against a count of 10 shows 10/10.
                        this.m_CurrentProgress = Mathf.Clamp(m_CurrentProgress, 0, m_TargetProgress);
                    }
                    else
                        this.m_TargetProgress = this.m_CurrentProgress = 0;

                    this.m_Date = string.Empty;
                }

                // The level comes from the star counts; if the chain start reports 5 stars and the
                // displayed achievement 3, the level is 5 - 3 + 1 = 3.
                this.m_Level = currAchievement.GetStarsCount() - achievement.GetStarsCount() + 1;

                this.m_ClaimLevel = 0;
                this.m_MaxLevel = 0;

                int fullLevel = GetAchievementMaxLevel(currAchievement);
                m_MaxLevel = fullLevel;

                int claimLevel = GetClaimLevel(currAchievement);
                // The claim level is capped at the chain length.
                m_ClaimLevel = claimLevel > m_MaxLevel ? m_MaxLevel : claimLevel;
            }

            /// <summary>
            /// Follows the first child at each step and counts the achievements that are completed
            /// but not yet claimed.
            /// </summary>
            public int GetClaimLevel(AchievementGroup group)
            {
                int total = 0;
                int result = 0;
                while (group != null)
                {
                    total++;
                    if (!GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsRewardReceived(group.m_AchId) &&
                    GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(group.m_AchId))
                        result++;

                    if (group.m_Children != null && group.m_Children.Count > 0)
                        group = AchievementManager.GetAchieveByID(group.m_Children[0]);
                    else
                        group = null;
                }

                return result;
            }

            /// <summary>
            /// Same walk as GetClaimLevel, counting every completed achievement whether claimed or
            /// not.
            /// </summary>
            public int GetCompleetLevel(AchievementGroup group)
            {
                int total = 0;
                int result = 0;
                while (group != null)
                {
                    total++;
                    if (GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(group.m_AchId))
                        result++;

                    if (group.m_Children != null && group.m_Children.Count > 0)
                        group = AchievementManager.GetAchieveByID(group.m_Children[0]);
                    else
                        group = null;
                }

                return result;
            }

            /// <summary>
            /// Counts the nodes along the last-child path, so a chain start with no children gives
            /// 1 and start to a to b gives 3.
            /// </summary>
            public int GetAchievementMaxLevel(AchievementGroup group)
            {
                int total = 0;
                while (group != null)
                {
                    total++;
                    if (group.m_Children != null && group.m_Children.Count > 0)
                        group = AchievementManager.GetAchieveByID(group.m_Children[group.m_Children.Count - 1]);
                    else
                        group = null;
                }

                return total;
            }

            /// <summary>
            /// Claimed rows sort after unclaimed ones and completed before incomplete. Then higher
            /// current progress, then higher target come first, and ascending id breaks ties.
            /// </summary>
            public int CompareTo(AchievementGUIData other)
            {
                if (other.m_Recieve != m_Recieve)
                    return m_Recieve ? 1 : -1;

                if (other.m_Complete != m_Complete)
                    return m_Complete ? -1 : 1;

                if (m_CurrentProgress != other.m_CurrentProgress)
                    return other.m_CurrentProgress - m_CurrentProgress;

                if (m_TargetProgress != other.m_TargetProgress)
                    return other.m_TargetProgress - m_TargetProgress;

                return m_Id.CompareTo(other.m_Id);
            }

            public override string ToString()
            {
                return string.Format(
                        "AchievementGUIData(id={0} title=\"{1}\" desc=\"{2}\" complete={3} recieve={4} scores={5} crystalls={6} level={7} maxLevel={12} claimlevel={11} date=\"{8}\" progress={9}/{10})",
                        m_Id, m_Title, m_Description, m_Complete, m_Recieve, m_Scores, m_Crystals, m_Level, m_Date, m_CurrentProgress, m_TargetProgress, m_ClaimLevel, m_MaxLevel);
            }
        }

        public Text m_Scores;
        public SmartScroll m_Scroll;

        [Header("Headers")]
        public TextButton m_DescriptionHeader;
        public TextButton m_RankHeader;
        public TextButton m_AwardHeader;

        [Header("Filter")]
        public HeroScroll m_Filters;
        public ToggleGroup m_FilterGroup;
        public AchievementGroup.Group m_DefaultGroup;

        [Header("Title")]
        public Text m_CurrentFilterTitle;
        public Text m_Completion;

        [Header("Icons")]
        public Sprite[] m_CommonIcons;

        [Header("Reward animation")]
        public Vector2 m_RewardScreenPos = new Vector2(0.46f, 0.93f);
        public float m_RewardScale = 0.5f;


        /// <summary>
        /// Levels per row, used as the completion denominator.
        /// </summary>
        public const int MAX_LEVEL = 5;

        private PlayerAchievements m_PlayerAchievements;

        /// <summary>
        /// One row per achievement chain; a row's list index is the scroll element index used in
        /// OnSetupElement.
        /// </summary>
        private List<AchievementGUIData> m_Elements = new List<AchievementGUIData>();
        private List<AchievementGroup> m_AchievementGroups = new List<AchievementGroup>();

        private AchievementGroup.Group m_SelectedGroup;
        private HeroType m_SelectedHeroType;


        private readonly DescriptionSorter m_DescriptionSorter = new DescriptionSorter();
        private readonly RankSorter m_RankSorter = new RankSorter();
        private readonly AwardSorter m_AwardSorter = new AwardSorter();
        /// <summary>
        /// Used by ClearAndUpdateGroups; a header click replaces it with that header's sorter.
        /// </summary>
        private IComparer<AchievementGUIData> m_CurrentComparer = new DefaultSorter();

        /// <summary>
        /// Player achievements must be fetched before InitAchieveGroups, because the rebuild it
        /// triggers reads m_PlayerAchievements; the scroll and header hooks come after the data.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.m_WType = GUICanvasWindow.WindowType.Achievements;

            m_SelectedGroup = m_DefaultGroup;
            // Leaf achievements are kept only when their hero type equals this value, so at start
            // only those whose hero type is Count are listed.
            m_SelectedHeroType = HeroType.Count;

            InitCallbacks();
            GetPlayerAchievements();
            InitAchieveGroups();
            SetScrores();
            InitScroll();
            InitHeader();
        }

        public override void Localize()
        {
            base.Localize();

            m_DescriptionHeader.SetText(LocalizationManager.GetLocalization("win_desc"));
            m_RankHeader.SetText(LocalizationManager.GetLocalization("win_rank"));
            m_AwardHeader.SetText(LocalizationManager.GetLocalization("win_reward"));
        }

        private void InitCallbacks()
        {
            GUIEventManager.m_OnPlayerInitClbck += PlayerInit;

            m_BtnBack.onClick.AddListener(Back);
            m_BtnExit.onClick.AddListener(OnBtnExit);

            GUIEventManager.AddAchieveCompleteListener(AchieveCompleted);
            GUIEventManager.AddRewardReceiveListener(RewardReceived);
        }

        private void OnChangeFilter(AchievementGroup.Group newGroup, HeroType hero)
        {
            // No rebuild happens when the filter did not change.
            if (newGroup == m_SelectedGroup && hero == m_SelectedHeroType)
                return;

            this.m_SelectedGroup = newGroup;
            this.m_SelectedHeroType = hero;

            ClearAndUpdateGroups();
            UpdateList();
        }

        private void AchieveCompleted(int id, RequestStatus status)
        {
            // Events are ignored while the planet GUI cannot be updated or when the id is
            // negative.
            if (GUIManager.CanUpdateMyPlanetGUI() == false || id < 0)
                return;

            if (status == RequestStatus.Success)
            {
                // Rows are refreshed in place by id without clearing or re-sorting, so the order
                // stays stable after a completion.
                UpdateGroups();
                UpdateList();
            }
        }

        private void RewardReceived(int id, RequestStatus status)
        {
            if (GUIManager.CanUpdateMyPlanetGUI() == false || id < 0)
                return;
            
            if (status == RequestStatus.Success)
            {
                UpdateGroups();
                UpdateList();
                SetScrores();

                // Plays the crystal resource animation at the configured screen position and
                // scale.
                GUI3DWorld.CreateResourceAnimation(PriceType.Crystals, m_RewardScreenPos, m_RewardScale);
            }
        }

        private void InitHeader()
        {
            m_DescriptionHeader.m_OnBtnClickClbck += OnSortByDescription;
            m_RankHeader.m_OnBtnClickClbck += OnSortByRank;
            m_AwardHeader.m_OnBtnClickClbck += OnSortByAward;
        }

        private void OnSortByAward(ComplexButton arg0)
        {
            // Each sorter starts ascending, so the first click flips it. Rank and award compare in
            // descending order on their own, so the first click lists the lowest first and the
            // next click the highest first. Description compares A to Z, so its first click gives
            // Z to A.
            m_AwardSorter.ReverseOrder();

            m_Elements.Sort(m_AwardSorter);
            UpdateList();

            // Stored so later full rebuilds reuse this sorter in its current direction.
            m_CurrentComparer = m_AwardSorter;
        }

        private void OnSortByRank(ComplexButton arg0)
        {
            m_RankSorter.ReverseOrder();

            m_Elements.Sort(m_RankSorter);
            UpdateList();

            m_CurrentComparer = m_RankSorter;
        }

        private void OnSortByDescription(ComplexButton arg0)
        {
            m_DescriptionSorter.ReverseOrder();

            m_Elements.Sort(m_DescriptionSorter);
            UpdateList();

            m_CurrentComparer = m_DescriptionSorter;
        }

        private void InitScroll()
        {
            m_Scroll.m_OnInitClbck += OnScrollInit;
            m_Scroll.m_OnElementChangeClbck += OnScrollElementChange;
            m_Scroll.m_OnSetupSubscriptionClbck += OnScrolElementSubscription;
        }

        /// <summary>
        /// Rebuilds the scroll for the current row count while keeping the vertical scroll position
        /// it had before Setup.
        /// </summary>
        private void UpdateList()
        {
            ScrollRect scrollRect = m_Scroll.m_ScrollRect;
            float normalizedPos = 0.0f;
            if (scrollRect != null)
            {
                normalizedPos = scrollRect.verticalNormalizedPosition;
            }

            m_Scroll.Setup(m_Elements.Count, PrefabUnsorted.AchievementInfo, false);

            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = normalizedPos;
            }
        }

        private void OnScrolElementSubscription(GameObject go)
        {
            var info = go.GetComponent<AchievementInfo>();
            if (info != null)
            {
                // Each created scroll element forwards its claim clicks here.
                info.m_OnClaim += OnClaim;
            }
        }

        private void OnClaim(int id)
        {
            // Claiming an incomplete achievement only shows a message. For a complete one, the
            // list and score refresh happen in RewardReceived when a successful reward event
            // arrives.
            if (GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(id) == false)
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_ach_nget"), GUICanvasMessage.Kind.Normal);
                return;
            }

            GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.ClaimReward(id);
        }

        private void OnScrollElementChange(GameObject go, int index)
        {
            if (go == null || index < 0)
            {
                Debug.LogError(
                    "Can't change scroll element: GO is null or index is less than zero", gameObject
                );
                return;
            }

            var entry = go.GetComponent<AchievementInfo>();
            if (entry != null)
            {
                // The scroll index is used directly as the m_Elements index.
                OnSetupElement(entry, index);
            }
        }

        private void OnScrollInit()
        {
            m_Scroll.TryInit(GetCanParentScale(), 0, 0);
            // Populates the list once the scroll is ready.
            UpdateList();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Every enable does a full clear, rebuild, sort and redraw, and refreshes the score.
            ClearAndUpdateGroups();
            UpdateList();
            SetScrores();
        }

        protected override bool PlayerInit(GamePlayer player, bool afterCreation)
        {
            if (!base.PlayerInit(player, afterCreation) || GUIManager.CanUpdateMyPlanetGUI() == false)
                return false;

            // Clearing also redraws an empty list before the achievements reference and groups are
            // reloaded.
            ClearGroups();
            GetPlayerAchievements();
            InitAchieveGroups();

            return true;
        }


        private void GetPlayerAchievements()
        {
            m_PlayerAchievements = GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements;
        }

        private void InitAchieveGroups()
        {
            AchievementGroup group = null;
            m_AchievementGroups.Clear();

            // Initial ids that AchievementManager cannot resolve are skipped.
            for (int i = 0; i < AchievementManager.m_InitialAchievements.Count; ++i)
            {
                group = AchievementManager.GetAchieveByID(AchievementManager.m_InitialAchievements[i]);
                if (group == null)
                    continue;

                m_AchievementGroups.Add(group);
            }

            if (m_AchievementGroups != null && m_AchievementGroups.Count > 0)
            {
                ClearAndUpdateGroups();
            }
        }

        private void SetScrores()
        {
            if (m_PlayerAchievements != null)
            {
                m_Scores.text = m_PlayerAchievements.GetTotalScores().ToString();
            }
        }

        private void ClearAndUpdateGroups()
        {
            m_Elements.Clear();
            UpdateGroups();
            m_Elements.Sort(m_CurrentComparer);
        }

        private void UpdateGroups()
        {
            UpdateElements();
            UpdateFilter();
        }

        private void UpdateFilter()
        {
            m_CurrentFilterTitle.text = GetTitleForGroup(m_SelectedGroup, m_SelectedHeroType);
            // The denominator assumes MAX_LEVEL levels per row, so 4 rows show x/20.
            m_Completion.text = string.Format("({0}/{1})", CalculateAllCompletedAchievements(), m_Elements.Count * MAX_LEVEL);
        }

        private int CalculateAllCompletedAchievements()
        {
            int result = 0;
            foreach (var achievementData in m_Elements)
            {
                // A row counts its level, minus one unless that level is both complete and
                // claimed. Level 3 complete but unclaimed counts 2; level 3 complete and claimed
                // counts 3.
                var completed = achievementData.m_Level - (achievementData.m_Complete && achievementData.m_Recieve ? 0 : 1);
                result += completed;
            }

            return result;
        }

        private void UpdateElements()
        {
            foreach (var group in m_AchievementGroups)
            {
                int complete = 0;
                int target = 0;
                int rate = 0;
                m_PlayerAchievements.GetAchievementsForGroup(group.m_AchId, out complete, out target, out rate);

                InitAchievementsInfo(group);
            }
        }

        /// <summary>
        /// Recurses into children that are groups. Leaf achievements are filtered by selected
        /// group, hero type, and whether they are shown only once complete. Each survivor is then
        /// advanced to its next unclaimed level and stored.
        /// </summary>
        private void InitAchievementsInfo(AchievementGroup group)
        {
            if (group.m_Children != null)
            {
                for (int i = 0; i < group.m_Children.Count; ++i)
                {
                    var achieve = AchievementManager.GetAchieveByID(group.m_Children[i]);
                    if (achieve == null)
                        continue;

                    if (achieve.IsItGroup())
                    {
                        InitAchievementsInfo(achieve);
                    }
                    else
                    {
                        if (achieve.m_Group != m_SelectedGroup)
                            continue;

                        if (achieve.m_HeroType != m_SelectedHeroType)
                            continue;

                        if (achieve.ShowOnlyIfComplete() && !GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(achieve.m_AchId))
                            continue;

                        AchievementGroup lastAchieve = null;
                        // lastAchieve receives the last level already claimed, if any, and serves
                        // as the id of the row that may need replacing.
                        var classicAchieve = GetNextLevelAchieve(achieve, ref lastAchieve);
                        var container = new AchievementGUIData(classicAchieve, achieve);
                        AddOrReplaceAchievement(container, lastAchieve);
                    }
                }
            }
        }

        /// <summary>
        /// The row is keyed by the last claimed level when one exists, otherwise by the displayed
        /// achievement's own id.
        /// </summary>
        private void AddOrReplaceAchievement(AchievementGUIData achievementData, AchievementGroup last)
        {
            if (last == null)
            {
                AddOrReplaceAchievementById(achievementData.m_Id, achievementData);
            }
            else
            {
                AddOrReplaceAchievementById(last.m_AchId, achievementData);
            }
        }

        /// <summary>
        /// First a row already showing the same id is replaced; otherwise the row holding the given
        /// id is replaced; otherwise the row is appended. For example, after level 10 is claimed
        /// and 11 is displayed with last = 10, no row holds 11, so the row for 10 becomes 11.
        /// </summary>
        private void AddOrReplaceAchievementById(int id, AchievementGUIData achievementData)
        {
            int containerIndex = FindAchievement(achievementData.m_Id);
            if (containerIndex >= 0)
            {
                m_Elements[containerIndex] = achievementData;
                return;
            }

            int idIndex = FindAchievement(id);
            if (idIndex < 0)
            {
                m_Elements.Add(achievementData);
            }
            else
            {
                m_Elements[idIndex] = achievementData;
            }
        }

        private int FindAchievement(int id)
        {
            for (int n = 0; n < m_Elements.Count; ++n)
            {
                if (m_Elements[n].m_Id == id)
                    return n;
            }

            return -1;
        }

        /// <summary>
        /// Recursively descends the first-child chain while the current level is completed and
        /// claimed, recording each such level in last. It returns the first unclaimed or incomplete
        /// level, or the final claimed level when the chain ends. With no player achievements, it
        /// returns group and leaves last unchanged.
        /// </summary>
        public static AchievementGroup GetNextLevelAchieve(AchievementGroup group, ref AchievementGroup last)
        {
            var playerAchievements = GUIManager.m_MyGameManager.m_LandLord.PlayerAchievements;

            if (playerAchievements != null && playerAchievements.IsAchievementComplete(group.m_AchId) && playerAchievements.IsRewardReceived(group.m_AchId))
            {
                last = group;
                if (group.m_Children != null && group.m_Children.Count > 0)
                {
                    var inner = AchievementManager.GetAchieveByID(group.m_Children[0]);
                    if (inner != null)
                        return GetNextLevelAchieve(inner, ref last);
                }
            }

            return group;
        }

        private void ClearGroups()
        {
            m_AchievementGroups.Clear();
            m_Elements.Clear();
            UpdateList();
        }

        private void OnSetupElement(AchievementInfo entry, int index)
        {
            entry.Setup(m_Elements[index]);
        }

        private string GetTitleForGroup(AchievementGroup.Group group, HeroType hero)
        {
            // Only Common and Hero have titles; any other group gets the placeholder string.
            switch (group)
            {
                case AchievementGroup.Group.Common:
                    return LocalizationManager.GetLocalization("w_ac_gcm");
                case AchievementGroup.Group.Hero:
                    return LocalizationManager.GetHeroAchievementLocal(hero);
            }

            return "<We can't see this text>";
        }

        protected override void Back()
        {
            // Runs after the base Back. When the parent window's base type is a scene window, it
            // blurs first and then switches back to that window with its scene; otherwise it
            // closes this window and opens the previous one.
            base.Back();

            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow)
                {
                    if (allow)
                    {
                        GUICanvasWindow win = m_Parent as GUICanvasWindow;
                        if (win != null)
                        {
                            GUICanvasWindow.WindowType wtype = GUICanvasWindow.GetBaseWType(win.m_WType);
                            if (GUIManager.isSceneWindow(wtype))
                            {
                                UnityEngine.Events.UnityAction act = delegate ()
                                {
                                    GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(true, win.m_WType, false, false, true, true);
                                };

                                GUIManager.m_Instance.m_WinWait.SwitchBlur(true, act);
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
                }, true
            );
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow)
                {
                    if (allow)
                    {
                        // After confirmation, closes this window and opens the Planet window.
                        GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(GUICanvasWindow.WindowType.Planet, true, true);
                    }
                }, true
            );
        }


        /// <summary>
        /// Base comparer with a direction flag that starts ascending; Compare negates DoCompare's
        /// result when the direction is flipped.
        /// </summary>
        private abstract class Sorter<T> : IComparer<T>
        {
            private bool m_Ascending = true;

            protected Sorter()
            {
            }

            public void ReverseOrder()
            {
                m_Ascending = !m_Ascending;
            }

            public int Compare(T x, T y)
            {
                int compare = DoCompare(x, y);
                return m_Ascending ? compare : -compare;
            }

            protected abstract int DoCompare(T x, T y);
        }

        /// <summary>
        /// Sorts by a single rating, highest first. Claimable rows get +1e9, fully claimed rows at
        /// max level get -1e9, and the rest get level × 1e6, with the id added in every case. A
        /// claimable id 3 rates 1000000003 and sorts above an in-progress id 5 at level 2, which
        /// rates 2000005.
        /// </summary>
        private sealed class DefaultSorter : Sorter<AchievementGUIData>
        {           
            private const int BIG_RATING_SHIFT = 1000000000;
            private const int LEVEL_RATING_SHIFT = 1000000;

            public DefaultSorter()
            {
            }

            protected override int DoCompare(AchievementGUIData x, AchievementGUIData y)
            {
                return CalculateRating(y) - CalculateRating(x);
            }

            private int CalculateRating(AchievementGUIData data)
            {
                int result = data.m_Id;

                if (data.m_Complete && !data.m_Recieve)
                {
                    result += BIG_RATING_SHIFT;
                }
                else if (data.m_Complete && data.m_Recieve && data.m_Level == data.m_MaxLevel)
                {
                    result -= BIG_RATING_SHIFT;
                }
                else
                {
                    result += data.m_Level * LEVEL_RATING_SHIFT;
                }

                return result;
            }
        }


        private sealed class DescriptionSorter : Sorter<AchievementGUIData>
        {
            public DescriptionSorter()
            {
            }

            protected override int DoCompare(AchievementGUIData x, AchievementGUIData y)
            {
                return string.Compare(x.m_Title, y.m_Title);
            }
        }


        private sealed class RankSorter : Sorter<AchievementGUIData>
        {
            public RankSorter()
            {
            }

            private int GetClaimedRank(AchievementGUIData data)
            {
                // The rank is the level, minus one unless the displayed level is complete.
                return data.m_Level - (data.m_Complete ? 0 : 1);
            }

            protected override int DoCompare(AchievementGUIData x, AchievementGUIData y)
            {
                return GetClaimedRank(y) - GetClaimedRank(x);
            }
        }


        private sealed class AwardSorter : Sorter<AchievementGUIData>
        {
            public AwardSorter()
            {
            }

            private int GetAwardOrder(AchievementGUIData data)
            {
                // The award is scores plus crystals.
                return data.m_Scores + data.m_Crystals;
            }

            protected override int DoCompare(AchievementGUIData x, AchievementGUIData y)
            {
                return GetAwardOrder(y) - GetAwardOrder(x);
            }
        }
    }
}
