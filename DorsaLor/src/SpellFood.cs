/*
 * A heal spell configured from JSON with an effect value and a duration. When the server confirms
 * a cast, it gives the caster an eating buff whose amount is a fraction of the caster's maximum
 * hit points. It never starts from a gesture, since CheckGesture always returns false.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellFood : SpellTiming, IGeneralSpell
{
	private BuffEating m_addHP;

	private float m_Duration;

	private float m_EffectValue;

	public SpellFood(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_EffectValue = GetValueForKey("effectvalue", json, baseJson).AsFloat;
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
		m_IcoType = PrefabUnsorted.IcoBuffEat;
	}

	public override byte GetSpellSlotForItems()
	{
		return 0;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// The buff is rebuilt on each parent change; the damage given here is replaced at cast
		// time by the hit-point-based amount.
		m_addHP = new BuffEating(m_Duration, m_Damage);
		m_addHP.m_ParentSpell = this;
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		return false;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// The amount is truncated to int. For example, 250 max hit points with effectvalue 0.1
		// gives 25.
		m_addHP.m_Damage = (int)((float)m_Parent.MaxHitPoints * m_EffectValue);
		m_addHP.SetDuration(m_Duration);
		BuffBase buffBase = m_Parent.AddBuff(m_addHP);
		if (GetGameManager().IsResponsibleForDecisions())
		{
			// Only the decision-making side keeps the returned buff as the active buff; other
			// clients just apply it.
			m_ActiveBuff = buffBase;
		}
		return true;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Heal;
	}
}
