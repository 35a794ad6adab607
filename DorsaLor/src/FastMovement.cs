using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A dash: the caster (or a pushed target) moves in a straight line at m_ChargeSpeed, carried by a
/// BuffFastMovement, at most m_Distance and never through walls.
/// </summary>
public class FastMovement : ActiveSpell
{
	/// <summary>
	/// The buff each dash starts from, made by MakeBuff.
	/// </summary>
	protected BuffFastMovement m_FastBuff;

	/// <summary>
	/// The buff of the dash under way on the caster.
	/// </summary>
	protected BuffFastMovement m_ActiveBuff;

	protected float m_ChargeSpeed = c_DefaultChargeSpeed;

	protected float m_Distance;

	/// <summary>
	/// How far short of its end point the caster's dash stops, so it does not end inside what it
	/// runs at.
	/// </summary>
	protected float c_Distance = c_DefaultStopDistance;

	public float m_Radius;

	private const float c_DefaultChargeSpeed = 30f;

	private const float c_DefaultStopDistance = 1f;

	private const float c_WallDistance = 0.5f;

	private const float c_BuffDuration = 10f;

	public FastMovement(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		float velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
		if (velocity > 0f)
		{
			m_ChargeSpeed = velocity;
		}
		m_Distance = GetValueForKey("distance", json, baseJson).AsFloat;
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
	}

	public FastMovement(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	public virtual float GetDistance()
	{
		return m_Distance;
	}

	public virtual float GetRadius()
	{
		return m_Radius;
	}

	protected override float GetVelocity()
	{
		return m_ChargeSpeed;
	}

	public override float GetDistanceForUI()
	{
		return GetDistance();
	}

	public override float GetRadiusForUI()
	{
		return GetRadius();
	}

	protected virtual void MakeBuff()
	{
		m_FastBuff = new BuffFastMovement(c_BuffDuration);
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		MakeBuff();
		if (m_FastBuff != null)
		{
			m_FastBuff.m_ParentSpell = this;
			m_FastBuff.m_ChargeSpeed = m_ChargeSpeed;
		}
	}

	/// <summary>
	/// Starts the caster's dash from firstPoint to c_Distance short of secondPoint.
	/// </summary>
	protected virtual void ApplyBuffOnParent(Vector3 firstPoint, Vector3 secondPoint)
	{
		if (m_FastBuff != null)
		{
			Vector3 path = secondPoint - firstPoint;
			float length = path.magnitude;
			secondPoint = (length > c_Distance) ? (firstPoint + path * ((length - c_Distance) / length)) : firstPoint;
			m_ActiveBuff = m_FastBuff.InitCharging(firstPoint, secondPoint, m_Parent);
		}
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		ApplyBuffOnParent(firstPoint, secondPoint);
		return true;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		BaseObject.ErrorType error = base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
		if (error != BaseObject.ErrorType.None)
		{
			return error;
		}
		bool changed;
		CheckPointsForCollision(FirstPoint, ref SecondPoint, out changed);
		vectorsWereChanged |= changed;
		return BaseObject.ErrorType.None;
	}

	protected virtual void CheckPointsForCollision(Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged, float height = 0f)
	{
		CheckPointsForCollisionStatic(m_Parent, GetDistance(), FirstPoint, ref SecondPoint, out vectorsWereChanged, height);
	}

	/// <summary>
	/// Shortens a dash of obj from firstPoint toward secondPoint to at most distance, and stops it
	/// c_WallDistance before the first wall met height units above the ground. For example,
	/// distance 10 toward a point 15 away with a wall at 6 ends at 5.5.
	/// </summary>
	public static void CheckPointsForCollisionStatic(BaseObject obj, float distance, Vector3 firstPoint, ref Vector3 secondPoint, out bool vectorsWereChanged, float height = 0f)
	{
		vectorsWereChanged = false;
		Vector3 path = secondPoint - firstPoint;
		float length = path.magnitude;
		if (length < 0.001f)
		{
			return;
		}
		Vector3 direction = path / length;
		if (length > distance)
		{
			length = Mathf.Max(distance, 0f);
			vectorsWereChanged = true;
		}
		PhysicsManager physicsManager = obj.m_MyGameManager.m_PhysicsManager;
		Vector3 up = -physicsManager.GetGravityForPosition(firstPoint);
		// Surface points are local, so the cast is shifted by the game manager's position.
		Vector3 origin = firstPoint + up * height + obj.m_MyGameManager.m_Transform.localPosition;
		RaycastHit hit;
		if (length > 0f && Physics.Raycast(origin, direction, out hit, length, CollidersLayerHelper.GetChargeCollisionLayerMask(obj.mobTag)))
		{
			length = Mathf.Max(hit.distance - c_WallDistance, 0f);
			vectorsWereChanged = true;
		}
		if (vectorsWereChanged)
		{
			secondPoint = firstPoint + direction * length;
		}
	}

	/// <summary>
	/// The dash glow on the caster, for each side its own prefab.
	/// </summary>
	protected void MakeAnimationForSpell(PrefabSpellsCommon friend, PrefabSpellsCommon enemy)
	{
		if (GetGameManager().IsPointVisible(m_Parent.GetLocalPosition()))
		{
			InstantiatedPrefabAtParent(friend, enemy);
		}
	}
}
