using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Battle history card for one arena battle: result, arena, score of both teams (the local
    /// player's first), duration and time since the battle.
    /// </summary>
    public class ArenaHistoryInfo : MonoBehaviour, IBufferable
    {
        public Text m_HdrWin = null;
        public Text m_ArenaName = null;
        public Text m_Score = null;
        public Text m_Duration = null;
        public Text m_TimeAgo = null;

        BattleHistory.ArenaStory m_Story;

        /// <summary>
        /// "win" is the winning team's number (1 or 2, as the mob tags count teams); the local
        /// player's team is m_MyTeamNum + 1.
        /// </summary>
        public void SetInfo(BattleHistory.Story story)
        {
            var arenaStory = story as BattleHistory.ArenaStory;
            if (arenaStory == null)
            {
                return;
            }
            m_Story = arenaStory;

            bool win = m_Story.m_Winner == m_Story.m_MyTeamNum + 1;
            m_HdrWin.text = win ? GUICanvasBattleHistory.c_Victory : GUICanvasBattleHistory.c_Defeat;
            m_ArenaName.text = LocalizationManager.GetArenaLocalization(m_Story.m_ArenaName);

            if (m_Story.m_Scores.Length > 1)
            {
                int myTeam = m_Story.m_MyTeamNum < m_Story.m_Scores.Length ? m_Story.m_MyTeamNum : 0;
                m_Score.text = m_Story.m_Scores[myTeam] + " : " + m_Story.m_Scores[1 - myTeam];
            }
            m_Duration.text = GUICanvasBattleHistory.c_Duration + ": " + LocalizationManager.GetTimeLocalization(m_Story.m_Duration);

            int value = SunnyFunctions.ConvertTimeToSingleForm((int)(ServerTime.GetServerTime() - m_Story.m_Time));
            m_TimeAgo.text = LocalizationManager.GetTimeLocalization(value) + " " + LocalizationManager.c_Ago;
        }

        public void ClearForBuffer()
        {
            m_Story = null;
        }
    }
}
