/*
 * Moves an arena object along a path of hex tile centres. Its fractional position has an integer
 * part that is the segment index. The constructor turns hex keys into points scaled by the planet
 * radius and resets to a locked Waiting state. Update runs a state machine: Waiting counts down
 * the delay, Moving advances at the set velocity up to the last point, and Returning goes back at
 * a fixed speed to 0, then Nothing. ApplyPositionAndRotation places the parent on a quadratic
 * Bezier through three consecutive points, or on a straight line for the last segment.
 * SynchPosition corrects drift toward server positions, and Serialize and Deserialize carry the
 * state as JSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoadMovingObject
{
	/// <summary>
	/// Speed in path points per second while returning, independent of the cart's velocity.
	/// </summary>
	public const float m_ReturningSpeed = 1f;

	private float InitialStart;
	private Vector3[] m_Path;
	private float	m_Velocity;
	private float m_LocalPosition;

	public StationCenterLogic.TrainStatus m_Status;
	private float m_StartDelay;
	private bool _Locked;
	/// <summary>
	/// Keeps the nominal speed so SynchPosition can scale m_Velocity for a while and then restore
	/// it.
	/// </summary>
	private float c_Velocity;

	private ArenaObject m_Parent;
	private HexGridSphereWithSkirts m_HexGrid;

	public RoadMovingObject(ArenaObject aObject, List<int> path, HexGridSphereWithSkirts hexGrid, float velocity, float initialPos = 0f)
	{
		m_Parent = aObject;
		
		m_Path = new Vector3[path.Count];
		for (int i = 0; i < path.Count; i++)
		{
			m_Path[i] = hexGrid.GetHexForKey(path[i]).m_CenterPoint*hexGrid.m_PlanetRadius;
		}
		ChangeVelocity(velocity);
		InitialStart = initialPos;
		// Starts locked and waiting with a 999-second delay.
		ResetState(999f,true);
	}

	public bool m_Locked
	{
		get
		{
			return _Locked;
		}
		set
		{
			// Only a real change notifies the parent, so setting the same value again triggers no
			// callback.
			if (_Locked != value)
			{
				_Locked = value;
				m_Parent.LockStatusWasChanged(_Locked);
			}
		}
	}

	public float GetVelocity()
	{
		return m_Velocity;
	}

	public Vector3 GetStartPoint()
	{
		return m_Path[0];
	}

	public void ChangeVelocity(float velocity)
	{
		m_Velocity = velocity;
		c_Velocity = m_Velocity;
	}

	public void ResetState(float delay, bool locked)
	{
		m_StartDelay = delay;
		m_Status = StationCenterLogic.TrainStatus.Waiting;
		m_LocalPosition = InitialStart;
		ApplyPositionAndRotation();
		m_Locked = locked;
	}

	private int GetIntLocation()
	{
		// The small subtraction makes an exact integer position count as the end of the previous
		// segment. For example, 3.0 gives 2 and 3.2 gives 3. Position 0 still gives 0 because the
		// cast truncates toward zero.
		return (int)(m_LocalPosition - 0.001f);
	}

	public float GetLocalPosition()
	{
		return m_LocalPosition;
	}

	public void SetLocalPosition(float val)
	{
		m_LocalPosition = val;
	}

	private void ApplyPositionAndRotation()
	{
		int intPos = GetIntLocation();

		// The Bezier needs point intPos+2, so the last segment uses a straight line instead; the
		// path needs at least two points.
		if (intPos >= m_Path.Length - 2) // linear interpolation on the last segment
		{
			m_Parent.SetLocalState(
				Vector3.Lerp(m_Path[intPos], m_Path[intPos + 1], m_LocalPosition - intPos),
				Quaternion.LookRotation(m_Path[intPos + 1] - m_Path[intPos], Vector3.up));
			return;
		}
		
		/*
		 * for bezie curves checking my and next tile direction
		 * for the first iteration we can't create a curve so leaving the default path
		 */

		if (intPos > 0)
		{
			var normalizedVector1 = (m_Path[intPos+1] - m_Path[intPos]).normalized;
			var normalizedVector2 = (m_Path[intPos] - m_Path[intPos-1]).normalized;

			// When the direction turns by more than about 18 degrees (dot < 0.95), the curve steps
			// back one point so the corner tile becomes the control point.
			if (Vector3.Dot(normalizedVector1, normalizedVector2) < 0.95f)
			{
				intPos--;
			}
		}

		// t spans two segments over 0 to 1. Example: position 3.4 with intPos 3 gives t = 0.2. If
		// intPos stepped back to 2, t is 0.7.
		float t = (m_LocalPosition - intPos)/2f;

		// Points just before and after t give the tangent used for facing. A returning cart faces
		// the opposite way.
		var start = SunnyFunctions.GetBeziePoint(m_Path[intPos], m_Path[intPos + 1], m_Path[intPos + 2], t - 0.05f);
		var end = SunnyFunctions.GetBeziePoint(m_Path[intPos], m_Path[intPos + 1], m_Path[intPos + 2], t + 0.05f);

		m_Parent.SetLocalState(
			SunnyFunctions.GetBeziePoint(m_Path[intPos], m_Path[intPos + 1], m_Path[intPos + 2], t),
			Quaternion.LookRotation(m_Status == StationCenterLogic.TrainStatus.Returning ? start - end : end - start, Vector3.up));
	}

	public void LaunchCart()
	{
		m_Status = StationCenterLogic.TrainStatus.Moving;
	}

	public void TrainArrived()
	{
		m_Status = StationCenterLogic.TrainStatus.Arrived;
		m_Locked = true;
	}

	public void SynchPosition(byte positionFromServer)
	{
		// The byte carries a whole point index, so server positions are integers from 0 to 255.
		float error = positionFromServer - m_LocalPosition;
		if (Mathf.Abs(error) < 0.1f) //increase the speed a bit to reach the position
		{
			// Example: c_Velocity 2 and error 0.05 give 2.1. A negative error slows the cart
			// instead.
			m_Velocity = c_Velocity*(1 + error);
		}
		else
		{
			m_Velocity = c_Velocity;
			m_LocalPosition = positionFromServer; //position is off, changing the pos
		}
	}

	public void Update(float deltaTime)
	{
		switch(m_Status)
		{
			case StationCenterLogic.TrainStatus.Waiting:
				m_StartDelay -= deltaTime;

				// Only the deciding side launches. Elsewhere the delay keeps falling below zero
				// while status stays Waiting.
				if ((m_StartDelay <= 0) && m_Parent.m_MyGameManager.IsResponsibleForDecisions())
				{
					LaunchCart();
				}
			break;
			case StationCenterLogic.TrainStatus.Moving:
			{
				m_LocalPosition += m_Velocity*deltaTime;

				// Clamped to the last point index. Only the deciding side switches to Arrived;
				// other instances stay Moving at the end.
				if (m_LocalPosition >= m_Path.Length - 1)
				{
					m_LocalPosition = m_Path.Length - 1;
					if (m_Parent.m_MyGameManager.IsResponsibleForDecisions())
					{
						TrainArrived();
					}
				}
				ApplyPositionAndRotation();
			}
			break;

			case StationCenterLogic.TrainStatus.Returning:
			{
				m_LocalPosition -= m_ReturningSpeed*deltaTime;

				// Reaching 0 sets Nothing, which Update no longer handles.
				if (m_LocalPosition < 0)
				{
					m_LocalPosition = 0;
					m_Status = StationCenterLogic.TrainStatus.Nothing;
				}
				ApplyPositionAndRotation();
			}
			break;
		}
	}

	public void ReturnCart()
	{
		m_Status = StationCenterLogic.TrainStatus.Returning;
	}

	public void Serialize(SimpleJSONExt.JSONClass json)
	{
		json["delay"].AsFloat = m_StartDelay;
		json["pos"].AsFloat = GetLocalPosition();
		json["status"].AsInt = (int) m_Status;
		// The lock flag is stored as 1 or 0 under "enable".
		json["enable"].AsInt = m_Locked ? 1 : 0;
	}

	public void Deserialize(SimpleJSONExt.JSONClass json)
	{
		m_StartDelay = json["delay"].AsFloat;
		SetLocalPosition(json["pos"].AsFloat);
		m_Status = (StationCenterLogic.TrainStatus)json["status"].AsInt;
		// Assigning through the property notifies the parent only if the lock actually changes.
		m_Locked = json["enable"].AsInt == 1;
	}
}
