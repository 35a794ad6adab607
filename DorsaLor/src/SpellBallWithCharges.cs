/*
 * Keeps a ring of charge stones orbiting above the caster and turns each charge into a launched
 * ball. The m_CurrentStonesCount setter matches the charge count to the occupied slots by filling
 * empty slots with small pooled stones or by releasing stones from the highest slot down. Methods
 * that free a slot themselves lower m_AllStonesCount first, so the setter then finds nothing left
 * to do. UpdateSpell asks for a new charge on a timer and places every stone each frame.
 * CreateBigStones fills the slots with big trigger balls, which are launched in place of new balls
 * until they are spent or removed.
 */
using System;
using UnityEngine;

public class SpellBallWithCharges : SpellBallBaseFocus, IHideEffects
{
	/// <summary>
	/// Ring radius for small stones, and the radius that big stones start growing from.
	/// </summary>
	private const float SmallBallsRadius = 1f;

	/// <summary>
	/// Radians the ring turns per frame. The angle is minus the frame number times this value, so
	/// 30 frames turn the ring back by about 1 radian.
	/// </summary>
	private const float RotationSpeed = 0.033333335f;

	/// <summary>
	/// Units per second that the big-stone radius grows, so going from 1 to a radius of 3 takes 0.4
	/// s.
	/// </summary>
	private const float RadiusIncSpeed = 5f;

	/// <summary>
	/// Seconds between automatic charges, read from "period" in the constructor.
	/// </summary>
	private float StonesAppearPeriod = 10f;

	/// <summary>
	/// Current ring radius for big stones, grown toward m_BigStoneRadius in UpdateSpell.
	/// </summary>
	private float m_StonesRadius;

	private float m_BigStoneRadius;

	/// <summary>
	/// Big stones still in the ring; while this is above zero, casts launch them instead of new
	/// balls.
	/// </summary>
	private int m_BigStonesCount;

	private int m_MaxStonesCount;

	/// <summary>
	/// Backing field for the charge count; assign through m_CurrentStonesCount so the visible
	/// stones follow.
	/// </summary>
	private int _CurrentStonesCount;

	/// <summary>
	/// Realtime of the last automatic charge, or of the first spend from a full ring.
	/// </summary>
	private float m_LastStoneTime = 10f;

	private bool m_EffectsHidden;

	/// <summary>
	/// Assigning a count adds or removes small stones until the occupied slots match it. Callers
	/// that have already cleared a slot lower m_AllStonesCount beforehand so that this setter
	/// removes nothing extra.
	/// </summary>
	protected int m_CurrentStonesCount
	{
		get
		{
			return _CurrentStonesCount;
		}
		set
		{
			_CurrentStonesCount = value;
			// Equal counts mean the slots already match, which is the early exit that the callers
			// adjusting m_AllStonesCount by hand depend on.
			if (_CurrentStonesCount == m_AllStonesCount)
			{
				return;
			}
			if (_CurrentStonesCount > m_AllStonesCount)
			{
				int stonesToAdd = _CurrentStonesCount - m_AllStonesCount;
				// New stones are placed at once with the same geometry as UpdateSpell, so they
				// start at their ring spot rather than wherever the pooled object was.
				OrientationHelper.CalculateOrientation(m_Parent.m_Transform.up, out var left, out var up);
				Vector3 b = m_Parent.GetLocalPosition() + m_Parent.m_Transform.up * 1.5f;
				float ringAngle = -UnnyNet.GetFrameNumber() * RotationSpeed;
				// Fills the lowest empty slots first.
				for (int i = 0; i < m_MaxStonesCount && stonesToAdd > 0; i++)
				{
					if (m_AllStones[i].m_PrefabInfo == null)
					{
						m_AllStones[i].m_PrefabInfo = GetFakeObject();
						if (m_AllStones[i].m_PrefabInfo == null)
						{
							// The pool gave no object, so adding stops with the remaining slots
							// left empty.
							break;
						}
						Transform transform = m_AllStones[i].m_PrefabInfo.m_Transform;
						transform.parent = GetGameManager().m_Spells;
						m_AllStones[i].m_IsBig = false;
						// Stones created while effects are hidden start inactive to match
						// HideEffects.
						if (m_EffectsHidden)
						{
							m_AllStones[i].m_PrefabInfo.m_GameObject.SetActive(false);
						}
						stonesToAdd--;
						// With 4 slots, slot 1 gets 2π·1/4 = π/2 plus the shared ring angle, so
						// the slots are spaced evenly around the ring.
						float a = 2f * (float)Math.PI * (float)i / (float)m_MaxStonesCount + ringAngle;
						// m_IsBig was just set to false, so this resolves to SmallBallsRadius
						// here.
						float radius = (!m_AllStones[i].m_IsBig) ? SmallBallsRadius : m_StonesRadius;
						Vector3 side = left * (radius * Mathf.Sin(a)) + up * (radius * Mathf.Cos(a));
						ApplyStonePosition(m_AllStones[i].m_PrefabInfo.m_Transform, b, side);
					}
				}
			}
			else
			{
				int stonesToRemove = m_AllStonesCount - _CurrentStonesCount;
				// Removes stones from the highest occupied slot downward. LetStoneGo also lowers
				// m_AllStonesCount, which is overwritten just below.
				for (int slot = m_MaxStonesCount - 1; slot >= 0 && stonesToRemove > 0; slot--)
				{
					if (m_AllStones[slot].m_PrefabInfo != null)
					{
						LetStoneGo(m_AllStones[slot]);
						stonesToRemove--;
					}
				}
			}
			m_AllStonesCount = _CurrentStonesCount;
		}
	}

