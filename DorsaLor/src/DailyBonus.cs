using SimpleJSONExt;

/// <summary>
/// The daily bonus list (GameHelper, ListType.DailyBonus). A mines bonus speeds the mines up for
/// "boost_duration" seconds times the day's scale; a shield bonus protects the planet.
/// </summary>
public class DailyBonus
{
	public enum BonusType
	{
		Mines,
		Shield,
	}

	static JSONClass m_DailyBonusJson = new JSONClass();
	static int m_BonusBoostDuration;

	public static void InitDailyBonus(JSONClass json)
	{
		m_DailyBonusJson = json != null ? json : new JSONClass();
		m_BonusBoostDuration = m_DailyBonusJson["boost_duration"].AsInt;
	}

	public static JSONClass GetDailyBonusInfo()
	{
		return m_DailyBonusJson;
	}

	public static int GetBonusBoostDuration()
	{
		return m_BonusBoostDuration;
	}
}
