/*
 * Implements a leap attack: the caster moves through FastMovement, and on landing damages mobs in
 * a radius, knocks each away and stuns it, then briefly stuns itself. MakeBuff prepares the leap
 * buff, a knockback movement buff, the target stun and the casting stun. Only the side responsible
 * for decisions runs the area cast and route correction. Knockback and stun come from
 * ApplySpecialEffectOnTarget, with m_LastPower carrying the push strength from one overload to the
 * other.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellWarriorOnslaught : FastMovement
{
	float m_PushPowerMax;
	float m_PushPowerMin;
	BuffFastMovement m_FastBuffEnemy; // To launch the enemy in the air
	float m_FlyingTime; // How long the hero is fliyng?

	float m_StunDuration;
	DebuffStun m_Stun;

	float m_MyStunDuration;
	BuffCastingStun m_MyStun;

	float m_LastPower; // The last parameter is used in route calculations

	public SpellWarriorOnslaught( JSONClass json, JSONClass baseJson ) : base( json, baseJson )
	{
		// Init effect parameters
		m_PushPowerMax = GetValueForKey( "power", json, baseJson ).AsFloat;
		m_PushPowerMin = GetValueForKey( "min", json, baseJson ).AsFloat;
		m_FlyingTime = GetValueForKey( "time", json, baseJson ).AsFloat;
		m_Radius = GetValueForKey( "radius", json, baseJson ).AsFloat;
		m_StunDuration = GetValueForKey( "duration", json, baseJson ).AsFloat;
		m_MyStunDuration = GetValueForKey( "period", json, baseJson ).AsFloat;

		c_Distance = 0f;
	}

	protected override void MakeBuff()
	{
		m_FastBuff = new BuffWarriorOnslaught( this, m_FlyingTime );
		m_FastBuffEnemy = new BuffFastMovement( 10f );
		m_FastBuffEnemy.m_ParentSpell = this;
		m_FastBuffEnemy.m_ChargeSpeed = m_ChargeSpeed;

		m_Stun = new DebuffStun( m_StunDuration );
		m_Stun.m_ParentSpell = this;

		m_MyStun = new BuffCastingStun( m_MyStunDuration );
		m_MyStun.m_ParentSpell = this;
		// Hidden from the buff icons, this keeps the caster stunned for the period value after
		// landing.
		m_MyStun.m_ShowIcon = false;
	}

	public void StopAnimation()
	{
		GetInstantiatedPrefab( PrefabSpellsCommon.Warrior_OnslaughtHit, m_Parent.m_Transform );

		WarriorAnimation anim = ( m_Parent as GameMobBase ).m_MobAnimation as WarriorAnimation;
		if( anim != null )
		{
			anim.PlayOnslaughtHit();
		}
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = base.InsertParamsInLocalization( loc, player );

		// Info gives a duration as integer rounded value
		loc = loc.Replace( "[duration]", RoundFloat( m_StunDuration ).ToString() );
		return loc;
	}


	public void WarriorLanded()
	{
		if( GetGameManager().IsResponsibleForDecisions() )
		{
			// Only mobs within m_Radius of the landing point are hit, with the damage flag.
			SpellCastArea.CastSpellAreaAtPointOnlyMobs( this, m_Parent.GetLocalPosition(), m_Radius, (byte) CastSpellAreaFlag.Damage );
		}
		StopAnimation();

		m_Parent.AddBuff( m_MyStun );
	}

	public void StunTarget( BaseObject target, float addTime )
	{
		// The stun is extended by the knockback flight time, so a 2 s stun with a 0.5 s flight
		// becomes 2.5 s. The shared debuff's duration is overwritten on each call.
		m_Stun.SetDuration( m_StunDuration + addTime );
		target.AddBuff( m_Stun );
	}

	public override void ApplySpecialEffectOnTarget( BaseObject target )
	{
		Vector3 touchDirection = (target.GetLocalPosition () - m_Parent.GetLocalPosition ());
		float factor = touchDirection.magnitude / m_Radius;
		// Push power falls linearly from max at the caster to min at m_Radius: with radius 4, a
		// target 1 away, min 2 and max 10, the factor is 0.25 and the power is 8.
		m_LastPower = m_PushPowerMin * factor + m_PushPowerMax * (1f - factor);

		// The push end point is the target's position moved by the same offset that separates it
		// from the caster, so the target flies straight away from the caster.
		ApplySpecialEffectOnTarget( target, target.GetLocalPosition(), target.GetLocalPosition() + touchDirection  );
	}

	public override void ApplySpecialEffectOnTarget( BaseObject target, Vector3 firstVector, Vector3 secondVector )
	{
		if( GetGameManager().IsResponsibleForDecisions() )
		{
			bool vectorsWereChanged;
			// Shortens secondVector to the point reachable with that power, and when not deciding
			// the vectors are used as passed in.
			CheckPointsForCollisionStatic( target, m_LastPower, firstVector,
			                              ref secondVector, out vectorsWereChanged );

		}
		base.ApplySpecialEffectOnTarget( target, firstVector, secondVector );

		if( m_FastBuffEnemy != null )
		{
			m_FastBuffEnemy.PrepareCharging( firstVector, secondVector, target );
			StunTarget( target, m_FastBuffEnemy.GetMovementDuration() );
		}
	}

	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		if( GetGameManager().IsResponsibleForDecisions() )
		{
			var mob = target as GameMobBase;
			if( mob != null )
			{
				ApplySpecialEffectOnTarget( target );
			}
		}
		return base.ApplyEffectOnTargetEnemy( target, flag, damageFromServer );
	}
			
	protected override void CheckPointsForCollision( Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged , float height = 0 ) 
	{
		// Leap length is the lesser of the spell distance and the requested span, and the check
		// uses height 20.
		float power = Mathf.Min( GetDistance(), ( SecondPoint - FirstPoint ).magnitude );
		CheckPointsForCollisionStatic( m_Parent, power, FirstPoint, ref SecondPoint, out vectorsWereChanged, 20f );
	}
	//////////////////////////


	public override bool CreateSpellFromServer(ushort creationTime , Vector3 firstPoint, Vector3 secondPoint) 
	{
		// Base returns false when the cast starts its execution delay, and then only the onslaught
		// visual is attached to the caster. It lasts 1 s plus the execution delay.
		if( !base.CreateSpellFromServer( creationTime, firstPoint, secondPoint ) )
		{
			PrefabBufferAdvanced.PrefabInfoDestructionStart addEffect = PrefabBufferAdvanced.GetInstantiatedDestructionStartPrefab( PrefabSpellsCommon.Warrior_Onslaught,
                                                                                                                  m_Parent.GetSkinForSpells(), this );
			Transform addEffectT = addEffect.m_Transform;
			addEffectT.parent = m_Parent.m_Transform;
			addEffectT.localPosition = Vector3.zero;
			addEffectT.localRotation = Quaternion.identity;

			addEffect.m_DestructionWithStart.StartCalculation ( 1f + c_SpellExecutionDelay );

			return false;
		}

		return true;
	}
}
