using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A spell that throws a ball from the caster toward the cast point. The ball flies at
/// m_Velocity for m_FlightDistance; its SpellTriggerBall applies the spell to what it hits.
/// </summary>
public class SpellBallBase : ActiveSpell
{
	public float m_Velocity;

	protected float m_Size;

	/// <summary>
	/// The ball flies on through mobs instead of ending on the first one.
	/// </summary>
	protected bool m_PassThrough;

	/// <summary>
	/// The ball flies on through ground and walls.
	/// </summary>
	protected bool m_PassObjects;

	protected bool m_IgnoreHeroes;

	protected ushort m_AppliedEffects;

	protected float m_FlightDistance;

	/// <summary>
	/// Set on the copy of the spell that a reflected ball carries: the object that reflected it.
	/// </summary>
	public BaseObject m_ReflectedParent;

	/// <summary>
	/// Height above the caster's feet where the ball starts.
	/// </summary>
	protected const float c_LaunchHeight = 1.5f;

	private const float c_DefaultFlightDistance = 30f;

	public SpellBallBase(int damage, float cooldown, float powerScale, float velocity, float size, bool destroyOnHit = true)
		: base(damage, cooldown, powerScale)
	{
		m_Velocity = velocity;
		m_Size = size;
		m_PassThrough = !destroyOnHit;
		m_FlightDistance = c_DefaultFlightDistance;
	}

	public SpellBallBase(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
		m_FlightDistance = GetValueForKey("distance", json, baseJson).AsFloat;
		if (m_FlightDistance <= 0f)
		{
			m_FlightDistance = c_DefaultFlightDistance;
		}
	}