	/// <summary>
	/// One slot per possible charge; a slot whose m_PrefabInfo is null is empty.
	/// </summary>
	private StoneType[] m_AllStones;

	/// <summary>
	/// Number of occupied slots, kept in step with the charge count by the setter.
	/// </summary>
	private int m_AllStonesCount;

	/// <summary>
	/// Set by AddCharge; additional-spell requests are accepted only once it is set.
	/// </summary>
	private bool m_FromServer;

	/// <summary>
	/// Chooses the big or normal explosion prefab; set on each ExplodeBall call.
	/// </summary>
	private bool m_BigExplosion;

	/// <summary>
	/// Every slot is created up front, so the loops can read m_AllStones[i] without a null check. A
	/// count of 0 gives no slots.
	/// </summary>
	public SpellBallWithCharges(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		StonesAppearPeriod = GetValueForKey("period", json, baseJson).AsFloat;
		m_MaxStonesCount = GetValueForKey("count", json, baseJson).AsInt;
		m_AllStones = new StoneType[m_MaxStonesCount];
		for (int i = 0; i < m_MaxStonesCount; i++)
		{
			m_AllStones[i] = new StoneType();
		}
	}

	protected virtual PrefabsBuffer.PrefabInfo GetFakeObject()
	{
		// Uses the friend-coloured stone when the caster is a friend of the local player,
		// otherwise the plain one.
		return PrefabBufferAdvanced.GetInstantiatedPrefabDefault((!GetGameManager().IsMyFriend(m_Parent)) ? PrefabSpellsCommon.EarthStone_Fake : PrefabSpellsCommon.EarthStone_FakeFriend, m_Parent.GetSkinForSpells(), this);
	}

	public int GetStonesCount()
	{
		return m_CurrentStonesCount;
	}

	public int GetMaxStonesCount()
	{
		return m_MaxStonesCount;
	}

	/// <summary>
	/// Only small stones are toggled; big stones are live trigger balls and stay as they are.
	/// </summary>
	public void HideEffects()
	{
		m_EffectsHidden = true;
		for (int i = 0; i < m_AllStones.Length; i++)
		{
			if (m_AllStones[i].m_PrefabInfo != null && !m_AllStones[i].m_IsBig)
			{
				m_AllStones[i].m_PrefabInfo.m_GameObject.SetActive(false);
			}
		}
	}

