using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestHouse : QuestScripted
    {
        public QuestHouse(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The house lesson runs on the player's own planet, through a QuestHouseLogic bound to this
        /// quest; activation elsewhere succeeds without it.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GameObject logicObject = new GameObject();
                    QuestHouseLogic logic = logicObject.AddComponent<QuestHouseLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
