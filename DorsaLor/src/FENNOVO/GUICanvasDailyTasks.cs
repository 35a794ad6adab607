/*
 * Drives the full-screen daily tasks window. Each ScrollQuestInfo slot shows the player's scroll
 * task for one group, and one selected slot fills the task list, the reward panel and the buy
 * panel. SetupQuests runs on enable and on the scroll-task refresh event. It matches the player's
 * scroll tasks to slots by group, picks a selection, may request a task update and then applies
 * tutorial guidance. The selected slot is kept in m_ScrollQuestInfo, which the buy, info and
 * helper checks read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DorsaLor.Quests.Info.ScrollTask;
using DorsaLor.Quests.PlayerTasks;
using DorsaLor.Quests.Tasks;

namespace FENNOVO
{
    public class GUICanvasDailyTasks : GUICanvasFullScreen
    {


        #region INSPECTOR

        /// <summary>
        /// Close button; the tutorial code uses its m_RTransform as an arrow target or adds it to
        /// the tutorial blocker.
        /// </summary>
        [SerializeField] public CommonButton m_BtnEscape            = null;
        public Text       m_Title                                   = null;
        public Text       m_TasksTitle                              = null;
        public Text       m_RewardTitle                             = null;
        public Text       m_RewardChestName                         = null;
        public Text       m_RewardContains                          = null;
        /// <summary>
        /// Shows the selected chest's coin range as "from-to"; SetRewardInfo hides it when the
        /// upper bound is not above zero.
        /// </summary>
        public Text       m_RewardIxvotraC                             = null;
        public Text       m_RewardCommon                            = null;
        public Text       m_RewardRare                              = null;
        public Text       m_RewardRareText                          = null;
        public Text       m_ChanceToGetText                         = null;
        /// <summary>
        /// Container for the rare scroll count, shown only when the rounded rare count is non-zero.
        /// </summary>
        public GameObject m_RewardRarePanel                         = null;

        public Text m_FreeChestText = null;
        public CommonButton  m_RewardInfo       = null;

        [Header("Buy Panel")]
        public RectTransform m_BuyPanel      = null;
        public CashButton    m_BuyButton     = null;
        public Text          m_BuyText       = null;



        /// <summary>
        /// One slot per task group; SetupQuests matches quests to slots by m_Group, so a quest
        /// whose group has no slot is not shown.
        /// </summary>
        public ScrollQuestInfo[] m_ScrollQuestInfos         = null;
        /// <summary>
        /// Rows of the task list; SetTaskInfo uses row 0 for single messages, or as many rows as
        /// both this array and the quest's task list allow.
        /// </summary>
        public ScrollQuestTaskInfo[] m_ScrollQuestTaskInfos = null;

        /// <summary>
        /// Last list of scroll tasks read from the player in SetupQuests.
        /// </summary>
        List<ScrollQuestBase> m_ScrollQuestBases            = null;

        #endregion

        /// <summary>
        /// Localized texts filled by Localize and written into row 0 by SetTaskInfo for the free
        /// chest, a quest whose reward is taken and a suspended quest.
        /// </summary>
        private string m_FreeChestTaskText;
        private string m_TaskNotReady;
        private string m_PleaseComplete;

        /// <summary>
        /// Currently selected slot, set by OnChestClick; IsFree, CanChangeTaskToday, the buy
        /// handlers and the info button all read it, so they depend on a selection having been
        /// made.
        /// </summary>
        private ScrollQuestInfo m_ScrollQuestInfo;
        private string m_ChangeTask;
        
        /// <summary>
        /// Hooks SetupQuests to the scroll-task refresh event and connects the buy button, the
        /// reward info button and each slot's chest click.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_WType = WindowType.DailyTasks;
            GUIEventManager.m_OnScrollTasksRefreshedClbck += SetupQuests;
            this.m_BuyButton.m_OnBtnClickClbck += this.OnBuyButton;
            this.m_RewardInfo.m_OnBtnClickClbck += this.OnInfoButton;
            for (int i = 0; i < this.m_ScrollQuestInfos.Length; i++)
            {
                this.m_ScrollQuestInfos[i].OnChestClickAction += this.OnChestClick;
            }
        }

        /// <summary>
        /// Rebuilds the window each time it becomes active, so it shows the player's current
        /// quests.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            SetupQuests();
        }


        /// <summary>
        /// Requests a scroll-task update when a quest has its reward taken and its timer has run
        /// out (TimeLeft &lt;= 0); it returns at the first such quest, so only one request is sent
        /// even if several have expired.
        /// </summary>
        private void CheckTimeLeft()
        {
            List<DorsaLor.Quests.Info.ScrollTask.ScrollQuestBase> scrollQuestBases = GUIManager.m_MyGameManager.GetPlayerInfo(null).PlayerQuests.GetScrollTasks();
            for (int i = 0; i < scrollQuestBases.Count; i++)
            {
                if (scrollQuestBases[i].Status == QuestStatus.RewardTaken && scrollQuestBases[i].TimeLeft <= 0)
                {
                    GUIManager.m_MyGameManager.m_RequestManager.UpdateScrollTasks(GUIManager.m_MyGameManager.m_LandLord.CurChar, null);
                    return;
                }
            }
        }

        public override void Localize()
        {
            m_Title.text = LocalizationManager.GetLocalization("win_dt_title");
            m_TasksTitle.text = LocalizationManager.GetLocalization("win_dt_tasks") + ":";
            m_RewardTitle.text = LocalizationManager.GetLocalization("win_dt_rewards");
            m_RewardContains.text = LocalizationManager.GetLocalization("win_dt_con");
            m_RewardRareText.text = LocalizationManager.GetLocalization("win_dt_r");
            m_FreeChestText.text = LocalizationManager.GetLocalization("win_dt_fc");
            m_FreeChestTaskText = LocalizationManager.GetLocalization("win_dt_fct");
            m_ChanceToGetText.text= LocalizationManager.GetLocalization("win_bc_ch");
            // Lowercases only the first character of the localized text, for example "Chance"
            // becomes "chance"; the rest is left as it was.
            m_ChanceToGetText.text = char.ToLowerInvariant(m_ChanceToGetText.text[0]) + m_ChanceToGetText.text.Substring(1);
            m_TaskNotReady = LocalizationManager.GetLocalization("win_dt_nr");
            m_PleaseComplete = LocalizationManager.GetLocalization("win_dt_plscom");
            m_ChangeTask = LocalizationManager.GetLocalization("win_dt_chg");

            for (int i = 0; i < this.m_ScrollQuestInfos.Length; i++)
            {
                this.m_ScrollQuestInfos[i].Localize();
            }
        }

        /// <summary>
        /// Forwards the frame time to each slot so every slot updates itself with it.
        /// </summary>
        public override void UpdateObject(float time)
        {
            for (int i = 0; i < this.m_ScrollQuestInfos.Length; i++)
            {
                this.m_ScrollQuestInfos[i].UpdateObject(time);
            }
        }

        /// <summary>
        /// Returns at once while the window is hidden; both OnEnable and the refresh event come
        /// through here.
        /// </summary>
        void SetupQuests()
        {
            if (Hidden)
                return;

            // Called with false here and with true in OnBuyButton after a successful reset or
            // speed-up, so rebuilding the window ends that wait.
            GUIManager.m_Instance.SwitchWait(false, true);
            m_ScrollQuestBases = GUIManager.m_MyGameManager.GetPlayerInfo(null).PlayerQuests.GetScrollTasks();
            
            // Each quest goes to the first slot whose m_Group equals the quest's group; the break
            // keeps one quest from filling a second slot of the same group.
            for (int i = 0; i < m_ScrollQuestBases.Count; i++)
            {
                for (int j = 0; j < m_ScrollQuestInfos.Length; j++)
                {
                    ScrollTaskCommonInfo tInfo = (ScrollTaskCommonInfo)m_ScrollQuestBases[i].QuestInfo;
                    if (tInfo.Group.Group == this.m_ScrollQuestInfos[j].m_Group)
                    {
                        m_ScrollQuestInfos[j].SetupScrollQuestInfo(m_ScrollQuestBases[i]);
                        break;
                    }
                }
            }

			// Selection runs after all slots are filled because SetAutoSelect reads each slot's
			// ScrollQuestBase status.
			SetAutoSelect();
            CheckTimeLeft();
            GuideTutorial();
        }

        /// <summary>
        /// Picks the slot to select in priority order: the first slot whose quest is Complete, else
        /// the first Incomplete one, else the SmallFree slot, else slot 0. For example, with slot
        /// statuses Incomplete then Complete, the second slot wins.
        /// </summary>
        void SetAutoSelect()
        {
            for (int j = 0; j < m_ScrollQuestInfos.Length; j++)
            {
                if (m_ScrollQuestInfos[j].ScrollQuestBase.Status == QuestStatus.Complete)
                {
                    OnChestClick(m_ScrollQuestInfos[j]);
                    return;
                }
            }

            for (int j = 0; j < m_ScrollQuestInfos.Length; j++)
            {
                if (m_ScrollQuestInfos[j].ScrollQuestBase.Status == QuestStatus.Incomplete)
                {
                    OnChestClick(m_ScrollQuestInfos[j]);
                    return;
                }
            }

            for (int j = 0; j < m_ScrollQuestInfos.Length; j++)
            {
                if (m_ScrollQuestInfos[j].m_Group == ScrollTaskGroup.SmallFree)
                {
                    OnChestClick(m_ScrollQuestInfos[j]);
                    return;
                }
            }
            // Fallback when no slot matched; it needs at least one slot in the array.
            OnChestClick(m_ScrollQuestInfos[0]);
        }

        /// <summary>
        /// Marks only the given slot as selected, stores it and then refreshes the task list, the
        /// buy panel and the reward panel.
        /// </summary>
        void OnChestClick(ScrollQuestInfo info)
        {
            for (int i = 0; i < m_ScrollQuestInfos.Length; i++)
            {
                m_ScrollQuestInfos[i].SetSelect(m_ScrollQuestInfos[i] == info);
            }

            // Must be stored before SetButtonsInfo, because its IsFree and CanChangeTaskToday
            // checks read this field rather than the argument.
            m_ScrollQuestInfo = info;

            SetTaskInfo(info);
            SetButtonsInfo(info);
            SetRewardInfo(info);
        }

        /// <summary>
        /// Sets the buy panel from the selected quest's status; a status with no case here leaves
        /// the panel as it was.
        /// </summary>
        void SetButtonsInfo(ScrollQuestInfo info)
        {
            switch (info.ScrollQuestBase.Status)
            {
                case QuestStatus.Incomplete:
                // No task change is offered for the free chest, during the tutorial, or once
                // today's resets reach the daily maximum.
                if (this.IsFree() || this.IsTutorial() || !this.CanChangeTaskToday())
                {
                    m_BuyPanel.ShowElement(false);
                }
                else
                {
                    this.m_BuyText.text = this.m_ChangeTask;

                    // Shows the price of the next reset: with TodayResets at 1, the price for
                    // reset number 2 is shown.
                    Price price = CommonParameters.GetQuestsInfo().GetTasksInfo().GetPriceForReset(this.m_ScrollQuestInfo.ScrollQuestBase.TodayResets + 1);
                    this.m_BuyButton.SetInfo(price);
                    m_BuyPanel.ShowElement(true);
                }
                break;

                case QuestStatus.Suspend:
                    m_BuyPanel.ShowElement(false);
                    break;

                case QuestStatus.Complete:
                    m_BuyPanel.ShowElement(false);
                    break;

                case QuestStatus.RewardTaken:
                    // While the chest timer runs, a speed-up is offered, except for the free chest
                    // and during the tutorial.
                    if (this.IsFree() || this.IsTutorial())
                    {
                        m_BuyPanel.ShowElement(false);
                }
                    else
                    {
                        this.m_BuyText.text = LocalizationManager.c_SpeedUp;

                        // The speed-up cost is in crystals and is derived from the remaining time.
                        Price price = new Price(PriceType.Crystals, CommonParameters.GetPriceForTime(this.m_ScrollQuestInfo.ScrollQuestBase.TimeLeft));
                        this.m_BuyButton.SetInfo(price);
                        m_BuyPanel.ShowElement(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Tests the selected slot, not a slot passed in.
        /// </summary>
        bool IsFree()
        {
            return this.m_ScrollQuestInfo.m_Group == ScrollTaskGroup.SmallFree;
        }

        bool IsTutorial()
        {
            return GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsTutorial();
        }

        /// <summary>
        /// True while today's resets are below the daily limit; with a limit of 3, TodayResets 2
        /// allows one more and 3 allows none.
        /// </summary>
        bool CanChangeTaskToday()
        {
            return this.m_ScrollQuestInfo.ScrollQuestBase.TodayResets < CommonParameters.GetQuestsInfo().GetTasksInfo().GetMaxResetsPerDayPerTask();
        }

        /// <summary>
        /// After ButtonClick allows it, opens the chest purchase window for the selected slot's
        /// task info.
        /// </summary>
        void OnInfoButton(ComplexButton complexButton)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    ScrollTaskCommonInfo tInfo = (ScrollTaskCommonInfo)m_ScrollQuestInfo.ScrollQuestBase.QuestInfo;
                    GUIManager.m_Instance.OpenBuyChest(tInfo);
                }
            }, true);
        }

        /// <summary>
        /// Acts on the selected quest's status; only Incomplete (change the task) and RewardTaken
        /// (speed up) do anything.
        /// </summary>
        void OnBuyButton(ComplexButton complexButton)
        {
            switch (m_ScrollQuestInfo.ScrollQuestBase.Status)
            {
                case QuestStatus.Incomplete:
                    GUIManager.m_Instance.ButtonClick((bool allow) =>
                    {
                        if (allow)
                        {
                            // The price is computed again at click time from the current
                            // TodayResets, the same formula SetButtonsInfo uses for the shown
                            // price.
                            Price price = CommonParameters.GetQuestsInfo().GetTasksInfo().GetPriceForReset(this.m_ScrollQuestInfo.ScrollQuestBase.TodayResets + 1);

                            UnityEngine.Events.UnityAction action = () =>
                            {
                                // Resets the task of the selected group; on OK the window enters
                                // the wait state, otherwise the localized error is shown as a
                                // message.
                                InstanceErrors error = GUIManager.m_MyGameManager.m_LandLord.PlayerQuests.ResetTask(this.m_ScrollQuestInfo.m_Group);
                                if (error == InstanceErrors.OK)
                                {
                                    GUIManager.m_Instance.SwitchWait(true, true);
                }
                                else
                                {
                                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                                }
                            };

                            // Crystal prices go through a confirmation window that runs the
                            // action; any other price type resets at once.
                            if (price.m_Type == PriceType.Crystals)
                                GUIManager.m_Instance.OpenUseCrystalsForAnything(price, action, LocalizationManager.GetLocalization("w_st_chg"), LocalizationManager.GetLocalization("win_dt_change"), false);
                            else
                                action();

                        }
                    }, false);
                    break;

                case QuestStatus.RewardTaken:
                    GUIManager.m_Instance.ButtonClick((bool allow) =>
                    {

                        if (allow)
                        {

                            UnityEngine.Events.UnityAction onSuccess = () =>
                            {
                                // Speeds the quest up by its quest id, with the same OK and error
                                // handling as the reset action.
                                InstanceErrors error = GUIManager.m_MyGameManager.m_LandLord.PlayerQuests.SpeedUpScrollTask(
                                    m_ScrollQuestInfo.ScrollQuestBase.QuestInfo.QuestId
                                    );
                                if (error == InstanceErrors.OK)
                                {
                                    GUIManager.m_Instance.SwitchWait(true, true);
                }
                                else
                                {
                                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                                }
                            };


                            // The confirmation window gets the crystal cost for the remaining time
                            // and runs onSuccess.
                            GUIManager.m_Instance.OpenUseCrystalsForChestSpeedUp(CommonParameters.GetPriceForTime(m_ScrollQuestInfo.ScrollQuestBase.TimeLeft), onSuccess);
                           
                        }
                    }, false);

                    break;
            }
        }

        /// <summary>
        /// Hides all rows first, then shows either one message row or one row per task.
        /// </summary>
        void SetTaskInfo(ScrollQuestInfo info)
        {
            for (int i = 0; i < m_ScrollQuestTaskInfos.Length; i++)
            {
                this.m_ScrollQuestTaskInfos[i].gameObject.SetActive(false);
            }
            ScrollTaskCommonInfo scrollTask = (ScrollTaskCommonInfo)info.ScrollQuestBase.QuestInfo;

            // The free chest shows only the free-chest text, marked complete when the quest is
            // Complete, with the complete image visible.
            if (scrollTask.Group.Group == ScrollTaskGroup.SmallFree)
            {
                SetTextInTaskInfo(0, info.ScrollQuestBase.Status == QuestStatus.Complete, m_FreeChestTaskText, true);
                return;
            }

            // A group chest whose reward is taken shows the not-ready text instead of its tasks.
            if (scrollTask.Group.Group != ScrollTaskGroup.SmallFree && info.ScrollQuestBase.Status == QuestStatus.RewardTaken)
            {
                SetTextInTaskInfo(0, info.ScrollQuestBase.Status == QuestStatus.Complete, m_TaskNotReady, false);
                return;
            }

            // A suspended quest shows the please-complete text.
            if (scrollTask.Group.Group != ScrollTaskGroup.SmallFree && info.ScrollQuestBase.Status == QuestStatus.Suspend)
            {
                SetTextInTaskInfo(0, info.ScrollQuestBase.Status == QuestStatus.Complete, m_PleaseComplete, false);
                return;
            }
            // Shows min(rows, tasks) rows; for example, 3 rows and 2 tasks leave row 2 hidden.
            for (int i = 0, count = Mathf.Min(m_ScrollQuestTaskInfos.Length, info.ScrollQuestBase.Tasks.Count); i < count; i++)
            {
                this.m_ScrollQuestTaskInfos[i].gameObject.SetActive(true);
                // The runtime task and its definition are read at the same index, which pairs the
                // progress with its description and required amount.
                TaskBase task = info.ScrollQuestBase.Tasks[i];
                bool isTaskCompleted = task.IsCompleted();
                this.m_ScrollQuestTaskInfos[i].SetComplete(isTaskCompleted);
                this.m_ScrollQuestTaskInfos[i].SetTask(LocalizationManager.GetTaskShortDescriptionLocalization(info.ScrollQuestBase.QuestInfo.Tasks[i]));
                BaseTaskInfo baseTask = info.ScrollQuestBase.QuestInfo.Tasks[i];
                if (baseTask.HasProgress)
                {
                    // Progress reads as current/required, for example "3/5"; tasks without
                    // progress get an empty string.
                    string value = task.Progress.ToString() + "/" + baseTask.Required.ToString();
                    this.m_ScrollQuestTaskInfos[i].SetProgress(value);
                }
                else
                {
                    this.m_ScrollQuestTaskInfos[i].SetProgress(string.Empty);
                }
            }
        }

        /// <summary>
        /// Fills one row with a plain message and no progress; setCompleet sets the completed state
        /// and completeImageVisible sets the separate image.
        /// </summary>
        private void SetTextInTaskInfo(int taskId, bool setCompleet, string text,bool completeImageVisible)
        {
            this.m_ScrollQuestTaskInfos[taskId].gameObject.SetActive(true);
            this.m_ScrollQuestTaskInfos[taskId].SetTask(text);
            this.m_ScrollQuestTaskInfos[taskId].SetProgress(string.Empty);
            this.m_ScrollQuestTaskInfos[taskId].SetComplete(setCompleet);
            this.m_ScrollQuestTaskInfos[taskId].SetCompleteImageVisible(completeImageVisible);
        }

        /// <summary>
        /// Fills the reward panel for the selected chest: its name, scroll count, rare count, coin
        /// range and epic chance hint; the scroll count and coin range come from the player's
        /// league.
        /// </summary>
        private void SetRewardInfo(ScrollQuestInfo info)
        {
            ScrollTaskCommonInfo scrollTask = (ScrollTaskCommonInfo)info.ScrollQuestBase.QuestInfo;
            // Looks the chest name up by index in DropChests, casts that index to
            // PrefabManager.ChestType and uses the enum's string as the localization key.
            m_RewardChestName.text = LocalizationManager.GetLocalization(StringBuffer.GetStringFromEnum((PrefabManager.ChestType)DropChests.GetIndexByName(scrollTask.Group.ChestName)));
            int scrollsValue = CommonParameters.GetScrollsInfo().GetScrollsInChestInfo().GetScrollsInChestForLeague(
                GameManager.GetGameManager().GetPlayerInfo(null).GetLeagueInfo().GetLeague()).GetScrollsForChest(scrollTask.Group.ChestName);
            // The rare guarantee chance comes as a percentage and is scaled to a fraction, so 25
            // becomes 0.25.
            float rareScrollsChance = CommonParameters.GetScrollsInfo().GetChanceByRarityInfo().GetRarityChanceInfo(ScrollRarity.Rare)
                .GetGuaranteeChanceForChest(scrollTask.Group.ChestName) * 0.01f;
            // Rounds to the nearest whole number by adding 0.5 before truncating: 0.25 * 10
            // scrolls = 2.5, plus 0.5 gives 3.0, so 3 rare scrolls.
            int rareScrollsValue = (int)(rareScrollsChance * scrollsValue + 0.5f);
            m_RewardCommon.text = "x" + scrollsValue;
            m_RewardRarePanel.SetActive(rareScrollsValue != 0);
            m_RewardRare.text = "x" + rareScrollsValue;
            CommonParameters.CoinsFromLeagueChestRangeInfo coinsRange = CommonParameters.GetScrollsInfo().GetCoinsDropInfo().GetMaxCoinsFromChestInfo().GetMaxCoinsFromChestInfo(
                GameManager.GetGameManager().GetPlayerInfo(null).GetLeagueInfo().GetLeague()).GetCoinsRange(scrollTask.Group.ChestName);
            m_RewardIxvotraC.text = coinsRange.GetCoinsFrom() + "-" + coinsRange.GetCoinsTo();
            m_RewardIxvotraC.gameObject.SetActive(coinsRange.GetCoinsTo() > 0);
            float epicScrollsChance = CommonParameters.GetScrollsInfo().GetChanceByRarityInfo().GetRarityChanceInfo(ScrollRarity.Epic).GetChanceForChest(scrollTask.Group.ChestName);
            // The chance text appears only when the chest has a non-zero epic scroll chance.
            m_ChanceToGetText.gameObject.SetActive(epicScrollsChance > 0);
        }

        /// <summary>
        /// Adds this window's guidance for the active tutorial step after the base handling.
        /// </summary>
        protected override void GuideTutorial()
        {
            base.GuideTutorial();

            switch (m_Tutorial.TType)
            {
                // Points the arrow up at the claim button of each Complete slot in the tutorial's
                // group and adds the close button to the tutorial blocker. If no slot matches, the
                // arrow points down at the close button instead.
                case GUITut.Tut.CollectTaskReward:
                    {
                        bool found = false;

                        for (int i = 0; i < m_ScrollQuestInfos.Length; i++)
                        {
                            if (m_ScrollQuestInfos[i].m_Group == m_Tutorial.m_ScrlTskGrp &&
                                m_ScrollQuestInfos[i].State == QuestStatus.Complete)
                            {
                                m_Tutorial.m_Arrow.StartAnimation(this, m_ScrollQuestInfos[i].m_ClaimButton.m_RTransform, GUIArrow.AnimationType.Up);
                                found = true;
                            }
                        }

                        if (!found)
                        {
                            m_Tutorial.m_Arrow.StartAnimation(this, m_BtnEscape.m_RTransform, GUIArrow.AnimationType.Down);
                        }
                        else
                        {
                            m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnEscape);
                        }
                    }
                    break;

                // Adds every slot's claim button to the tutorial blocker and points the arrow at
                // the close button.
                case GUITut.Tut.UpgradeSpell:
                    {
                        for (int i = 0; i < m_ScrollQuestInfos.Length; i++)
                        {
                            m_Tutorial.m_TutUIBlocker.AddElement(this, m_ScrollQuestInfos[i].m_ClaimButton);
                        }
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnEscape.m_RTransform, GUIArrow.AnimationType.Down);
                    }
                    break;

                // Fills the tutorial text's placeholder with the first task of the first
                // Incomplete slot, plus its progress if it has any. If no slot is Incomplete, or
                // that slot's task lists are empty, the text is used without formatting.
                case GUITut.Tut.CheckTask:
                    {
                        m_Tutorial.m_Focus.StartZeroFocus(true);
                        
                        string tutText = LocalizationManager.GetLocalization("tut_check_task_2");                       
                        for (int i = 0; i < m_ScrollQuestInfos.Length; i++)
                        {
                            if (m_ScrollQuestInfos[i].State == QuestStatus.Incomplete)
                            {
                                ScrollQuestInfo questInfo = m_ScrollQuestInfos[i];
                                if (questInfo.ScrollQuestBase.QuestInfo.Tasks != null && questInfo.ScrollQuestBase.Tasks != null &&
                                    questInfo.ScrollQuestBase.QuestInfo.Tasks.Count > 0 && questInfo.ScrollQuestBase.Tasks.Count > 0)
                                {
                                    TaskBase task = questInfo.ScrollQuestBase.Tasks[0];
                                    BaseTaskInfo baseTask = questInfo.ScrollQuestBase.QuestInfo.Tasks[0];
                                    string description = LocalizationManager.GetTaskShortDescriptionLocalization(baseTask);
                                    if (baseTask.HasProgress)
                                    {
                                        string progress = task.Progress.ToString() + "/" + baseTask.Required.ToString();
                                        description = StringBuffer.GetConcatString(description, " ", progress);
                                    }
                                    tutText = string.Format(tutText, description);
                                }
                                break;
                            }
                        }
                        
                        // When the talk ends, stops the focus and the talk, closes this window,
                        // then runs the tutorial's own callback if one is set.
                        UnityEngine.Events.UnityAction tutCallback = () =>
                        {
                            m_Tutorial.m_Focus.Stop();
                            m_Tutorial.m_Talk.Stop();
                            CloseAndOpenPrev(true);
                            if (m_Tutorial.m_TutCallback != null)
                            {
                                m_Tutorial.m_TutCallback();
                            }
                        };
                        m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Gladiator, tutText, tutCallback, this, false, true, true);
                    }
                    break;
                // Same flow as CheckTask, but with a fixed text and no task lookup.
                case GUITut.Tut.RememberChest:
                    {
                        m_Tutorial.m_Focus.StartZeroFocus(true, true);

                        string tutText = LocalizationManager.GetLocalization("tut_remember");
                        UnityEngine.Events.UnityAction tutCallback = () =>
                        {
                            m_Tutorial.m_Focus.Stop();
                            m_Tutorial.m_Talk.Stop();
                            CloseAndOpenPrev(true);
                            if (m_Tutorial.m_TutCallback != null)
                            {
                                m_Tutorial.m_TutCallback();
                            }
                        };
                        m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Gladiator, tutText, tutCallback, this, false, true, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Closes and returns to the previous window once ButtonClick allows it.
        /// </summary>
        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    this.CloseAndOpenPrev(true);
                }
            }, true);
        }
    }
}