	public SpellBallBase(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	protected override float GetVelocity()
	{
		return m_Velocity;
	}

	/// <summary>
	/// How far the ball flies.
	/// </summary>
	public virtual float GetDistance()
	{
		return m_FlightDistance;
	}

	public override float GetDistanceForUI()
	{
		return GetDistance();
	}

	/// <summary>
	/// Makes the ball fly through mobs and walls (a laser).
	/// </summary>
	protected void AddPassAbility()
	{
		m_PassThrough = true;
		m_PassObjects = true;
	}

	public virtual bool CanReflect()
	{
		return false;
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return null;
	}

	protected virtual GameObject GetExplosionPrefab()
	{
		return null;
	}

	protected virtual GameObject GetExplosionDirectedPrefab()
	{
		return GetExplosionPrefab();
	}

	protected virtual GameObject GetHitPrefab()
	{
		return null;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		LaunchBall(creationTime, firstPoint, secondPoint);
		return true;
	}

	/// <summary>
	/// Moves the start of the ball from the caster's position (hand, staff).
	/// </summary>
	protected virtual void ChangeLaunchPoint(ref Vector3 point)
	{
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		Vector3 up = -GetPhysicsManager().GetGravityForPosition(playerPosition);
		Vector3 location = playerPosition;
		ChangeLaunchPoint(ref location);
		location += up * c_LaunchHeight;
		// The ball flies along the ground, parallel to it under the start point.
		Vector3 forward = PhysicsManager.GetLookVectorProjection(touchPoint - playerPosition, up).normalized;
		if (forward == Vector3.zero)
		{
			forward = m_Parent.m_Transform.forward;
		}
		return LaunchSpellBall(creationTime, location, forward, up, GetPrefab());
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
	{
		if (prefabInfo == null)
		{
			return null;
		}
		GameManager gameManager = GetGameManager();
		Transform ballTransform = prefabInfo.m_Transform;
		ballTransform.parent = gameManager.m_Spells;
		ballTransform.localPosition = location;
		ballTransform.localRotation = Quaternion.LookRotation(forward, up);
		BallMovement ballMovement = prefabInfo.m_BallMovement;
		ballMovement.InitBall(GetPhysicsManager(), forward * GetVelocity());
		ballMovement.m_ParentWhoLaunched = m_Parent;
		CreateTriggerBall(prefabInfo);
		PrefabWasInstantiatedForSpell(prefabInfo.m_GameObject);
		gameManager.AddBallTrigger(prefabInfo.m_GameObject, creationTime, this, ballMovement);
		return prefabInfo;
	}

	/// <summary>
	/// Only the deciding side gives the trigger this spell; other sides switch it off, so a hit is
	/// never resolved twice.
	/// </summary>
	protected virtual SpellTriggerBall CreateTriggerBall(PrefabBufferAdvanced.PrefabInfoBallObject obj)
	{
		SpellTriggerBall triggerBall = obj.m_TriggerBall;
		if (GetGameManager().IsResponsibleForDecisions())
		{
			triggerBall.c_FlightDistance = m_FlightDistance;
			triggerBall.m_PassThroughMobs = m_PassThrough;
			triggerBall.m_PassThroughObjects = m_PassObjects;
			triggerBall.m_IgnoreHeroes = m_IgnoreHeroes;
			triggerBall.m_AppliedEffects = m_AppliedEffects;
			triggerBall.SetEffect(this);
		}
		else
		{
			triggerBall.DeactivateForClient();
		}
		return triggerBall;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		int damage = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		ApplyAnimationOnTarget(target, flag);
		return damage;
	}

	/// <summary>
	/// The hit effect on a visible target.
	/// </summary>
	protected virtual void ApplyAnimationOnTarget(BaseObject target, byte flag = 0)
	{
		GameManager gameManager = GetGameManager();
		if (gameManager.IsPointVisible(target.GetLocalPosition()))
		{
			GameObject hit = GetHitPrefab();
			if (hit != null)
			{
				Transform hitTransform = hit.transform;
				hitTransform.parent = gameManager.m_Spells;
				hitTransform.localPosition = target.m_Transform.position;
			}
		}
	}

	/// <summary>
	/// The explosion where the ball ended: turned along direction, or upright when there is none.
	/// </summary>
	public GameObject ExplodeBall(Vector3 pos, Vector3Short direction)
	{
		GameManager gameManager = GetGameManager();
		if (!gameManager.IsPointVisible(pos))
		{
			return null;
		}
		bool noDirection = direction.IsZero();
		GameObject explosion = noDirection ? GetExplosionPrefab() : GetExplosionDirectedPrefab();
		if (explosion != null)
		{
			Transform explosionTransform = explosion.transform;
			explosionTransform.parent = gameManager.m_Spells;
			explosionTransform.localPosition = pos;
			Vector3 up = -GetPhysicsManager().GetGravityForPosition(pos);
			if (noDirection)
			{
				explosionTransform.up = up;
			}
			else
			{
				explosionTransform.LookAt(pos + direction.GetFloatVector(), up);
			}
		}
		return explosion;
	}

	/// <summary>
	/// The ball ran out of flight without hitting anything.
	/// </summary>
	public virtual void PlayInstantDestruction(Transform trm, Vector3Short direction)
	{
		ExplodeBall(trm.localPosition, new Vector3Short());
	}

	/// <summary>
	/// The copy of the spell a reflected ball carries; it keeps this spell's values.
	/// </summary>
	public virtual SpellBallBase CloneSpellForReflection()
	{
		return (SpellBallBase)MemberwiseClone();
	}

	/// <summary>
	/// A reflecting mob sends the ball back the way it came, now as its own.
	/// </summary>
	public override bool ReflectSpell(BaseObject mob, GameObject obj)
	{
		BallMovement ballMovement = obj.GetComponent<BallMovement>();
		if (ballMovement == null)
		{
			return false;
		}
		Vector3 position = ballMovement.m_Transform.localPosition;
		Vector3 velocity = -ballMovement.m_Velocity;
		mob.ReflectSpellOnServer(this, obj, mob.m_InstanceId, position, velocity);
		ReflectBall(obj, mob, position, velocity);
		return true;
	}

	public override bool ReflectSpellFromServer(ushort reflectionTime, ushort objTime, ushort objParent, BaseObject mob, Vector3 reflectionPosition, Vector3 reflectionVelocity)
	{
		GameObject obj = GetGameManager().GetBallTriggerById(objTime, objParent);
		if (obj == null || mob == null)
		{
			return false;
		}
		ReflectBall(obj, mob, reflectionPosition, reflectionVelocity);
		return true;
	}

	private void ReflectBall(GameObject obj, BaseObject mob, Vector3 position, Vector3 velocity)
	{
		BallMovement ballMovement = obj.GetComponent<BallMovement>();
		if (ballMovement == null)
		{
			return;
		}
		ballMovement.m_Transform.localPosition = position;
		ballMovement.InitBall(GetPhysicsManager(), velocity);
		ballMovement.m_ParentWhoLaunched = mob;
		SpellTriggerBall triggerBall = obj.GetComponent<SpellTriggerBall>();
		if (triggerBall != null && GetGameManager().IsResponsibleForDecisions())
		{
			SpellBallBase reflected = CloneSpellForReflection();
			reflected.m_ReflectedParent = mob;
			triggerBall.SetEffect(reflected);
		}
	}
}
