/*
 * Uses collected magic as progress: the collect-magic event feeds the inherited int callback, and
 * the amount comes from the player's statistics, or 0 when there are none.
 */
using DorsaLor.Info;

public class AchievementCollectMagic : AchievementProgressBasePlayerInt
{
	public AchievementCollectMagic(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_CollectMagic += PlayerIntCallback;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_CollectMagic -= PlayerIntCallback;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetCollectedMagic();
		}
		return 0;
	}
}
