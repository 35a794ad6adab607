/*
 * Uses stolen magic as progress: the steal-magic event feeds the inherited int callback,
 * PrepareToDestroy unsubscribes it, and statistics supply the amount, or 0.
 */
using DorsaLor.Info;

public class AchievementStealMagic : AchievementProgressBasePlayerInt
{
	public AchievementStealMagic(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_StealMagic += PlayerIntCallback;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_StealMagic -= PlayerIntCallback;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetStolenMagic();
		}
		return 0;
	}
}
