/*
 * Places a shield wall for the warrior with no creation delay. The request sends the caster's
 * position and the cast point projected by the physics manager, and placement checks succeed for
 * any input. GetPrefab pulls the warrior's shield asset, parents it under the spells root and
 * positions it. After the base preparations, a coroutine waits three seconds and then resets the
 * shield animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSONExt;

public class SpellWarriorShieldCover : SpellHardWall
{
	public SpellWarriorShieldCover( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
		m_CreationDelay = 0;
	}
	
	protected override void SendRequest( GameGestures.GestureTouch gesture )
	{
		Vector3 ColliderPos = GetPhysicsManager().GetProjectionOfThePoint( gesture.GetCastPoint() );
		
		m_Parent.SendSpellRequest( this, m_Parent.GetLocalPosition(), ColliderPos );
	}
	
	IEnumerator ResetShield()
	{
		//Prepare
		yield return new WaitForSeconds( 3f );
		// The animation reset is skipped when the caster's animation is not a warrior animation.
		WarriorAnimation anim = ( m_Parent as GameMobBase ).m_MobAnimation as WarriorAnimation;
		if( anim != null )
		{
			anim.ResetShield();
		}
	}

	protected override void Preparations( Vector3 start, Quaternion q, ushort creationTime )
	{
		base.Preparations( start, q, creationTime );
		GetScriptForCoroutines().StartCoroutine( ResetShield() );
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate( ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged )
	{
		// NOTE: custom action here - make it always successful
		// That's because Warrior is world wide
		vectorsWereChanged = true;

		// SecondPoint is rebuilt from the same difference, so it keeps its incoming value while
		// the points are flagged as changed.
		Vector3 rayAlongDirection = SecondPoint - FirstPoint;
		SecondPoint = FirstPoint + rayAlongDirection;
		return BaseObject.ErrorType.None;
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab( Vector3 start, Quaternion q )
	{
		PrefabBufferAdvanced.PrefabInfoAreaSpell instance = GetHeroAsset( HeroType.Warrior, PrefabSpellsCommon.WarriorShield,
		                                                                 PrefabSpellsCommon.WarriorShieldEnemy, PrefabBufferAdvanced.MainObjectConstructor<PrefabBufferAdvanced.PrefabInfoAreaSpell> ) as PrefabBufferAdvanced.PrefabInfoAreaSpell;
		
		instance.InitWithSpell( this );

		instance.m_Transform.parent = GetGameManager().m_Spells;
		instance.m_Transform.localPosition = start;
		instance.m_Transform.localRotation = q;

		return instance;
	}
}
