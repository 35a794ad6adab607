/*
 * An earth ball spell with charges that also holds a lava ball variant built from the same JSON
 * and returned by GetLavaSpell. On the first parent change, the lava spell takes this spell's
 * parent and type.
 */
using SimpleJSONExt;

public class SpellEarthBalls : SpellBallWithCharges, ILavaSpells
{
	public SpellLavaBall m_LavaSpell;

	public SpellEarthBalls(JSONClass json, JSONClass baseJson) : base(json, baseJson)
	{
		m_DamageType = DamageType.Physic;
		m_LavaSpell = new SpellLavaBall(json, baseJson);
		m_IcoType = PrefabUnsorted.IcoEarthBalls;
	}

	public ElementBase GetLavaSpell()
	{
		return m_LavaSpell;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		if(m_LavaSpell.m_Parent == null)
		{
			m_LavaSpell.m_Parent = m_Parent;
			m_LavaSpell.m_SpellType = m_SpellType;
		}
	}
}
