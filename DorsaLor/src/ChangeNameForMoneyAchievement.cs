/*
 * Uses paid name changes as progress: each name-change event signals progress, and the count comes
 * from statistics, or 0 without them.
 */
using DorsaLor.Info;

public sealed class ChangeNameForMoneyAchievement : AchievementProgressBase
{
	public ChangeNameForMoneyAchievement(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerChangedName += PlayerHasProgress;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerChangedName -= PlayerHasProgress;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetPaidNameChangesCount();
		}
		return 0;
	}
}
