/*
 * Gives a defense building a weapon on one mount spot that aims at enemies and fires its spell.
 * Work happens only once at least one second of time has built up, and only outside peaceful mode.
 * Each time, Update keeps the current target if it is alive, visible and within 20 units, and
 * otherwise calls FindTarget for the closest enemy. TryToFire then calls Shoot once the spell is
 * ready, and Shoot sends the spell request through the parent building. Subclasses set m_Spell;
 * while it is null, targets are tracked but nothing is fired.
 */
using UnityEngine;

public class BuildingWeapon
{
	const float VisualRadius = 20;
	const float m_VisualRadiusSqr = VisualRadius * VisualRadius;
	const float UpdateTime = 1.0f;

	protected ActiveSpell m_Spell;
	protected DefenseBuilding m_Parent;
	protected BuildingWeaponSpot m_Spot;

	BaseObject m_Target;
	float m_CurrentUpdateTime = 0;

	public BuildingWeapon ( DefenseBuilding parent , BuildingWeaponSpot spot )
	{
		m_Parent = parent;
		m_Spot = spot;
	}

	public virtual void CleanUp()
	{
		
	}

	public void RessurectObject()
	{
		m_Target = null;
	}

	public virtual void Update ( float deltaTime )
	{
		m_CurrentUpdateTime += deltaTime;

		if (m_CurrentUpdateTime >= UpdateTime && !m_Parent.m_MyGameManager.IsPeacefulMode ()) {
			m_CurrentUpdateTime = 0;

			if (m_Target == null || m_Target.IsDead () || !m_Target.IsVisible ())
				m_Target = FindTarget();
			else
			{
				float dist = Vector3.SqrMagnitude ( GetLocalPosition() - m_Target.GetLocalPosition() );
				// Squared distances are compared with 400 (20 squared), so no square root is
				// needed. A target more than 20 units away is dropped and replaced at once.
				if ( dist > m_VisualRadiusSqr )
				{
					m_Target = null;
					m_Target = FindTarget();
				}
			}

			if ( m_Target != null )
				TryToFire();

		}
	}

	protected Vector3 GetLocalPosition()
	{
		return m_Spot.m_Transform.position - m_Parent.m_MyGameManager.m_Transform.position;
	}

	protected virtual void Shoot()
	{
		Vector3 targetPos = m_Target.GetLocalPosition () + m_Target.m_Transform.up * 1.5f;
		Vector3 targetSpawnPos = m_Parent.GetLocalPosition () +  m_Parent.m_MyGameManager.m_BuildingManager.GetGatesSize() * (  m_Parent.m_Transform.right * ( m_Spot.m_Transform.localPosition.x * m_Parent.m_Transform.localScale.x ) + m_Parent.m_Transform.forward * ( m_Spot.m_Transform.localPosition.z * m_Parent.m_Transform.localScale.z) )+ m_Target.m_Transform.up * 1.5f;

		m_Parent.SendSpellRequest((ElementBase)m_Spell , targetSpawnPos, targetPos );
	}

	protected virtual void TryToFire()
	{
		if (m_Target != null && m_Spell != null) {
			if (m_Spell.IsSpellReady ())
				Shoot ();
		}
	}

	protected virtual BaseObject FindTarget()
	{
		return SpellCastArea.GetClosestEnemyInRadius ( m_Parent , GetLocalPosition() , VisualRadius );
	}
}
