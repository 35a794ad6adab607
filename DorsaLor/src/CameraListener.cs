/*
 * Places an AudioListener on a child object named Listener and moves it to m_CameraHeight above
 * the local player along the player's up axis, resetting its local rotation. Awake stores the
 * instance and Start builds the child, after which the static DistanceWasChanged can reposition
 * it.
 */
using UnityEngine;

// Listener for audio components
public class CameraListener : MonoBehaviour {
	public float m_CameraHeight = 40.0f;
	
	private	static	CameraListener	m_Instance;

	private Transform		m_FakeTransform;
	private Transform		m_Transform;

	public static void	DistanceWasChanged()
	{
		// Does nothing when no instance has been stored.
		if (m_Instance != null)
			m_Instance.UpdatePosition();
	} 
	
	private void UpdatePosition()
	{
		GameManager game_manager	= GameManager.GetGameManager();
		if (game_manager == null)
			return;
		
		float distance_to_center	= 1.0f;
		
		GamePlayer player		= game_manager.m_MyPlayer;

		if (player != null)
		{
			m_FakeTransform.position	= player.GetLocalPosition() + player.m_Transform.up * m_CameraHeight;
			m_FakeTransform.localRotation		= Quaternion.identity;
			distance_to_center	= player.m_CameraDistance;
		}
	}
	
	private void	Awake()
	{
		m_Instance	= this;
	}
	
	private void	Start()
	{
		GameObject go		= new GameObject("Listener");
		go.AddComponent<AudioListener>();
		m_Transform		= transform;
		m_FakeTransform		= go.transform;
		m_FakeTransform.parent	= m_Transform;
		
		UpdatePosition();
	}
}
