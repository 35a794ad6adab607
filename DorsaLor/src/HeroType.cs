/// <summary>
/// Values are implicit, so each is its line's position. StringBuffer's m_HeroType and
/// m_HeroTypeAssets are indexed by (int)HeroType, so the order up to Count follows those tables.
/// </summary>
public enum HeroType
{
	Destruction,
	Electric,
	Glitch,
	Frost,
	Monk,
	Blood,
	Mage,
	Druid,
	Summoner,
	Archer,
	Warrior,
	Ninja,
	AirMaster,
	Telekinesis,
	Smoke,
	Count,

	/// <summary>
	/// Loop bound over every hero, the same as Count.
	/// </summary>
	All = Count,
	/// <summary>
	/// The fire hero of the story tutorials and the hero every account starts with.
	/// </summary>
	Daemon = Destruction,
	Main = Destruction,

	/// <summary>
	/// Bot-only types; no table has an entry for them.
	/// </summary>
	Cleric = Count + 1,
	Wizard,
}
