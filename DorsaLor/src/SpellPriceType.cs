/// <summary>
/// Two members with implicit values: BloodCharge is 0 and Leaf is 1.
/// </summary>
public enum SpellPriceType 
{
	BloodCharge,
	Leaf,
}
