/*
 * Turns the scene into a slowly spinning planet view. On start it detaches the skybox, fixes the
 * camera pose, hides the GUI manager and moves the Label child under the camera tracker. Every
 * frame it spins the game manager and global prefab buffer transforms, and Space toggles the label
 * and Markets overlays.
 */
using UnityEngine;

public class PlanetRotationScript : MonoBehaviour {

	public Vector3 m_RotationVector = Vector3.up;
	public float m_RotationVelocity = 10;
	public float m_AnimationTime = 1;

	private Transform m_GameManager;
	private Transform m_Buffer;

	private Transform m_LabelTrm;
	private Animator m_Animator;
	private Animator m_Markets;
	bool m_Animate;
	float m_Time;

	// Use this for initialization
	void Start () {
		m_GameManager = GameManager.GetGameManager().m_Transform;
		m_Buffer = PrefabsBuffer.GetGlobalBuffer();

		SunnySkyBox.m_SkyBox.transform.parent = null;
		SunnySkyBox.m_SkyBox.transform.localRotation = Quaternion.Euler(96,-84,0);
		InputControllerBuildings.m_CameraTransform.position = new Vector3(277f, 113, 12);
		InputControllerBuildings.m_CameraTransform.localRotation = Quaternion.Euler(22, -93, -1.5f);

		FENNOVO.GUIManager.m_Instance.gameObject.SetActive(false);

		m_LabelTrm = transform.Find("Label");
		m_LabelTrm.parent = CameraTracker.m_CameraTrm;
		m_LabelTrm.gameObject.SetActive(false);
		m_LabelTrm.localRotation = Quaternion.identity;
		// With the label parented to the camera tracker, this keeps it 100 units straight ahead of
		// the camera.
		m_LabelTrm.localPosition = new Vector3(0,0,100);

		m_Animator = m_LabelTrm.GetComponent<Animator>();
		m_Markets = transform.Find("Markets").GetComponent<Animator>();
	}

	void AnimateLabel()
	{
		m_Animate = !m_Animate;
		m_LabelTrm.gameObject.SetActive(m_Animate);
		m_Markets.gameObject.SetActive(m_Animate);
		if(m_Animate)
		{
			m_Animator.SetTrigger("Start");
			m_Markets.SetTrigger("Start");
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Both transforms get the same rotation so buffered prefabs stay aligned with the managed
		// scene; the amount is degrees per frame, not scaled by frame time.
		m_GameManager.Rotate(m_RotationVector * m_RotationVelocity);
		m_Buffer.Rotate(m_RotationVector * m_RotationVelocity);

		if(Input.GetKeyDown(KeyCode.Space))
		{
			AnimateLabel();
		}
	}
}
