/*
 * Attaches the shared camera from CameraTracker to a scene's camera anchor. It copies fog
 * distances and field of view from that anchor's GUI3DCamera, and passing null detaches the camera
 * and sets the field of view to 20.
 */
using UnityEngine;

public class GUI3DHelper : MonoBehaviour 
{
	private Transform	m_RealCameraTransform;
	private Transform	m_DesiredCamera;
	private Camera		m_Camera;

	public GUI3DHelper()
	{
	}

	void Awake()
	{
		// The camera must be initialized before its transform and Camera component are cached
		// below.
		GameManager.InitCamera ();

		m_RealCameraTransform = CameraTracker.m_CameraTrm;
		m_Camera = CameraTracker.m_Camera;
	}

	public void SetCamera(Transform trm)
	{
		m_DesiredCamera = trm;
		m_RealCameraTransform.parent = m_DesiredCamera;
		if(m_DesiredCamera != null)
		{
			m_RealCameraTransform.localPosition	  = Vector3.zero;
			m_RealCameraTransform.localRotation	  = Quaternion.identity;

			GUI3DCamera cameraSetter = trm.GetComponent<GUI3DCamera> ();
			RenderSettings.fog = true;
			RenderSettings.fogStartDistance = cameraSetter.m_FogCloseDistance;
			RenderSettings.fogEndDistance = cameraSetter.m_FogFarDistance;
			m_Camera.fieldOfView = cameraSetter.m_FieldOfView;
		}
		else
		{
			m_Camera.fieldOfView = 20;
		}
	}
}
