/*
 * Lets a player channel a resurrection on a nearby dead teammate. For the local player, it also
 * tracks teammates. Every 0.5 s, UpdateSpell creates or releases arrows for far teammates and
 * reports to the GUI which teammates are dead, but not fully dead, inside the radius. Every update
 * it turns the arrows toward their teammates. IsSpellInstantiationAppropriate picks the teammate
 * nearest the first point and encodes its id in the second point, and CreateSpellFromServer
 * decodes the id and adds the resurrection buff to the caster.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellResurrection : SpellTiming, IGeneralSpell
{
	private BuffResurrection m_ResurrectionBuff;
	private float m_Duration;
	private float m_EffectValue;

	List<GamePlayer> m_TeamMates;

	float m_Radius;
	float m_RadiusSqr;

	PlayersInfo m_Info;

	const float CheckPeriod = 0.5f;
	float m_TimeToCheck;

	List<GamePlayer> m_LastDeadTeammates;
	List<GamePlayer> m_NewDeadTeammates;

	/// <summary>
	/// These are squared distances: 625 is 25 units and 576 is 24 units. An arrow appears beyond 25
	/// and is released under 24, so between the two an arrow keeps its current state.
	/// </summary>
	const float LongDistance = 625;
	const float ShortDistance = 576;

	/// <summary>
	/// Indexed by each teammate's position in m_TeamMates, with room for 10 entries.
	/// </summary>
	Transform[] m_Arrows;

	public SpellResurrection(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
		m_IcoType = PrefabUnsorted.IcoBuffEat;

		m_RadiusSqr = m_Radius * m_Radius;
		// SpellTiming reads this flag in ApplyParentChange, so with it false damage does not break
		// this channel.
		m_StopOnDamage = false;
	}

	public bool IsCasting()
	{
		return (m_ActiveBuff != null && m_ActiveBuff.isActive());
	}

	public float GetRadiusSqr()
	{
		return m_RadiusSqr;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_ResurrectionBuff = new BuffResurrection(m_Duration);
		m_ResurrectionBuff.m_ParentSpell = this;

		// Only the local player's own copy gets the teammate list, arrows and lists. Other copies
		// leave m_TeamMates null, so UpdateSpell skips all tracking.
		if (GetGameManager().m_MyPlayer == m_Parent)
		{
			var p = m_Parent as GamePlayer;
			if (p != null)
			{
				m_TeamMates = p.m_TeamMates;
				m_Arrows = new Transform[10];

				m_LastDeadTeammates = new List<GamePlayer>();
				m_NewDeadTeammates = new List<GamePlayer>();
			}
		}
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);

		if (m_TeamMates != null && !m_Parent.IsDead())
		{
			var gm = GetGameManager();
			if (gm.m_MyPlayer == m_Parent)
			{
				m_TimeToCheck -= deltaTime;
				// m_TimeToCheck starts at 0, so the first update runs a check at once.
				if (m_TimeToCheck <= 0)
				{
					m_TimeToCheck = CheckPeriod;

					for (int i = 0; i < m_TeamMates.Count; ++i)
					{
						var p = m_TeamMates[i];
						if (p != null)
						{
							var d = (m_Parent.GetLocalPosition() - p.GetLocalPosition()).sqrMagnitude;

							if (m_Arrows[i] == null)
							{
								if (d > LongDistance && !p.IsDeadFully())
								{
									var go = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.TutorialArrows, true);
									var t = go.transform;
									t.parent = gm.m_Spells;
									m_Arrows[i] = t;
								}
							}
							else
							{
								if (d < ShortDistance)
								{
									PrefabsBuffer.LetPrefabGo(m_Arrows[i].gameObject, null, false);
									m_Arrows[i] = null;
								}
							}

							// A teammate is a candidate when dead but not fully dead and within
							// the radius. For example, radius 4 accepts squared distances up to
							// 16.
							if (p.IsDead() && !p.IsDeadFully() && d <= m_RadiusSqr)
							{
								m_NewDeadTeammates.Add(p);
							}
						}
					}

					// Teammates that newly come close raise an add event, and those no longer
					// close raise a remove event. For example, last {A,B} and new {B,C} adds C and
					// removes A.
					if (m_NewDeadTeammates.Count > 0 || m_LastDeadTeammates.Count > 0)
					{
						for (int i = 0; i < m_NewDeadTeammates.Count; ++i)
						{
							if (!m_LastDeadTeammates.Contains(m_NewDeadTeammates[i]))
							{
								GUIEventManager.OnAddDeadTeammateClose(m_NewDeadTeammates[i]);
							}
						}
						for (int i = 0; i < m_LastDeadTeammates.Count; ++i)
						{
							if (!m_NewDeadTeammates.Contains(m_LastDeadTeammates[i]))
							{
								GUIEventManager.OnRemoveDeadTeammateClose(m_LastDeadTeammates[i]);
							}
						}

						// The lists are swapped so this round's result becomes the last one. The
						// old list is cleared and reused for the next round.
						var t = m_NewDeadTeammates;
						m_NewDeadTeammates = m_LastDeadTeammates;
						m_LastDeadTeammates = t;
						m_NewDeadTeammates.Clear();
					}
				}

				for (int i = 0; i < m_TeamMates.Count; ++i)
				{
					if (m_Arrows[i] != null)
					{
						var p = m_TeamMates[i];
						if (p != null)
						{
							Vector3 v = p.GetLocalPosition() - m_Parent.GetLocalPosition();
							// The direction to the teammate goes through GetLookVectorProjection
							// with the caster's up, and the arrow then looks that way from the
							// caster's position.
							Vector3 i2j = PhysicsManager.GetLookVectorProjection(v, m_Parent.m_Transform.up);

							m_Arrows[i].localPosition = m_Parent.GetLocalPosition();
							m_Arrows[i].rotation = Quaternion.LookRotation(i2j, m_Parent.m_Transform.up);
						}
					}
				}
			}
		}
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		return false;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		var ret = base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
		if (ret != BaseObject.ErrorType.None) return ret;

		vectorsWereChanged = false;

		GamePlayer mate = null;
		float d = float.MaxValue;
		for (int i = 0; i < m_TeamMates.Count; ++i)
		{
			// Any non-null teammate is a candidate here, whether dead or not. The nearest one
			// wins.
			if (m_TeamMates[i] == null) continue;
			float dd = (m_TeamMates[i].GetLocalPosition() - FirstPoint).sqrMagnitude;
			if (dd < d)
			{
				d = dd;
				mate = m_TeamMates[i];
			}
		}

		if (mate == null) return BaseObject.ErrorType.NoTargetFound;
		if ((mate.GetLocalPosition() - FirstPoint).sqrMagnitude > m_RadiusSqr) return BaseObject.ErrorType.TargetIsTooFar;

		vectorsWereChanged = true;
		// The second point carries the teammate's instance id, which CreateSpellFromServer reads
		// back with GetIdFromVector.
		SecondPoint = GetVectorFromId(mate.m_InstanceId);

		return BaseObject.ErrorType.None;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;

		ushort id = GetIdFromVector(secondPoint);
		var mate = GetGameManager().GetPlayerById(id);

		if (mate != null)
		{
			m_ResurrectionBuff.SetResurrectionTarget(mate);
			var b = m_Parent.AddBuff(m_ResurrectionBuff);
			// Only the decision-making side stores the active buff, so only there can movement or
			// another spell stop the channel through SpellTiming.
			if (GetGameManager().IsResponsibleForDecisions())
			{
				m_ActiveBuff = b;
			}
		}
		else
		{
			// A missing player is logged, but the cast still reports success.
			Debug.LogError("No Player for resurrection: " + id);
		}

		return true;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Heal;
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
