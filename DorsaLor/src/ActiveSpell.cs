using System;
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A spell a character casts from its spell bar. Adds the slot, the item charges, the voice, the
/// clone callbacks and the enemy warning ring to ElementBase.
/// </summary>
public class ActiveSpell : ElementBase
{
	/// <summary>
	/// Raised after each accepted cast, so an electric clone can repeat it.
	/// </summary>
	public Action<ActiveSpell, Vector3, Vector3> m_CreateSpellFromServerCallBack;

	public Action<ActiveSpell, Vector3, Vector3, Vector3> m_CreateSpellFromServerCallBack3;

	public Action<ActiveSpell, Vector3, BaseObject> m_CreateSpellFromServerCallBackTarget;

	/// <summary>
	/// Row of the talent the spell came from; slot 0 is the hero's base attack.
	/// </summary>
	public byte m_SpellSlot;

	public bool m_PlayVoice;

	private SpellType _ParentId = SpellType.None;

	/// <summary>
	/// 0 means the spell has no charge limit.
	/// </summary>
	public int MaxSpellCharges;

	private int _SpellChargesCount;

	private const float c_LookAtDuration = 0.5f;

	private const float c_RingHeight = 1f;

	/// <summary>
	/// For spells whose values a scene object holds (serialized fields).
	/// </summary>
	protected ActiveSpell()
	{
	}

	public ActiveSpell(int damage, float cooldown, float powerScale)
		: base(damage, cooldown, powerScale)
	{
	}

	public ActiveSpell(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		if (baseJson != null && baseJson.ContainsKey(JSONConstants.Voice))
		{
			m_PlayVoice = baseJson[JSONConstants.Voice].AsInt == 1;
		}
	}

	public ActiveSpell(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	public int SpellChargesCount
	{
		get
		{
			return _SpellChargesCount;
		}
		set
		{
			if (_SpellChargesCount != value)
			{
				_SpellChargesCount = value;
				if (m_Parent != null && m_Parent.IsCharacterMine())
				{
					GUIEventManager.OnElemChargeChange(this);
				}
			}
		}
	}

	/// <summary>
	/// The spell whose description this one fills: itself, unless another spell holds it as a part
	/// (a lava ball inside an earth spell).
	/// </summary>
	public SpellType m_ParentId
	{
		get
		{
			return (_ParentId != SpellType.None) ? _ParentId : m_SpellType;
		}
		set
		{
			_ParentId = value;
		}
	}

	public override bool IsEnoughCharges()
	{
		return MaxSpellCharges <= 0 || SpellChargesCount > 0;
	}

	/// <summary>
	/// A spell without a charge limit counts as full, so no charges can be picked up for it.
	/// </summary>
	public bool IsMaximumCharges()
	{
		return SpellChargesCount >= MaxSpellCharges;
	}

	/// <summary>
	/// Adds picked-up charges, up to MaxSpellCharges.
	/// </summary>
	public void AddChanges(int count)
	{
		SpellChargesCount = Mathf.Min(SpellChargesCount + count, MaxSpellCharges);
	}

	/// <summary>
	/// Each cast of a limited spell uses one charge.
	/// </summary>
	protected override void StartCooldown(ushort creationTime)
	{
		base.StartCooldown(creationTime);
		if (MaxSpellCharges > 0 && SpellChargesCount > 0)
		{
			SpellChargesCount--;
		}
	}

	/// <summary>
	/// The caster's cast animation, facing lookAtPoint.
	/// </summary>
	protected virtual void PlayAnimationForAttack(Vector3 lookAtPoint)
	{
		GameMobBase mob = m_Parent as GameMobBase;
		if (mob != null)
		{
			mob.PlaySpellAnimation(this, lookAtPoint);
		}
	}

	/// <summary>
	/// A new cast plays the animation; the delayed firing of the same cast (m_Casting still set)
	/// does not play it again.
	/// </summary>
	private void PlayAnimationOnNewCast(Vector3 lookAtPoint)
	{
		if (!m_ExecutionDelayInfo.m_Casting)
		{
			PlayAnimationForAttack(lookAtPoint);
		}
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		PlayAnimationOnNewCast(secondPoint);
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (m_CreateSpellFromServerCallBack != null)
		{
			m_CreateSpellFromServerCallBack(this, firstPoint, secondPoint);
		}
		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
	{
		PlayAnimationOnNewCast(secondPoint);
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint, ref thirdPoint))
		{
			return false;
		}
		if (m_CreateSpellFromServerCallBack3 != null)
		{
			m_CreateSpellFromServerCallBack3(this, firstPoint, secondPoint, thirdPoint);
		}
		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, BaseObject target)
	{
		PlayAnimationOnNewCast((target != null) ? target.GetLocalPosition() : firstPoint);
		if (!base.CreateSpellFromServer(creationTime, firstPoint, target))
		{
			return false;
		}
		if (m_CreateSpellFromServerCallBackTarget != null)
		{
			m_CreateSpellFromServerCallBackTarget(this, firstPoint, target);
		}
		return true;
	}

