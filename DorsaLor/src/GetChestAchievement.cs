/*
 * Uses chests received as progress: each chest event signals progress, and the count comes from
 * statistics, or 0 without them.
 */
using DorsaLor.Info;
using DorsaLor.League;

public sealed class GetChestAchievement : AchievementProgressBase
{
	public GetChestAchievement(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerGotChest += PlayerHasProgress;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerGotChest -= PlayerHasProgress;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetChestsGotten();
		}
		return 0;
	}
}
