/*
 * Shows a details popup for one quest: its tasks, reward stones, and action buttons for completed
 * quests or mail-confirmation quests. Show stores the quest, unhides and positions the window
 * within the parent's height, starts the open animation, then fills tasks, rewards and buttons.
 * Quest-updated and quest-complete events refill that data when they name the shown quest. For
 * mail quests, two cooldowns measured with Time.realtimeSinceStartup are ticked by UpdateObject,
 * which rewrites the countdown text once per second and rebuilds buttons when a cooldown ends.
 * Close plays the close animation, and OnAnimationDone hides the object.
 */
namespace FENNOVO
{
    using UnityEngine;
    using FENNOVO;
    using UnityEngine.UI;
    using DorsaLor.Quests;
    using DorsaLor.Quests.Tasks;
    using DorsaLor.Quests.Info;
    using UnityEngine.Events;
    using DorsaLor.Quests.PlayerTasks;

    public class QuestDetailInfo : MonoBehaviour, IUpdateble, ILocalizable
    {

        //active update

        private static int c_CooldownCheck = 6;
        /// <summary>
        /// Cooldown lengths in whole seconds, compared against the rounded-up elapsed real time: 6
        /// for the Check button, 600 for resending the confirmation mail.
        /// </summary>
        private static int c_CooldownSend = 600;

        public QuestTaskInfo[]  m_Tasks;
        public ResourceInfo[]   m_Stones;
        public GameObject       m_GrButtons;
        public IcoTextButton_New m_BtnLeft;
        public IcoTextButton_New m_BtnRight;
        public CanvasGroup      m_CanvasGroup;
        public Animator         m_Animator;
        public RectTransform    m_RTransform;

        public PnlBack          m_Background;

        public GameObject       m_WinParent;
        public RectTransform    m_RtrsWinParent;

        public UnityAction          m_OnCloseDetailsClbck;

        private QuestBase m_Quest;
        public bool m_Hidden = true;
        /// <summary>
        /// Count of stone slots the last SetReward pass walked through.
        /// </summary>
        private int m_NumOfRewards;


        /// <summary>
        /// Window heights used by SetPosition to keep the window's bottom inside the parent. The
        /// "with buttons" sizes apply to completed quests and mail quests.
        /// </summary>
        private static float c_OneTaskNoButtons     = 173f;
        private static float c_TwoTasksNoButtons    = 253f;
        private static float   c_OneTaskWithButtons   = 267f;
        private static float   c_TwoTasksWithButtons  = 347f;


        private bool m_Started = false;
        private bool m_Visible = false;
        /// <summary>
        /// Static button captions, filled from localization in Awake and whenever Localize runs.
        /// </summary>
        private static string c_Check;
        private static string c_Claim;

        //active update
        private float m_CooldownCheck = 0;
        /// <summary>
        /// Start stamps of the two cooldowns in realtimeSinceStartup seconds; 0 when the cooldown
        /// is off.
        /// </summary>
        private float m_CooldownSend = 0;

        private bool m_AllowCooldownCheck = false;
        private bool m_AllowCooldownSend = false;

        /// <summary>
        /// Last elapsed whole second written to the display; -1 forces the next tick to redraw.
        /// ResetPrevCools sets both back to -1.
        /// </summary>
        private int m_PrevCooldownCheck = -1;
        private int m_PrevCooldownSend = -1;

        /// <summary>
        /// Player id the running cooldowns belong to, stamped when a cooldown starts.
        /// </summary>
        private string m_PlayerCooldown = string.Empty;

        private static Vector3 m_VTemp = new Vector3();

        private bool m_isMailQuest = false;

        /// <summary>
        /// Set when a cooldown expires, making CheckCooldownTime rebuild the buttons for mail
        /// quests.
        /// </summary>
        private bool m_UpdateButtons = false;
        public bool m_Closing = false;

        private void OnCloseDetails()
        {
            if(m_OnCloseDetailsClbck != null)
            {
                m_OnCloseDetailsClbck();
            }
        }

        void Awake()
        {
            // Subscribes once for the object's life. A click on the background and every drag
            // phase on it close the window.
            GUIManager.m_Instance.SubscribeToLocalChange(this);
            GUIEventManager.m_OnQuestUpdated += UpdateQuestInfo;
            GUIEventManager.m_OnQuestComplete += QuestComplete;
            m_Background.onClick.AddListener(BackTouchClbck);
            m_Background.m_OnBeginDragClbck += BackTouchClbck;
            m_Background.m_OnDragClbck += BackTouchClbck;
            m_Background.m_OnEndDragClbck += BackTouchClbck;

            // Every task slot routes its arrow click to TaskClick.
            for (int i = 0; i < m_Tasks.Length; i++)
			{
			    QuestTaskInfo qteski = m_Tasks[i];
                qteski.m_OnTaskArrowClickClbck += TaskClick;
			}

            Localize();
        }

