/*
 * Turns the object each frame, after Update, so its forward axis points away from the camera.
 */
using UnityEngine;

public class Billboard : VisualAnimation
{
	protected virtual void LateUpdate ()
	{
		Vector3 cameraPos = CameraTracker.m_CameraTrm.position;
		Vector3 toCamera = m_Transform.position - cameraPos;
		m_Transform.forward = toCamera;
	}

}
