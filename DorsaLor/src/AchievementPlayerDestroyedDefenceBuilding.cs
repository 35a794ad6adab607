/*
 * Uses destroyed defence buildings as progress. Every building-destroyed event rechecks completion
 * for that player. The count comes from the defence-building tally in statistics, or 0 when the
 * player has no statistics; PrepareToDestroy drops the subscription.
 */
using DorsaLor.Info;

public class AchievementPlayerDestroyedDefenceBuilding : AchievementProgressBase
{
	public AchievementPlayerDestroyedDefenceBuilding(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerDestroyedBuilding += PlayerDestroyedBuilding;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetDestroyedDefenceBuildings();
		}
		return 0;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerDestroyedBuilding -= PlayerDestroyedBuilding;
	}

	void PlayerDestroyedBuilding(PlayerInfo player, BuildingBase building)
	{
		CheckForCompilation(player);
	}
}
