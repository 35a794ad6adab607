	/// <summary>
	/// Lists price kinds, with None at 0 and Magic through Unics numbered 1 to 5.
	/// </summary>
	public enum PriceType
	{
		None,
		Magic,
		Crystals,
		Stone,
		Item,
		Unics,
	}
