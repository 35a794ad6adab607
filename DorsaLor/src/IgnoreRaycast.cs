using UnityEngine;

/// <summary>
/// Lets pointer events pass through the object it sits on while m_IgnoreRaycast is set (a dragged
/// icon must not hide the drop target under the pointer).
/// </summary>
public class IgnoreRaycast : MonoBehaviour
{
	public bool m_IgnoreRaycast = true;

	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		return !m_IgnoreRaycast;
	}
}