	/// <summary>
	/// Item slot whose charges fill this spell: the spell slot + 1, since item slot 0 is food.
	/// </summary>
	public virtual byte GetSpellSlotForItems()
	{
		return (byte)(m_SpellSlot + 1);
	}

	/// <summary>
	/// Time from the request until the spell takes effect.
	/// </summary>
	protected virtual float GetDelay()
	{
		return c_SpellExecutionDelay;
	}

	/// <summary>
	/// How long the caster keeps facing the cast point.
	/// </summary>
	public virtual float GetLookAtDuration()
	{
		return Mathf.Max(c_LookAtDuration, c_SpellExecutionDelay);
	}

	/// <summary>
	/// Side flag for area casts and focus searches: SpellCastArea.EnemyFlag unless a spell also
	/// helps friends.
	/// </summary>
	public virtual int GetTargetFlag()
	{
		return SpellCastArea.EnemyFlag;
	}

	/// <summary>
	/// An object id sent in place of a point. The id is split into two bytes, so each component
	/// stays a small whole number that survives the packed vector of a spell request.
	/// </summary>
	public static Vector3 GetVectorFromId(ushort id)
	{
		return new Vector3(id >> 8, id & 0xFF, 0f);
	}

	public static ushort GetIdFromVector(Vector3 vector)
	{
		return (ushort)((RoundFloat(vector.x) << 8) | (RoundFloat(vector.y) & 0xFF));
	}

	/// <summary>
	/// Speed of what the spell sends to its target; 0 means it arrives at once.
	/// </summary>
	protected virtual float GetVelocity()
	{
		return 0f;
	}

	/// <summary>
	/// Where a moving target will be when the spell reaches it: its velocity times the delay plus
	/// the flight time. For example, a target 20 units away, velocity 10 and no delay give 2 s, so
	/// a target moving 3 units/s is led by 6 units.
	/// </summary>
	protected Vector3 GetPredictedPosition(BaseObject target)
	{
		Vector3 targetPosition = target.GetLocalPosition();
		float time = GetDelay();
		float velocity = GetVelocity();
		if (velocity > 0f)
		{
			time += (targetPosition - m_Parent.GetLocalPosition()).magnitude / velocity;
		}
		return targetPosition + target.GetCurrentVelocityVector() * time;
	}

	/// <summary>
	/// A bot's aim: a random point between the target and its predicted position.
	/// </summary>
	protected Vector3 GetRandomShootPoint(Vector3 predictedPosition, BaseObject target)
	{
		return Vector3.Lerp(target.GetLocalPosition(), predictedPosition, UnityEngine.Random.Range(0f, 1f));
	}

	protected virtual PrefabSpellsCommon GetRingPrefabName()
	{
		return PrefabSpellsCommon.FrostIceStormWarnRingEnemy;
	}

	/// <summary>
	/// Shows the enemy's spell area as a ring of the spell's radius for duration seconds.
	/// </summary>
	protected GameObject MakeEnemyRing(float duration, float radius, Transform parent, Vector3 position)
	{
		GameObject ring = PrefabManager.GetInstantiatedPrefab(GetRingPrefabName(), m_Parent.GetSkinForSpells());
		if (ring == null)
		{
			return null;
		}
		Transform ringTransform = ring.transform;
		ringTransform.parent = parent;
		ringTransform.localPosition = position;
		ringTransform.up = -GetPhysicsManager().GetGravityForPosition(position);
		ringTransform.localScale = new Vector3(radius, c_RingHeight, radius);
		ObjDestructionWithStart script = ring.GetComponent<ObjDestructionWithStart>();
		if (script != null)
		{
			script.StartCalculation(duration);
		}
		return ring;
	}

	/// <summary>
	/// The ring follows parent, at its centre.
	/// </summary>
	protected GameObject MakeEnemyRing(float duration, float radius, Transform parent)
	{
		GameObject ring = MakeEnemyRing(duration, radius, parent, Vector3.zero);
		if (ring != null)
		{
			ring.transform.localRotation = Quaternion.identity;
		}
		return ring;
	}
}
