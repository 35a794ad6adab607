/*
 * Banner announcing a completed achievement. It shows a localized header and title, plus stars for
 * the achievement's depth in the achievement tree, then hides itself after m_ShowTime seconds.
 * Depth is found by a depth-first search from each top-level id in
 * AchievementManager.m_InitialAchievements. An id not found in any tree yields 0 stars.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public sealed class PnlAchievementComplete : MonoBehaviour
    {
        public Text m_PanelHeader;
        public Text m_AchievementTitle;

        public DualStateImage[] m_Stars;

        public float m_ShowTime = 3.0f;

        public void Show(AchievementGroup achievement)
        {
            gameObject.SetActive(true);
            m_PanelHeader.text = LocalizationManager.GetLocalization("w_ac_cmp");
            string title = LocalizationManager.GetAchieveLocalization(achievement);
            m_AchievementTitle.text = title;
            int level = GetAchievementLevel(achievement.m_AchId);
            // At most five stars are shown whatever m_Stars.Length is.
            SetStarsCount(level, 5);
            StartCoroutine(HideInTime());
        }

        private void SetStarsCount(int count, int max)
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                // Stars below count are lit; the rest stay visible but unlit, if within max.
                m_Stars[i].SetActive(i < count);
                // Any star at index max or beyond is hidden. With 7 stars, count 2 and max 5:
                // stars 0-1 are lit, 2-4 unlit, and 5-6 hidden.
                m_Stars[i].gameObject.SetActive(i < max);
            }
        }

        private int GetAchievementLevel(int achId)
        {
            foreach (int topLevelAchievementId in AchievementManager.m_InitialAchievements)
            {
                AchievementGroup achievement = AchievementManager.GetAchieveByID(topLevelAchievementId);
                if (achievement != null)
                {
                    int achievementLevel = GetAchievementLevelFromGroup(0, achievement, achId);
                    // Only depths above 0 count as found, so a top-level id itself ends with level
                    // 0.
                    if (achievementLevel > 0)
                        return achievementLevel;
                }
            }
            return 0;
        }

        /// <summary>
        /// Recursive search returning the depth of achID below group, counting from startLevel, or
        /// -1 when absent. A grandchild of a top-level group returns 2.
        /// </summary>
        private int GetAchievementLevelFromGroup(int startLevel, AchievementGroup group, int achID)
        {
            // A match at depth 0 returns 0, which callers treat like not found.
            if (group.m_AchId == achID)
                return startLevel;
            if (group.m_Children != null)
            {
                foreach (int childId in group.m_Children)
                {
                    AchievementGroup child = AchievementManager.GetAchieveByID(childId);
                    if (child != null)
                    {
                        int achievementLevel = GetAchievementLevelFromGroup(startLevel + 1, child, achID);
                        if (achievementLevel > 0)
                            return achievementLevel;
                    }
                }
            }
            return -1;
        }

        private IEnumerator HideInTime()
        {
            // Real-time wait ignores Time.timeScale, so the banner still hides while the game is
            // paused.
            yield return new WaitForSecondsRealtime(m_ShowTime);
            gameObject.SetActive(false);
        }
    }
}
