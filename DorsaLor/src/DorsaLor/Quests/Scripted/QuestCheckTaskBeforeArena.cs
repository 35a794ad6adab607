using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestCheckTaskBeforeArena : QuestScripted
    {
        public QuestCheckTaskBeforeArena(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The daily task check before the first arena runs on the player's own planet, through a CheckTaskBeforeArenaLogic bound to this
        /// quest; activation elsewhere succeeds without it.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GameObject logicObject = new GameObject();
                    CheckTaskBeforeArenaLogic logic = logicObject.AddComponent<CheckTaskBeforeArenaLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
