/*
 * Positions an arrow projectile when it ends. A zero position makes it fall; otherwise it is
 * placed at the given point, pinned inside a found mob and parented to it. Either way it is
 * reported to a spell that implements IDetonation, its particle spin is stopped, and it goes
 * through a destroy path. PrepareToReuse restores the spin captured in Awake.
 */
using UnityEngine;

public class AreaSpellArrow : AreaSpellBallBase
{
	public ParticleSystem m_MainArrow;
	private ParticleSystem.RotationOverLifetimeModule m_ArrowRotationModule;
	private ParticleSystem.MinMaxCurve m_RotationCurve;
	private float m_InitialRotation;

	private ArrowFallDown m_FallingAnimation;

	protected override void Awake()
	{
		base.Awake();
		m_ArrowRotationModule = m_MainArrow.rotationOverLifetime;
		m_RotationCurve = m_ArrowRotationModule.z;
		// The curve's constant at Awake is kept so that PrepareToReuse can restore it after
		// SetRotationSpeed(0f).
		m_InitialRotation = m_RotationCurve.constant;

		m_FallingAnimation = gameObject.AddComponent<ArrowFallDown>();
	}

	public override void PrepareToReuse()
	{
		base.PrepareToReuse();
		SetRotationSpeed(m_InitialRotation);
	}

	private void SetRotationSpeed(float speed)
	{
		// MinMaxCurve is a struct, so the edited copy must be assigned back to the module for the
		// new speed to apply.
		m_RotationCurve.constant = speed;
		m_ArrowRotationModule.z = m_RotationCurve;
	}

	public override void PrepareToDestroyBall(Vector3Short position, ushort instanceId, SpellTrigger.DestroyType type)
	{
		if (position.IsZero())
		{
			if (m_Spell is IDetonation)
			{
				Vector3 pos = m_Transform.localPosition + m_Transform.forward * 5f - m_Transform.up * 1.5f;
				(m_Spell as IDetonation).AddArrow(null, pos, this);
			}
			m_FallingAnimation.StartFalling();
		}
		else
		{
			GameMobBase mob = null;
			if (instanceId != 0)
			{
				mob = m_Spell.GetGameManager().GetMobById(instanceId);
				if (mob != null)
				{
					m_Transform.localPosition = position.GetFloatVector() + m_Transform.forward * 0.8f;
					if (mob.m_CapCollider != null)
					{
						Vector3 relLocalPos = m_Transform.localPosition - (mob.GetLocalPosition() + mob.m_Transform.up * 1.5f);
						float dist = relLocalPos.magnitude;
						// The arrow is clamped to half the capsule radius: with radius 2 and
						// distance 3, the offset is scaled by 1/3, leaving length 1.
						if (dist > mob.m_CapCollider.radius / 2f)
						{
							m_Transform.localPosition = mob.GetLocalPosition() + relLocalPos * (mob.m_CapCollider.radius / 2f / dist) +
								(mob.m_Transform.up * (mob.m_CapCollider.height / 2f - 1.5f));
						}
					}
					m_Transform.parent = mob.m_Transform;
				}
				else
				{
					m_Transform.localPosition = position.GetFloatVector() + m_Transform.forward * 0.5f;
				}
			}
			else
			{
				m_Transform.localPosition = position.GetFloatVector() + m_Transform.forward * 0.5f;
			}

			if (m_Spell is IDetonation)
			{
				(m_Spell as IDetonation).AddArrow(mob, m_Transform.localPosition, this);
			}
		}

		SetRotationSpeed(0f);

		if (instanceId == 0)
		{
			base.PrepareToDestroyBall(position, instanceId, type);
		}
		else
		{
			PrepareToDestroy(type, instanceId);
		}
	}
}
