/*
 * Base for channelled spells that run as a buff on the caster. A confirmed cast records the start
 * position and time, and cancels auto attack on the caster's focus spells. On the decision-making
 * side, once a subclass stores m_ActiveBuff, that buff is stopped if the caster takes non-buff
 * damage (only when m_StopOnDamage is set), uses another spell, or moves too far after a
 * one-second grace period.
 */
using UnityEngine;

public class SpellTiming : ActiveSpell
{
	private const float BonusTimeForLag = 1f;
	/// <summary>
	/// A timestamp taken from UnnyNet.m_LastRealtime when the cast is confirmed.
	/// </summary>
	private float m_CastStartTime;

	protected BuffBase m_ActiveBuff;
	protected Vector3 m_StartPosition;

	/// <summary>
	/// Read in ApplyParentChange, so subclasses set it before that runs.
	/// </summary>
	protected bool m_StopOnDamage = true;

	public SpellTiming()
	{

	}

	public SpellTiming(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{

	}

	public bool IsActive()
	{
		return (m_ActiveBuff != null) && m_ActiveBuff.isActive();
	}

	private void StopCasting()
	{
		// Callers check that m_ActiveBuff is non-null before calling this.
		m_ActiveBuff.StopBuff();
	}

	private void OnDamageReceived(BaseObject target, ElementBase spell, int damage, byte flag)
	{
		BuffBase b = spell as BuffBase;
		// Damage dealt by buffs does not break the channel; any other damage source does.
		if (b == null)
		{
			if (m_ActiveBuff != null)
			{
				StopCasting();
			}
		}
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);

		if (m_ActiveBuff != null)
		{
			// For the first second the start position follows the caster. After that, moving more
			// than about 0.71 units (squared distance 0.5) away stops the channel.
			if (UnnyNet.m_LastRealtime - m_CastStartTime <= BonusTimeForLag)
			{
				m_StartPosition = m_Parent.GetLocalPosition();
			}
			else
			{
				if ((m_Parent.GetLocalPosition() - m_StartPosition).sqrMagnitude > 0.5f)// we moved while channelling
				{
					StopCasting();
				}
			}
		}
	}

	public void OtherSpellWasUsed(ElementBase spell)
	{
		if (m_ActiveBuff != null)
		{
			StopCasting();
		}
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;

		m_StartPosition = m_Parent.GetLocalPosition();
		m_CastStartTime = UnnyNet.m_LastRealtime;

		var spells = m_Parent.GetAvailableSpells();
		for (int i = 0; i < spells.Count; ++i)
		{
			// Every spell of the caster that implements ISpellFocus has its auto attack cancelled.
			if (spells[i] as ISpellFocus != null)
			{
				(spells[i] as ISpellFocus).CancelAutoAttack();
			}
		}

		return true;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		// Listeners are registered only on the decision-making side, so only that side stops the
		// channel on damage or spell use.
		if (GetGameManager().IsResponsibleForDecisions())
		{
			if (m_StopOnDamage)
			{
				m_Parent.AddDamageHandlerListener(OnDamageReceived);
			}
			m_Parent.AddSpellUsedHandlerListener(OtherSpellWasUsed);
		}
	}
}
