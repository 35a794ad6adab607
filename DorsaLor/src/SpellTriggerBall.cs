using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collider of a flying ball. On the deciding side it applies its spell to what it touches and
/// ends the ball on a hit, on solid ground or when its flight distance is used up.
/// </summary>
public class SpellTriggerBall : SpellTrigger
{
	public delegate void InsteadDestroyCallback(SpellTriggerBall trigger, DestroyType type, BaseObject target, Vector3Short direction);

	public BallMovement m_BallMove;

	protected BallMovement_Target m_BallMoveTarget;

	protected ElementBase m_OnCollisionEffect;

	protected List<BaseObject> m_DamagedMobs = new List<BaseObject>();

	public bool m_PassThroughMobs;

	public bool m_PassThroughObjects;

	public bool m_IgnoreHeroes;

	/// <summary>
	/// Bits 1 &lt;&lt; EffectsType handed to the ball's visual when the effect is set.
	/// </summary>
	public ushort m_AppliedEffects;

	public bool m_InfiniteInLifeTime;

	public bool m_FriendAsATarget;

	/// <summary>
	/// The object the ball flies to; reaching it always ends the ball.
	/// </summary>
	public BaseObject m_TargetedFried;

	public bool m_SendPositionInsteadOfDirection;

	public float c_FlightDistance;

	protected float m_LifeTime;

	private BaseObject m_MobToDamageInMovement;

	private BaseObject m_OnlyTarget;

	private InsteadDestroyCallback m_InsteadDestroyCallback;

	private const float c_DefaultLifeTime = 5f;

	public void SetEffect(ElementBase effect)
	{
		m_Spell = effect;
		m_OnCollisionEffect = effect;
		m_DamagedMobs.Clear();
		enabled = true;
		if (m_Collider != null)
		{
			m_Collider.enabled = true;
		}
		if (m_BallMove != null)
		{
			m_BallMoveTarget = m_BallMove as BallMovement_Target;
			if (m_BallMoveTarget != null)
			{
				m_BallMoveTarget.SetEffect(effect, this);
			}
			if (m_BallMove.m_AreaSpell != null)
			{
				for (int i = 0; i < 16; i++)
				{
					if ((m_AppliedEffects & (1 << i)) != 0)
					{
						m_BallMove.m_AreaSpell.AddBallEffect((EffectsType)i);
					}
				}
			}
		}
		CalculateLifeTime();
	}

	public override void ClearEffect()
	{
		base.ClearEffect();
		m_OnCollisionEffect = null;
		m_BallMoveTarget = null;
		m_DamagedMobs.Clear();
		m_PassThroughMobs = false;
		m_PassThroughObjects = false;
		m_IgnoreHeroes = false;
		m_AppliedEffects = 0;
		m_InfiniteInLifeTime = false;
		m_FriendAsATarget = false;
		m_TargetedFried = null;
		m_SendPositionInsteadOfDirection = false;
		m_MobToDamageInMovement = null;
		m_OnlyTarget = null;
		m_InsteadDestroyCallback = null;
		c_FlightDistance = 0f;
	}

	/// <summary>
	/// The ball's own caster is never hit, except the one object given here (a ball that flies
	/// back to its caster).
	/// </summary>
	public void CanDamageMobInMovement(BaseObject mob)
	{
		m_MobToDamageInMovement = mob;
	}

	/// <summary>
	/// From now on the ball hits target alone, even if it was hit before (a ball sent back).
	/// </summary>
	public void SetOnlyOneTargetAndClearOthersFromHistory(BaseObject target)
	{
		m_DamagedMobs.Clear();
		m_OnlyTarget = target;
	}

	/// <summary>
	/// The callback ends the ball in place of the manager (a ball that turns back, a spear that
	/// sticks).
	/// </summary>
	public void SetInsteadDestroyCallback(InsteadDestroyCallback callback)
	{
		m_InsteadDestroyCallback = callback;
	}

	/// <summary>
	/// Flight time from c_FlightDistance and the ball's speed; a ball without either lives
	/// c_DefaultLifeTime seconds.
	/// </summary>
	public void CalculateLifeTime()
	{
		if (c_FlightDistance > 0f && m_BallMove != null && m_BallMove.m_VelocityMagnitude > 0f)
		{
			m_LifeTime = c_FlightDistance / m_BallMove.m_VelocityMagnitude;
		}
		else
		{
			m_LifeTime = c_DefaultLifeTime;
		}
	}

	public void SetLifeTime(float lifeTime)
	{
		m_LifeTime = lifeTime;
	}

	public float GetTimeLeft()
	{
		return m_LifeTime;
	}

	/// <summary>
	/// The ball bounces off what it meets instead of passing into it.
	/// </summary>
	public void MakeItNonTrigger()
	{
		if (m_Collider != null)
		{
			m_Collider.isTrigger = false;
		}
	}

	public virtual void UpdateLifeTime()
	{
		if (m_InfiniteInLifeTime)
		{
			return;
		}
		m_LifeTime -= Time.deltaTime;
		if (m_LifeTime <= 0f)
		{
			DestroyBall(DestroyType.NoCollision, GetDirection());
		}
	}

