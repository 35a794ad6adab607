/*
 * Shows the league update window when this scripted quest is activated on the player's own planet,
 * and requests quest completion once that window is closed.
 */
using DorsaLor.Info;
using DorsaLor.Quests.Info;
using FENNOVO;

namespace DorsaLor.Quests.Scripted
{
    class QuestLeagueInfo : QuestScripted
    {
        public QuestLeagueInfo(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
        }

        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                // Off the home planet, activation still reports success, but no window opens and
                // completion is not requested here.
                if (GameManager.GetGameManager().IsOnMyPlanet())
                {
                    GUIManager.m_Instance.OpenLeagueUpdate(WindowWasClosed);
                }

                return true;
            }

            return false;
        }
        protected void WindowWasClosed()
        {
            TellQuestToComplete();
        }
    }
}
