/*
 * Adds a three-state cycle to an active spell. State moves from None to Activated on a successful
 * server creation, to Using in StartUsingSpellFromServer, and back to None in StopUsingSpell. The
 * local StartUsingSpell only sends the activation request with the gesture's last point,
 * projected. The server-driven methods change the state, and subclasses fill in the empty update
 * hooks.
 */
using static GameGestures;
using UnityEngine;

public class SpellActivateBase : ActiveSpell
{
	protected enum SpellState
	{
		None,
		Activated,
		Using
	}

	protected SpellState m_SpellState;

	public SpellActivateBase(int damage, float cooldown, float powerScale)
		: base(damage, cooldown, powerScale)
	{
	}

	public SpellActivateBase(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	public void ActivateSpell()
	{
		m_SpellState = SpellState.Activated;
	}

	public bool IsSpellNonActivated()
	{
		return m_SpellState == SpellState.None;
	}

	public bool IsSpellActivated()
	{
		return m_SpellState == SpellState.Activated;
	}

	public bool IsSpellUsing()
	{
		return m_SpellState == SpellState.Using;
	}

	public virtual void StartUsingSpell(GestureTouch gesture, bool sendCustomRequest = true)
	{
		gesture.MarkAsRecognized();
		if (sendCustomRequest)
		{
			// The gesture's last screen point is projected into the world before it is sent.
			Vector3 projectionOfThePoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
			m_Parent.SendActivatedSpellRequest(this, m_Parent.GetLocalPosition(), projectionOfThePoint);
		}
	}

	public virtual void UpdateUsingSpell(GestureTouch gesture)
	{
	}

	public virtual void UpdateUsingSpellFromServer(Vector3 touchPoint)
	{
	}

	public virtual void StopUsingSpell()
	{
		m_SpellState = SpellState.None;
	}

	public virtual bool StartUsingSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		m_SpellState = SpellState.Using;
		// Cooldown is timed from the server's creation stamp rather than from local time.
		m_LastUsedTime = BaseNetwork.GetTimeFromUX(creationTime);
		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// The base checks run first. A spell that is already Activated or Using is then refused,
		// so a second creation cannot restart it.
		if (!IsSpellNonActivated())
		{
			return false;
		}
		ActivateSpell();
		return true;
	}
}
