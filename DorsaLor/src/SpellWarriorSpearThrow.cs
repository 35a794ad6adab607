/*
 * Throws a spear that drags each enemy mob it hits along its path and stuns all of them once it
 * stops. Launching records the pooled prefab, clears the hit list and installs SpearStopped as the
 * trigger's destroy callback. Each mob hit goes through ApplySpecialEffectOnTarget, which on the
 * deciding side shortens the drag path, then prepares the movement buff and records the target.
 * When the spear stops with a collision, SpearStopped stuns every recorded target, removes itself
 * and destroys the ball.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;

public class SpellWarriorSpearThrow : SpellBallBase
{
	float m_StunDuration;
	DebuffStun m_Stun;

	protected BuffFastMovement m_FastBuff; // To launch the enemy in the air

	PrefabBufferAdvanced.PrefabInfoBallObject m_InstantiatedPrefab; // With it will be easier to cooperate with spear

	List<BaseObject> m_CurrentTargets = new List<BaseObject>();

	public SpellWarriorSpearThrow( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
		// Init effect parameters
		m_StunDuration = GetValueForKey( "time", json, baseJson ).AsFloat;

		m_PassThrough = true;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_Stun = new DebuffStun( m_StunDuration );
		m_Stun.m_ParentSpell = this;

		m_FastBuff = new BuffFastMovement( 10f );
		m_FastBuff.m_ParentSpell = this;
		// Dragged targets move at the spear's velocity.
		m_FastBuff.m_ChargeSpeed = m_Velocity;
	}

	void SpearStopped( SpellTriggerBall trigger, SpellTrigger.DestroyType type, BaseObject target, Vector3Short direction )
	{
		// A stop without collision stuns nobody.
		if( type != SpellTrigger.DestroyType.NoCollision )
		{
			for( int i = 0; i < m_CurrentTargets.Count; i++ )
			{
				m_CurrentTargets[ i ].AddBuffWithSync( m_Stun );
			}
		}
		// The callback is removed before the ball is destroyed, so each launch must install it
		// again, as LaunchSpellBall does.
		m_InstantiatedPrefab.m_TriggerBall.SetInsteadDestroyCallback( null );
		m_InstantiatedPrefab.m_TriggerBall.DestroyBall( type, direction, target );
	}

	protected override SpellTriggerBall CreateTriggerBall( PrefabBufferAdvanced.PrefabInfoBallObject obj )
	{
		var res = base.CreateTriggerBall( obj );
		// Позиция снаряда будет приходить в запросе, передавать направление нет смысла.
		res.m_SendPositionInsteadOfDirection = true;

		return res;
	}
		
	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		PrefabBufferAdvanced.PrefabInfoBallObject myPrefabInfo = GetHeroAsset( HeroType.Warrior, PrefabSpellsCommon.WarriorSpear,
		                                                                           PrefabSpellsCommon.WarriorSpearEnemy,
		                                                                       PrefabBufferAdvanced.MainObjectConstructor<PrefabBufferAdvanced.PrefabInfoBallObject>
		                                                                     ) as PrefabBufferAdvanced.PrefabInfoBallObject;
		
		myPrefabInfo.InitWithSpell( this );
		return myPrefabInfo;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall( ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo )
	{
		PrefabBufferAdvanced.PrefabInfoBallObject result = base.LaunchSpellBall( creationTime, location, forward, up, prefabInfo );

		// Stored so the stop handler and the drag calculations can reach the ball's trigger and
		// movement.
		m_InstantiatedPrefab = prefabInfo;
		SpellTriggerBall trigBall = prefabInfo.m_TriggerBall;
		if( trigBall != null )
		{
			trigBall.SetInsteadDestroyCallback( SpearStopped );
		}

		// Clearing here means the stun applies only to targets of the current throw.
		m_CurrentTargets.Clear();
		return result;
	}
	
	public override void ApplySpecialEffectOnTarget( BaseObject target )
	{
		// The drag end point is the target's position plus the ball's current velocity vector,
		// which points along the flight direction.
		ApplySpecialEffectOnTarget( target, target.GetLocalPosition(), target.GetLocalPosition() + m_InstantiatedPrefab.m_BallMovement.m_Velocity  );
	}

	public override void ApplySpecialEffectOnTarget( BaseObject target, Vector3 firstVector, Vector3 secondVector )
	{
		if( GetGameManager().IsResponsibleForDecisions() )
		{
			bool vectorsWereChanged;
			// Drag length is the spear's remaining flight time times its speed: 0.5 s left at 20
			// per second allows 10 units.
			FastMovement.CheckPointsForCollisionStatic( target, m_InstantiatedPrefab.m_TriggerBall.GetTimeLeft() * m_Velocity, firstVector, ref secondVector, out vectorsWereChanged , 0 );
		}
		base.ApplySpecialEffectOnTarget( target, firstVector, secondVector );
		
		if( m_FastBuff != null )
		{
			m_FastBuff.PrepareCharging( firstVector, secondVector, target );
		}

		// Recorded on every side, not only the deciding one, and a target hit twice is recorded
		// twice.
		m_CurrentTargets.Add( target );
	}

	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		// Non-mob targets get no effect and report 0.
		if( target is GameMobBase )
		{
			if( GetGameManager().IsResponsibleForDecisions() )
			{
				ApplySpecialEffectOnTarget( target );
			}
			return base.ApplyEffectOnTargetEnemy( target, flag, damageFromServer );
		}

		return 0;
	}

	protected override GameObject GetExplosionPrefab()
	{
		// Friendly and enemy casts use different feedback hit prefabs, and the directed variant
		// reuses the same choice.
		return PrefabManager.GetInstantiatedPrefab( GetGameManager().IsMyFriend( m_Parent ) ? PrefabSpellsCommon.WarriorSpearFeedbackHit : PrefabSpellsCommon.WarriorSpearFeedbackHitEnemy, m_Parent.GetSkinForSpells(), true );
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		return GetExplosionPrefab();
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = base.InsertParamsInLocalization( loc, player );

		// Info gives a duration as integer rounded value
		loc = loc.Replace( "[time]", RoundFloat( m_StunDuration ).ToString() );
		return loc;
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea( PrefabSpellsCommon type )
	{
		return PrefabBufferAdvanced.GetInstantiatedFireWave( type, m_Parent.GetSkinForSpells(), m_Parent );
	}
}
