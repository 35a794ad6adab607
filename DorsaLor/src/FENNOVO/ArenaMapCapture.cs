/*
 * Turns a capturable arena object into a team tag for its minimap marker, then switches between a
 * neutral background image and a team-tinted icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class ArenaMapCapture : ArenaMapObj
	{
        public void SetCapture(ArenaObject obj)
        {
			if (obj == null)
			{
				return;
			}

			// Team1 is the fallback for any object that is neither a flag nor a train station.
			BaseObject.MobTag team = BaseObject.MobTag.Team1;
			if (obj is TerritoryFlag)
			{
				team = (obj as TerritoryFlag).m_CurrentTeam;
			}
			else if (obj is Train_StationStart)
			{
				team = BaseObject.MobTag.None;
			}
			else if (obj is Train_StationFinish)
			{
				team = (obj as Train_StationFinish).m_CurrTeam;
			}

			SetTag(team);
		}

		protected override void SetColorByTag()
		{
			if (m_Tag == BaseObject.MobTag.None)
			{
				m_Back.gameObject.SetActive(true);
				m_Ico.gameObject.SetActive(false);

				m_Ico.color = GUIColors.GetColorByMobTag(m_Tag);
			}
			else
			{
				m_Back.gameObject.SetActive(false);
				m_Ico.gameObject.SetActive(true);

				m_Ico.color = GUIColors.GetColorByMobTag(m_Tag);
			}
		}

	}
}
