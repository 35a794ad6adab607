using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A spell drawn as a line on the ground: a swipe gives the wall's two ends, and the wall stands
/// for m_Duration.
/// </summary>
public class SpellWall : ActiveSpell
{
	protected float m_Duration;

	public SpellWall(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	public SpellWall(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Neutral;
	}

	/// <summary>
	/// The wall runs between the gesture's first and last points, projected onto the ground.
	/// </summary>
	protected virtual void SendRequest(GameGestures.GestureTouch gesture)
	{
		Vector3 firstPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
		Vector3 secondPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
		m_Parent.SendSpellRequest(this, firstPoint, secondPoint);
	}

	public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
	{
		if (!base.CreateSpell(gesture, false))
		{
			return false;
		}
		if (sendCustomRequest)
		{
			SendRequest(gesture);
		}
		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		CreateWall(creationTime, firstPoint, secondPoint);
		return true;
	}

	protected virtual void CreateWall(ushort creationTime, Vector3 point1, Vector3 point2)
	{
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
