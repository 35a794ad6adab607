using SimpleJSONExt;

/// <summary>
/// The fire hero's channelled beam: a long, narrow spray.
/// </summary>
public class SpellFireBeam : SpellSpray
{
	public SpellFireBeam(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab()
	{
		return GetAppropriatePrefabInfoArea(PrefabSpellsCommon.FireBeam, PrefabSpellsCommon.FireBeamEnemy);
	}
}
