/*
 * While Fire1 is held, spins the shared lobby character about Y by the horizontal drag. A full
 * screen width is 400 degrees, and dragging right gives a negative turn. The first pressed frame
 * only records x.
 */
using UnityEngine;

public class LobbyCharRotation : MonoBehaviour 
{
	public static Transform m_CharTransform;

	private float m_LastXPosition;
	private bool m_TouchStarted;

	private void Update()
	{
		float x = Input.mousePosition.x;

		if (m_CharTransform != null && Input.GetAxis ("Fire1") > 0.5f)
		{
			if (m_TouchStarted)
			{
				float change = -(x - m_LastXPosition) / Screen.width * 400;
				m_CharTransform.Rotate (Vector3.up * change);
			}
			else
			{
				m_TouchStarted = true;
			}

			m_LastXPosition = x;
		}
		else
		{
			m_TouchStarted = false;
		}
	}
}
