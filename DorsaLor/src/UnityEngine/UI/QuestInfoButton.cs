/*
 * Displays one quest as a hero-face button with new, completed and selected markers. SetInfo
 * rebuilds the icon, the open animation and the new flag only when it is handed a different quest
 * object, but it refreshes the completed marker on every call. The first click on a new quest
 * records it as viewed in player prefs. Collapse starts the close animation, and OnAnimationDone
 * then passes this button to m_OnBtnCollapseClbck.
 */
using FENNOVO;
using System;
using UnityEngine.Events;
using DorsaLor.Quests;
using DorsaLor.Scripts;

namespace UnityEngine.UI
{
    public class QuestInfoButton : ComplexButton
    {
        public Image m_IcoHero;
        public GameObject m_NewQuest; //has this quest been viewed by player
        public GameObject m_Completed; //has this quest been completed by player
        public GameObject m_Selected;
        public Animator m_Animator; //animator responsible for button collapse
        public QuestBase m_Quest; //this button associated quest
        [NonSerialized]
        public bool m_isNewQuest; //is this is a new quest
        public UnityAction<ComplexButton> m_OnBtnCollapseClbck; //collapse functor

        private void OnCollapse()
        {
            if (m_OnBtnCollapseClbck != null)
            {
                m_OnBtnCollapseClbck((ComplexButton)this);
            }
        }

        protected override void SetInfo(params object[] obj)
        {
            QuestBase quest = obj[0] as QuestBase;
            // Casting to object forces a reference comparison, so a different instance of an equal
            // quest still counts as new.
            if (m_Quest == null || (object)quest != (object)m_Quest)//расцвечиваем кнопку по квесту - только в том случае, если проинициализированный квест не равен текущему
            {
                m_Quest = quest;
                m_IcoHero.sprite = GUIPool.m_Instance.GetQuestHeroFaceIcon(m_Quest.QuestInfo.m_PlanetCharacter);
                m_Animator.SetTrigger(GUIAnimation.c_Open);
                // A stored value of 0 for this player and quest id means the quest has not been
                // viewed.
                m_isNewQuest = PlayerPrefsHelper.GetNewQuest(GUIManager.m_MyGameManager.m_LandLord.PlayerId, m_Quest.QuestInfo.QuestId) == 0;
                m_NewQuest.SetActive(m_isNewQuest);
            }

            m_Completed.SetActive(m_Quest.IsInCompleteStatus());
            // Each SetInfo clears the selection marker.
            m_Selected.SetActive(false);
        }

        protected override void DoLogicAfterClick()
        {
            // This runs only once for a new quest, because the flag is cleared here.
            if (m_isNewQuest)
            {
                PlayerPrefsHelper.SetNewQuestViewed(GUIManager.m_MyGameManager.m_LandLord.PlayerId, m_Quest.QuestInfo.QuestId);
                m_isNewQuest = false;
                m_NewQuest.SetActive(false);
            }
        }

        protected override void UpdateVisual()
        {
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial:
                    // Completed quests get a dimmed hero icon even when the button is active.
                    if (m_Quest.IsInCompleteStatus())
                    {
                        m_IcoHero.color = GUIColors.NON_INTER;
                    }
                    else
                    {
                        m_IcoHero.color = GUIColors.DEFAULT;
                    }

                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    break;
            }
        }

        public void Collapse()
        {
            m_Animator.SetTrigger(GUIAnimation.c_Close);
        }

        public void OnAnimationDone()
        {
            OnCollapse();
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            // With m_Quest set to null, the next SetInfo always takes the full rebuild path.
            m_Quest = null;
            m_OnBtnCollapseClbck = null;
        }
    }
}
