/*
 * Lights and animates achievement stars from level data and hides stars beyond m_MaxLevel. For
 * example, with m_Level 3 and m_ClaimLevel 2, completeStars is 2, so stars 0-1 are lit, stars 2-3
 * are lit and bounce, and the rest stay unlit.
 */
namespace FENNOVO
{
	public sealed class StarsInfo : UnityEngine.MonoBehaviour
	{
		public StarInfo[] m_Stars;

		public void SetCount(GUICanvasAchievements.AchievementGUIData data)
		{
			int completeStars = data.m_Level;

			if (data.m_ClaimLevel == 0)
			{
				completeStars = data.m_Level - (data.m_Complete && data.m_Recieve ? 0 :1);
			}
			else
			{
				completeStars = data.m_Level - 1;
			}

			for (int i = 0; i < m_Stars.Length; i++)
			{
				if (data.m_ClaimLevel == 0)
				{
					m_Stars[i].GiveData(i < completeStars, false);
				}
				else
				{
					if (i < completeStars + data.m_ClaimLevel)
					{
						m_Stars[i].GiveData(true, i >= completeStars);
					}
					else
					{
						m_Stars[i].GiveData(false, false);
					}
				}

				m_Stars[i].gameObject.SetActive(i < data.m_MaxLevel);
			}
		}
	}
}
