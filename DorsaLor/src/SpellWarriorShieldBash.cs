/*
 * Runs a shield bash: a confirmed cast hits a forward area from the first point towards the
 * second. Each enemy hit gets a hit effect, a silence debuff built in ApplyParentChange, and base
 * damage. Other effects can shorten the cooldown.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellWarriorShieldBash : SpellArea , IDecCooldownSpell
{
	protected float m_SilenceDuration;
	float m_SlowVal;

	DebuffSilence m_Silence;

	public SpellWarriorShieldBash( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
		// Init effect parameters
		m_SilenceDuration = GetValueForKey( "duration", json, baseJson ).AsFloat;
	}
		
	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_Silence = new DebuffSilence( m_SilenceDuration );
		m_Silence.m_ParentSpell = this;
	}

	public void AddDecreaseCooldownEffect( float value )
	{
		// Cuts the cooldown by a fraction of its current value, so calls compound: 10 s with 0.2
		// gives 8 s, then 6.4 s.
		c_CooldownSpell -= c_CooldownSpell * value;
	}
		
	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		//Play prefab on target
		GetAppropriatePrefab( PrefabSpellsCommon.WarriorShieldHitEffect, PrefabSpellsCommon.WarriorShieldHitEffectEnemy, target.GetLocalPosition() + target.m_Transform.up * 1.5f, target.m_Transform.localRotation );
		target.AddBuff( m_Silence );
		return base.ApplyEffectOnTargetEnemy( target, flag, damageFromServer );
	}

	public override bool CreateSpellFromServer( ushort creationTime, Vector3 firstPoint, Vector3 secondPoint )
	{
		if( !base.CreateSpellFromServer( creationTime, firstPoint, secondPoint ) )
		{
			return false;
		}

		// secondPoint minus firstPoint gives the direction of the bash.
		SpellCastArea.CastSpellForward( this, firstPoint, m_Radius, secondPoint - firstPoint, (byte) CastSpellAreaFlag.Damage );

		// Set up instantiated prefab!
		InstantiatedPrefabAtParent( PrefabSpellsCommon.WarriorShieldWave, null );

		return true;
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = base.InsertParamsInLocalization( loc, player );
		
		// Info gives a duration as integer rounded value
		loc = loc.Replace( "[duration]", RoundFloat( m_SilenceDuration ).ToString() );
		return loc;
	}
}
