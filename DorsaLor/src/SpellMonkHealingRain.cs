/*
 * Runs a healing rain that heals and cleanses friends, and strips buffs from and slows enemies,
 * for a set duration. The constructor reads values from the JSON pair, and ApplyParentChange
 * builds the shared slowdown debuff. A confirmed server cast calls CreateRain, which registers a
 * periodic trigger area centred on the caster. Each tick routes targets to
 * ApplyEffectOnTargetEnemy or ApplyEffectOnTargetFriend. The add and increase methods let other
 * effects raise the duration, slow and heal amounts after construction.
 */
using System;
using UnityEngine;
using SimpleJSONExt;

public class SpellMonkHealingRain : SpellArea , IDurationSpell, IHealSpell
{
	float m_Duration;
	public float m_Period;

	float m_DebuffDuration;

	float m_SlowdownValue;
	int m_HealVal;

	DebuffSlowdown m_DebuffSlowDown;

	/// <summary>
	/// Shared by all instances, this holds the rain canvas shown to the local player, and while it
	/// is active no second canvas is created.
	/// </summary>
	static GameObject m_ActiveRain; // Bad way - only one instance is possible
	
	public SpellMonkHealingRain( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
		// Init effect parameters
		m_Duration = GetValueForKey( "duration", json, baseJson ).AsFloat;
		m_Period = GetValueForKey( "period", json, baseJson ).AsFloat;
		m_SlowdownValue = GetValueForKey( "effectvalue", json, baseJson ).AsFloat;
		m_DebuffDuration = GetValueForKey( "time", json, baseJson ).AsFloat;
		m_HealVal = GetValueForKey( "hitpoints", json, baseJson ).AsInt;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Heal | SpellClass.Debuff;
	}

	protected override void ApplyParentChange()
	{
		m_DebuffSlowDown = new DebuffSlowdownCloud( m_DebuffDuration, m_SlowdownValue );
		m_DebuffSlowDown.m_ParentSpell = this;
	}

	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		target.RemoveAllPositiveBuffs();
		target.AddBuff( m_DebuffSlowDown );
		return base.ApplyEffectOnTargetEnemy( target, flag, damageFromServer );
	}
			
	protected override int ApplyEffectOnTargetFriend( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		target.RemoveAllNegativeDeBuffs();

		// A nonzero server value overrides the configured heal, so the amount decided elsewhere is
		// applied, and with zero the local m_HealVal is used. AddHitPoints may rewrite both the
		// flag and the amount by reference, and the rewritten values are what gets synced.
		int hitPointsLowerByte = damageFromServer > 0 ? (int) damageFromServer : m_HealVal;
		target.AddHitPoints( this, ref flag, ref hitPointsLowerByte, true );
		return SyncEffectOnTargetFriend( target, flag, (ushort) hitPointsLowerByte );
	}

	public override bool CreateSpellFromServer(ushort creationTime , Vector3 firstPoint, Vector3 secondPoint) 
	{
		if( !base.CreateSpellFromServer( creationTime, firstPoint, secondPoint ) ) 
		{
			//Calling the visual effect even when the attack is not available
			GetAppropriatePrefab( PrefabSpellsCommon.WaterHealingRain_Effect, PrefabSpellsCommon.WaterHealingRain_Effect, m_Parent.m_Transform );
			return false;
		}

		CreateRain( creationTime, secondPoint );
		return true;
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = loc.Replace( "[duration]", m_Duration.ToString() );
		loc = loc.Replace( "[effectvalue]", RoundFloatPercentage( m_SlowdownValue ).ToString() );
		// Shows the total heal over the whole rain as ticks times heal per tick: a 6 s duration, 2
		// s period and 10 per tick give 30.
		loc = loc.Replace( "[hitpoints]", RoundFloat( m_Duration * m_HealVal / m_Period ).ToString() );
		return loc;
	}


	/////////////////////////////////////////////
	/////////////////////////////////////////////
	/////////////////////////////////////////////

	void CreateRain( ushort creationTime, Vector3 touchPoint )
	{
		GameManager manager = GetGameManager();
		PrefabBufferAdvanced.PrefabInfoAreaSpell myPrefabInfo = GetAndPreparePrefabInfoArea( PrefabSpellsCommon.HealingRainCollider );
		
		Transform myT = myPrefabInfo.m_Transform;
		myT.SetParent( manager.m_Spells );
		// The collider is placed at the caster's position, not at the touch point passed in.
		myT.localPosition = m_Parent.GetLocalPosition();

		// Show rain - Bar
		if( manager.m_MyPlayer != null )
		{
			if( m_ActiveRain == null || !m_ActiveRain.activeSelf )
			{
				PrefabBufferAdvanced.PrefabInfoAreaSpellDestructionWithEffect addEffect;

				// Picks the circular canvas variant when sphere physics is in use.
				addEffect = PrefabBufferAdvanced.GetInstantiatedDestructionEffect( manager.m_PhysicsManager.IsSpherePhysics() ? 
				                                             PrefabSpellsCommon.HealingRainCanvas_Circle : PrefabSpellsCommon.HealingRainCanvas,
                                                             m_Parent.GetSkinForSpells(), this );

				(addEffect.m_Follower as LocalTransformFollowerUp).SetParent( manager.m_MyPlayer.m_Transform );

				// The canvas follows the local player and lasts as long as the rain.
				addEffect.m_DestructionEffect.StartCalculation( m_Duration );
				m_ActiveRain = addEffect.m_GameObject;
			}
		}

		// Команда для установки рэйна
		manager.PrepareTriggerAreaFullMethod( creationTime, myPrefabInfo, this, m_Duration, m_Period );
	}


	////////////////////////////////////
	//////////Monk Healing Rain
	public void AddDuration( float duration )
	{
		m_Duration += duration;
	}
	
	public float GetDuration()
	{
		return m_Duration;
	}
	
	public void IncEffectValue( float value )
	{
		m_SlowdownValue += value;
	}
	

	// IHeal spell
	public void AddHealVal( int healVal )
	{
		m_HealVal += healVal;
	}
	
	public int GetHealVal()
	{
		return  m_HealVal;
	}

	public override float GetHitpointForUI()
	{
		return GetHealVal();
	}

	public override float GetDurationForUI()
	{
		return GetDuration();
	}

	public override bool CheckForDistanceBeforeSending()
	{
		// Unlimited distance
		return false;
	}
}
