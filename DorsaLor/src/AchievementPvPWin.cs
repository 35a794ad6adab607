/*
 * Defines win-based progress achievements: attack wins, a separate attack-win-100 counter and
 * defence wins. Each class hooks PlayerHasProgress to an event, removes it in PrepareToDestroy,
 * and reads its count from the player's statistics, falling back to 0.
 */
using DorsaLor.Info;

#region ATTACK
public class AchievementAttackWin : AchievementProgressBase
{
	public AchievementAttackWin(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerAttackWin += PlayerHasProgress;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerAttackWin -= PlayerHasProgress;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetPlanetAttackWin();
		}
		return 0;
	}
}
#endregion

#region ATTACK_WIN_100
/// <summary>
/// Inherits the attack-win subscription and changes only which statistic counts as progress.
/// </summary>
public class AchievementAttackWin100 : AchievementAttackWin
{
	public AchievementAttackWin100(SimpleJSONExt.JSONClass json): base(json)
	{
		
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetPlanetAttackWin100();
		}
		return 0;
	}
}
#endregion

#region DEFENCE
public class AchievementDefenceWin : AchievementProgressBase
{
	public AchievementDefenceWin(SimpleJSONExt.JSONClass json): base(json)
	{
		// Defence progress is rechecked when a player is initialized, not on a win event.
		EventManager.m_PlayerInit += PlayerHasProgress;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerInit -= PlayerHasProgress;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetPlanetDefenceWin();
		}
		return 0;
	}
}
#endregion
