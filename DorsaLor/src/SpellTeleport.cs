/*
 * A channelled teleport. On server confirmation it sets the buff's destination to the second point
 * and adds the buff to the caster. The decision-making side keeps it as the active buff, so
 * SpellTiming cancels it on damage, movement or another spell.
 */
using UnityEngine;

public class SpellTeleport : SpellTiming, IGeneralSpell
{
	private BuffTeleport m_Teleport;
	private float m_Duration;
	private float m_EffectValue;

	public SpellTeleport(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
		m_IcoType = PrefabUnsorted.IcoReturnToTheShip;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_Teleport = new BuffTeleport(m_Duration);
		m_Teleport.m_ParentSpell = this;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;

		// The same buff instance is reused for every cast, so its destination is set again before
		// each AddBuff.
		m_Teleport.SetTeleportPosition(secondPoint);
		var b = m_Parent.AddBuff(m_Teleport);
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_ActiveBuff = b;
		}
		return true;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Heal;
	}
}
