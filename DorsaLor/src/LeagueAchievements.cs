/*
 * Defines two league achievements. The season variant stores a league and season, exposes them
 * through GetLeague and GetSeason, formats them into its text, and never reports itself complete.
 * The plain variant completes once the player's current league is at or above the configured one,
 * checked on each league-reached event.
 */
using DorsaLor.Info;
using DorsaLor.League;

public sealed class LeagueReachedSeasonAchievement : AchievementBase
{
	readonly League m_League;
	readonly int m_Season;

	public LeagueReachedSeasonAchievement(SimpleJSONExt.JSONClass json) : base(json)
	{
		m_League = EnumHelper.ParseEnum<League>(json["league"].Value);
		m_Season = json["season"].AsInt;
	}

	public override bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer)
	{
		return false;
	}

	public League GetLeague()
	{
		return m_League;
	}

	public int GetSeason()
	{
		return m_Season;
	}

	public override string InsertParametersInLocalization(string loc)
	{
		string res = base.InsertParametersInLocalization(loc);
		// The text is a format string: {0} receives the yellow league name and {1} the season, so
		// season 3 becomes <color=#ffff00>3</color>.
		return string.Format(res, "<color=#ffff00>"+LocalizationManager.GetLeagueNameLocalization(m_League) + "</color>",
			"<color=#ffff00>"+m_Season + "</color>");
	}
}

public sealed class LeagueReachedAchievement : AchievementBase
{
	readonly League m_League;

	public LeagueReachedAchievement(SimpleJSONExt.JSONClass json): base(json)
	{
		m_League = EnumHelper.ParseEnum<League>(json["league"].Value);
		EventManager.m_LeagueReached += LeagueReached;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_LeagueReached -= LeagueReached;
	}

	void LeagueReached(PlayerInfo playerInfo, League league)
	{
		if (playerInfo.GameManager.m_LandLord.PlayerAchievements != null && IsAchievementComplete(playerInfo, null))
		{
			playerInfo.GameManager.m_LandLord.PlayerAchievements.AskForAchievementComplete(m_AchId);
		}
	}

	public override string InsertParametersInLocalization(string loc)
	{
		string res = base.InsertParametersInLocalization(loc);
		return res.Replace("[league]", "<color=#ffff00>" + LocalizationManager.GetLeagueNameLocalization(m_League) + "</color>");
	}

	public override bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer)
	{
		// Compares enum values, so the League enum's order decides which leagues count as reached.
		return info.GetLeagueInfo().GetLeague() >= m_League;
	}
}
