/*
 * Applies a reflection buff to the caster for the JSON duration; ApplyParentChange rebuilds the
 * buff, and the UI reports that same duration.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellWarriorReflection : SpellApplyBuffOnParent
{
	public SpellWarriorReflection( JSONClass json, JSONClass baseJson ) : base( json, baseJson )
	{
		m_Duration = GetValueForKey( "duration", json, baseJson ).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		m_Buff = new BuffReflection( m_Duration );
		m_Buff.m_ParentSpell = this;
	}
	
	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
