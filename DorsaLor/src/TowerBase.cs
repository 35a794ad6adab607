/*
 * Base for towers that attack one target at a time. Every c_UpdateTime (0.5 s), while the tower is
 * alive and its side makes the decisions, it picks the closest enemy within m_VisualRadius unless
 * peaceful mode is on. It drops a target that has left that radius and then calls TryToFire.
 * Subclasses supply the spell through PrepareSpell and GetSpell. The target is also cleared on
 * death, on a tag change, or through ClearTarget.
 */
using SimpleJSONExt;
using UnityEngine;
using DorsaLor;

public class TowerBase : DefenseBuilding
{
	public int m_Damage = 20;
	public float m_Cooldown = 5.0f;

	public float m_VisualRadius = 20.0f;
	protected float m_VisualRadiusSqr;
	protected const float c_UpdateTime = 0.5f;

	protected float m_CurrentUpdateTime = c_UpdateTime;

	public BaseObject m_Target = null;

	private const int MaxAttackAttempts = 3;
	private int m_AttacksAttempts = 0;

	protected int GetFinalDamage() {
		// Without a game manager the raw damage is used; otherwise it is multiplied by the
		// manager's building damage scale.
		return m_MyGameManager == null ? m_Damage : m_Damage * m_MyGameManager.GetBuildingsDamageScale();
	}
	
	/// <summary>
	/// Empties the spell lists; overrides call this first and then add their own spell.
	/// </summary>
	public virtual void PrepareSpell()
	{
		m_AvailableSpells.Clear();
		m_SpellsAndBuffsById.Clear();
	}
	
	public override void KillObject(ushort killTime, bool dropItems)
	{
		base.KillObject(killTime, dropItems);
		m_Target = null;
	}

	protected override void MobTagWasChanged()
	{
		base.MobTagWasChanged();
		m_Target = null;
	}

	public override void ClearTarget(BaseObject target)
	{
		base.ClearTarget(target);

		if (m_Target == target)
		{
			m_Target = null;
		}
	}

	protected override void GameManagerWasAppliedManually()
	{
		base.GameManagerWasAppliedManually();
		
		PrepareSpell();
	}

	protected override void UpdateBuildingVisualByLevel()
	{
		base.UpdateBuildingVisualByLevel();
		
		PrepareSpell();
	}

	protected override void Start()
	{
		base.Start();
		
		// Squared once so the range check needs no square root; for example, a radius of 20 gives
		// 400.
		m_VisualRadiusSqr = m_VisualRadius * m_VisualRadius;
	}
	
	protected virtual ElementBase GetSpell() { return  null; }

	protected virtual void TryToFire() {
		ElementBase spell = GetSpell();
		if (m_Target != null && spell != null && spell.IsSpellReady())
		{
			// Both ends are lifted 1.5 units along each object's up axis, so the line of sight
			// runs above the objects' base positions.
			Vector3 targetPos = m_Target.GetLocalPosition() + m_Target.m_Transform.up * 1.5f;
			Vector3 selfPos = GetLocalPosition() + m_Transform.up * 1.5f;

			// Raycasting
			Vector3 dir = targetPos - selfPos;
			float length = dir.magnitude;
			dir /= length;

			Ray ray = new Ray(selfPos, dir);
			RaycastHit hit;
			// The spell fires when the ray is clear or when it first hits a building that is the
			// target. Any other hit counts as a failed attempt, and the third failure drops the
			// target and resets the counter. A successful shot does not reset the counter.
			if (Physics.Raycast(ray, out hit, length, CollidersLayerHelper.GetChargeCollisionLayerMask(mobTag)))
			{
				if (CollidersLayerHelper.GetObjectType(hit.collider.gameObject) == CollidersLayerHelper.ObjectType.Building)
				{
					BaseObject obj = CollidersLayerHelper.GetBaseObject(hit.collider);
					if (obj != m_Target)
					{
						m_AttacksAttempts++;

						if (m_AttacksAttempts >= MaxAttackAttempts)
						{
							m_Target = null;
							m_AttacksAttempts = 0;
						}
						return;
					} 
				}
				else
				{
					m_AttacksAttempts++;
					if (m_AttacksAttempts >= MaxAttackAttempts)
					{
						m_Target = null;
						m_AttacksAttempts = 0;
					}
					return;
				}
			}

			SendSpellRequest(spell, selfPos, targetPos);
		}
	}

	protected virtual BaseObject FindTarget() {
		return SpellCastArea.GetClosestEnemyInRadius(this, GetLocalPosition(), m_VisualRadius);
	}

	protected override void FixedUpdate2(float deltaTime) {
		base.FixedUpdate2(deltaTime);
		
		if (IsDead() || !m_MyGameManager.IsResponsibleForDecisions())
		{
			return;
		}

		m_CurrentUpdateTime += Time.deltaTime;
		if (m_CurrentUpdateTime >= c_UpdateTime)
		{
			m_CurrentUpdateTime = 0.0f;

			if (m_Target == null)
			{
				if (!m_MyGameManager.IsPeacefulMode())
				{
					BaseObject obj = FindTarget();
					// Unity's object bool conversion makes a destroyed object count as no target.
					if (obj)
					{
						m_Target = obj;
					}
				}
			}
			else
			{
				float sqrDist = Vector3.SqrMagnitude(m_Transform.position - m_Target.m_Transform.position);
				if (sqrDist > m_VisualRadiusSqr)
				{
					m_Target = null;
				}
			}

			TryToFire();
		}
	}
}
