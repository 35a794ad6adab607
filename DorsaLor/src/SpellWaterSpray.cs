using SimpleJSONExt;

/// <summary>
/// The monk's channelled water jet in front of the caster.
/// </summary>
public class SpellWaterSpray : SpellSpray
{
	public SpellWaterSpray(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab()
	{
		return GetAppropriatePrefabInfoArea(PrefabSpellsCommon.WaterSpray, PrefabSpellsCommon.WaterSprayEnemy);
	}
}
