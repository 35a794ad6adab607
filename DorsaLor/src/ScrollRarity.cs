public enum ScrollRarity
{
	Common,
	Rare,
	Epic,
	Legendary,
	/// <summary>
	/// Count is 4, the number of rarities, and is not a rarity itself.
	/// </summary>
	Count,
	/// <summary>
	/// No rarity; outside 0 to Count.
	/// </summary>
	None
}