	protected virtual void Update()
	{
		if (m_OnCollisionEffect != null)
		{
			UpdateLifeTime();
		}
	}

	protected Vector3Short GetDirection()
	{
		if (m_SendPositionInsteadOfDirection || m_BallMove == null)
		{
			return new Vector3Short(m_Transform.localPosition);
		}
		return new Vector3Short(m_BallMove.m_Velocity.normalized);
	}

	public void DestroyBall(DestroyType type, Vector3Short direction = default(Vector3Short), BaseObject target = null)
	{
		if (m_InsteadDestroyCallback != null)
		{
			m_InsteadDestroyCallback(this, type, target, direction);
			return;
		}
		if (m_OnCollisionEffect == null)
		{
			return;
		}
		ushort targetId = (ushort)((target != null) ? target.m_InstanceId : 0);
		GameManager gameManager = m_OnCollisionEffect.GetGameManager();
		// The effect is cleared first, so a second contact in the same frame does nothing.
		m_OnCollisionEffect = null;
		gameManager.RemoveBallTrigger(gameObject, direction, targetId, c_SendDestroyRequest: true, type);
	}

	protected int ApplyEffectOnTarget(BaseObject target)
	{
		return m_OnCollisionEffect.ApplyEffectOnTarget(target);
	}

	/// <summary>
	/// The object the ball belongs to: its caster, or the mob that reflected it.
	/// </summary>
	protected BaseObject GetOwner()
	{
		SpellBallBase ball = m_OnCollisionEffect as SpellBallBase;
		if (ball != null && ball.m_ReflectedParent != null)
		{
			return ball.m_ReflectedParent;
		}
		return m_OnCollisionEffect.m_Parent;
	}

	/// <summary>
	/// Returns true when the ball ended on this object.
	/// </summary>
	public virtual bool ApplyLogicToBaseObject(BaseObject script, Vector3Short direction = default(Vector3Short))
	{
		if (m_OnCollisionEffect == null || m_DamagedMobs.Contains(script) || script.IsDead())
		{
			return true;
		}
		if (m_OnlyTarget != null && script != m_OnlyTarget)
		{
			return false;
		}
		BaseObject owner = GetOwner();
		if (script == owner && script != m_MobToDamageInMovement)
		{
			return false;
		}
		if (m_IgnoreHeroes && script is GamePlayer)
		{
			return false;
		}
		m_DamagedMobs.Add(script);
		bool isFriend = m_OnCollisionEffect.GetGameManager().IsMyFriend(owner, script);
		if (!isFriend)
		{
			if (script.CanReflectSpell() && m_OnCollisionEffect.ReflectSpell(script, gameObject))
			{
				return false;
			}
			if (!script.CanBeDamaged())
			{
				DestroyBall(DestroyType.Normal, direction);
				return true;
			}
		}
		if (owner == m_OnCollisionEffect.m_Parent)
		{
			ApplyEffectOnTarget(script);
		}
		else if (isFriend)
		{
			m_OnCollisionEffect.ApplyEffectOnTargetFriendForced(script);
		}
		else
		{
			m_OnCollisionEffect.ApplyEffectOnTargetEnemyForced(script);
		}
		if ((!m_PassThroughMobs && isFriend == m_FriendAsATarget) || m_TargetedFried == script)
		{
			DestroyBall(DestroyType.Normal, direction, script);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A ball made solid by MakeItNonTrigger: a spell that can reflect bounces back off ground and
	/// walls.
	/// </summary>
	protected virtual void OnCollisionEnter(Collision collision)
	{
		if (m_OnCollisionEffect == null)
		{
			return;
		}
		SpellBallBase ball = m_OnCollisionEffect as SpellBallBase;
		CollidersLayerHelper.ObjectType type = CollidersLayerHelper.GetObjectType(collision.gameObject);
		if ((type == CollidersLayerHelper.ObjectType.Earth || type == CollidersLayerHelper.ObjectType.Immune) && ball != null && ball.CanReflect() && m_BallMove != null)
		{
			m_BallMove.m_Velocity = -m_BallMove.m_Velocity;
			return;
		}
		HitCollider(collision.gameObject, CollidersLayerHelper.GetBaseObject(collision));
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if (m_OnCollisionEffect == null)
		{
			return;
		}
		HitCollider(other.gameObject, CollidersLayerHelper.GetBaseObject(other));
	}

	private void HitCollider(GameObject other, BaseObject script)
	{
		switch (CollidersLayerHelper.GetObjectType(other))
		{
		case CollidersLayerHelper.ObjectType.Object:
		case CollidersLayerHelper.ObjectType.Building:
		case CollidersLayerHelper.ObjectType.ArenaObject:
			if (script != null)
			{
				ApplyLogicToBaseObject(script, GetDirection());
			}
			break;
		case CollidersLayerHelper.ObjectType.Earth:
		case CollidersLayerHelper.ObjectType.Immune:
			if (!m_PassThroughObjects)
			{
				DestroyBall(DestroyType.DefaultLayer, GetDirection());
			}
			break;
		}
	}
}
