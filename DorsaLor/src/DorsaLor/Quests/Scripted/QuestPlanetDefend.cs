/*
 * Activates the planet defence quest. Players out of the tutorial get completion requested shortly
 * afterwards, while tutorial players get a new scene object carrying a PlanetDefendLogic bound to
 * this quest.
 */
using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestPlanetDefend : QuestScripted
    {
        public QuestPlanetDefend(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (!PlayerInfo.PlayerStatistics.IsTutorial())
                {
                    // The wait runs as a coroutine hosted on the GameManager behaviour, so
                    // completion is requested on a later frame rather than inside activation.
                    PlayerInfo.GameManager.StartCoroutine(TellQuestToCompleteInTheNextFrame());
                }
                else
                {
                    GameObject logicObject = new GameObject();
                    PlanetDefendLogic logic = logicObject.AddComponent<PlanetDefendLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
