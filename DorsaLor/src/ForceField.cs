using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The barrier around a level: a living object that leaves its trigger is put back where it last
/// stood inside. PhysicsManager finds it among its children.
/// </summary>
public class ForceField : MonoBehaviour
{
	private Dictionary<Transform, Vector3> m_LastInside = new Dictionary<Transform, Vector3>();

	private void OnTriggerStay(Collider other)
	{
		BaseObject obj = CollidersLayerHelper.GetBaseObject(other);
		if (obj != null && !obj.IsDead())
		{
			m_LastInside[obj.m_Transform] = obj.GetLocalPosition();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		BaseObject obj = CollidersLayerHelper.GetBaseObject(other);
		Vector3 lastPosition;
		if (obj != null && m_LastInside.TryGetValue(obj.m_Transform, out lastPosition))
		{
			m_LastInside.Remove(obj.m_Transform);
			if (!obj.IsDead())
			{
				obj.TryToSetLocalPosition(lastPosition);
			}
		}
	}

	/// <summary>
	/// A destroyed object leaves the trigger too; it is forgotten so that it is not put back.
	/// </summary>
	public void ObjectWasDestroyed(Transform trm)
	{
		m_LastInside.Remove(trm);
	}
}
