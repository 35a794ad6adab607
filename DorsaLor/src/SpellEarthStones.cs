/*
 * A spell that summons up to "count" stones into fixed slots, where a null slot is free. The
 * matching gesture summons a stone while a slot is free, and a swipe starting near a pushable
 * stone pushes it. The push request carries the stone's id in place of its first point, and the
 * server path decodes that id to find the stone. The stones are also used by the last-word spell,
 * which sends them all toward a player.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellEarthStones : SpellWithObject, ILastWord
{
	/// <summary>
	/// This is compared with squared distances, so 9 means within 3 units of the swipe start.
	/// </summary>
	private const float CastDistance = 9f;	
	private const float StoneRadius = 1f;
	public float InitialIdleTime = 2f;
	public float NormalIdleTime = 5f;

	public float m_LifeTime;

	public float m_DamagePeriod;

	public int m_HP;

	private EarthStone[] m_Stones;

	public SpellEarthStones(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_LifeTime = GetValueForKey("duration", json, baseJson).AsFloat;
		m_Stones = new EarthStone[GetValueForKey("count", json, baseJson).AsInt];
		m_HP = GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_DamagePeriod = GetValueForKey("period", json, baseJson).AsFloat;
		// The "first" value overrides the default, and GetDelay returns it.
		InitialIdleTime = GetValueForKey("first", json, baseJson).AsFloat;
		NormalIdleTime = GetValueForKey("time", json, baseJson).AsFloat;
		m_DamageType = DamageType.Physic;
	}

	protected override bool CanCreateObject()
	{
		for (int i = 0; i < m_Stones.Length; i++)
		{
			if (m_Stones[i] == null)
			{
				return true;
			}
		}
		return false;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[hitpoints]", m_HP.ToString());
		return base.InsertParamsInLocalization(loc, player);
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		if (m_GestureType == gesture.type)
		{
			if (CanCreateObject())
			{
				CreateSpell(gesture);
			}
		}
		else
		{
			// A gesture of any other type reaches the push path only if it is one of the two swipe
			// kinds; everything else returns false.
			switch (gesture.type)
			{
				case GameGestures.GestureType.Swipe:
				case GameGestures.GestureType.SwipeFromPerson:
					return CreateSpellAdditional(gesture);
			}	
		}
			
		return false;
	}

	protected override float GetDelay()
	{
		return InitialIdleTime;
	}

	public override bool CreateSpellAdditional(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
	{
		bool couldCast = false;

		// With sendCustomRequest false nothing is checked and false is returned.
		if (sendCustomRequest)
		{
			Vector3 touchPositionStart = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
			Vector3 touchPositionEnd = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());

			for (int i = 0; i < m_Stones.Length; i++)
			{
				if (m_Stones[i] == null)
				{
					continue;
				}

				float sqrLength = (m_Stones[i].GetLocalPosition() - touchPositionStart).sqrMagnitude;

				if (sqrLength < CastDistance)
				{
					// A stone that is near but not pushable only sets couldCast, so the search
					// goes on. If no ready stone follows, the not-ready error is shown and true is
					// returned.
					couldCast = true;

					if (m_Stones[i].CanPush())
					{
						m_Parent.SendSpellAdditionalRequest(this, touchPositionStart, touchPositionEnd);

						return couldCast;
					}					
				}
			}
		}

		if (couldCast)
		{
			GUIEventManager.OnSpellCastError(BaseObject.ErrorType.ObjectIsNotReady);
		}

		return couldCast;
	}

	public override void CastSpell(BaseObject target, Intellect intellect)
	{
		Vector3 targetPosition = target.GetLocalPosition();

		Vector3 sourcePosition = m_Parent.GetLocalPosition();

		// With no stone out, the AI places a new one at the target. Otherwise it pushes the first
		// stone through the target to twice that distance: a stone at 0 and a target at 4 give an
		// end point of 8.
		EarthStone stone = GetStone();
		if (stone == null)
		{
			m_Parent.SendSpellRequest(this, sourcePosition, targetPosition);
		}
		else
		{
			Vector3 getStonePosition = stone.GetLocalPosition();
			Vector3 vectorToBoss = targetPosition - getStonePosition;
			m_Parent.SendSpellAdditionalRequest(this, getStonePosition, getStonePosition + vectorToBoss * 2);
		}
	}

	private EarthStone GetStone()
	{
		for (int i = 0; i < m_Stones.Length; i++)
		{
			if (m_Stones[i] != null)
			{
				return m_Stones[i];
			}
		}
		return null;
	}

	public override void ObjectWasDestroyed(BaseObject obj)
	{
		base.ObjectWasDestroyed(obj);
		for (int i = 0; i < m_Stones.Length; i++)
		{
			if (m_Stones[i] == obj)
			{
				m_Stones[i] = null;
			}
		}
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		for (int i = 0; i < m_Stones.Length; i++)
		{
			if (m_Stones[i] != null && m_Stones[i].CanPush())
			{
				float dist = (m_Stones[i].GetLocalPosition() - FirstPoint).sqrMagnitude;

				if (dist <= CastDistance)
				{
					GameManager gameManager = GetGameManager();

					Vector3 direction = SecondPoint - FirstPoint;
					dist = direction.magnitude;
					if (dist < 0)
					{
						return BaseObject.ErrorType.NoActiveItem;
					}
					direction /= dist;
					// The sweep starts from the swipe start, offset by the game manager's local
					// position and raised 1.5 units against local gravity.
					Vector3 start = FirstPoint + gameManager.m_Transform.localPosition - gameManager.m_PhysicsManager.GetGravityForPosition(FirstPoint) * 1.5f;

					RaycastHit hitInfo;
					if (Physics.SphereCast(start, StoneRadius, direction, out hitInfo, dist, CollidersLayerHelper.GetChargeCollisionLayerMask(m_Parent.mobTag)))
					{
						// A hit shortens the push to where a sphere of StoneRadius first touches a
						// charge-layer collider.
						SecondPoint = FirstPoint + direction * hitInfo.distance;
					}

					// The vector encoding the stone's id replaces FirstPoint, and
					// CreateSpellAdditionalFromServer decodes it.
					FirstPoint = GetVectorFromId(m_Stones[i].m_InstanceId);
					return BaseObject.ErrorType.None;
				}
			}
		}
		return BaseObject.ErrorType.NoActiveItem;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}

		ushort id = GetIdFromVector(firstPoint);

		for (int i = 0; i < m_Stones.Length; i++)
		{
			if (m_Stones[i] != null && m_Stones[i].m_InstanceId == id)
			{
				m_Stones[i].UseStone(secondPoint);
			}
		}

		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			// When the base call declines, only visuals are made and no stone is created. A magic
			// circle appears at the target if it is close enough to be visible, and a force field
			// appears at the caster if the target point is visible.
			GameManager gm = GetGameManager();

			if (gm.IsPointCloseToBeVisible(secondPoint))
			{
				m_Effect = PrefabManager.GetInstantiatedPrefab(gm.IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthStoneMagicCircleEnemy : PrefabSpellsCommon.EarthStoneMagicCircle, m_Parent.GetSkinForSpells());
				Transform effectTransform = m_Effect.transform;
				effectTransform.localPosition = secondPoint;
				effectTransform.up = -GetPhysicsManager().GetGravityForPosition(secondPoint);
			}
			if (gm.IsPointVisible(secondPoint))
			{
				GameObject magicObject = PrefabManager.GetInstantiatedPrefab(gm.IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthStoneForceFieldEnemy : PrefabSpellsCommon.EarthStoneForceField, m_Parent.GetSkinForSpells());
				Transform magicTransform = magicObject.transform;
				magicTransform.localPosition = m_Parent.GetLocalPosition();
				magicTransform.up = m_Parent.m_Transform.up;
			}
			return false;
		}

		TryToCreateObject(secondPoint);

		return true;
	}

	public override void AddSpellObject(BaseObject obj)
	{
		base.AddSpellObject(obj);

		EarthStone stone = obj as EarthStone;

		if (stone != null)
		{
			stone.Init(this);

			// The stone fills the first empty slot; if every slot is taken it is still initialised
			// but not tracked.
			for (int i = 0; i < m_Stones.Length; i++)
			{
				if (m_Stones[i] == null)
				{
					m_Stones[i] = stone;
					break;
				}
			}
		}
		else
		{
			Debug.LogError("Very strange, but it's not stone " + obj);
		}
	}

	public bool HasAnyObjects()
	{
		return GetStone() != null;
	}

	public void ActivateLastWord(ushort creationTime, Vector3 playerLocation)
	{
		const float radius = 1.7f;
		// Each stone is sent toward the player and stops radius short. A stone 5 units away gets a
		// target 3.3 units along the line, and stones already within 1.7 units stay put.
		for (int i = 0; i < m_Stones.Length; i++)
		{
			if (m_Stones[i] != null)
			{
				Vector3 vectorToPlayer = playerLocation - m_Stones[i].GetLocalPosition();
				float dist = vectorToPlayer.magnitude;
				if (dist > radius)
				{
					vectorToPlayer = m_Stones[i].GetLocalPosition() + vectorToPlayer * ((dist - radius) / dist);
					m_Stones[i].UseStone(vectorToPlayer);
				}			
			}
		}
	}

	public override GameObject GetObjectPrefab()
	{
		return GetAppropriatePrefab(PrefabSpellsCommon.EarthStone, PrefabSpellsCommon.EarthStone); 
	}

	public override float GetHitpointForUI()
	{
		return m_HP;
	}
}
