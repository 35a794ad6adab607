/*
 * Shows one scroll quest as a chest card whose panels follow the quest status: current, available,
 * complete with a claim button, or a countdown after the reward is taken. SetupScrollQuestInfo
 * stores the quest and assigns State, whose setter redraws the panels, then picks the chest sprite
 * and scale from the quest's group. After that, UpdateObject refreshes the countdown in the
 * RewardTaken state, once Start has run and while the object is enabled. Clicking the chest, or
 * setting up a quest in Suspend status, selects the card and notifies OnChestClickAction; the
 * claim button sends a reward claim.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DorsaLor.Quests;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.Info.ScrollTask;
using System.Collections.Generic;
using ScrollTask = DorsaLor.Quests.Info.ScrollTask;

namespace FENNOVO
{
    public class ScrollQuestInfo : MonoBehaviour, ILocalizable, IUpdateble
    {
        public ScrollTask.ScrollTaskGroup m_Group;

        public Image m_ChestImage;
        public GameObject m_GlowPale;
        public Button m_ClickArrea;

        [Header("Compleet")]
        public GameObject m_CompleetPanel;
        public TextButton m_ClaimButton;

        [Header("Time")]
        public GameObject m_TimePanel;
        public Text m_TimeText;

        [Header("Current")]
        public Text m_CurrentText;

        [Header("Avalible")]
        public GameObject m_AvaliblePanel;
        public Text m_AvalibleText;
        /// <summary>
        /// Extra chest scale for each group; groups not listed here keep scale 1, as GetChestScale
        /// shows.
        /// </summary>
        private Dictionary<ScrollTask.ScrollTaskGroup, float> m_ChestsScale = new Dictionary<ScrollTask.ScrollTaskGroup, float>()
        {
            { ScrollTask.ScrollTaskGroup.Medium, 1.15f },
            { ScrollTask.ScrollTaskGroup.Big, 1.35f}
        };

        QuestStatus m_State;
        public QuestStatus State
        {
            get { return m_State; }
            // Every assignment redraws the panels, even when the status has not changed.
            private set {
                m_State = value; 
                SetUIState();
            }
        }

        ScrollQuestBase m_ScrollQuestBase;
        public ScrollQuestBase ScrollQuestBase
        {
            get { return m_ScrollQuestBase; }
            private set { m_ScrollQuestBase = value; }
        }

        public UnityEngine.Events.UnityAction<ScrollQuestInfo> OnChestClickAction;


        /// <summary>
        /// Last value shown; it starts at -1 and OnDisable resets it to -1, so the next SetTime
        /// rewrites the text for any TimeLeft other than -1.
        /// </summary>
        int m_PrevTimeLeft = -1;
        int m_TimeLeft;

        private void Start()
        {
            m_ClaimButton.m_OnBtnClickClbck += OnClaimButton;
            m_ClickArrea.onClick.AddListener( OnChestClick );

            // m_Started gates isUpdateAllowed; together with m_Visible from OnEnable, it limits
            // updates to cards that have started and are enabled.
            m_Started = true;
        }

        private void OnEnable()
        {
            m_Visible = true;
        }

        public void Localize()
        {
            m_ClaimButton.SetText(LocalizationManager.GetLocalization("w_claim"));
            m_AvalibleText.text = LocalizationManager.GetLocalization("win_dt_a");
            m_CurrentText.text = LocalizationManager.GetLocalization("win_dt_ct");
        }

        public void SetupScrollQuestInfo(ScrollQuestBase scrollQuestBase)
        {
            m_ScrollQuestBase = scrollQuestBase;
            // Setting State runs SetUIState, which reads m_ScrollQuestBase, so the quest has to be
            // stored first.
            State = m_ScrollQuestBase.Status;

            SetChestImage();
        }

        void SetChestImage()
        {
            ScrollTaskCommonInfo commonInfo = m_ScrollQuestBase.QuestInfo as ScrollTaskCommonInfo;

            // The sprite name is "Chest_" plus the index found for the group's chest name, e.g.
            // index 2 gives "Chest_2".
            string imageName = "Chest_" + DropChests.GetIndexByName(commonInfo.Group.ChestName);
            m_ChestImage.sprite = GUIPool.m_Instance.GetStorePurchaseImage( imageName );
            m_ChestImage.transform.localScale = GetChestScale(commonInfo.Group.Group);
        }

        void SetUIState()
        {
            // A card whose quest is in Suspend status selects itself and notifies the listener
            // every time its state is set.
            if(m_ScrollQuestBase.Status == QuestStatus.Suspend)
            {
                OnChestClick();
            }

            switch (State)
            {
                case QuestStatus.Incomplete:
                    {
                        m_CurrentText.ShowElement(true);
                        m_TimePanel.SetActive(false);
                        m_CompleetPanel.SetActive(false);
                        m_AvaliblePanel.SetActive(false);
                        break;
                    }

                case QuestStatus.Suspend:
                    {
                        m_CurrentText.ShowElement(false);
                        m_TimePanel.SetActive(false);
                        m_CompleetPanel.SetActive(false);
                        m_AvaliblePanel.SetActive(true);
                        break;
                    }

                case QuestStatus.Complete:
                    {
                        m_CurrentText.ShowElement(false);
                        m_CompleetPanel.SetActive(true);
                        m_AvaliblePanel.SetActive(false);
                        break;
                    }

                case QuestStatus.RewardTaken:
                    {
                        m_CurrentText.ShowElement(false);
                        m_TimePanel.SetActive(true);
                        m_CompleetPanel.SetActive(false);
                        m_AvaliblePanel.SetActive(false);
                        SetTime();
                        break;
                    }
            }
        }

        public void SetSelect(bool state)
        {
            m_GlowPale.gameObject.SetActive(state);
        }

        void SetTime()
        {
            m_TimeLeft = m_ScrollQuestBase.TimeLeft;
            // The localized text is rebuilt only when the value changes, so repeated updates cost
            // a single comparison.
            if (m_PrevTimeLeft != m_TimeLeft)
            {
                m_PrevTimeLeft = m_TimeLeft;
                m_TimeText.text = LocalizationManager.GetTimeLocalization(SunnyFunctions.ConvertTimeToShortForm(m_PrevTimeLeft));
            }
        }

        bool m_Started = false;
        bool m_Visible = false;

        public bool isInitialized()
        {
            return m_Started;
        }

        /// <summary>
        /// Requires that Start has run and that the object is enabled; the method is virtual, so
        /// subclasses may add conditions.
        /// </summary>
        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public virtual void UpdateObject(float time)
        {
            //Обновляем показатель времени
            if (isUpdateAllowed())
            {
                if (State == QuestStatus.RewardTaken)
                {
                    SetTime();
                }
            }
        }

        void OnClaimButton(ComplexButton complexButton)
        {
            // Each guard returns without a message: a missing quest, missing game data or a status
            // other than Complete makes the click do nothing.
            if (m_ScrollQuestBase == null || m_ScrollQuestBase.QuestInfo == null)
            {
                return;
            }

            if(ScrollQuestBase.Status != QuestStatus.Complete)
            {
                return;
            }

            if (GUIManager.m_MyGameManager == null)
            {
                return;
            }

            if(GUIManager.m_MyGameManager.m_LandLord == null)
            {
                return;
            }

            if(GUIManager.m_MyGameManager.m_LandLord.PlayerQuests == null)
            {
                return;
            }

            // ButtonClick reports through allow whether the click goes through; only then is the
            // claim sent.
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    InstanceErrors r = GUIManager.m_MyGameManager.m_LandLord.PlayerQuests.ClaimReward(m_ScrollQuestBase.QuestInfo.QuestId);
                    // On success the wait overlay is turned on; any other error code shows its
                    // localized message instead.
                    if (r == InstanceErrors.NoError)
                    {
                        GUIManager.m_Instance.SwitchWait(true);
                    }
                    else
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(r), GUICanvasMessage.Kind.Normal);
                    }
                }
            });
        }


        void OnChestClick()
        {
            if (OnChestClickAction != null)
                OnChestClickAction(this);

            // The glow is turned on here, and this class never turns it off; SetSelect(false) has
            // to come from outside.
            SetSelect(true);
        }

        Vector3 GetChestScale(ScrollTask.ScrollTaskGroup taskGroup)
        {
            if (m_ChestsScale.ContainsKey(taskGroup))
            {
                // e.g. Big gives a uniform scale of 1.35 on every axis.
                return Vector3.one * m_ChestsScale[taskGroup];
            }

            return Vector3.one;
        }

        private void OnDisable()
        {
            m_Visible = false;
            // The reset makes the countdown text get rewritten when the card is shown again.
            m_PrevTimeLeft = -1;
        }
    }
}