	public void ShowEffects()
	{
		m_EffectsHidden = false;
		for (int i = 0; i < m_AllStones.Length; i++)
		{
			if (m_AllStones[i].m_PrefabInfo != null && !m_AllStones[i].m_IsBig)
			{
				m_AllStones[i].m_PrefabInfo.m_GameObject.SetActive(true);
			}
		}
	}

	private void ApplyStonePosition(Transform trm, Vector3 center, Vector3 side)
	{
		trm.localPosition = center + side;
		// Turns the stone to face outward along its offset from the centre, using the caster's up
		// vector as the up hint.
		trm.LookAt(trm.localPosition + side, m_Parent.m_Transform.up);
	}

	public override SpellBallBase CloneSpellForReflection()
	{
		SpellBallWithCharges spellBallWithCharges = base.CloneSpellForReflection() as SpellBallWithCharges;
		// Without a stones array, the clone's ApplyParentChange and ClearSpellVisualInfo skip all
		// stone handling.
		spellBallWithCharges.m_AllStones = null;
		return spellBallWithCharges;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		if (m_AllStones != null)
		{
			// Once a parent is assigned, the ring starts full.
			m_CurrentStonesCount = m_MaxStonesCount;
		}
	}

	public override bool CanCast()
	{
		// A cast needs either a charge or a big stone.
		return m_CurrentStonesCount > 0 || m_BigStonesCount > 0;
	}

	public override void SendSpellRequestTarget(BaseObject focus)
	{
		if (CanCast())
		{
			base.SendSpellRequestTarget(focus);
		}
	}

	private void RemoveDisableCallback(StoneType stone)
	{
		// Unsubscribes and removes the component, so that later disabling this ball no longer
		// calls BigBallCollision.
		stone.m_DisableCallback.m_EventDisable -= BigBallCollision;
		UnityEngine.Object.Destroy(stone.m_DisableCallback);
	}

	private void LetStoneGo(StoneType stone)
	{
		if (stone == null)
		{
			return;
		}
		// A big stone is a registered trigger ball, so it is queued for removal through the game
		// manager instead of being returned to the pool.
		if (stone.m_IsBig)
		{
			RemoveDisableCallback(stone);
			if (stone.m_PrefabInfo is PrefabBufferAdvanced.PrefabInfoBallObject prefabInfoBallObject)
			{
				GetGameManager().AddBallToBeRemoved(prefabInfoBallObject.m_GameObject, prefabInfoBallObject.m_TriggerBall);
			}
		}
		else
		{
			PrefabsBuffer.LetPrefabGo(stone.m_PrefabInfo.m_GameObject, null, makeItInactiveFirst: false);
		}
		// Empties the slot and lowers the occupied count, but the charge count stays as it is.
		stone.m_PrefabInfo = null;
		m_AllStonesCount--;
	}

	public override void ClearSpellVisualInfo()
	{
		base.ClearSpellVisualInfo();
		if (m_AllStones != null)
		{
			for (int i = 0; i < m_MaxStonesCount; i++)
			{
				if (m_AllStones[i].m_PrefabInfo != null)
				{
					LetStoneGo(m_AllStones[i]);
				}
			}
		}
		// Zeroing m_AllStonesCount first means the final setter call finds the counts equal and
		// does nothing more.
		m_AllStonesCount = 0;
		m_BigStonesCount = 0;
		m_CurrentStonesCount = 0;
	}

