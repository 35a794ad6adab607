using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// Sets off every arrow the archer's range attack left stuck in the ground or in targets: each
/// explodes with m_Radius. Arrows stay m_ArrowsLifeTime seconds.
/// </summary>
public class SpellArcherDetonation : SpellArea
{
	public float m_ArrowsLifeTime;

	private SpellArcherRangeAttack m_RangeAttack;

	public SpellArcherDetonation(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_ArrowsLifeTime = GetValueForKey("time", json, baseJson).AsFloat;
		m_DamageType = DamageType.Physic;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_RangeAttack = m_Parent.GetSpellByType(SpellType.ArcherRangeAttack) as SpellArcherRangeAttack;
		if (m_RangeAttack != null)
		{
			m_RangeAttack.PrepareSpellForDetonation(this);
		}
	}

	public override void CastSpell(BaseObject target, DorsaLor.Mobs.Welrora.Sensor.Intellect intellect)
	{
		m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition());
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (m_RangeAttack != null)
		{
			m_RangeAttack.ActivateDetonation(creationTime);
		}
		return true;
	}
}
