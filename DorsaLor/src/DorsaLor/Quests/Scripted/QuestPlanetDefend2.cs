using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestPlanetDefend2 : QuestScripted
    {
        public QuestPlanetDefend2(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The second defence lesson: players past the tutorial get the quest completed after a short
        /// wait; tutorial players get a PlanetDefendLogic2 bound to this quest.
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
                    PlanetDefendLogic2 logic = logicObject.AddComponent<PlanetDefendLogic2>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