	protected void AddCharge()
	{
		// The flag lets IsSpellAdditionalInstantiationAppropriate accept the request that follows.
		m_FromServer = true;
		m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), Vector3.zero);
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);
		// Only the side responsible for decisions adds charges, at most one per period and only
		// below the maximum. With a period of 10 and a last time of 10, the first charge comes
		// once realtime reaches 20.
		if (m_CurrentStonesCount < m_MaxStonesCount && GetGameManager().IsResponsibleForDecisions() && UnnyNet.m_LastRealtime - m_LastStoneTime >= StonesAppearPeriod)
		{
			AddCharge();
			m_LastStoneTime = UnnyNet.m_LastRealtime;
		}
		if (m_BigStonesCount > 0 && m_StonesRadius < m_BigStoneRadius)
		{
			// Grows the big ring a step each frame, capped at the target radius.
			m_StonesRadius = Mathf.Min(m_BigStoneRadius, m_StonesRadius + deltaTime * RadiusIncSpeed);
		}
		OrientationHelper.CalculateOrientation(m_Parent.m_Transform.up, out var left, out var up);
		Vector3 b = m_Parent.GetLocalPosition() + m_Parent.m_Transform.up * 1.5f;
		float ringAngle = -UnnyNet.GetFrameNumber() * RotationSpeed;
		// Every occupied slot is placed again each frame, so the ring follows the caster and turns
		// with the frame counter.
		for (int i = 0; i < m_MaxStonesCount; i++)
		{
			if (m_AllStones[i].m_PrefabInfo != null)
			{
				float a = 2f * (float)Math.PI * (float)i / (float)m_MaxStonesCount + ringAngle;
				float radius = (!m_AllStones[i].m_IsBig) ? SmallBallsRadius : m_StonesRadius;
				Vector3 side = left * (radius * Mathf.Sin(a)) + up * (radius * Mathf.Cos(a));
				ApplyStonePosition(m_AllStones[i].m_PrefabInfo.m_Transform, b, side);
			}
		}
	}

	public override bool IsTargetFocused(BaseObject target)
	{
		return base.IsTargetFocused(target);
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		// The base check still runs, but this spell always reports that the gesture was not
		// handled.
		base.CheckGesture(gesture);
		return false;
	}

	protected override GameObject GetExplosionPrefab()
	{
		if (m_BigExplosion)
		{
			return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBall_BigExplosionEnemy : PrefabSpellsCommon.EarthBall_BigExplosion, m_Parent.GetSkinForSpells(), true);
		}
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBall_ExplosionEnemy : PrefabSpellsCommon.EarthBall_Explosion, m_Parent.GetSkinForSpells(), true);
	}

	protected override GameObject GetHitPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBall_HitEnemy : PrefabSpellsCommon.EarthBall_Hit, m_Parent.GetSkinForSpells(), true);
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		if (m_BigExplosion)
		{
			return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBall_BigExplosionEnemy : PrefabSpellsCommon.EarthBall_BigExplosion, m_Parent.GetSkinForSpells(), true);
		}
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBall_ExplosionEnemy : PrefabSpellsCommon.EarthBall_Explosion, m_Parent.GetSkinForSpells(), true);
	}

	public GameObject ExplodeBall(Vector3 pos, Vector3Short direction, bool isBig)
	{
		// Records the size before the base call, which calls the explosion prefab getters.
		m_BigExplosion = isBig;
		return base.ExplodeBall(pos, direction);
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		if (m_FromServer)
		{
			// Sends the new count as count + 1 in FirstPoint.x; with 3 stones it sends 4, which
			// CreateSpellAdditionalFromServer applies.
			FirstPoint.x = m_CurrentStonesCount + 1;
			return BaseObject.ErrorType.None;
		}
		return BaseObject.ErrorType.NoSuchSpell;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.EarthBall, PrefabSpellsCommon.EarthBallEnemy);
	}

	/// <summary>
	/// Runs when a big ball's GameObject is disabled. It clears that ball's slot and lowers the
	/// big, occupied and charge counts. m_AllStonesCount drops before the charge count, so the
	/// setter removes no further stone.
	/// </summary>
	private void BigBallCollision(DisableCallback script)
	{
		if (m_AllStones != null)
		{
			GameObject gameObject = script.gameObject;
			for (int i = 0; i < m_MaxStonesCount; i++)
			{
				if (m_AllStones[i].m_PrefabInfo != null && m_AllStones[i].m_PrefabInfo.m_GameObject == gameObject)
				{
					m_AllStones[i].m_PrefabInfo = null;
					m_BigStonesCount--;
					m_AllStonesCount--;
					m_CurrentStonesCount--;
					break;
				}
			}
		}
		UnityEngine.Object.Destroy(script);
	}

	private StoneType GetFirstStone()
	{
		for (int i = 0; i < m_MaxStonesCount; i++)
		{
			if (m_AllStones[i].m_PrefabInfo != null)
			{
				return m_AllStones[i];
			}
		}
		return null;
	}

	private StoneType GetFirstBigStone()
	{
		for (int i = 0; i < m_MaxStonesCount; i++)
		{
			if (m_AllStones[i].m_PrefabInfo != null && m_AllStones[i].m_IsBig)
			{
				return m_AllStones[i];
			}
		}
		return null;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		// With neither charges nor big stones, the cast is refused.
		if (!CanCast())
		{
			vectorsWereChanged = false;
			return BaseObject.ErrorType.NoActiveItem;
		}
		if (m_BigStonesCount > 0)
		{
			vectorsWereChanged = true;
			// With big stones present, the cast starts from the first big stone's position instead
			// of the given point.
			FirstPoint = GetFirstBigStone().m_PrefabInfo.m_Transform.localPosition;
			return BaseObject.ErrorType.None;
		}
		return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		// Spending from a full ring restarts the charge timer, so the next automatic charge comes
		// a full period after this cast.
		if (m_CurrentStonesCount == m_MaxStonesCount)
		{
			m_LastStoneTime = UnnyNet.m_LastRealtime;
		}
		PrefabBufferAdvanced.PrefabInfoBallObject result = null;
		if (m_BigStonesCount > 0)
		{
			Vector3 upDirection = -GetPhysicsManager().GetGravityForPosition(playerPosition);
			Vector3 position = playerPosition;
			Vector3 direction = touchPoint - playerPosition;
			direction.Normalize();
			StoneType firstBigStone = GetFirstBigStone();
			if (firstBigStone != null)
			{
				// The callback is detached before launch, so this ball does not also run
				// BigBallCollision later.
				RemoveDisableCallback(firstBigStone);
				result = LaunchSpellBall(creationTime, position, direction, upDirection, firstBigStone.m_PrefabInfo as PrefabBufferAdvanced.PrefabInfoBallObject);
				m_BigStonesCount--;
				// The slot and the occupied count are cleared by hand, so the decrement below
				// finds the counts equal.
				firstBigStone.m_PrefabInfo = null;
				m_AllStonesCount--;
			}
		}
		else
		{
			result = base.LaunchBall(creationTime, playerPosition, touchPoint);
			// A fresh ball is launched and the first ring stone is released. LetStoneGo ignores a
			// null stone.
			LetStoneGo(GetFirstStone());
		}
		m_CurrentStonesCount--;
		return result;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
	{
		// Launching a big stone reuses its existing object. It is aimed along forward, adjusted
		// against up, and given m_Velocity. The authority gives it a lifetime, and clients
		// deactivate its trigger.
		if (m_BigStonesCount > 0)
		{
			GameManager gameManager = GetGameManager();
			forward = PhysicsManager.GetLookVectorProjection(forward, up).normalized;
			Transform transform = prefabInfo.m_Transform;
			transform.localPosition = location;
			transform.localRotation = Quaternion.LookRotation(forward, up);
			BallMovement ballMovement = prefabInfo.m_BallMovement;
			ballMovement.InitBall(gameManager.m_PhysicsManager, forward * m_Velocity);
			SpellTriggerBall triggerBall = prefabInfo.m_TriggerBall;
			if (gameManager.IsResponsibleForDecisions())
			{
				triggerBall.CalculateLifeTime();
			}
			else
			{
				triggerBall.DeactivateForClient();
			}
			return prefabInfo;
		}
		return base.LaunchSpellBall(creationTime, location, forward, up, prefabInfo);
	}

	public void CreateBigStones(SpellEarthShield shield, ushort creationTime, float radius)
	{
		GameManager gameManager = GetGameManager();
		// Replaces each empty or small slot with a big trigger ball; slots that already hold big
		// stones are kept.
		for (int i = 0; i < m_MaxStonesCount; i++)
		{
			if (m_AllStones[i].m_PrefabInfo != null)
			{
				if (m_AllStones[i].m_IsBig)
				{
					continue;
				}
				LetStoneGo(m_AllStones[i]);
			}
			m_AllStones[i].m_PrefabInfo = GetAppropriatePrefabInfoBall(PrefabSpellsCommon.EarthBall_Big, PrefabSpellsCommon.EarthBall_BigEnemy);
			m_AllStones[i].m_PrefabInfo.m_Transform.parent = gameManager.m_Spells;
			m_AllStones[i].m_IsBig = true;
			m_AllStonesCount++;
			GameObject gameObject = m_AllStones[i].m_PrefabInfo.m_GameObject;
			// The DisableCallback component lets BigBallCollision clear the slot when the ball is
			// disabled.
			DisableCallback disableCallback = gameObject.AddComponent<DisableCallback>();
			disableCallback.m_EventDisable += BigBallCollision;
			m_AllStones[i].m_DisableCallback = disableCallback;
			if (m_AllStones[i].m_PrefabInfo is PrefabBufferAdvanced.PrefabInfoBallObject prefabInfoBallObject)
			{
				BallMovement ballMovement = prefabInfoBallObject.m_BallMovement;
				SpellTriggerBall triggerBall = prefabInfoBallObject.m_TriggerBall;
				if (gameManager.IsResponsibleForDecisions())
				{
					triggerBall.c_FlightDistance = m_FlightDistance;
					triggerBall.SetEffect(shield);
					triggerBall.m_InfiniteInLifeTime = true;
					triggerBall.m_PassThroughMobs = m_PassThrough;
					triggerBall.m_PassThroughObjects = m_PassObjects;
					triggerBall.m_IgnoreHeroes = m_IgnoreHeroes;
					triggerBall.m_AppliedEffects = m_AppliedEffects;
				}
				else
				{
					triggerBall.DeactivateForClient();
				}
				PrefabWasInstantiatedForSpell(gameObject);
				// Adding the slot index to creationTime gives each big ball of one call its own
				// creation id.
				gameManager.AddBallTrigger(gameObject, (ushort)(creationTime + i), this, ballMovement);
			}
			else
			{
				Debug.LogError("OOOOPS2: Ball is null");
			}
		}
		m_BigStoneRadius = radius;
		// Big stones start at the small radius and grow outward in UpdateSpell.
		m_StonesRadius = SmallBallsRadius;
		// Every slot is now occupied, so the setter finds equal counts and changes nothing.
		m_BigStonesCount = (m_CurrentStonesCount = m_MaxStonesCount);
	}

	public void RemoveBigStones()
	{
		if (m_BigStonesCount > 0)
		{
			for (int i = 0; i < m_MaxStonesCount; i++)
			{
				if (m_AllStones[i].m_PrefabInfo != null && m_AllStones[i].m_IsBig)
				{
					LetStoneGo(m_AllStones[i]);
				}
			}
			// Assigning the same value reruns the setter, which refills the freed slots with small
			// stones up to the current charge count.
			m_CurrentStonesCount = m_CurrentStonesCount;
			m_BigStonesCount = 0;
		}
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// Adding 0.5 before truncating rounds the sent float, so 3.9999 becomes 4.
		m_CurrentStonesCount = (int)(firstPoint.x + 0.5f);
		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// Inserts the maximum charge count into the localized text.
		loc = loc.Replace("[count]", m_MaxStonesCount.ToString());
		return base.InsertParamsInLocalization(loc, player);
	}

	/// <summary>
	/// One ring slot. m_DisableCallback is set only while the slot holds a big stone.
	/// </summary>
	private class StoneType
	{
		public PrefabsBuffer.PrefabInfo m_PrefabInfo;

		public bool m_IsBig;

		public DisableCallback m_DisableCallback;
	}
}
