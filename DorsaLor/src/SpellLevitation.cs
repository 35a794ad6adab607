/*
 * A neutral spell with zero damage that gives its caster a speed-increase buff for a fixed
 * duration when the server confirms the cast.
 */
using UnityEngine;

public class SpellLevitation : ElementBase
{
	private BuffIncSpeedUnderground m_Speed;

	private float m_Duration;

	private float m_SpeedIncrease;

	public SpellLevitation(float cooldown, float duration, float increaseSpeedVal)
		: base(0, cooldown, 0f)
	{
		m_Duration = duration;
		m_SpeedIncrease = increaseSpeedVal;
	}

	protected override void ApplyParentChange()
	{
		// The buff exists only after a parent change; before that m_Speed is null and a confirmed
		// cast adds nothing.
		m_Speed = new BuffIncSpeedUnderground(m_Duration, m_SpeedIncrease);
		m_Speed.m_ParentSpell = this;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Neutral;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (m_Speed != null)
		{
			m_Parent.AddBuff(m_Speed);
		}
		return true;
	}
}
