/*
 * Base for quests driven by scene scripts. Activation either goes ahead, or, for tutorial quests
 * when the skip-tutorial preference is set, schedules completion and returns false so that
 * subclasses skip their own logic.
 */
using System.Collections;
using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;
using DorsaLor.Scripts;

namespace DorsaLor.Quests.Scripted
{
    public class QuestScripted : QuestBase
    {
        public bool m_Activated;

        public QuestScripted(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        public virtual void TellQuestToComplete()
        {
            // Completion is requested through GameManager.RequestQuestToComplete with this quest's
            // id rather than being marked here.
            GameManager manager = GameManager.GetGameManager();
            manager.RequestQuestToComplete(QuestInfo.QuestId);
        }

        public override bool IsComplete()
        {
            // Returns true whatever the quest status is.
            return true;
        }

        protected IEnumerator TellQuestToCompleteInTheNextFrame()
        {
            // Yields the shared PrefabManager.Coroutine_WaitForSeconds01 instruction first, so
            // completion is requested after that wait instead of in the calling frame.
            yield return PrefabManager.Coroutine_WaitForSeconds01;
            TellQuestToComplete();
        }

        public virtual bool ActivateScript()
        {
            m_Activated = true;
            if (QuestInfo.IsTutorialQuest && PlayerPrefsHelper.GetSkipTutorial())
            {
                PlayerInfo.GameManager.StartCoroutine(TellQuestToCompleteInTheNextFrame());
                return false;
            }

            return true;
        }
    }
}
