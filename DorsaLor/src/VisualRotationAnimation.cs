/*
 * Rotates the object every frame by m_Axis scaled by frame time, so each component is degrees per
 * second.
 */
using UnityEngine;

public class VisualRotationAnimation : VisualAnimation {
	public Vector3  m_Axis = Vector3.up;
	
	void Update ()
	{
        m_Transform.Rotate(m_Axis * Time.deltaTime);
	}
}
