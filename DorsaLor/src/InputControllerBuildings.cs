using System.Collections;
using FENNOVO;
using DorsaLor.Scripts;
using UnityEngine;

/// <summary>
/// Класс ввода для сцены строеения. Включает в себя основные везможности для
/// работы с сценой строения и полем строительства.
/// </summary>
public class InputControllerBuildings : MonoBehaviour
{
	/// <summary>
	/// The m_ focused building.
	/// </summary>
	public GameObject m_FocusedBuilding;
	/// <summary>
	/// The m_ FP distance away.
	/// </summary>
	public float m_FPDistanceAway;
	/// <summary>
	/// The m_ f angle.
	/// </summary>
	public float m_FAngle;
	/// <summary>
	/// The m_ FCD distance away.
	/// </summary>
	public float m_FCDistanceAway = 30f;
	/// <summary>
	/// The m_ FCD distance up.
	/// </summary>
	public float m_FCDistanceUp = 15f;
	/// <summary>
	/// The m_ FPD distance up.
	/// </summary>
	public float m_FPDistanceUp = 3f;
	/// <summary>
	/// The m_ building manager.
	/// </summary>
	public BuildingManager m_BuildingManager;
	/// <summary>
	/// The m_ close camera distance.
	/// </summary>
	public float m_CloseCameraDistance = 80f;
	/// <summary>
	/// The m_ zoom bounds.
	/// </summary>
	public Vector2 m_ZoomBounds = new Vector2(60f, 300f);
	/// <summary>
	/// The m_ camera transform.
	/// </summary>
	public static Transform m_CameraTransform;
	/// <summary>
	/// The m_ real camera transform.
	/// </summary>
	private Transform m_RealCameraTransform;
	/// <summary>
	/// The m_ camera distance.
	/// </summary>
	public float m_CameraDistance = DefaultDistance;
	/// <summary>
	/// The m_ camera forward distance.
	/// </summary>
	public float m_CameraForwardDistance = 0.6f;
	/// <summary>
	/// Slerp с текущих координат в заданные(0 - камера еще не двигалась. 1- камера в нужных координатах).
	/// </summary>
	private float m_SmoothCamera = 1f;
	/// <summary>
	/// The m_ camera inertia.
	/// </summary>
	private Vector3 m_CameraInertia = Vector3.zero;
	/// <summary>
	/// Время прокрута
	/// </summary>
	private float m_SmoothTime = 0.15f;
	/// <summary>
	/// максимальная скорость зума.
	/// </summary>
	private float m_MaxZoomSpeed = 2f;
	/// <summary>
	/// The default distance.
	/// </summary>
	private const float DefaultDistance = 250f;
	/// <summary>
	/// The m_ instance.
	/// </summary>
	public static InputControllerBuildings m_Instance;
	/// <summary>
	/// Состояние камеры.
	/// </summary>
	public CameraDestination m_CameraDestination;
	/// <summary>
	/// The m_ unnyverse view.
	/// </summary>
	public UnnyverseView m_UnnyverseView;
	/// <summary>
	/// The m_ delta vector center and take.
	/// </summary>
	private Vector3 m_DeltaVectorCenterAndTake;
	/// <summary>
	/// The m_ smooth moving to player.
	/// </summary>
	private bool m_SmoothMovingToPlayer;
	/// <summary>
	/// The m_ moving to transform.
	/// </summary>
	private Transform m_MovingToTransform;
	/// <summary>
	/// The m_ smooth rotate to player.
	/// </summary>
	public event EventCallback m_SmoothRotateToPlayer;
	/// <summary>
	/// Delegate EventCallback
	/// </summary>
	/// <param name="tutorial">if set to <c>true</c> [tutorial].</param>
	public delegate void EventCallback(bool tutorial);
	/// <summary>
	/// The m_ tutorial move.
	/// </summary>
	private bool m_TutorialMove;
	/// <summary>
	/// Can the attack be started.
	/// </summary>
	private bool m_CanStartAttack;
	/// <summary>
	/// The m_ zooming to building.
	/// </summary>
	private byte m_ZoomingToBuilding;
	/// <summary>
	/// The m_ smooth movement to building.
	/// </summary>
	private float m_SmoothMovementToBuilding;
	/// <summary>
	/// The m_ moving to forward.
	/// </summary>
	private Vector3 m_MovingToForward;
	/// <summary>
	/// The m_ moving to right.
	/// </summary>
	private Vector3 m_MovingToRight;
	/// <summary>
	/// The m_ zoom to transform.
	/// </summary>
	public Transform m_ZoomToTransform;
	/// <summary>
	/// The m_ camera position before zooming.
	/// </summary>
	private Vector3 m_CameraPosBeforeZooming;
	/// <summary>
	/// The m_ camera rot before zooming.
	/// </summary>
	private Quaternion m_CameraRotBeforeZooming;
	/// <summary>
	/// The m_ pa timer.
	/// </summary>
	private float m_PATimer;
	/// <summary>
	/// The m_ pa state.
	/// </summary>
	private PACameraState m_PAState;
	/// <summary>
	/// The pa leaving time.
	/// </summary>
	private const float PALeavingTime = 1f;
	/// <summary>
	/// The pa rotation speed.
	/// </summary>
	private const float PARotationSpeed = 90f;
	/// <summary>
	/// The animated start distance.
	/// </summary>
	private const float AnimatedStartDistance = 5000f;
	/// <summary>
	/// The m_ animated start.
	/// </summary>
	public bool m_AnimatedStart;
	/// <summary>
	/// The m_ animator working.
	/// </summary>
	public bool m_AnimatorWorking;
	/// <summary>
	/// The m_ zoom position.
	/// </summary>
	private Vector3 m_ZoomPosition;
	/// <summary>
	/// The m_ look point.
	/// </summary>
	private Vector3 m_LookPoint;
	/// <summary>
	/// The m_ curr zoom velocity.
	/// </summary>
	private float m_CurrZoomVelocity;
	/// <summary>
	/// Frames counted while returning from the building zoom.
	/// </summary>
	private int step;
	/// <summary>
	/// The m_ on camera move CLBCK.
	/// </summary>
	private event CameraMove m_OnCameraMoveClbck;
	/// <summary>
	/// Adds the camera move listener.
	/// </summary>
	/// <param name="ev">The ev.</param>
	public void AddCameraMoveListener(CameraMove ev)
	{
		m_OnCameraMoveClbck += ev;
	}
	/// <summary>
	/// Removes the camera move listener.
	/// </summary>
	/// <param name="ev">The ev.</param>
	public void RemoveCameraMoveListener(CameraMove ev)
	{
		m_OnCameraMoveClbck -= ev;
	}
	/// <summary>
	/// Called when [camera move].
	/// </summary>
	private void OnCameraMove()
	{
		if (m_OnCameraMoveClbck != null)
		{
			m_OnCameraMoveClbck();
		}
	}
	/// <summary>
	/// Awakes this instance.
	/// </summary>
	private void Awake()
	{
		m_Instance = this;
		GameObject gameObject = new GameObject();
		gameObject.name = "CameraHelper";
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(base.gameObject);
		m_CameraTransform = gameObject.transform;
	}
	/// <summary>
	/// Current цнфышсл камеры - link to CameraTracker!
	/// Тут логику обновления не добавлять
	/// </summary>
	/// <param name="newDist">
	/// Охватываемый радиус камеры
	/// </param>
	/// <autogeneratedoc />
	private void ZoomWasChanged(float newDist)
	{
		m_BuildingManager.UpdateVisualEnvironmentVisibility(newDist);
	}
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		m_RealCameraTransform = CameraTracker.m_CameraTrm;
		m_SmoothCamera = 1f;
		m_CameraTransform.localPosition = new Vector3(0f, 0f, m_CameraDistance);
		m_CameraTransform.LookAt(Vector3.zero, Vector3.up);
		OnCameraMove();
		if (CameraTracker.m_Camera != null)
		{
			CameraTracker component = (CameraTracker)CameraTracker.m_Camera.GetComponent(typeof(CameraTracker));
			if (component != null)
			{
				component.m_ZoomWasChanged+=ZoomWasChanged;
			}
		}
		m_UnnyverseView = new UnnyverseView();
	}
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		if (CameraTracker.m_Camera != null)
		{
			CameraTracker component = CameraTracker.m_Instance;
			if (component != null)
			{
				component.m_ZoomWasChanged-=ZoomWasChanged;
			}
		}
		if (m_CameraTransform != null)
		{
			UnityEngine.Object.Destroy(m_CameraTransform.gameObject);
		}
	}
	/// <summary>
	/// Deactivate this instance.
	/// </summary>
	public void Deactivate()
	{
		enabled = false;
	}
	/// <summary>
	/// Activate the specified smooth.
	/// </summary>
	/// <param name="smooth">If set to <c>true</c> smooth.</param>
	public void Activate(bool smooth)
	{
		enabled = true;
		if (smooth)
		{
			m_SmoothCamera = 0f;
			float f = Mathf.Max(0f, (m_ZoomBounds.y - m_CameraDistance) / (m_ZoomBounds.y - m_ZoomBounds.x));
			Vector3 vector = m_RealCameraTransform.localPosition;
			vector += m_RealCameraTransform.up * m_CloseCameraDistance * f;
			vector.Normalize();
			m_CameraTransform.localPosition = vector * m_CameraDistance;
			m_CameraTransform.LookAt(vector, m_RealCameraTransform.up);
		}
	}
	/// <summary>
	/// Rotates to transform.
	/// </summary>
	/// <param name="callback">The callback.</param>
	/// <param name="trm">The TRM.</param>
	/// <param name="tutorial">if set to <c>true</c> [tutorial].</param>
	public void RotateToTransform(EventCallback callback, Transform trm, bool tutorial = false)
	{
		m_TutorialMove = tutorial;
		m_MovingToTransform = trm;
		Vector3 normalized = (m_MovingToTransform.localPosition - m_CameraTransform.localPosition).normalized;
		float f = Vector3.Dot(-normalized, m_MovingToTransform.up);
		if (f >= 0.5f)
		{
			callback.Invoke(tutorial);
			m_SmoothRotateToPlayer = null;
		}
		else
		{
			m_SmoothRotateToPlayer = callback;
			m_SmoothMovingToPlayer = true;
		}
	}
	/// <summary>
	/// Sets the camera at point.
	/// </summary>
	/// <param name="pos">The position.</param>
	/// <param name="animated">
	/// if set to <c>true</c> object was animated.
	/// </param>
	public void SetCameraAtPoint(Vector3 pos, bool animated = true)
	{
		if (m_CameraTransform != null)
		{
			Vector3 normalized = pos.normalized;
			Vector3 a = m_CameraDistance * normalized;
			normalized = -normalized;
			Vector3 lookVectorProjection = PhysicsManager.GetLookVectorProjection(m_CameraTransform.up, normalized);
			Quaternion to;
			if (lookVectorProjection.magnitude > 0.2f)
			{
				lookVectorProjection.Normalize();
				to = Quaternion.LookRotation(normalized, lookVectorProjection);
			}
			else
			{
				to = Quaternion.LookRotation(normalized);
				lookVectorProjection = to * Vector3.up;
			}
			Vector3 right = to * Vector3.right;
			Vector3 cameraPosition;
			Quaternion cameraRotation;
			CalculatePotentialCameraTransform(a, to, normalized, lookVectorProjection, right, out cameraPosition, out cameraRotation);
			cameraRotation = Quaternion.LerpUnclamped(to, cameraRotation, -0.5f);
			cameraPosition = -m_CameraDistance * (cameraRotation * Vector3.forward).normalized;
			m_CameraTransform.localPosition = cameraPosition;
			m_CameraTransform.localRotation = cameraRotation;
			if (animated)
			{
				m_SmoothCamera = 0f;
			}
		}
	}
	/// <summary>
	/// Вызывает анимацию выеэачи камеры с тройным треугольником открывающий камеру при загрузке
	/// </summary>
	/// <param name="tutorial">
	/// Нужно ли запускать анмиацию для туториала
	/// </param>
	/// <autogeneratedoc />
	private IEnumerator WaitForSplashToStartAnimation(bool tutorial)
	{
		GameManager manager = GameManager.GetGameManager();
		m_CameraDistance = AnimatedStartDistance;
		bool waitForQuestToAppear = false;
		if (tutorial && !PlayerPrefsHelper.GetSkipTutorial())
		{
			m_CameraTransform.localPosition = new Vector3(3.66655f, -11.28448f, 23.13475f).normalized * m_CameraDistance;
			GUIEventManager.OnCameraStartForTutorial();
			waitForQuestToAppear = true;
			PrefabsBuffer.PrewarmPrefabs(PrefabManager.GetSkinFromGroup(PrefabGroup.mobs_tree), "MobEnemyMelee");
			PrefabsBuffer.PrewarmPrefabs(PrefabManager.GetSkinFromGroup(PrefabGroup.mobs_tree), "MobEnemyMage");
			PrefabsBuffer.PrewarmPrefabs(PrefabManager.GetSkinFromGroup(PrefabGroup.mobs_tree), "MobEnemyExplode");
		}
		else
		{
			m_CameraTransform.localPosition = manager.m_BuildingManager.m_MainHouse.m_Transform.localPosition.normalized * m_CameraDistance;
		}
		m_CameraTransform.LookAt(Vector3.zero);
		while (GUIManager.IsSplashLoaderShown())
		{
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		Animator anim = m_RealCameraTransform.GetComponent<Animator>();
		if (anim != null)
		{
			DestroyImmediate(anim);
		}
		anim = m_RealCameraTransform.gameObject.AddComponent<Animator>();
		anim.runtimeAnimatorController = PrefabManager.GetGameStartAnimator();
		anim.enabled = true;
		anim.SetTrigger("Play");
		if (tutorial)
		{
			anim.speed = 0.5f;
		}
		if (waitForQuestToAppear)
		{
			yield return new WaitForSeconds(5.0f);
			if (manager != null && manager.m_LandLord != null && manager.m_LandLord.PlayerQuests != null && manager.m_LandLord.PlayerQuests.IsThereAWelcomeQuest())
			{
				GUIManager.m_Instance.ChangeGUIToPlanetOrWalk(true);
			}
		}
	}
	/// <summary>
	/// Настройка камеры после входа в игру. Первый автомат ныдет sroll камеры и после
	/// переходит в его вызов.
	/// </summary>
	/// <param name="tutorial">
	/// Нужен ли туториал.
	/// </param>
	/// <autogeneratedoc />
	public void SetCameraToLandingZone(bool tutorial = false)
	{
		if (m_CameraTransform != null)
		{
			GameManager gameManager = GameManager.GetGameManager();
			if (gameManager != null && gameManager.m_LandLord != null && gameManager.m_LandLord.PlayerQuests != null && gameManager.m_LandLord.PlayerQuests.CanStartZoomInToThePlanetAnimation())
			{
				StartCoroutine(WaitForSplashToStartAnimation(tutorial));
			}
		}
	}
	/// <summary>
	/// Moves the distance.
	/// </summary>
	/// <param name="delta">The delta.</param>
	/// <param name="limit">If set to <c>true</c> limit.</param>
	private void MoveDistance(float delta, bool limit = true)
	{
		float cameraDistance = m_CameraDistance;
		m_CameraDistance += delta * 3f;
		if (limit)
		{
			m_CameraDistance = Mathf.Clamp(m_CameraDistance, m_ZoomBounds.x, m_ZoomBounds.y);
		}
		m_CameraTransform.Translate(new Vector3(0f, 0f, -(m_CameraDistance - cameraDistance)), m_CameraTransform);
	}
	/// <summary>
	/// Selects the object.
	/// </summary>
	/// <param name="baseObj">The base object.</param>
	public void SelectObject(BaseObject baseObj)
	{
		HexGridEditable hexGridEditable = m_BuildingManager.m_HexGrid as HexGridEditable;
		if (baseObj != null && !hexGridEditable.TryToSelectABuilding())
		{
			return;
		}
		m_BuildingManager.SelectBuilding(baseObj);
		if (baseObj != null)
		{
			hexGridEditable.ResetEditor();
			if (m_BuildingManager.m_SelectedBuilding != null)
			{
				m_DragObject = m_BuildingManager.m_SelectedBuilding.CanBeMoved();
				m_BuildingManager.SavePositionAsGood();
			}
		}
	}
	/// <summary>
	/// Selects the object at position.
	/// </summary>
	/// <param name="touchPosition">The touch position.</param>
	private void SelectObjectAtPosition(Vector3 touchPosition)
	{
		if (m_BuildingManager.m_MyGameManager.IsPlanetAttack())
		{
			return;
		}
		int index;
		BaseObject baseObject = m_BuildingManager.m_Physics.GetObjectAtScreenPoint(new Vector2(touchPosition.x, touchPosition.y), out index, CollidersLayerHelper.GetLayerForClickRaycast());
		if (baseObject is BuildingWall)
		{
			return;
		}
		if (m_BuildingManager.m_SelectedBuilding != baseObject)
		{
			SelectObject(baseObject);
		}
		if (baseObject == null)
		{
			GameObject treeInCell = m_BuildingManager.GetTreeInCell(index);
			if (treeInCell != null)
			{
				BuildingSelectionScale buildingSelectionScale = treeInCell.GetComponent<BuildingSelectionScale>();
				if (buildingSelectionScale == null)
				{
					buildingSelectionScale = treeInCell.AddComponent<BuildingSelectionScale>();
					buildingSelectionScale.Init(treeInCell);
				}
			}
		}
		GUIEventManager.OnAnyBuildingSelect();
	}
	/// <summary>
	/// The land request callback.
	/// Get reaction from the server and decide to start or not the attack 
	/// </summary>
	/// <param name="request">Request.</param>
	private void LandRequestResponse(BaseRequest request)
	{
		if (request.m_Status != RequestStatus.Success)
		{
			m_CameraDestination = CameraDestination.SelectLandingPlace;
			enabled = true;
			GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_cant_land"), GUICanvasMessage.Kind.Error);
		}
		else
		{
			m_CanStartAttack = true;
		}
	}
	/// <summary>
	/// Determines whether this instance can start attack.
	/// </summary>
	/// <returns><c>true</c> if this instance can start attack; otherwise, <c>false</c>.</returns>
	public bool CanStartAttack()
	{
		return m_CanStartAttack;
	}
	/// <summary>
	/// Lands at a position.
	/// </summary>
	/// <param name="touchPosition">The touch position.</param>
	public void LandAtPosition(Vector2 touchPosition)
	{
		m_CameraDestination = CameraDestination.None;
		enabled = false;
		m_CanStartAttack = false;
		m_BuildingManager.m_MyGameManager.m_RequestManager.LandAtPosition(0, LandRequestResponse);
	}
	/// <summary>
	/// Updates the multi touch.
	/// </summary>
	private void UpdateMultiTouch()
	{
		if (Input.touchCount < 2)
		{
			return;
		}
		Vector2 deltaPosition = Input.GetTouch(0).deltaPosition;
		Vector2 deltaPosition2 = Input.GetTouch(1).deltaPosition;
		if (Vector2.Dot(deltaPosition.normalized, deltaPosition2.normalized) >= 0.5f)
		{
			deltaPosition += deltaPosition2;
			RotateCamera(deltaPosition.x, deltaPosition.y, 0f);
		}
		else
		{
			Vector2 firstDirection = deltaPosition;
			Vector2 secondDirection = deltaPosition2;
			float magnitude = deltaPosition.magnitude;
			float magnitude2 = deltaPosition2.magnitude;
			if (magnitude > 1f)
			{
				firstDirection /= magnitude;
			}
			if (magnitude2 > 1f)
			{
				secondDirection /= magnitude2;
			}
			Vector3 touchAxis = Input.GetTouch(0).position - Input.GetTouch(1).position;
			if (Mathf.Abs(Vector2.Dot(firstDirection, secondDirection)) >= 0.5 && Mathf.Abs(Vector2.Dot(touchAxis.normalized, firstDirection)) >= 0.85)
			{
				touchAxis.Normalize();
				float firstSpread = Vector2.Dot(touchAxis, deltaPosition);
				float secondSpread = Vector2.Dot(-touchAxis, deltaPosition2);
				if (firstSpread * secondSpread > 0f)
				{
					MoveDistance(-1000f * (firstSpread + secondSpread) / (float)Screen.width);
				}
			}
			else
			{
				Vector3 rhs = new Vector3(touchAxis.x, touchAxis.y, 0f);
				Vector3 twist = Vector3.Cross(deltaPosition, rhs) - Vector3.Cross(deltaPosition2, rhs);
				twist.z *= 3f;
				RotateCamera(0f, 0f, twist.z / 1000f);
			}
		}
	}
	/// <summary>
	/// Rotates the camera.
	/// </summary>
	/// <param name="dx">The dx.</param>
	/// <param name="dy">The dy.</param>
	/// <param name="dz">The dz.</param>
	private void RotateCamera(float dx, float dy, float dz)
	{
		m_CameraInertia = new Vector3(dx, dy, dz);
		dx *= 150f / (float)Screen.width;
		dy *= 150f / (float)Screen.width;
		dz *= 150f / (float)Screen.width;
		if (Input.GetKey(KeyCode.LeftShift))
		{
			dz -= dx;
		}
		else
		{
			m_CameraTransform.RotateAround(Vector3.zero, m_CameraTransform.right, -dy);
			m_CameraTransform.RotateAround(Vector3.zero, m_CameraTransform.up, dx);
		}
		m_CameraTransform.RotateAround(Vector3.zero, m_CameraTransform.forward, dz);
	}
	/// <summary>
	/// Calculates the potential camera transform.
	/// </summary>
	/// <param name="locPos">The loc position.</param>
	/// <param name="locRot">The loc rot.</param>
	/// <param name="forward">The forward.</param>
	/// <param name="up">The up.</param>
	/// <param name="right">The right.</param>
	/// <param name="desiredPosition">The desired position.</param>
	/// <param name="desiredRotation">
	/// The desired rotation.
	/// </param>
	private void CalculatePotentialCameraTransform(Vector3 locPos, Quaternion locRot, Vector3 forward, Vector3 up, Vector3 right, out Vector3 desiredPosition, out Quaternion desiredRotation)
	{
		float f = Mathf.Max(0f, (m_ZoomBounds.y - m_CameraDistance) / (m_ZoomBounds.y - m_ZoomBounds.x));
		Vector3 a = -forward * GameManager.GetGameManager().m_PhysicsManager.m_PlanetRadius * m_CameraForwardDistance;
		Vector3 b = locPos - up * m_CloseCameraDistance;
		a = (a - b).normalized;
		Quaternion quaternion;
		quaternion = new Quaternion();
		quaternion.SetLookRotation(a, Vector3.Cross(a, right));
		desiredPosition = Vector3.Lerp(locPos, b, f);
		desiredRotation = Quaternion.Lerp(locRot, quaternion, f);
	}
	/// <summary>
	/// Updates the real camera.
	/// </summary>
	private void UpdateRealCamera()
	{
		if (Input.GetMouseButton(0) || m_SmoothCamera >= 0.4f)
		{
			if (m_SmoothCamera < 0.99f)
			{
				m_SmoothCamera = 1f;
				OnCameraMove();
			}
		}
		Vector3 desiredPosition;
		Quaternion desiredRotation;
		CalculatePotentialCameraTransform(m_CameraTransform.localPosition, m_CameraTransform.localRotation, m_CameraTransform.forward, m_CameraTransform.up, m_CameraTransform.right, out desiredPosition, out desiredRotation);
		if (m_SmoothCamera >= 0.99f)
		{
			m_RealCameraTransform.localPosition = desiredPosition;
			m_RealCameraTransform.localRotation = desiredRotation;
		}
		else
		{
			m_SmoothCamera += Time.deltaTime * 0.4f;
			m_RealCameraTransform.localPosition = Vector3.Lerp(m_RealCameraTransform.localPosition, desiredPosition, m_SmoothCamera);
			m_RealCameraTransform.localRotation = Quaternion.Lerp(m_RealCameraTransform.localRotation, desiredRotation, m_SmoothCamera + 0.1f);
		}
	}
	/// <summary>
	/// Starts the planet searching.
	/// </summary>
	public void StartPlanetSearching()
	{
		m_PATimer = 0f;
		m_PAState = PACameraState.Leaving;
	}
	/// <summary>
	/// Returns to planet.
	/// </summary>
	public void ReturnToPlanet()
	{
		m_PAState = PACameraState.None;
	}
	/// <summary>
	/// Checks the planet attack camera.
	/// </summary>
	/// <returns><c>true</c>, if planet attack camera was checked, <c>false</c> otherwise.</returns>
	/// <param name="deltaTime">Delta time.</param>
	private bool CheckPlanetAttackCamera(float deltaTime)
	{
		m_PATimer += deltaTime;
		switch (m_PAState)
		{
		case PACameraState.Leaving:
		{
			float ease = Mathf.Sin(m_PATimer / 1f * 3.14159274f / 2f);
			m_CameraTransform.Translate(new Vector3(0f, 0f, -20000f * deltaTime * ease), m_CameraTransform);
			UpdateRealCamera();
			if (m_PATimer >= 1f)
			{
				m_PAState = PACameraState.Rotating;
			}
			break;
		}
		case PACameraState.Rotating:
			break;
		case PACameraState.Returning:
			break;
		}
		return m_PAState != PACameraState.None;
	}
	/// <summary>
	/// Determines whether this instance is building zoomed.
	/// </summary>
	/// <returns><c>true</c> if this instance is building zoomed; otherwise, <c>false</c>.</returns>
	public bool isBuildingZoomed()
	{
		return m_ZoomToTransform != null;
	}
	/// <summary>
	/// Zooms to seleted building.
	/// </summary>
	public void ZoomToSeletedBuilding()
	{
		m_ZoomingToBuilding = 1;
		m_SmoothMovementToBuilding = 0f;
		m_CurrZoomVelocity = 0f;
		BuildingMine component = m_ZoomToTransform.GetComponent<BuildingMine>();
		if (component != null && component.m_BuildingType == BuildingType.GoldMine)
		{
			m_MovingToRight = -m_ZoomToTransform.right.normalized;
			m_MovingToForward = -m_ZoomToTransform.forward.normalized;
		}
		else
		{
			Vector3 normalized = (m_ZoomToTransform.localPosition - m_RealCameraTransform.localPosition).normalized;
			float f = Vector3.Dot(-normalized, m_ZoomToTransform.up.normalized);
			Vector3 rightAxis;
			if (f > 0.9f)
			{
				rightAxis = m_RealCameraTransform.right;
			}
			else
			{
				rightAxis = Vector3.Cross(m_ZoomToTransform.up, normalized).normalized;
			}
			Vector3 forwardAxis = -Vector3.Cross(m_ZoomToTransform.up, rightAxis);
			m_MovingToRight = (rightAxis + forwardAxis).normalized;
			m_MovingToForward = (forwardAxis - rightAxis).normalized;
		}
		m_CameraPosBeforeZooming = m_RealCameraTransform.localPosition;
		m_CameraRotBeforeZooming = m_RealCameraTransform.localRotation;
		m_ZoomPosition = m_ZoomToTransform.localPosition;
		m_ZoomPosition += m_ZoomToTransform.up * 18f;
		m_ZoomPosition -= 21.213f * (m_MovingToRight + m_MovingToForward);
		m_LookPoint = m_ZoomToTransform.localPosition + m_ZoomToTransform.up.normalized * 18f / 4f - m_MovingToRight * 15f / 3f;
	}
	/// <summary>
	/// Stops out back.
	/// </summary>
	public void StopOutBack()
	{
		if (!isBuildingZoomed())
		{
			return;
		}
		m_ZoomToTransform = null;
		m_ZoomPosition = m_RealCameraTransform.localPosition;
		m_ZoomingToBuilding = 2;
		m_SmoothMovementToBuilding = 0f;
		m_CurrZoomVelocity = 0f;
		step = 0;
	}
	/// <summary>
	/// Checks the force camera movement.
	/// </summary>
	/// <returns><c>true</c>, if force camera movement was checked, <c>false</c> otherwise.</returns>
	private bool CheckForceCameraMovement()
	{
		if (m_UnnyverseView.Update(Time.deltaTime))
		{
			return true;
		}
		if (m_SmoothMovingToPlayer)
		{
			Vector3 lhs = m_MovingToTransform.localPosition - m_CameraTransform.localPosition;
			float magnitude = lhs.magnitude;
			float facing = Vector3.Dot(-lhs, m_MovingToTransform.up) / magnitude;
			if (facing >= 0.3f)
			{
				m_SmoothMovingToPlayer = false;
				m_SmoothRotateToPlayer(m_TutorialMove);
				m_SmoothRotateToPlayer = null;
			}
			else
			{
				float dx = -Vector3.Dot(lhs, m_CameraTransform.right);
				float dy = -Vector3.Dot(lhs, m_CameraTransform.up);
				if (Mathf.Abs(dx) < 0.001f && Mathf.Abs(dy) < 0.001f)
				{
					dx = 100f;
				}
				float speed = m_TutorialMove ? 0.5f : 2f;
				RotateCamera(dx * speed, dy * speed, 0f);
				UpdateRealCamera();
			}
			return true;
		}
		if (CheckPlanetAttackCamera(Time.deltaTime))
		{
			return true;
		}
		if (m_ZoomingToBuilding == 1)
		{
			if (m_ZoomToTransform == null)
			{
				m_ZoomingToBuilding = 2;
			}
			else
			{
				m_SmoothMovementToBuilding = Mathf.SmoothDamp(m_SmoothMovementToBuilding, 1f, ref m_CurrZoomVelocity, m_SmoothTime, m_MaxZoomSpeed, Time.deltaTime);
				if (m_SmoothMovementToBuilding < 0.9999f)
				{
					m_RealCameraTransform.localPosition = Vector3.Slerp(m_CameraPosBeforeZooming, m_ZoomPosition, m_SmoothMovementToBuilding);
					Quaternion quaternion = default(Quaternion);
					quaternion.SetLookRotation(m_LookPoint - m_RealCameraTransform.localPosition, m_ZoomToTransform.up);
					m_RealCameraTransform.rotation = Quaternion.Lerp(m_RealCameraTransform.rotation, quaternion, Mathf.Lerp(Time.deltaTime, 1f, Mathf.Pow(m_SmoothMovementToBuilding + 0.05f, 2f)));
				}
				else
				{
					m_ZoomingToBuilding = 3;
					m_RealCameraTransform.localPosition = m_ZoomPosition;
					Quaternion rotation = default(Quaternion);
					rotation.SetLookRotation(m_LookPoint - m_RealCameraTransform.localPosition, m_ZoomToTransform.up);
					m_RealCameraTransform.rotation = rotation;
				}
				return true;
			}
		}
		else if (m_ZoomingToBuilding == 2)
		{
			m_SmoothMovementToBuilding = Mathf.SmoothDamp(m_SmoothMovementToBuilding, 1f, ref m_CurrZoomVelocity, m_SmoothTime, m_MaxZoomSpeed, Time.deltaTime);
			m_RealCameraTransform.localPosition = Vector3.Slerp(m_ZoomPosition, m_CameraPosBeforeZooming, m_SmoothMovementToBuilding);
			m_RealCameraTransform.localRotation = Quaternion.Lerp(m_RealCameraTransform.rotation, m_CameraRotBeforeZooming, Time.deltaTime * 7f);
			float angleToStart = Quaternion.Angle(m_RealCameraTransform.rotation, m_CameraRotBeforeZooming);
			if (angleToStart < 1f)
			{
				step++;
			}
			if (m_SmoothMovementToBuilding > 0.9999f)
			{
				if (angleToStart < 1E-05f || step > 10)
				{
					m_RealCameraTransform.localPosition = m_CameraPosBeforeZooming;
					m_RealCameraTransform.localRotation = m_CameraRotBeforeZooming;
					m_ZoomingToBuilding = 0;
					return false;
				}
			}
			return true;
		}
		else if (m_ZoomingToBuilding == 3)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Instants the stop zooming.
	/// </summary>
	public void InstantStopZooming()
	{
		m_ZoomingToBuilding = 0;
		m_RealCameraTransform.localPosition = m_CameraPosBeforeZooming;
		m_RealCameraTransform.localRotation = m_CameraRotBeforeZooming;
	}
	/// <summary>
	/// Animates the game start.
	/// </summary>
	/// <returns><c>true</c>, if game start was animated, <c>false</c> otherwise.</returns>
	private bool AnimateGameStart()
	{
		if (m_AnimatedStart)
		{
			if (!m_AnimatorWorking)
			{
				m_AnimatorWorking = true;
				GUIManager.HideShield(true);
			}
			m_CameraTransform.localPosition = m_CameraTransform.localPosition.normalized * m_CameraDistance;
			UpdateRealCamera();
			return true;
		}
		if (m_AnimatorWorking)
		{
			Animator component = m_RealCameraTransform.GetComponent<Animator>();
			if (component != null)
			{
				Destroy(component);
			}
			m_AnimatorWorking = false;
			m_CameraDistance = Mathf.Clamp(m_CameraDistance, m_ZoomBounds.x, m_ZoomBounds.y);
			m_CameraTransform.localPosition = m_CameraTransform.localPosition.normalized * m_CameraDistance;
			UpdateRealCamera();
			GUIManager.HideShield(false);
		}
		return false;
	}
	/// <summary>
	/// Zooms to unnyverse.
	/// </summary>
	public void ZoomToUnnyverse()
	{
		m_UnnyverseView.Activate(m_RealCameraTransform);
	}
	/// <summary>
	/// Returns from unnyverse.
	/// </summary>
	public void ReturnFromUnnyverse()
	{
		m_UnnyverseView.Deactivate();
	}
	public void ReturnQuicklyFromUnnyverse()
	{
		m_UnnyverseView.DeactivateInstantly();
	}
	bool m_HiddenAll = false;
	private void ChangeState()
	{
		m_HiddenAll = !m_HiddenAll;
		m_BuildingManager.m_MyGameManager.gameObject.SetActive ( !m_HiddenAll );
		GUIManager.m_Instance.gameObject.SetActive (  !m_HiddenAll  );
	}
	/// <summary>
	/// Select / selectаll или перемещение.
	/// </summary>
	private bool m_TouchStarted;
	/// <summary>
	/// Flag перемешения.
	/// </summary>
	private bool m_Dragged;
	/// <summary>
	/// было ли перемещение ojb.
	/// </summary>
	private bool m_DragObject;
	/// <summary>
	/// The m_ last touch position.
	/// </summary>
	private Vector3 m_LastTouchPosition;
	/// <summary>
	/// The m_ global delta move.
	/// </summary>
	private float m_GlobalDeltaMove;
	/// <summary>
	/// Start touch time.
	/// </summary>
	private float m_StartTouchTime;
	/// <summary>
	/// The c_ selection time.
	/// </summary>
	private const float c_SelectionTime = 1f;
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		if (AnimateGameStart())
		{
			return;
		}
		if (m_FocusedBuilding != null)
		{
			Transform transform = this.m_FocusedBuilding.transform;
			m_RealCameraTransform.localPosition = transform.localPosition + this.m_FCDistanceAway * (transform.right * Mathf.Sin(this.m_FAngle) + transform.forward * Mathf.Cos(this.m_FAngle)) + this.m_FCDistanceUp * transform.up;
			m_RealCameraTransform.LookAt(transform.localPosition + transform.up * this.m_FPDistanceUp, transform.up);
		}
		else
		{
			if (Input.GetKeyDown ( "h" ) && Input.GetKey ( KeyCode.LeftShift ) && Input.GetKey ( KeyCode.LeftAlt ))
			{
				ChangeState ();
			}

			if (CheckForceCameraMovement())
			{
				return;
			}
			if (GUIManager.m_Instance == null || !GUIManager.m_Instance.isGUIPressed())
			{
				bool multiTouch = Input.touchCount >= 2;
				if (multiTouch)
				{
					m_CameraInertia = Vector3.zero;
					m_TouchStarted = false;
					UpdateMultiTouch();
				}
				else if (Input.GetMouseButton(0))
				{
					m_CameraInertia = Vector3.zero;
					if (!m_TouchStarted)
					{
						m_TouchStarted = true;
						m_LastTouchPosition = Input.mousePosition;
						m_StartTouchTime = Time.realtimeSinceStartup;
						m_GlobalDeltaMove = 0f;
						m_Dragged = false;
						m_DragObject = false;
						if (m_CameraDestination == CameraDestination.BuildPlanet && m_BuildingManager.m_SelectedBuilding != null)
						{
							m_Selected &= m_BuildingManager.m_SelectedBuilding.m_BuildingState == BaseObject.BuildingState.Construction;
							if (!m_Selected)
							{
								int index;
								BaseObject touchedObject = m_BuildingManager.m_Physics.GetObjectAtScreenPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y), out index, CollidersLayerHelper.GetLayerForClickRaycast());
								if (touchedObject == m_BuildingManager.m_SelectedBuilding)
								{
									m_Selected = true;
								}
							}
							if (m_Selected)
							{
								m_Selected = false;
								m_DragObject = m_BuildingManager.m_SelectedBuilding.CanBeMoved();
								if (m_DragObject)
								{
									HexHelperMain.m_Instance.gameObject.SetActive(true);
								}
								BuildingBase selectedBuilding = m_BuildingManager.m_SelectedBuilding as BuildingBase;
								if (selectedBuilding.IsPossitionAppropriate() && !selectedBuilding.WasMovedFromTheOriginalPoint())
								{
									m_BuildingManager.SavePositionAsGood();
								}
								Vector3 takePosition = default(Vector3);
								m_BuildingManager.m_Physics.IsProjectionOfThePointOnSphere(new Vector2(Input.mousePosition.x, Input.mousePosition.y), ref takePosition);
								m_DeltaVectorCenterAndTake = selectedBuilding.m_BuildPosition.m_Position - takePosition;
							}
						}
					}
					else
					{
						Vector3 touchPosition = Input.mousePosition;
						Vector3 touchDelta = (touchPosition - m_LastTouchPosition);
						m_GlobalDeltaMove = m_GlobalDeltaMove + (Mathf.Abs(touchDelta.x) + Mathf.Abs(touchDelta.y)) / (float)Screen.width * 100f;
						if (m_CameraDestination == CameraDestination.BuildPlanet && m_DragObject && m_BuildingManager.m_SelectedBuilding != null)
						{
							Vector3 dragPosition = default(Vector3);
							if (m_BuildingManager.m_Physics.IsProjectionOfThePointOnSphere(new Vector2(touchPosition.x, touchPosition.y), ref dragPosition) && m_GlobalDeltaMove > 0.3f)
							{
								dragPosition += m_DeltaVectorCenterAndTake;
								m_Dragged = true;
								HexHelperMain.m_Instance.gameObject.SetActive(true);
								if (m_BuildingManager.m_SelectedBuilding.MoveToPosition(dragPosition, false))
								{
									m_LastTouchPosition = touchPosition;
								}
							}
						}
						else
						{
							if (m_GlobalDeltaMove > 0.3f)
							{
								m_Dragged = true;
							}
							RotateCamera(touchDelta.x, touchDelta.y, 0f);
							if (Time.realtimeSinceStartup - m_StartTouchTime >= 1f && !m_Dragged)
							{
								SelectObjectAtPosition(Input.mousePosition);
							}
							DeselectFarBuilding();
							m_LastTouchPosition = touchPosition;
						}
					}
				}
				else
				{
					if (m_TouchStarted)
					{
						m_TouchStarted = false;
						if (m_CameraDestination == CameraDestination.BuildPlanet)
						{
							if (!m_Dragged)
							{
								if (m_BuildingManager.m_SelectedBuilding is BuildingBase && (m_BuildingManager.m_SelectedBuilding as BuildingBase).m_BuildingState == BaseObject.BuildingState.Construction)
								{
									Vector3 tapPosition = default(Vector3);
									if (m_BuildingManager.m_Physics.IsProjectionOfThePointOnSphere(new Vector2(Input.mousePosition.x, Input.mousePosition.y), ref tapPosition) && m_BuildingManager.m_SelectedBuilding.MoveToPosition(tapPosition, false))
									{
										m_LastTouchPosition = Input.mousePosition;
									}
								}
								else
								{
									SelectObjectAtPosition(Input.mousePosition);
								}
							}
							else
							{
								if (m_DragObject)
								{
									BuildingBase buildingBase = m_BuildingManager.m_SelectedBuilding as BuildingBase;
									if (buildingBase != null)
									{
										if (buildingBase.IsPossitionAppropriate())
										{
											if (!buildingBase.m_TakenPosition.IsTheSamePosition(buildingBase.m_BuildPosition))
											{
												PlanetAmbientSounds.PlayBuildingDropped(buildingBase.m_BuildingType);
											}
										}
										else
										{
											PlanetAmbientSounds.PlayDenySound();
										}
									}
								}
								m_Dragged = false;
							}
						}
						else if (m_CameraDestination == CameraDestination.SelectLandingPlace && (Time.realtimeSinceStartup - m_StartTouchTime < 0.3f) && !m_Dragged)
						{
							LandAtPosition(Input.mousePosition);
						}
					}
					if (m_CameraInertia != Vector3.zero)
					{
						RotateCamera(m_CameraInertia.x, m_CameraInertia.y, m_CameraInertia.z);
						m_CameraInertia /= 1.2f;
						if (m_CameraInertia.sqrMagnitude <= 1.0)
						{
							m_CameraInertia = Vector3.zero;
						}
					}
				}
				float axis = Input.GetAxis("Mouse ScrollWheel");
				if (axis != 0f)
				{
					MoveDistance(-10f * axis, true);
				}
			}
			else
			{
				m_TouchStarted = false;
			}
			if (!m_Selected)
			{
				if (m_BuildingManager.m_SelectedBuilding == null || (m_BuildingManager.m_SelectedBuilding.m_BuildingState != BaseObject.BuildingState.Construction && !m_Dragged))
				{
					m_Selected = true;
					HexHelperMain.m_Instance.gameObject.SetActive(false);
				}
			}
			UpdateRealCamera();
		}
	}
	/// <summary>
	/// The Screen is touch on building for the flat plane so we need to change
	/// position in the cube camera in 2 steps 
	/// Так как Screen.WorldToPoint не рабоатет после перемещения (те хитрит только первый раз).
	/// Дефицит данных и времени.
	/// </summary>
	private bool m_Selected;
	/// <summary>
	/// The object is far far away. Clear selection!
	/// </summary>
	/// <autogeneratedoc />
	private void DeselectFarBuilding()
	{
		if ((m_BuildingManager.m_SelectedBuilding == null) || (m_BuildingManager.m_SelectedBuilding.m_BuildingState == BaseObject.BuildingState.Construction))
		{
			return;
		}
		float val = Vector3.Dot ( m_CameraTransform.localPosition.normalized, m_BuildingManager.m_SelectedBuilding.m_Transform.localPosition.normalized);
		if (val <= 0.0)
		{
			SelectObject ( null );
			GUIEventManager.OnAnyBuildingSelect();
		}
	}

	/// <summary>
	/// Назначение камеры.
	/// </summary>
	public enum CameraDestination
	{
		None,
		BuildPlanet,
		SelectLandingPlace,
		PlanetOverview,
		PlanetAttackReplay
	}

	/// <summary>
	/// Состояние камеры во время атаки на планету.
	/// </summary>
	private enum PACameraState
	{
		None,
		Leaving,
		Rotating,
		Returning
	}
}
