/// <summary>
/// Map pickup: the damage dealt is raised by effectvalue (0.25 adds 25%) for duration.
/// </summary>
public class MapBuff_Damage : BuffIncreaseDamage
{
	public MapBuff_Damage(float duration, float effectValue)
		: base(duration, effectValue)
	{
	}
}
