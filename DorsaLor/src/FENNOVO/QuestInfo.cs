/*
 * One quest entry in a list: it shows the quest hero's face icon plus "new" and "completed"
 * markers, and reports clicks through m_OnBtnClickClbck. SetQuest replaces the icon and replays
 * the open animation only when the quest object changes. The new and completed markers are
 * refreshed on every call from saved prefs and quest status. The first click on a new quest
 * records it as viewed and hides the marker. Close plays the close animation, after which
 * OnAnimationDone destroys the object.
 */
namespace FENNOVO
{
    using UnityEngine;
    using FENNOVO;
    using UnityEngine.UI;
    using DorsaLor.Quests;
    using UnityEngine.Events;

    public class QuestInfo : MonoBehaviour
    {

        public RectTransform            m_RTransform;

        public Image                    m_Icon;
        public GameObject               m_NewQuest;
        public GameObject               m_Completed;
        public Image                    m_Selected;
        public Animator                 m_Animator;

        public ComplexButton            m_Button;
        public UnityAction<QuestInfo>   m_OnBtnClickClbck;

        private bool            m_IsDailyQuest;
        private bool            m_IsNewQuest;
        private bool            m_Open = true;
        private QuestBase       m_Quest;
        private PrefabPlanetCharacters m_QuestHero;

        private void OnButtonClick()
        {
            if (m_OnBtnClickClbck != null)
            {
                m_OnBtnClickClbck(this);
            }
        }

        public bool IsNewQuest
        {
            get { return m_IsNewQuest; }
            private set
            {
                m_IsNewQuest = value;
            }
            
        }

        public QuestBase Quest { get { return m_Quest; } }

        void Awake()
        {
            m_Button.m_OnBtnClickClbck += DetailsClick;
        }

        public void SetQuest(QuestBase quest, PnlQuests pnl)
        {
            if (m_Quest == null || quest != m_Quest)
            {
                m_QuestHero = quest.QuestInfo.m_PlanetCharacter;
                m_Quest = quest;
                m_Animator.SetTrigger(GUIAnimation.c_Open);
                

                SetIcon();
            }
            // A stored value of 0 for this player and quest id marks the quest as not yet viewed.
            IsNewQuest = DorsaLor.Scripts.PlayerPrefsHelper.GetNewQuest(GUIManager.m_MyGameManager.m_LandLord.PlayerId, quest.QuestInfo.QuestId) == 0 ? true : false;

            m_NewQuest.SetActive(IsNewQuest);
            SetCompleted();
        }

        public void SetCompleted()
        {
            m_Completed.SetActive(m_Quest.IsInCompleteStatus());
        }

        public void SetIcon()
        {
            m_Icon.sprite = GUIPool.m_Instance.GetQuestHeroFaceIcon(m_QuestHero);
        }

        public void DetailsClick(ComplexButton cbtn)
        {
            // Marks the quest viewed before the callback, so the listener already sees IsNewQuest
            // as false.
            SwitchDetails();
            OnButtonClick();
        }

        private void SwitchDetails()
        {
            if (IsNewQuest)
            {
                DorsaLor.Scripts.PlayerPrefsHelper.SetNewQuestViewed(GUIManager.m_MyGameManager.m_LandLord.PlayerId, m_Quest.QuestInfo.QuestId);
                IsNewQuest = false;

                m_NewQuest.SetActive(IsNewQuest);
            }
        }

        public void Select(bool select)
        {
            m_Selected.enabled = select;
        }

        public void OnAnimationDone()
        {
            // Only a closing entry is destroyed, so the done event of the open animation leaves
            // the object alone.
            if (!m_Open)
            {
                m_Open = true;
                Destroy(gameObject);
            }
        }

        public void Close()
        {
            m_Open = false;
            m_Animator.SetTrigger(GUIAnimation.c_Close);
        }

    }
}
