/// <summary>
/// Map pickup: the damage taken is lowered by effectvalue (0.3 takes 30% off) for duration.
/// </summary>
public class MapBuff_Armor : BuffDecDamage
{
	public MapBuff_Armor(float duration, float effectValue)
		: base(duration, effectValue)
	{
	}
}
