/*
 * Drives a lingering area spell that drops a cloud at the touched point and slows enemies inside
 * it. The constructor reads duration, tick period, slow amount and slow length from the JSON pair
 * and precomputes the full damage. ApplyParentChange builds one slowdown debuff for the caster.
 * When the server confirms a cast, CreateCloud places the pooled prefab and hands it to the game
 * manager as a periodic trigger area. Its hits reach ApplyEffectOnTargetEnemy, which adds the
 * debuff before the base damage.
 */
using UnityEngine;
using SimpleJSONExt;
	
public class SpellCloud : SpellArea, IDurationSpell
{
	float m_Duration;
	public float m_Period;

	float m_DebuffDuration;
	float m_SlowdownValue;

	DebuffSlowdown m_Slowdown;

	public SpellCloud( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
		// Init effect parameters
		m_Duration = GetValueForKey( "duration", json, baseJson ).AsFloat;
		m_Period = GetValueForKey( "period", json, baseJson ).AsFloat;
		m_SlowdownValue = GetValueForKey( "effectvalue", json, baseJson ).AsFloat;
		m_DebuffDuration = GetValueForKey( "time", json, baseJson ).AsFloat;

		// Fills _FullDamage from the values just read, and the [damage] placeholder in the
		// localization text shows this total.
		UpdateFullDamageForPeriodicSpells( m_Duration, m_Period );
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		// One debuff object is built per parent change, and the same instance is passed to AddBuff
		// for every enemy hit.
		m_Slowdown = new DebuffSlowdownCloud( m_DebuffDuration, m_SlowdownValue );
		m_Slowdown.m_ParentSpell = this;
	}

	public override SpellClass CheckSpellClass()
	{
		// It is not important for cloud, because it works like area
		return SpellClass.Buff;
	}

	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		// Apply debuff
		target.AddBuff( m_Slowdown );
		return base.ApplyEffectOnTargetEnemy( target, flag, damageFromServer );
	}

	public override bool CreateSpellFromServer(ushort creationTime , Vector3 firstPoint, Vector3 secondPoint) 
	{
		if( !base.CreateSpellFromServer( creationTime, firstPoint, secondPoint ) )
		{
			return false;
		}

		// Only the second point is used here: it is where the cloud lands.
		CreateCloud( creationTime, secondPoint );
		return true;
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = loc.Replace( "[duration]", m_Duration.ToString() );
		loc = loc.Replace( "[damage]", _FullDamage.ToString() );
		loc = loc.Replace( "[effectvalue]", RoundFloatPercentage( m_SlowdownValue ).ToString() );
		return loc;
	}

	/////////////////////////////////////////////
	/////////////////////////////////////////////
	/////////////////////////////////////////////

	void CreateCloud( ushort creationTime, Vector3 touchPoint )
	{
		// NOTE: Instead of NormalForPosition from input gesture is used
		Vector3 touchPointNormal = -GetPhysicsManager().GetGravityForPosition( touchPoint );
		GameManager manager = GetGameManager();

		PrefabBufferAdvanced.PrefabInfoAreaSpell myPrefabInfo = GetAppropriatePrefabInfoArea( PrefabSpellsCommon.Cloud,
                                                                                                   PrefabSpellsCommon.CloudEnemy );
		
		Transform myT = myPrefabInfo.m_Transform;
		myT.SetParent( manager.m_Spells);
		myT.localPosition = touchPoint;
		// Points the cloud's up axis away from gravity at that spot, so it also stands upright on
		// a curved surface.
		myT.up = touchPointNormal;

		if( manager.IsMyEnemy( m_Parent ) )
		{
			MakeEnemyRing( m_Duration, m_Radius, manager.m_Spells, touchPoint );
		}

		manager.PrepareTriggerAreaFullMethod( creationTime, myPrefabInfo, this, m_Duration, m_Period );
	}

	//////////////////////////////////
	//////////Warrior Slow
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
}
