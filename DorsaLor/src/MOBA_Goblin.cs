/*
 * A walking mob that attacks with one explosion spell. It chases its target until in range, then
 * casts whenever the spell is ready. InitObject copies m_SpellDelay into the spell, so a delay set
 * by ApplyNeutralMobParameters takes effect only if that call ran first. When the zero player
 * kills it, its model is handed to a new FlyingGoblin.
 */
using UnityEngine;

public class MOBA_Goblin : MOBA_WalkingMob
{
	private SpellExplosion m_Spell;
	private float m_SpellDelay;

	public override bool InitObject()
	{
		if (!base.InitObject())
			return false;
		// The first characteristic is rounded to the nearest int by adding 0.5 and truncating; for
		// example, 7.6 gives 8.
		m_Spell = new SpellExplosion((int)(0.5f + m_Characteristics.m_Characteristics[0]), 100);
		m_Spell.c_SpellExecutionDelay = m_SpellDelay;
		m_Spell.m_Parent = this;
		m_AvailableSpells.Add(m_Spell);
		return true;
	}

	public override MobManager.MobCommonInfo ApplyNeutralMobParameters()
	{
		MobManager.MobCommonInfo commonInfo = base.ApplyNeutralMobParameters();

		m_SpellDelay = commonInfo.m_AttackDelay;

		return commonInfo;
	}

	public override void KillObject(ushort killTime, bool dropItems)
	{
		base.KillObject(killTime, dropItems);

		// The model, animation, position and rotation pass to a FlyingGoblin under the game
		// manager's transform. m_RealGameObject is cleared so this mob no longer holds the model.
		if (m_LastKiller == m_MyGameManager.m_ZeroPlayer)
		{
			GameObject obj = new GameObject();
			FlyingGoblin goblin = obj.AddComponent<FlyingGoblin>();
			Transform goblinTransform = obj.transform;
			goblinTransform.parent = m_MyGameManager.m_Transform;
			goblinTransform.localPosition = GetLocalPosition();
			goblinTransform.localRotation = m_Transform.localRotation;
			goblin.UseModel(m_RealGameObject, m_MobAnimation);
			goblin.StartFlight(killTime);
			m_RealGameObject = null;
		}
	}

	protected override void UpdateAnimationScript()
	{
		m_MobAnimation = m_BodyObject.gameObject.AddComponent<GoblinAnimation>();
		m_MobAnimation.m_MobBase = this;
	}

	protected override void ApplyAttackBehaviour()
	{
		base.ApplyAttackBehaviour();

		if (m_TargetAttack.IsDead())
		{	
			m_Goal = Goal.None;
		}
		else
		{
			Vector3 distance = m_TargetWalking - GetLocalPosition();
			float dist = distance.magnitude;

			// Moves while farther than both radii plus AttackDistance; for example, radii 0.5 and
			// 1 with AttackDistance 2 keep it moving past 3. The distance is measured to
			// m_TargetWalking, while the spell aims at the target's own position.
			if (dist > m_CapCollider.radius + m_TargetAttack.m_CapsuleCollider.radius + AttackDistance)
			{
				m_MoveVector = (distance / dist) * GetCurrentVelocity();
			}
			else
			{
				m_MoveVector = Vector3.zero;
				if (m_Spell.IsSpellReady())
					SendSpellRequest(m_Spell, GetLocalPosition(), m_TargetAttack.GetLocalPosition());
			}
		}
	}
}
