/*
 * Manages two stealth buffs. A passive BuffStealth2, built from radius and time, goes on the
 * caster as soon as the parent is set. A BuffStealth2Active with the duration is added on each
 * successful server creation. DecreaseRadius lowers the radius reported to the UI.
 */
using UnityEngine;

public class SpellStealth2 : ActiveSpell, IDecRadiusSpell
{
	private float m_Duration;

	private float m_Radius;

	private float m_Time;

	private BuffStealth2 m_Buff;

	private BuffStealth2Active m_BuffActive;

	public SpellStealth2(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
		m_Time = ElementBase.GetValueForKey("time", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		m_Buff = new BuffStealth2(m_Radius, m_Time);
		m_Buff.m_ParentSpell = this;
		// Unlike the active buff, the passive buff is attached at once, without any cast.
		m_Parent.AddBuff(m_Buff);
		m_BuffActive = new BuffStealth2Active(m_Duration);
		m_BuffActive.m_ParentSpell = this;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (m_BuffActive != null)
		{
			m_Parent.AddBuff(m_BuffActive);
		}
		return true;
	}

	public void DecreaseRadius(float radius)
	{
		m_Radius -= radius;
	}

	public override float GetRadiusForUI()
	{
		return m_Radius;
	}
}
