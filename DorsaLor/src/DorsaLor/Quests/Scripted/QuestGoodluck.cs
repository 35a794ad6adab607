using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;


namespace DorsaLor.Quests.Scripted
{
    public class QuestGoodluck : QuestScripted
    {
        public QuestGoodluck(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// The good-luck tutorial runs on the player's own planet, through a GoodluckLogic bound to this
        /// quest; activation elsewhere succeeds without it.
        /// </summary>
        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GameObject logicObject = new GameObject();
                    GoodluckLogic logic = logicObject.AddComponent<GoodluckLogic>();
                    logic.m_Quest = this;
                }

                return true;
            }

            return false;
        }
    }
}
