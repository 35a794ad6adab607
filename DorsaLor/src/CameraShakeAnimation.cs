using UnityEngine;

// is applyed to the camera to shake it
public class CameraShakeAnimation : VisualAnimation {
	private float	m_Time;
	/// <summary>
	/// How strong is applyed force?
	/// </summary>
	public float m_Power	= 20.0f;
	
	/// <summary>
	/// Shake the camera with some power. Works only if the camera is close to the target
	/// </summary>
	/// <param name="power"></param>
	/// <param name="shakePos"></param>
	public static void ShakeWithPower(float power, Vector3 shakePos)
	{
		Camera camera	= CameraTracker.m_Camera;
		if (camera != null)
		{
			GameManager game_manager	= GameManager.GetGameManager();
			
			float distance	= game_manager.GetDistanceToPlayer(shakePos);
			// Don't shake
			if (power / distance < 1.0f)
				return;
			
			CameraShakeAnimation animation	= camera.transform.GetComponent<CameraShakeAnimation>();
			if (animation == null)
				animation	= camera.gameObject.AddComponent<CameraShakeAnimation>();

			// Overwrites rather than adds to a running shake. E.g. power 20, height 10, distance
			// 10 gives 20 / 10 * 4 / 2 = 4.
			animation.m_Power	= power / game_manager.m_PhysicsManager.GetHeightAboveTheSurface(camera.transform) * 4.0f / (distance / 10.0f + 1.0f);
		}
	}
	
	private void	LateUpdate()
	{
		m_Time	+= Time.deltaTime;
		
		// Just shake up and down
		float shake			= Mathf.Sin(m_Time * 25.0f);
		m_Transform.position	+= m_Transform.right * shake * m_Power;
		
		// Decrease force with the time
		const float forceScale	= 0.85f;
		// Decay is per frame, so the duration depends on frame rate: from 4 it takes about 37
		// frames to fall to 0.01.
		m_Power					*= forceScale;
		
		// Destroy object after the animation
		if (m_Power <= 0.01f)
		{
			// Removes only this component, not the camera.
			GameObject.Destroy(this);
		}
	}
}
