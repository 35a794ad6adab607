using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestPlanetEnvade : QuestScripted
    {
        public QuestPlanetEnvade(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The first invasion: players past the tutorial get the quest completed after a short wait;
        /// tutorial players get a PlanetEnvadeLogic bound to this quest.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (!PlayerInfo.PlayerStatistics.IsTutorial())
                {
                    PlayerInfo.GameManager.StartCoroutine(TellQuestToCompleteInTheNextFrame());
                }
                else
                {
                    GameObject logicObject = new GameObject();
                    PlanetEnvadeLogic logic = logicObject.AddComponent<PlanetEnvadeLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
