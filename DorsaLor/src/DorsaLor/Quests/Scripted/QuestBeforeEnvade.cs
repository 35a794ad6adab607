using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestBeforeEnvade : QuestScripted
    {
        public QuestBeforeEnvade(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The talk before the first invasion runs on the player's own planet, through a BeforeEnvadeLogic bound to this
        /// quest; activation elsewhere succeeds without it.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GameObject logicObject = new GameObject();
                    BeforeEnvadeLogic logic = logicObject.AddComponent<BeforeEnvadeLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
