using UnityEngine;
using SimpleJSONExt;

/// <summary>
/// Shout whose area effect follows the caster and applies once for m_Duration. Direct enemy
/// application does nothing.
/// </summary>
public class SpellWarriorScream : SpellArea
{
	float m_Duration; // Effect may turn on even source of effect is die. So, we need duration of effect

	public SpellWarriorScream( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
		m_Duration = GetValueForKey( "duration", json, baseJson ).AsFloat;
	}

	/// <summary>
	/// Deals no direct effect; returns 0.
	/// </summary>
	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		// Under normal circumstance, this is not called
		return 0;
	}
	
	public override bool CreateSpellFromServer( ushort creationTime, Vector3 firstPoint, Vector3 secondPoint ) 
	{
		if( !base.CreateSpellFromServer( creationTime, firstPoint, secondPoint ) )
		{
			return false;
		}
		
		// Additional effect
		PrefabBufferAdvanced.PrefabInfoAreaSpell addEffect = GetAppropriatePrefabInfoArea( PrefabSpellsCommon.WarriorScreamEffect,
		                                                                                      PrefabSpellsCommon.WarriorScreamEffectEnemy );
		GameManager manager = GetGameManager();
		Transform addEffectT = addEffect.m_Transform;
		// Parented under the spell root instead of the caster, and kept on the caster by the
		// follower. The effect can therefore outlive the caster.
		addEffectT.parent = manager.m_Spells;

		LocalTransformFollowerUp followerScript = addEffect.m_GameObject.GetComponent< LocalTransformFollowerUp >();
		followerScript.SetParent( m_Parent.m_Transform );

		// Additional effect  - Animation on head
		Transform head = PrefabManager.FindChild( m_Parent.m_Transform, "Head" );
		// Without a "Head" child only the area effect is shown.
		if( head != null )
		{
			InstantiatedPrefabAtParent( PrefabSpellsCommon.Warrior_Scream, head );
		}

		// Scaled by the radius: a radius of 4 gives a scale of (4,4,4).
		addEffectT.localScale = Vector3.one * m_Radius;

		// float.MaxValue goes where periodic spells such as SpellCloud pass their tick period.
		manager.PrepareTriggerAreaFullMethod( creationTime, addEffect, this, m_Duration, float.MaxValue );

		return true;
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = base.InsertParamsInLocalization( loc, player );
		
		// Info gives a duration as integer rounded value
		loc = loc.Replace( "[duration]", RoundFloat( m_Duration ).ToString() );
		return loc;
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
