/*
 * Fires a fan of three shurikens between two directions. Player gestures or the AI in CastSpell
 * produce a request with the caster position and two edge points. A successful server creation
 * clears the record of hit targets and spawns the balls. A cast damages each enemy only once, and
 * a hit mob gets an aim debuff. The resulting buffs collect in m_ActiveTargets, which the linked
 * SpellShurikenFastMovement reads to dash to marked targets. UpdateSpell drops buffs that have
 * ended, and gestures other than the two swipe types go to the dash spell.
 */
using System.Collections.Generic;
using static GameGestures;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellShuriken : SpellBallBase
{
	/// <summary>
	/// Read from the "condition" key. Fans wider than this are trimmed to their middle part.
	/// </summary>
	private float m_MaxAngle;

	/// <summary>
	/// Read from the "basevalue" key. Fans narrower than this are widened.
	/// </summary>
	private float m_MinAngle;

	private DebuffAim m_DebuffAim;

	private float m_AimDuration;

	/// <summary>
	/// The step divides by m_shurikenNum - 1, so the count must be at least 2.
	/// </summary>
	private byte m_shurikenNum = (byte)3;

	/// <summary>
	/// Least distance allowed between the caster and the line of a swipe.
	/// </summary>
	private float m_MinDist = 0.3f;

	private float m_Angle;

	/// <summary>
	/// Aim debuffs placed on mobs. SpellShurikenFastMovement chooses dash targets from this list
	/// and removes the one it uses.
	/// </summary>
	public List<BuffBase> m_ActiveTargets = new List<BuffBase>();

	private SpellShurikenFastMovement m_SpellFastMove;

	private bool m_MyPlayer;

	/// <summary>
	/// Instance ids already hit in the current cast.
	/// </summary>
	private Dictionary<ushort, int> m_AttackedTargets = new Dictionary<ushort, int>();

	public SpellShuriken(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{

		m_AimDuration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		m_MaxAngle = ElementBase.GetValueForKey("condition", json, baseJson).AsFloat;
		m_MinAngle = ElementBase.GetValueForKey("basevalue", json, baseJson).AsFloat;
		m_DamageType = DamageType.Physic;
		m_Angle = ElementBase.GetValueForKey("angle", json, baseJson).AsFloat;
	}

	public override void CastSpell(BaseObject target, Intellect intellect)
	{
		int aimChoice = 0;
		Vector3 predictedPosition = GetPredictedPosition(target);
		Vector3 targetPosition = target.GetLocalPosition();
		Vector3 casterPosition = m_Parent.GetLocalPosition();
		// Imbecile and Lardhead only choose between a random point and the current position,
		// because Random.Range's upper bound is exclusive. Other levels can also aim at the
		// predicted position. Any intellect not listed falls back to choice 0.
		switch (intellect)
		{
		case Intellect.Imbecile:
		case Intellect.Lardhead:
			aimChoice = Random.Range(0, 2);
			break;
		case Intellect.Stupid:
		case Intellect.Smart:
		case Intellect.Genius:
			aimChoice = Random.Range(0, 3);
			break;
		}
		Vector3 aim = Vector3.zero;
		switch (aimChoice)
		{
		case 0:
			aim = GetRandomShootPoint(predictedPosition, target) - casterPosition;
			break;
		case 1:
			aim = targetPosition - casterPosition;
			break;
		case 2:
			aim = predictedPosition - casterPosition;
			break;
		}
		// The edges are the aim rotated by -30 and +30 degrees about the y axis, which gives a
		// 60-degree fan around the aim.
		m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), casterPosition + Quaternion.Euler(0f, -30f, 0f) * aim, casterPosition + Quaternion.Euler(0f, 30f, 0f) * aim);
	}

	protected override float GetVelocity()
	{
		return m_Velocity;
	}

	private bool isTestCorrect(GestureTouch gesture)
	{
		Vector3 projectionOfThePoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
		Vector3 projectionOfThePoint2 = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
		if (gesture.type == GestureType.Swipe)
		{
			Vector3 toFirst = projectionOfThePoint - m_Parent.m_Transform.position;
			Vector3 toLast = projectionOfThePoint2 - m_Parent.m_Transform.position;
			// Crossing toFirst with the unit swipe direction gives the caster's distance from the
			// swipe line. For example, a swipe from (1,0,1) to (-1,0,1) relative to the caster
			// gives 1, and the 90-degree angle passes.
			Vector3 v = Vector3.Cross(toFirst, (toLast - toFirst).normalized);
			float magnitude = v.magnitude;
			if (magnitude < m_MinDist)
			{
				return false;
			}
			float swipeAngle = Vector3.Angle(toFirst, toLast);
			if (swipeAngle > 5f)
			{
				return true;
			}
		}
		return false;
	}

	public override bool CreateSpell(GestureTouch gesture, bool sendCustomRequest = true)
	{
		// The base runs with sending turned off, so this method sends exactly one request of its
		// own.
		if (!base.CreateSpell(gesture, sendCustomRequest: false))
		{
			return false;
		}
		Vector3 projectionOfThePoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
		if (gesture.type == GestureType.Swipe)
		{
			Vector3 projectionOfThePoint2 = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
			SendSpellRequest(projectionOfThePoint2, projectionOfThePoint);
		}
		else
		{
			if (gesture.type != GestureType.SwipeFromPerson)
			{
				return false;
			}
			// Swipe-from-person fans out ±m_Angle around the direction from the caster to the
			// release point.
			m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition() + Quaternion.Euler(0f, 0f - m_Angle, 0f) * (projectionOfThePoint - m_Parent.GetLocalPosition()), m_Parent.GetLocalPosition() + Quaternion.Euler(0f, m_Angle, 0f) * (projectionOfThePoint - m_Parent.GetLocalPosition()));
		}
		return true;
	}

	protected override void ApplyParentChange()
	{
		m_DebuffAim = new DebuffAim(m_AimDuration);
		m_DebuffAim.m_ParentSpell = this;
		// Fetches the level-1 dash spell and links both ways, so the dash can read
		// m_ActiveTargets.
		m_SpellFastMove = (SpellManager.GetSpell(SpellType.ShurikenFastMovement, 1) as SpellShurikenFastMovement);
		m_SpellFastMove.m_Parent = m_Parent;
		m_SpellFastMove.m_SpellShuriken = this;
		GameManager gameManager = GetGameManager();
		// The radius follower is attached only for the local player in an arena.
		m_MyPlayer = (gameManager.IsArena() && gameManager.m_MyPlayer == m_Parent);
		if (m_MyPlayer)
		{
			RadiusFollower.SetParent(m_Parent);
		}
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = (byte)0, ushort damageFromServer = (ushort)0)
	{
		// A target touched by several shurikens of one cast takes damage once; later hits return
		// 0.
		if (!m_AttackedTargets.ContainsKey(target.m_InstanceId))
		{
			m_AttackedTargets.Add(target.m_InstanceId, 1);
			// Only mobs get the aim debuff; other targets are damaged without being marked.
			if (m_DebuffAim != null && target is GameMobBase)
			{
				m_ActiveTargets.Add(target.AddBuff(m_DebuffAim));
			}
			return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		}
		return 0;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint, ref thirdPoint))
		{
			return false;
		}
		// Clearing here resets the hit record for each new cast.
		m_AttackedTargets.Clear();
		// CreateShurikens reads the first point as the caster position and the other two as the
		// fan edges.
		CreateShurikens(creationTime, firstPoint, secondPoint, thirdPoint);
		return true;
	}

	private void CreateShurikens(ushort creationTime, Vector3 playerPos, Vector3 firstPoint, Vector3 secondPoint)
	{
		GameManager gameManager = GetGameManager();
		// Up is the opposite of local gravity, so the fan lies flat relative to the surface under
		// the caster.
		Vector3 upDirection = -gameManager.m_PhysicsManager.GetGravityForPosition(playerPos);
		Vector3 firstDirection = PhysicsManager.GetLookVectorProjection(firstPoint - playerPos, upDirection).normalized;
		Vector3 secondDirection = PhysicsManager.GetLookVectorProjection(secondPoint - playerPos, upDirection).normalized;
		playerPos += upDirection * 1.5f;
		float spread = Vector3.Angle(firstDirection, secondDirection);
		// Spreads under 5 degrees create no shurikens. This also keeps spread well away from zero in
		// the widening step below.
		if (spread < 5f)
		{
			return;
		}
		PrefabBufferAdvanced.PrefabInfoBallObject prefab;
		GameObject gameObject = null;
		Quaternion rotation;
		Vector3 direction = Vector3.zero;
		float step = 0f;
		float lerpParam = 0f;
		float excessAngle = 0f;
		float cutFraction = 0f;
		// Spreads wider than m_MaxAngle keep only the middle part. For example, with spread 90 and
		// m_MaxAngle 60: cutFraction is 1/3, the start is 1/6 and the step is 1/3, so the lerp parameters
		// are 1/6, 1/2 and 5/6.
		if (spread > m_MaxAngle)
		{
			excessAngle = spread - m_MaxAngle;
			cutFraction = excessAngle / spread;
			lerpParam = cutFraction / 2f;
			step = (1f - cutFraction) / (float)(int)(m_shurikenNum - 1);
		}
		else
		{
			if (spread < m_MinAngle)
			{
				// The chord between the two directions is scaled by m_MinAngle/spread. For example,
				// with m_MinAngle 30 and spread 10, widening is 1 and the chord triples, which gives
				// about 30 degrees after normalising.
				Vector3 chord = firstDirection - secondDirection;
				float widening = (m_MinAngle / spread - 1f) / 2f;
				firstDirection += chord * widening;
				secondDirection -= chord * widening;
			}
			lerpParam = 0f;
			// Without trimming the fan includes both edges. With three shurikens the step is 1/2
			// and the lerp parameters are 0, 1/2 and 1.
			step = 1f / (float)(int)(m_shurikenNum - 1);
		}
		for (int i = 0; i < m_shurikenNum; i++)
		{
			direction = Vector3.Lerp(firstDirection, secondDirection, lerpParam).normalized;
			rotation = Quaternion.LookRotation(direction, upDirection);
			prefab = GetPrefab();
			Transform transform = prefab.m_Transform;
			transform.SetParent(gameManager.m_Spells);
			transform.rotation = rotation;
			transform.localPosition = playerPos;
			lerpParam += step;
			gameObject = prefab.m_GameObject;
			BallMovement ballMovement = prefab.m_BallMovement;
			ballMovement.InitBall(GetPhysicsManager(), direction * m_Velocity);
			SpellTriggerBall triggerBall = prefab.m_TriggerBall;
			// Only the side that decides outcomes lets the trigger apply effects. Other clients
			// keep a visual ball with its trigger deactivated.
			if (gameManager.IsResponsibleForDecisions())
			{
				triggerBall.SetEffect(this);
				triggerBall.m_PassThroughMobs = m_PassThrough;
				triggerBall.m_SendPositionInsteadOfDirection = true;
			}
			else
			{
				triggerBall.DeactivateForClient();
			}
			PrefabWasInstantiatedForSpell(gameObject);
			// Each ball gets id creationTime + i, which wraps in ushort. For example, 65535 + 1
			// becomes 0.
			gameManager.AddBallTrigger(gameObject, (ushort)((uint)creationTime + (uint)i), this, ballMovement);
		}
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.SecondAttack, PrefabSpellsCommon.SecondAttackEnemy);
	}

	public override bool CheckGesture(GestureTouch gesture)
	{
		// Both swipe branches return false even after a cast. Only the dash spell's answer is
		// passed on.
		switch (gesture.type)
		{
		case GestureType.SwipeFromPerson:
			if (IsSpellReady())
			{
				CreateSpell(gesture);
			}
			break;
		case GestureType.Swipe:
			if (IsSpellReady() && isTestCorrect(gesture))
			{
				CreateSpell(gesture);
			}
			break;
		default:
			return m_SpellFastMove.CheckGesture(gesture);
		}
		return false;
	}

	protected override GameObject GetExplosionPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ShurikenHit, m_Parent.GetSkinForSpells());
	}

	protected override GameObject GetHitPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ShurikenAimHit, m_Parent.GetSkinForSpells());
	}

	protected override void ApplyAnimationOnTarget(BaseObject target, byte flag = 0)
	{
		GameManager gameManager = GetGameManager();
		if (gameManager.IsPointVisible(target.GetLocalPosition()))
		{
			// Flag 1 shows the aim-hit prefab, and any other flag shows the explosion. Targets off
			// screen show neither.
			GameObject gameObject = (flag != 1) ? GetExplosionPrefab() : GetHitPrefab();
			if (gameObject != null)
			{
				Transform transform = gameObject.transform;
				transform.parent = gameManager.m_Spells;
				transform.localPosition = target.m_Transform.position;
			}
		}
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);
		// Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
		for (int i = m_ActiveTargets.Count - 1; i >= 0; i--)
		{
			if (m_ActiveTargets[i] == null || !m_ActiveTargets[i].isActive())
			{
				m_ActiveTargets.RemoveAt(i);
			}
		}
	}
}
