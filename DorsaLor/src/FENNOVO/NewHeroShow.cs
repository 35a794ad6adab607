/*
 * Listens for player init, building construction and the end of talent research. It opens the
 * new-character window when player prefs list heroes still to show for the current landlord
 * player.
 */
using UnityEngine;

using DorsaLor.Scripts;

namespace FENNOVO
{
	public class NewCharShow
	{

	}

	public class NewHeroShow
	{
		string m_PlayerId = string.Empty;

		public NewHeroShow()
		{
			GUIEventManager.m_OnPlayerInitClbck += PlayerInit;
			EventManager.m_ConstructionCallback += BuildingConstruct;
			GUIEventManager.m_OnTalentResearchEndClbck += TalentResearchEnd;

			CheckHeroesToCreate();
		}

		/// <summary>
		/// Returns false and does nothing unless the player was just created. Otherwise it records
		/// the player's hero as new when PlayerInfo says so, then opens the window if any hero is
		/// pending.
		/// </summary>
		bool PlayerInit(GamePlayer player, bool afterCreation)
		{
			if (!afterCreation)
				return false;

			string pid = GUIManager.m_MyGameManager.m_LandLord.PlayerId;

			if (DorsaLor.Info.PlayerInfo.isShowNewHero(player.m_HeroType))
				PlayerPrefsHelper.AddNewHero(pid, player.m_HeroType);

			if (PlayerPrefsHelper.AnyHeroesToShow(pid))
				GUIManager.m_Instance.OpenEventWindow(GUICanvasWindow.WindowType.NewChar, true, true, true, false);

			return true;
		}

		public void SendRequest()
		{
			if (PlayerPrefsHelper.AnyHeroesToShow(GUIManager.m_MyGameManager.m_LandLord.PlayerId))
				GUIManager.m_Instance.OpenEventWindow(GUICanvasWindow.WindowType.NewChar, true, true, true, false);
		}

		void CheckHeroesToCreate()
		{
		}

		/// <summary>
		/// Only hero-house buildings go on to the check.
		/// </summary>
		void BuildingConstruct(BuildingBase building)
		{
			if (!BuildingManager.IsHeroHouse(building.m_BuildingType))
				return;

			CheckHeroesToCreate();
		}

		void TalentResearchEnd(string charId, TalentBase talent)
		{
			CheckHeroesToCreate();
		}

		public void ClearData()
		{
			// Keeps m_PlayerId in step with the current landlord player id.
			if (!string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId))
			{
				m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
			}
		}
	}
}