        /// <summary>
        /// A bind-email task opens the accounts window. A confirm-email task sends the mail through
        /// its quest, which is cast to QuestMailConfirmation. It then starts the 600-second send
        /// cooldown (false means "on") and shows the send timer.
        /// </summary>
        void TaskClick(QuestTaskInfo qtask)
        {
            var taskBindEmail = qtask.TaskBase as TaskBindEmail;
            var taskConfirmEmail = qtask.TaskBase as TaskConfirmEmail;

            if (taskBindEmail != null)
            {
                GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.AccountsManager, true);
            }
            else if (taskConfirmEmail != null)
            {
                QuestMailConfirmation quest = qtask.Quest as QuestMailConfirmation;
                quest.SendConfirmationMail();
                SwitchSendCooldown(false);
                GUIManager.m_Instance.SendEmail();
                UpdateSendButton();
            }
        }

        public void Localize()
        {
            c_Check = LocalizationManager.GetLocalization("w_check");
            c_Claim = LocalizationManager.GetLocalization("w_claim");
        }

        void Start()
        {
            m_Started = true;
        }

        void OnEnable()
        {
            m_Visible = true;
        }

        /// <summary>
        /// Shows details for given quest.
        /// </summary>
        /// <param name="quest">Quest.</param>
        /// <param name="anchoredPositionY">Anchored position y.</param>
        public void Show(ICanParentScale parent, QuestBase quest, float anchoredPositionY)
        {
            m_Quest = quest;
            // Must follow the assignment of m_Quest, since SetPosition and SetQuestData read it.
            // Unhiding activates the window before it is moved and animated.
            Hide(false);
            SetPosition(parent, anchoredPositionY);
            AppearAnimation();
            // Runs before SetQuestData so cooldowns started by another player are cleared before
            // the buttons read them.
            CheckPlayerChange();            
            SetQuestData();
        }

        /// <summary>
        /// Chooses the window height from the quest state and task count, then shifts the window up
        /// if its bottom would pass the parent's height. Example: y = -500 with one task and no
        /// buttons gives 500 + 173 = 673; with a parent height of 600, y becomes -(600 - 173) =
        /// -427.
        /// </summary>
        private void SetPosition(ICanParentScale parent, float anchoredPositionY)
        {
            bool isComplete = m_Quest.IsInCompleteStatus();
            float bottom = 0f;
            if (isComplete)
            {
                bottom = m_Quest.Tasks.Count > 1 ? c_TwoTasksWithButtons : c_OneTaskWithButtons;
            }
            else
            {
                var quest = m_Quest as QuestMailConfirmation;
                if (quest != null)
                {
                    bottom = m_Quest.Tasks.Count > 1 ? c_TwoTasksWithButtons : c_OneTaskWithButtons;
                }
                else
                {
                    bottom = m_Quest.Tasks.Count > 1 ? c_TwoTasksNoButtons : c_OneTaskNoButtons;
                }
            }
            float bottomPos = Mathf.Abs(anchoredPositionY) + bottom;
            if (bottomPos > parent.GetHeight())
            {
                anchoredPositionY = -((parent.GetHeight()) - bottom);
            }           
            // Reuses a static vector and keeps the current x, changing only y.
            m_VTemp.x = m_RtrsWinParent.anchoredPosition.x;
            m_VTemp.y = anchoredPositionY;
            m_RtrsWinParent.anchoredPosition = m_VTemp;
        }



        /// <summary>
        /// Switchs visibility with animation.
        /// </summary>
        private void AppearAnimation()
        {
            // The window starts fully transparent; the open trigger runs from there.
            m_CanvasGroup.alpha = 0;
            m_Animator.SetTrigger(GUIAnimation.c_Open);
        }


        /// <summary>
        /// Updates object calls GUIEventManager.OnQuestUpdated
        /// </summary>
        /// <param name="quest">Quest.</param>
        private void UpdateQuestInfo(QuestBase quest)
        {
            // Ignored while closing, while hidden, with no quest shown, or for any other quest's
            // id.
            if (!m_Closing && !m_Hidden && m_Quest != null && quest != null)
            {
                if (quest.QuestInfo.QuestId != m_Quest.QuestInfo.QuestId)
                {
                    return;
                }
                SetQuestData();
            }
        }

