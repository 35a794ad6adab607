/*
 * A wall-style spell that links two mobs whose ids are encoded in the two cast points. CreateWall
 * resolves the mobs and starts the timers. On the decision side, UpdateSpell ends the link when a
 * target is missing or dead, when time runs out, or when the targets are too far apart at hit
 * time; otherwise ApplyLogicOnTargets runs every period. Stopping goes through the server:
 * SendStopLinkOnServer raises m_FromServer and sends an additional request, and the echoed
 * CreateSpellAdditionalFromServer clears the flag and calls StopLink.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellLink : SpellWall
{
	protected const float SearchRadius = 5f;

	protected float m_Period;

	private float m_TimeLeft;

	private float m_TimeNextHit;

	protected float m_Radius;

	protected GameObject m_LinkAnimation;

	protected GameObject m_Ring;

	private bool m_FromServer;

	private bool m_Active;

	protected GameMobBase m_Target1;

	protected GameMobBase m_Target2;

	public SpellLink(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
		m_Period = GetValueForKey("period", json, baseJson).AsFloat;
		// Total damage is worked out from the duration and the tick period, so both must be read
		// from JSON before this call.
		UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
	}

	protected override void SendRequest(GameGestures.GestureTouch gesture)
	{
		// Both gesture ends are projected through the physics manager before being sent, so the
		// server receives projected points.
		Vector3 firstPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
		Vector3 secondPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
		m_Parent.SendSpellRequest(this, firstPoint, secondPoint);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_Duration.ToString());
		return base.InsertParamsInLocalization(loc, player);
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		// Additional requests are accepted only after SendStopLinkOnServer has set the flag; any
		// other request gets FromServerOnly.
		return (!m_FromServer) ? BaseObject.ErrorType.FromServerOnly : BaseObject.ErrorType.Success;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		m_FromServer = false;
		StopLink();
		return true;
	}

	protected void SendStopLinkOnServer()
	{
		m_FromServer = true;
		m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition());
	}

	public override void StopSpell()
	{
		base.StopSpell();
		StopLink();
	}

	protected virtual void StopLink()
	{
		m_Active = false;
		m_Target1 = (m_Target2 = null);
		// Only the animation is checked; the ring is released together with it under the same
		// check.
		if (m_LinkAnimation != null)
		{
			PrefabsBuffer.LetPrefabGo(m_LinkAnimation, null, false);
			m_LinkAnimation = null;
			PrefabsBuffer.LetPrefabGo(m_Ring, null, false);
			m_Ring = null;
		}
	}

	protected virtual void ApplyLogicOnTargets()
	{
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);
		if (m_Active && GetGameManager().IsResponsibleForDecisions())
		{
			// Checks run in this order: missing or dead targets, then expiry, then distance at hit
			// time. Each one stops through the server and returns.
			if (m_Target1 == null || m_Target2 == null || m_Target1.IsDead() || m_Target2.IsDead())
			{
				SendStopLinkOnServer();
				return;
			}
			m_TimeLeft -= deltaTime;
			if (m_TimeLeft <= 0f)
			{
				SendStopLinkOnServer();
				return;
			}
			m_TimeNextHit -= deltaTime;
			if (m_TimeNextHit <= 0f)
			{
				float sqrMagnitude = (m_Target1.GetLocalPosition() - m_Target2.GetLocalPosition()).sqrMagnitude;
				// Squared distances avoid a square root. With radius 3, targets exactly 3 units
				// apart give 9 >= 9, so the link stops.
				if (sqrMagnitude >= m_Radius * m_Radius)
				{
					SendStopLinkOnServer();
					return;
				}
				// Adding the period instead of resetting keeps the rhythm steady. With period 1,
				// hits land at 0.5, 1.5, 2.5 seconds.
				m_TimeNextHit += m_Period;
				ApplyLogicOnTargets();
			}
		}
	}

	protected override void CreateWall(ushort creationTime, Vector3 point1, Vector3 point2)
	{
		base.CreateWall(creationTime, point1, point2);
		// Each point carries an object id; the as-cast yields null for objects that are not mobs,
		// and UpdateSpell then stops the link.
		ushort id = GetIdFromVector(point1);
		ushort id2 = GetIdFromVector(point2);
		m_Target1 = (GetGameManager().GetObjectById(id) as GameMobBase);
		m_Target2 = (GetGameManager().GetObjectById(id2) as GameMobBase);
		m_Active = true;
		m_TimeLeft = m_Duration;
		// The first tick comes after half a period; later ticks follow every full period.
		m_TimeNextHit = m_Period * 0.5f;
	}
}
