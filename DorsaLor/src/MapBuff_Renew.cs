/// <summary>
/// Map pickup: heals hitPoints in all, spread over duration in one-second ticks.
/// </summary>
public class MapBuff_Renew : BuffAddHP
{
	public MapBuff_Renew(float duration, int hitPoints)
		: base(duration, hitPoints)
	{
	}
}