        /// <summary>
        /// For Mail quest (called when quest complete)
        /// </summary>
        /// <param name="id">Quest ID</param>
        private void QuestComplete(int id)
        {
            if (!m_Closing && !m_Hidden && m_Quest != null)
            {
                if (id != m_Quest.QuestInfo.QuestId)
                {
                    return;
                }
                var m_MailQuest = m_Quest as QuestMailConfirmation;
                if (m_MailQuest != null)
                {
                    // For a completed mail quest both cooldowns are switched off before the data
                    // is rebuilt.
                    StopTimers();
                }
                SetQuestData();
            }
        }

        private void SetQuestData()
        {
            SetTasks();
            SetReward();
            SetButtons();
        }


        public bool isInitialized()
        {
            return m_Started;
        }

        public bool isUpdateAllowed()
        {
            // Ticking needs Start to have run, the object to be enabled (OnEnable/OnDisable), and
            // the window not hidden.
            return isInitialized() && m_Visible && !m_Hidden;
        }

        public void UpdateObject(float time)
        {
            if (!isUpdateAllowed())
            {
                return;
            }
            CheckCooldownTime(time);
        }

        private void CheckPlayerChange()
        {
            // If a different player is now active and a cooldown is running, that player's
            // cooldowns are cleared. The id is set to null and is stamped again when a cooldown
            // next starts.
            if (string.Equals(m_PlayerCooldown, GUIManager.m_MyGameManager.m_LandLord.PlayerId) == false)
            {
                if (m_AllowCooldownCheck || m_AllowCooldownSend)
                {
                    m_PlayerCooldown = null;
                    StopTimers();
                }
            }
        }

        private void StopTimers()
        {
            SwitchCheckCooldown(true);
            SwitchSendCooldown(true);
        }

        /// <summary>
        /// For each running cooldown: once it has expired it is switched off and the buttons are
        /// marked for a rebuild. Otherwise, when the rounded-up elapsed second differs from the
        /// last one shown, mail quests redraw their countdown, which also saves the second; other
        /// quests only save it.
        /// </summary>
        private void CheckCooldownTime(float time)
        {
            if (m_AllowCooldownCheck)
            {
                if (isCheckOnCooldown() == false)
                {
                    m_UpdateButtons = true;
                    SwitchCheckCooldown(true);
                }
                else
                {
                    if (m_PrevCooldownCheck != Mathf.CeilToInt(Time.realtimeSinceStartup - m_CooldownCheck))
                    {
                        if (m_isMailQuest)
                        {
                            SetCheckButtonTime();
                        }
                        else
                        {
                            SavePrevCheckTime();
                        }
                        
                    }
                }
            }
            if (m_AllowCooldownSend)
            {
                if (isSendOnCooldown() == false)
                {
                    m_UpdateButtons = true;
                    SwitchSendCooldown(true);
                }
                else
                {
                    if (m_PrevCooldownSend != Mathf.CeilToInt(Time.realtimeSinceStartup - m_CooldownSend))
                    {
                        if (m_isMailQuest)
                        {
                            SetSendButtonTime();
                        }
                        else
                        {
                            SavePrevSendTime();
                        }

                    }
                }
            }

            if (m_UpdateButtons && m_isMailQuest)
            {
                SetButtons();
            }
        }

        private void SwitchCheckCooldown(bool off)
        {
            // off = true clears the stamp and stops ticking. off = false stamps the current time
            // and ties the cooldown to the current player.
            m_CooldownCheck = off ? 0f : Time.realtimeSinceStartup;
            m_AllowCooldownCheck = !off;

            if (!off)
            {
                SetCooldownPlayer();
            }
        }

        private void SwitchSendCooldown(bool off)
        {
            m_CooldownSend = off ? 0f : Time.realtimeSinceStartup;
            m_AllowCooldownSend = !off;

            if (!off)
            {
                SetCooldownPlayer();
            }
        }

        private void SetCooldownPlayer()
        {
            m_PlayerCooldown = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
        }

        private bool isCheckOnCooldown()
        {
            // Still on cooldown while the rounded-up elapsed time is at most the limit. Example:
            // 5.2 s rounds to 6, not above 6, so still on; 6.1 s rounds to 7, so it is over.
            return (m_AllowCooldownCheck == true) && !(Mathf.CeilToInt(Time.realtimeSinceStartup - m_CooldownCheck) > c_CooldownCheck);
        }

        private bool isSendOnCooldown()
        {
            return (m_AllowCooldownSend == true) && !(Mathf.CeilToInt(Time.realtimeSinceStartup - m_CooldownSend) > c_CooldownSend);
        }

