/// <summary>
/// Map pickup: the owner runs faster by effectvalue for duration.
/// </summary>
public class MapBuff_Speed : BuffIncSpeed
{
	public MapBuff_Speed(float duration, float effectValue)
		: base(duration, effectValue)
	{
	}
}
