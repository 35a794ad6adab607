/// <summary>
/// Adds nothing to ElementBase beyond a constructor that forwards both JSON objects.
/// </summary>
public class SpellDruidBodyguard : ElementBase
{
	public SpellDruidBodyguard(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
	}
}
