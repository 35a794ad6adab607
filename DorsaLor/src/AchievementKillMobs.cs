/*
 * Uses a player's total mob kills as progress: each kill event rechecks completion for the killer,
 * statistics supply the count (0 without them), and PrepareToDestroy unsubscribes.
 */
using DorsaLor.Info;

public class AchievementKillMobs : AchievementProgressBase
{
	public AchievementKillMobs(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerKilledMob += PlayerKilledMob;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetTotalMobKills();
		}
		return 0;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerKilledMob -= PlayerKilledMob;
	}

	void PlayerKilledMob(PlayerInfo killer, GameMobBase victim)
	{
		CheckForCompilation(killer);
	}
}
