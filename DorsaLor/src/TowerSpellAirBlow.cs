/*
 * Casts one air blow per fire point. Each point is mapped into the tower's axes and given its
 * horizontal outward direction. The spell is created from the point toward one unit further out,
 * all with the shared creation time.
 */
using UnityEngine;

using SimpleJSONExt;

public class TowerSpellAirBlow : TowerSpell
{
	public SpellAirBlowForTower		m_Spell;

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}

		m_Spell.m_Parent		= this;

		return true;
	}
	
	protected override void CastSpellFromServer(ushort creationTime)
	{
		for (short i = 0; i < m_FirePoints.Length; ++i)
		{
			Vector3	point		= GetPointInLocalMatrix(m_FirePoints[i]);
			Vector3	direction	= point - Vector3.Dot(point, transform.up) * transform.up;
			direction.Normalize();
			point				+= GetLocalPosition();
			m_Spell.CreateSpellFromServer(creationTime, point, point + direction);
		}
	}
}
