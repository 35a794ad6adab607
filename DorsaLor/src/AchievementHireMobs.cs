/*
 * A progress achievement whose progress is always 0; PlayerHiredMob only passes the player to
 * CheckForCompilation.
 */
using DorsaLor.Info;

public class AchievementHireMobs : AchievementProgressBase
{
	public AchievementHireMobs(SimpleJSONExt.JSONClass json): base(json)
	{
	}

	public override int GetProgress(PlayerInfo player)
	{
		return 0;
	}

	void PlayerHiredMob(PlayerInfo player)
	{
		CheckForCompilation(player);
	}
}
