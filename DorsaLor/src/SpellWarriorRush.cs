/*
 * Casts a damaging area at the caster's point, and once AddHymn has configured it, also gives
 * allied mobs a speed boost. Without the hymn only the damage flag is sent. The attack animation
 * always faces the caster's forward direction.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellWarriorRush : SpellArea
{
	BuffIncSpeed m_Speed; // This song increase move speed ability of Heroes

	public SpellWarriorRush( JSONClass json, JSONClass baseJson ) : base( json, baseJson ) 
	{
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Debuff;
	}

	//	Add, modify or replace part of song logic
	public void AddHymn( float incSpeed, float duration )
	{
		// Each call replaces the previous buff with the new duration and speed.
		m_Speed = new BuffIncSpeed( duration, incSpeed );
		m_Speed.m_ParentSpell = this;
	}

	/////////////////////////////////////////////
	/////////////////////////////////////////////

	protected override void PlayAnimationForAttack( Vector3 lookAtPoint )
	{
		GameMobBase mob = m_Parent as GameMobBase;
		if( mob != null )
		{
			mob.PlaySpellAnimation( this, m_Parent.GetLocalPosition() + m_Parent.m_Transform.forward );
		}
	}

	protected override int ApplyEffectOnTargetEnemy( BaseObject target, byte flag = 0, ushort damageFromServer = 0 )
	{
		GameMobBase mob = target as GameMobBase;
		if( mob != null )
		{
			// Targets reaching this handler that are not the caster's enemies receive the speed
			// buff, and base damage is still called for every target.
			if( !GetGameManager().IsMyEnemy( m_Parent, mob ) )
			{
				if( m_Speed != null )
				{
					mob.AddBuff( m_Speed );
				}
			}
		}
		return base.ApplyEffectOnTargetEnemy( target, flag, damageFromServer );
	}

	public override bool CreateSpellFromServer( ushort creationTime, Vector3 firstPoint, Vector3 secondPoint ) 
	{
		if( !base.CreateSpellFromServer( creationTime, firstPoint, secondPoint ) )
		{
			return false;
		}

		GameManager manager = GetGameManager();

		// NOTE: must NOT happen before base
		if( manager.IsResponsibleForDecisions() )
		{
			// A null m_Speed means AddHymn was never called, so the buff flag is left off.
			if( m_Speed == null )
			{
				SpellCastArea.CastSpellAreaAtPoint( this, firstPoint, m_Radius, (byte) CastSpellAreaFlag.Damage );
			}
			else
			{
				SpellCastArea.CastSpellAreaAtPoint( this, firstPoint, m_Radius, (byte) ( CastSpellAreaFlag.Damage | CastSpellAreaFlag.Buff ) );
			}
		}

		return true;
	}
}
