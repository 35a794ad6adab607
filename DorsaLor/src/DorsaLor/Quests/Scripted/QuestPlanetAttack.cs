using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestPlanetAttack : QuestScripted
    {
        public QuestPlanetAttack(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The planet attack lesson runs on the player's own planet, through a QuestPlanetAttackLogic bound to this
        /// quest; activation elsewhere succeeds without it.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GameObject logicObject = new GameObject();
                    QuestPlanetAttackLogic logic = logicObject.AddComponent<QuestPlanetAttackLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
