/*
 * Starts the welcome quest on activation. On the home planet, players out of the tutorial get
 * completion requested shortly afterwards, and tutorial players get a QuestWelcomeLogic object
 * bound to this quest.
 */
using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests;
using DorsaLor.Quests.Info;
using DorsaLor.Scripts;

namespace DorsaLor.Quests.Scripted
{
    public class QuestWelcome : QuestScripted
    {
        public QuestWelcome(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    if (!PlayerInfo.PlayerStatistics.IsTutorial())
                    {
                        PlayerInfo.GameManager.StartCoroutine(TellQuestToCompleteInTheNextFrame());
                    }
                    else
                    {
                        GameObject logicObject = new GameObject();
                        QuestWelcomeLogic logic = logicObject.AddComponent<QuestWelcomeLogic>();
                        logic.m_Quest = this;
                    }
                }

                return true;
            }

            // Reached only when the base activation declined, which happens only on the
            // skip-tutorial path where completion is already scheduled; it records that skip with
            // the request manager.
            GameManager.GetGameManager().m_RequestManager.UpdateStatForSkipTutorial("New_GoblinArena");
            return false;
        }
    }
}
