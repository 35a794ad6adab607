using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestDealDamage : QuestScripted
    {
        public QuestDealDamage(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The damage lesson runs on the player's own planet, through a DealDamageLogic bound to this
        /// quest; activation elsewhere succeeds without it.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GameObject logicObject = new GameObject();
                    DealDamageLogic logic = logicObject.AddComponent<DealDamageLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
