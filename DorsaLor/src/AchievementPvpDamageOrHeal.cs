/*
 * Uses combined arena damage and healing as progress. The damage and heal events both feed the
 * same inherited int callback, PrepareToDestroy removes both, and statistics supply the total, or
 * 0.
 */
using DorsaLor.Info;

public class AchievementPvpDamageOrHeal : AchievementProgressBasePlayerInt
{
	public AchievementPvpDamageOrHeal(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerMadeDamage += PlayerIntCallback;
		EventManager.m_PlayerMadeHeal += PlayerIntCallback;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerMadeDamage -= PlayerIntCallback;
		EventManager.m_PlayerMadeHeal -= PlayerIntCallback;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetTotalDamageAndHealOnArena();
		}
		return 0;
	}
}