        private void SavePrevCheckTime()
        {
            m_PrevCooldownCheck = Mathf.CeilToInt(Time.realtimeSinceStartup - m_CooldownCheck);
        }

        private void SavePrevSendTime()
        {
            m_PrevCooldownSend = Mathf.CeilToInt(Time.realtimeSinceStartup - m_CooldownSend);
        }


        /// <summary>
        /// Sets task info to details window
        /// </summary>
        private void SetTasks()
        {
            // index moves in step with i, so task slots and quest tasks match one to one. Quest
            // tasks beyond m_Tasks.Length are skipped, and unused slots are hidden. Quest.Tasks
            // and QuestInfo.Tasks are read at the same index.
            int index = 0;
            for (int i = 0; i < m_Quest.Tasks.Count; i++)
            {
                if (index < m_Tasks.Length)
                {

                    m_Tasks[index].gameObject.SetActive(true);

                    var task = m_Quest.Tasks[i];
                    var taskInfo = m_Quest.QuestInfo.Tasks[i];
                    m_Tasks[i].SetTask_New(m_Quest, task, taskInfo);
                    index++;
                }
            }
            for (int i = index; i < m_Tasks.Length; i++)
            {
                m_Tasks[i].gameObject.SetActive(false);
            }
        }

        private void ResetPrevCools()
        {
            m_PrevCooldownCheck = -1;
            m_PrevCooldownSend = -1;
        }

        /// <summary>
        /// Sets Buttons and Cooldown data
        /// </summary>
        private void SetButtons()
        {
            // Resets the saved seconds so the next tick redraws the countdown text.
            ResetPrevCools();

            bool complete = m_Quest.IsInCompleteStatus();


            // Recomputed on each rebuild; CheckCooldownTime reads it to decide whether to redraw
            // buttons and timers.
            m_isMailQuest = (m_Quest as QuestMailConfirmation) != null;


            // A completed quest shows only the right button, wired to claim the reward.
            if (complete)
            {
                m_GrButtons.SetActive(true);

                m_BtnLeft.Hide(true);
                m_BtnRight.Hide(false);

                m_BtnRight.m_OnBtnClickClbck = ClaimReward;
                m_BtnRight.GiveData(c_Claim);
                m_BtnRight.SwitchElement(false);
            }
            else
            {
                var mq = m_Quest as QuestMailConfirmation;
                if (mq != null)
                {

                    m_GrButtons.SetActive(true);

                    // None and Binded both show the Check button. Binded also refreshes the send
                    // arrow or timer on the mail task. Confirmed changes nothing here, so the
                    // buttons keep their previous setup.
                    switch (mq.GetMailQuestState())
                    {
                        case QuestMailConfirmation.MailQuestState.None:
                            

                            m_BtnLeft.Hide(false);
                            m_BtnRight.Hide(true);

                            m_BtnLeft.m_OnBtnClickClbck = Check;

                            UpdateCheckButton();
                            break;

                        case QuestMailConfirmation.MailQuestState.Binded:
                            

                            m_BtnLeft.Hide(false);
                            m_BtnRight.Hide(true);

                            m_BtnLeft.m_OnBtnClickClbck = Check;

                            UpdateCheckButton();
                            UpdateSendButton();
                            break;



                        case QuestMailConfirmation.MailQuestState.Confirmed:
                            break;
                    }
                }
                else
                {
                    // Incomplete quests that are not mail quests show no buttons.
                    m_GrButtons.SetActive(false);
                }
            }
        }

        private void UpdateCheckButton()
        {
            if (isCheckOnCooldown() == false)
            {
                m_BtnLeft.GiveData(c_Check);
                m_BtnLeft.SwitchElement(false);
            }
            else
            {
                SetCheckButtonTime();
                m_BtnLeft.SwitchElement(true, true);
            }
        }

        /// <summary>
        /// Returns the first task slot flagged as the mail-confirmation task, or null if there is
        /// none.
        /// </summary>
        private QuestTaskInfo GetMailQuestTaskInfo()
        {
            for(int i = 0; i < m_Tasks.Length; i++)
            {
                if(m_Tasks[i].isMailConfirmTask == true)
                {
                    return m_Tasks[i];
                }
            }
            return null;
        }

        /// <summary>
        /// When sending is allowed, the mail task shows its arrow button; otherwise it shows the
        /// remaining send time.
        /// </summary>
        private void UpdateSendButton()
        {
            if (isSendOnCooldown() == false)
            {
                var qsti = GetMailQuestTaskInfo();
                if (qsti != null)
                {
                    qsti.ShowArrowButton();
                }
            }
            else
            {
                SetSendButtonTime();
            }
        }

