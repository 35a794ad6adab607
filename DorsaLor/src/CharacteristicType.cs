/// <summary>
/// Index into BaseObject's characteristic arrays, which have seven slots. Power is slot 0
/// (MOBA_Goblin reads it there).
/// </summary>
public enum CharacteristicType
{
	Power,
	Armor,
	ArmorPenetration,
	SpellPenetration,
	Resistance,
	CriticalRaiting,
}
