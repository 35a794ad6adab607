/*
 * Keeps its parent's kill-event subscription but counts only mobs killed during planet attacks as
 * progress.
 */
using DorsaLor.Info;

public class AchievementKillMobsPlanetAttack : AchievementKillMobs
{
	public AchievementKillMobsPlanetAttack(SimpleJSONExt.JSONClass json): base(json)
	{
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetPlanetAttackMobKills();
		}
		return 0;
	}
}
