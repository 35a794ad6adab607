using SimpleJSONExt;

/// <summary>
/// The fire hero's channelled flame in front of the caster.
/// </summary>
public class SpellFireSpray : SpellSpray
{
	public SpellFireSpray(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab()
	{
		return GetAppropriatePrefabInfoArea(PrefabSpellsCommon.FireSpray, PrefabSpellsCommon.FireSprayEnemy);
	}
}