        private void SetCheckButtonTime()
        {
            SavePrevCheckTime();
            // Remaining time is the limit minus the saved elapsed second. Example: a saved elapsed
            // second of 2 leaves 6 - 2 = 4 seconds.
            string text = LocalizationManager.GetTimeLocalization(SunnyFunctions.ConvertTimeToSingleForm(c_CooldownCheck - m_PrevCooldownCheck));
            m_BtnLeft.GiveData(text);
        }

        private void SetSendButtonTime()
        {
            SavePrevSendTime();
            string time = LocalizationManager.GetTimeLocalization(SunnyFunctions.ConvertTimeToSingleForm(c_CooldownSend - m_PrevCooldownSend));
            var qsti = GetMailQuestTaskInfo();
            if (qsti != null)
            {
                qsti.ShowTimer(time);
            }
            
        }
        /// <summary>
        /// Sets reward info to Details window
        /// </summary>
        private void SetReward()
        {
            // reward check for null
            var rewardCount = m_Quest.QuestInfo.Reward == null ? 0 : m_Quest.QuestInfo.Reward.Count;
            // With no reward list the count is 0, so no stone is touched. Otherwise the loop
            // covers max(stones, rewards), skips indices without a stone, fills stones that have a
            // reward, and calls Switch(true) on the rest.
            m_NumOfRewards = m_Quest.QuestInfo.Reward == null ? 0 : Mathf.Max(m_Stones.Length, rewardCount);
            for (int i = 0; i < m_NumOfRewards; i++)
            {
                if (i < m_Stones.Length)
                {

                    if (i < rewardCount)
                    {
                        Price.OnePrice price;
                        price = new Price.OnePrice();
                        
                        price.m_Count = m_Quest.QuestInfo.Reward[i].GetValue(GUIManager.m_MyGameManager.m_LandLord);

                        // Reward types other than Crystals and Magic are shown with
                        // PriceType.None.
                        switch (m_Quest.QuestInfo.Reward[i].GetRewardType())
                        {
                            case RewardType.Crystals:
                                price.m_Type = PriceType.Crystals;
                                break;
                            case RewardType.Magic:
                                price.m_Type = PriceType.Magic;
                                break;
                            default:
                                price.m_Type = PriceType.None;
                                break;
                        }

                        m_Stones[i].SetInfo(price, false, false);
                        m_Stones[i].Switch(false);
                    }
                    else
                    {
                        m_Stones[i].Switch(true);
                    }
                }
            }
        }

        private void ClaimReward(ComplexButton cbtn)
        {
            // The claim runs only when ButtonClick reports allow; a non-NoError result from
            // ClaimReward is shown as a message.
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    InstanceErrors IE = InstanceErrors.NoError;
                    IE = GUIManager.m_MyGameManager.m_LandLord.PlayerQuests.ClaimReward(m_Quest.QuestInfo.QuestId);
                    if (IE != InstanceErrors.NoError)
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(IE), GUICanvasMessage.Kind.Normal);
                    }
                }
            }, false);

        }

        private void Check(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {

                    QuestMailConfirmation quest = m_Quest as QuestMailConfirmation;
                    if (quest != null)
                    {
                        // Asks the quest to check the mail state, starts the 6-second Check
                        // cooldown, and switches the button to its countdown.
                        quest.CheckMailState();
                        SwitchCheckCooldown(false);
                        UpdateCheckButton();
                    }
                }
            }, false);
        }


        /// <summary>
        /// For now closes Details.
        /// </summary>
        void BackTouchClbck()
        {
            Close();
        }

        public void Close()
        {
            // The guard makes repeat calls do nothing until the window is shown again. The
            // background hides at once, while the window itself is hidden by OnAnimationDone after
            // the close animation.
            if (!m_Closing && !m_Hidden)
            {
                m_Animator.SetTrigger(GUIAnimation.c_Close);
                m_Background.Hide(true);
                m_Closing = true;
                OnCloseDetails();
            }
        }

        public void OnAnimationDone()
        {
            Hide(true);
        }

        public void ForceHide()
        {
            Hide(true);
        }

        private void Hide(bool hide)
        {
            // Active states change only when the hidden flag changes. m_Closing is cleared and the
            // background is synced on every call.
            if (m_Hidden != hide)
            {
                m_Hidden = hide;
                gameObject.SetActive(!m_Hidden);
                m_WinParent.SetActive(!m_Hidden);
            }
            m_Closing = false;
            m_Background.Hide(m_Hidden);
        }

        void OnDisable()
        {
            // Stops UpdateObject from ticking while the object is inactive.
            m_Visible = false;
        }
    }
}
