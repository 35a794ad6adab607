/*
 * Drives the camera and overlay objects for 3D menu scenes. PrepareScene takes camera control,
 * picks a building for the scene type, shows a background if needed and restarts the animation
 * clock. While IsAnimating is true, LateUpdate works out a target camera pose each frame through
 * FocusOnBuilding and eases toward it with AnimateLook, stopping once m_Time passes the
 * thresholds. Hero models and background quads are parented to the camera. Arena mob objects are
 * kept in a static list that CloseScene hands back to PrefabsBuffer. The static helpers
 * dereference m_Instance, so Awake must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI3DWorld_New : MonoBehaviour
{
#region Copy
	const float TanFieldOfView = 0.17632698f;//tan(10);
	const float Tan20 = 0.37f;//tan(20);
	const float DistanceToBackground = 100;
	const float BackgroundHeight = 37;

#endregion
	
	public static GUI3DWorld_New m_Instance;

	GUI3DWorld.SceneType m_SceneType;

	Transform m_BackgroundTrm;
	GameObject m_Background;
	Transform m_ChestBackgroundTrm;
	GameObject m_ChestBackground;

	public float AnimationSpeed = 0.1f;
	public float LookLowerTheCamera = 5;

	public float m_iPadScale = 1.5f;

	public float m_CamAway_Arena = 20;
	public float m_CamUp_Arena = 7;
	public float m_PointAway_Arena = 0;
	public float m_PointUp_Arena = 2;
	public float m_FAngle_Arena;
	public float m_TranslateUp_Arena = 0.4f;
	public Vector3 m_ArenaHeroDistance = new Vector3(3.5f,0.02f,1);
	/// <summary>
	/// Set through SetArenaPanelSize and used only in LateUpdate's arena case, where it shifts both
	/// the camera and the look point sideways.
	/// </summary>
	public float m_ArenaPanelSize;

	/// <summary>
	/// When m_MoveCloser is set, FocusOnBuilding divides every camera and look offset by this
	/// value, so camAway 20 becomes about 16.7.
	/// </summary>
	public float m_MoveCloserScale = 1.2f;
	public bool m_MoveCloser;

	public float m_CamAway_MH = 40;
	public float m_CamUp_MH = 30;
	public float m_PointAway_MH = 0;
	public float m_PointUp_MH = 2;
	public float m_FAngle_MH;
	public float m_TranslateUp_MH = 0.4f;

	public float m_CamAway_Ondu = 30;
	public float m_CamUp_Ondu = 30;
	public float m_PointAway_Ondu = 0;
	public float m_PointUp_Ondu = 3;
	public float m_FAngle_Ondu = 4.1f;
	/// <summary>
	/// Running maximum of hero renderer half-heights; it is reset to zero only in CloseOnduScreen.
	/// </summary>
	float m_HeroMaxHeight;

	public float m_DistanceToHero = 15;
	public float m_DistanceToHeroLeft = 0.25f;
	public float m_DistanceToHeroDown_Small = 0.2f;
	public float m_DistanceToHeroDown_Other = 0.3f;

	public HeroType m_ActiveHero = HeroType.Ninja;

	BuildingBase m_HeroHouse;
	/// <summary>
	/// Unit direction from the altar toward the hero house, projected onto the plane perpendicular
	/// to the altar's up; FocusOnBuilding uses it as the right axis for the Ondu and character
	/// scenes.
	/// </summary>
	Vector3 m_VectorToHeroHouse;
	/// <summary>
	/// Target direction for a house switch; LateUpdate turns m_VectorToHeroHouse toward it while
	/// m_RotationToHeroHouse is true.
	/// </summary>
	Vector3 m_VectorToHeroHouse_Rotation;
	Vector3 m_VectorForward;
	bool m_RotationToHeroHouse;

	GameObject m_Hero;

	BuildingBase m_FocusedBuilding;

	/// <summary>
	/// Thresholds on m_Time: the shorter one ends m_AnimationWorking and fires the callback, and
	/// the longer one ends m_AnimationWorking_Long, which gates LateUpdate; the "2" pair is used
	/// while m_CloseAnimation is set.
	/// </summary>
	const float AnimationDoneTime_Long = 1;
	const float AnimationDoneTime = 0.4f;
	bool m_AnimationWorking_Long;

	const float AnimationDoneTime_Long2 = 0.4f;
	const float AnimationDoneTime2 = 0.15f;
	bool m_CloseAnimation;

	bool _AnimationWorking;
	/// <summary>
	/// Setting true also sets the long flag and clears m_CloseAnimation, so m_CloseAnimation must
	/// be set after this property, as ChangeCloseView does.
	/// </summary>
	bool m_AnimationWorking
	{
		get{return _AnimationWorking;}
		set{_AnimationWorking = value;
			if(_AnimationWorking)
			{
				m_AnimationWorking_Long = true;
				m_CloseAnimation = false;
			}
		}
	}
	public static bool IsAnimating()
	{
		return m_Instance.m_AnimationWorking_Long;
	}

	/// <summary>
	/// Invoked every time AnimationDone fires; it is static and is not cleared here.
	/// </summary>
	public static UnityEngine.Events.UnityAction m_AnimationDoneCallback;
	/// <summary>
	/// Setting the property to false leaves m_AnimationWorking_Long unchanged, so the camera keeps
	/// easing until the long threshold is reached.
	/// </summary>
	void AnimationDone()
	{
		m_AnimationWorking = false;
		if(m_AnimationDoneCallback != null)
			m_AnimationDoneCallback();
	}

	float m_Time;

	void Awake()
	{
		m_Instance = this;
	}
	public static void SetArenaPanelSize(float size)
	{
		m_Instance.m_ArenaPanelSize = size ;
	}
	public static void ChangeCloseView(bool closer)
	{
		m_Instance.m_AnimationWorking = true;
		m_Instance.m_MoveCloser = closer;
		// The clock restarts and the close-animation branch of AnimateLook is selected; the flag
		// is set last because the property setter clears it.
		m_Instance.m_Time = 0;

		m_Instance.m_CloseAnimation = true;//Animation on closer to the building
	}

	public void ChangeGUIModel(GameObject hero)
	{
		m_Hero = hero;
		PrefabManager.SetFrontRenderMaterial(hero.transform);
	}

	public void ChangeHeroHouseFocus(HeroType heroType, GameObject hero)
	{
		m_ActiveHero = heroType;
		BuildingType bt = BuildingManager.GetBuildingType(m_ActiveHero);
		GameManager m_MyGameManager = GameManager.GetGameManager();
		BuildingBase newHouse = m_MyGameManager.m_BuildingManager.GetBuilding(bt);
		BuildingHeroAltar myborder = m_MyGameManager.m_BuildingManager.m_HeroAltar;

		if(newHouse != m_HeroHouse)
		{
			// If a house was already shown, only the target direction is stored and LateUpdate
			// turns toward it; on the first focus the direction is set at once and the clock
			// restarts.
			if(m_HeroHouse != null)
			{
				PrefabManager.ReturnDefaultRenderMaterial(m_HeroHouse.m_Transform);

				m_RotationToHeroHouse = true;
				m_HeroHouse = newHouse;
				m_VectorToHeroHouse_Rotation = m_HeroHouse.GetLocalPosition() - myborder.GetLocalPosition();
			}
			else
			{
				m_Time = 0;

				m_HeroHouse = newHouse;

				m_VectorToHeroHouse = m_HeroHouse.GetLocalPosition() - myborder.GetLocalPosition();
				// The two cross products remove the component along the altar's up axis, giving a
				// unit forward and a unit horizontal vector toward the house.
				m_VectorForward = Vector3.Cross(myborder.m_Transform.up, m_VectorToHeroHouse).normalized;
				m_VectorToHeroHouse = Vector3.Cross(m_VectorForward, myborder.m_Transform.up);

				m_RotationToHeroHouse = false;
			}
		}

		if(hero != null && hero != m_Hero)
		{
			m_Hero = hero;
			Transform heroTrm = m_Hero.transform;
			// The hero is parented to the camera so it stays fixed on screen however the camera
			// moves.
			heroTrm.parent = CameraTracker.m_CameraTrm;
			Renderer r = heroTrm.GetComponentInChildren<Renderer>();
			m_HeroMaxHeight = Mathf.Max(m_HeroMaxHeight, r.bounds.extents.y);

			float down = PrefabManager.GetHeroSize(m_ActiveHero) == PrefabManager.HeroSizeType.Small ? m_DistanceToHeroDown_Small : m_DistanceToHeroDown_Other;

			// The offsets are fractions of the half view height at depth m_DistanceToHero: with
			// 15, Tan20 0.37, left 0.25 and a 16:9 screen, x ≈ -2.47, and y is -1.11 for a small
			// hero or -1.665 otherwise.
			heroTrm.localPosition = new Vector3(-m_DistanceToHeroLeft * m_DistanceToHero * Tan20 * Screen.width / Screen.height, -down * m_DistanceToHero * Tan20, m_DistanceToHero);

			// Turns the hero to face a point LookLowerTheCamera units below the camera along its
			// up axis.
			heroTrm.LookAt(CameraTracker.m_CameraTrm.position - LookLowerTheCamera * CameraTracker.m_CameraTrm.up , CameraTracker.m_CameraTrm.up);

			PrefabManager.SetFrontRenderMaterial(heroTrm);
		}

		PrefabManager.SetFrontRenderMaterial(myborder.m_Transform);
		PrefabManager.SetFrontRenderMaterial(m_HeroHouse.m_Transform);
	}


	void CloseOnduScreen()
	{
		PrefabManager.ReturnDefaultRenderMaterial(m_HeroHouse.m_Transform);


		m_HeroHouse = null;
		m_Hero = null;
		m_HeroMaxHeight = 0;
	}

	/// <summary>
	/// The camera target is camAway along the forward direction turned angle radians toward right,
	/// plus camRight along the perpendicular, plus camUp along the building's up; with angle 0 this
	/// is building + camAway·forward + camRight·right + camUp·up. The look point uses the
	/// building's own axes.
	/// </summary>
	void FocusOnBuilding(float camAway, float camUp,Vector3 right,Vector3 forward, float pointAway, float pointUp, float angle, float camRight = 0, float pointRight = 0)
	{
		GameManager gm = GameManager.GetGameManager();
		// Without a GameManager the scene falls back to None and the camera is left unchanged.
		if(gm == null)
		{
			m_SceneType = GUI3DWorld.SceneType.None;
			return;
		}

		if(m_MoveCloser)
		{
			camAway/=m_MoveCloserScale;
			camUp/=m_MoveCloserScale;
			
			pointAway/=m_MoveCloserScale;
			pointUp/=m_MoveCloserScale;

			camRight /= m_MoveCloserScale;
			pointRight /= m_MoveCloserScale;
		}

		if(m_FocusedBuilding != null)
		{
			Transform focusTransform = m_FocusedBuilding.m_Transform;
			
			float sina = Mathf.Sin(angle);
			float cosa = Mathf.Cos(angle);
			
			AnimateLook(focusTransform.localPosition + camAway * (right * sina + forward * cosa) + camRight * (right * cosa - forward * sina) + camUp * focusTransform.up,
			            focusTransform.localPosition + focusTransform.up * pointUp + focusTransform.forward * pointAway + focusTransform.right * pointRight,
			            focusTransform.up,
			            UnnyNet.m_LastDeltaTime);
		}
	}

	/// <summary>
	/// t is scaled by AnimationSpeed and m_Time grows by 3t per call: with a 0.016 delta and speed
	/// 0.1, each frame adds 0.0048, so 0.4 takes about 84 frames.
	/// </summary>
	void AnimateLook(Vector3 pos, Vector3 lookAt, Vector3 up, float t)
	{
		Vector3 cameraPosition = CameraTracker.m_CameraTrm.localPosition;

		t *= AnimationSpeed;

		m_Time += t * 3;
		float a;

		
		// The close branch moves the camera a fraction a = 3·m_Time of the remaining distance each
		// frame, so it reaches the target once m_Time is at least 1/3.
		if(m_CloseAnimation)
		{
			a = Mathf.Clamp(m_Time * 3, 0 , 1);
			CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp(cameraPosition, pos, a);
			
			CameraTracker.m_CameraTrm.LookAt(Vector3.Lerp(CameraTracker.m_CameraTrm.localPosition + CameraTracker.m_CameraTrm.forward,lookAt, m_Time) , Vector3.Lerp(CameraTracker.m_CameraTrm.up , up , m_Time));
			
			if(m_AnimationWorking && m_Time >= AnimationDoneTime2)
			{
				AnimationDone();
			}
			else if(m_AnimationWorking_Long && m_Time >= AnimationDoneTime_Long2)
			{
				m_AnimationWorking_Long = false;
			}
		}
		else
		{
			// The far branch swings the position's direction toward the target by up to m_Time
			// radians while its length blends from the current to the target length by a =
			// m_Time/3.
			a = Mathf.Clamp(m_Time / 3 , 0 , 1);
			
			CameraTracker.m_CameraTrm.localPosition = Vector3.RotateTowards(cameraPosition, pos, m_Time , 0).normalized * (a * pos.magnitude + (1-a) * cameraPosition.magnitude);
			
			CameraTracker.m_CameraTrm.LookAt(CameraTracker.m_CameraTrm.localPosition + Vector3.Lerp(CameraTracker.m_CameraTrm.forward, lookAt - CameraTracker.m_CameraTrm.localPosition, a), Vector3.Lerp(CameraTracker.m_CameraTrm.up , up , a));
			
			if(m_AnimationWorking && m_Time >= AnimationDoneTime)
			{
				AnimationDone();
			}else if(m_AnimationWorking_Long && m_Time >= AnimationDoneTime_Long)
			{
				m_AnimationWorking_Long = false;
			}
		}
	}

	//Called from PrepareScene
	void FocusBuilding(BuildingBase b, bool applyMat = true)
	{
		// Restarts the animation clock. The arena passes applyMat false, so its portal keeps its
		// material.
		m_Time = 0;
		m_FocusedBuilding = b;
		if(applyMat)
			PrefabManager.SetFrontRenderMaterial(m_FocusedBuilding.m_Transform);
	}

	readonly Color WhiteColor = new Color(197 / 255f , 197 / 255f , 197 / 255f , 112 / 255f);
	readonly Color NormalColor = new Color(0 / 255f , 0 / 255f , 0 / 255f , 173 / 255f);
	readonly Color SmokeColor = new Color(0 / 255f , 0 / 255f , 0 / 255f , 210 / 255f);
	Material m_BackgroundMaterial;
	void SetBackgroundColor(Color c)
	{
		if(m_BackgroundMaterial == null)
			m_BackgroundMaterial = m_Background.GetComponent<MeshRenderer>().sharedMaterial;

		m_BackgroundMaterial.SetColor(PrefabManager.DefaultColor , c);
	}
	/// <summary>
	/// Builds the quad only if it is absent, so repeated calls just recolor it. It sits 100 units
	/// in front of the camera, sized 37 high by 37×aspect wide (about 65.8 at 16:9).
	/// </summary>
	void MakeBackgroundObject()
	{
		if( m_Background == null)
		{
			m_Background = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.GUIBackground, true);
			m_BackgroundTrm = m_Background.transform;
			m_BackgroundTrm.parent = CameraTracker.m_CameraTrm;
			m_BackgroundTrm.localPosition = new Vector3(0,0,DistanceToBackground);
			m_BackgroundTrm.localRotation = Quaternion.identity;
			m_BackgroundTrm.localScale = new Vector3(BackgroundHeight * Screen.width / Screen.height , BackgroundHeight , 1);
		}

	}

	void MakeChestBackgroundObject()
	{
		
		if( m_ChestBackground == null)
		{
			m_ChestBackground = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.GUIChestBackground, true);
			m_ChestBackgroundTrm = m_ChestBackground.transform;
			m_ChestBackgroundTrm.parent = CameraTracker.m_CameraTrm;
			m_ChestBackgroundTrm.localPosition = new Vector3(0,0,DistanceToBackground);
			m_ChestBackgroundTrm.localRotation = Quaternion.identity;
			m_ChestBackgroundTrm.localScale = new Vector3(BackgroundHeight * Screen.width / Screen.height , BackgroundHeight , 1);
		}
	}
	
	public void SetChestBackground(bool state)
	{
		if(state)
		{
			MakeChestBackgroundObject();
		}else{
			if(m_ChestBackground != null)
			{
				PrefabsBuffer.LetPrefabGo(m_ChestBackground);
				m_ChestBackground = null;
			}
		}
	}

	public void TurnOnBackground()
	{
		//Turn on MapBackground once only.
		MakeBackgroundObject();
		SetBackgroundColor(NormalColor);
	}

	public void MakeDeathBackground()
	{
		MakeBackgroundObject();
		SetBackgroundColor(WhiteColor);
	}
	public void MakeSmokeBackground()
	{
		MakeBackgroundObject();
		SetBackgroundColor(SmokeColor);
	}
	public void RemoveSmokeBackground()
	{
		TurnOffBackground();
	}

	public void TurnOffBackground()
	{
		if(m_Background != null)
		{
			PrefabsBuffer.LetPrefabGo(m_Background);
			m_Background =null;
		}
	}

	/// <summary>
	/// The property set clears m_CloseAnimation. Scene types that are not listed keep the previous
	/// m_FocusedBuilding, and LateUpdate has no case for them.
	/// </summary>
	public void PrepareScene(GUI3DWorld.SceneType type)
	{
		m_AnimationWorking = true;

		m_SceneType = type;

		GUI3DWorld.TakeControlOfTheCamera();

		switch(m_SceneType)
		{
		case GUI3DWorld.SceneType.ArenaScreen:

			FocusBuilding(GameManager.GetGameManager().m_BuildingManager.m_ArenaPortal , false);

			break;

		case GUI3DWorld.SceneType.CharacterScreen:
		case GUI3DWorld.SceneType.OnduScreen:

			TurnOnBackground();

			FocusBuilding(GameManager.GetGameManager().m_BuildingManager.m_HeroAltar);
			
			break;

		case GUI3DWorld.SceneType.AchievementScreen:

			TurnOnBackground();

			FocusBuilding(GameManager.GetGameManager().m_BuildingManager.m_MainHouse);

			break;
		}
	}

	/// <summary>
	/// Drops the object from the static list so that CloseScene does not release it a second time.
	/// </summary>
	public static void RemoveGameObject(GameObject obj)
	{
		if(m_MobsObjects.Contains(obj))
			m_MobsObjects.Remove(obj);
		PrefabsBuffer.LetPrefabGo(obj);
	}
	static List<GameObject> m_MobsObjects = new List<GameObject>();


	/// <summary>
	/// Restores the default materials, releases the background and each tracked mob object, then
	/// empties the list.
	/// </summary>
	public void CloseScene()
	{
		m_SceneType = GUI3DWorld.SceneType.None;

		GUI3DWorld.ReturnControlOfTheCamera();

		switch(m_SceneType)
		{
		case GUI3DWorld.SceneType.CharacterScreen:
		case GUI3DWorld.SceneType.OnduScreen:

			CloseOnduScreen();

			break;
		}

		if(m_Hero != null)
		{
			PrefabManager.ReturnDefaultRenderMaterial(m_Hero.transform);

			m_Hero = null;
		}

		if(m_FocusedBuilding != null)
		{
			PrefabManager.ReturnDefaultRenderMaterial(m_FocusedBuilding.m_Transform);

			m_FocusedBuilding = null;
		}

		TurnOffBackground();

		for(int i = 0; i < m_MobsObjects.Count ; ++ i)
		{
			PrefabsBuffer.LetPrefabGo(m_MobsObjects[i]);
		}

		m_MobsObjects.Clear();
	}

	bool IsIpad()
	{
		// For 1024×768, 768 > 716.8 is true; for 1920×1080, 1080 > 1344 is false.
		return Screen.height > Screen.width * 0.7f;
	}

	//At Update LookAt the Building , At this LateUpdate it moves to the building
	void LateUpdate()
	{
		if(!IsAnimating() || GameManager.GetGameManager() == null || m_FocusedBuilding == null) 
			return;

		switch(m_SceneType)
		{
		case GUI3DWorld.SceneType.OnduScreen:
		case GUI3DWorld.SceneType.CharacterScreen:

			// Turns up to 3·delta radians per frame toward the new house and re-projects onto the
			// altar's plane; it stops once the cosine between the two reaches 0.99.
			if(m_RotationToHeroHouse)
			{
				BuildingHeroAltar myborder = GameManager.GetGameManager().m_BuildingManager.m_HeroAltar;

				m_VectorToHeroHouse = Vector3.RotateTowards(m_VectorToHeroHouse, m_VectorToHeroHouse_Rotation , 3 * UnnyNet.m_LastDeltaTime , 0);

				m_VectorForward = Vector3.Cross(myborder.m_Transform.up, m_VectorToHeroHouse).normalized;
				m_VectorToHeroHouse = Vector3.Cross(m_VectorForward, myborder.m_Transform.up);

				if(Vector3.Dot(m_VectorToHeroHouse.normalized , m_VectorToHeroHouse_Rotation.normalized) >= 0.99f)
					m_RotationToHeroHouse = false;
			}

			FocusOnBuilding(m_CamAway_Ondu, m_CamUp_Ondu,m_VectorToHeroHouse, m_VectorForward, m_PointAway_Ondu, m_PointUp_Ondu , m_FAngle_Ondu);

			break;

		case GUI3DWorld.SceneType.AchievementScreen:

			FocusOnBuilding(m_CamAway_MH, m_CamUp_MH,m_FocusedBuilding.m_Transform.right, m_FocusedBuilding.m_Transform.forward, m_PointAway_MH, m_PointUp_MH , m_FAngle_MH);
			
			break;

		case GUI3DWorld.SceneType.ArenaScreen:
		
			// Sideways shift for the camera and the look point: panel 0.5 on a 16:9 non-iPad
			// screen gives 0.5 × 0.1763 × 1.778 × 20 ≈ 3.13.
			float ArenaCenter = m_ArenaPanelSize * TanFieldOfView * Screen.width / Screen.height * (IsIpad() ? m_CamAway_Arena * m_iPadScale : m_CamAway_Arena);
			FocusOnBuilding(IsIpad() ? m_CamAway_Arena * m_iPadScale : m_CamAway_Arena, IsIpad() ? m_CamUp_Arena * m_iPadScale : m_CamUp_Arena,m_FocusedBuilding.m_Transform.right, m_FocusedBuilding.m_Transform.forward, m_PointAway_Arena, m_PointUp_Arena , m_FAngle_Arena, ArenaCenter , ArenaCenter);

			break;
		}
	}

	//Returns the Position of Mob in Battle settings, or of the hero on the character screen.
	public Vector3 GetMobPosition(int index)
	{
		// In the arena, index 1 is the raised center and indices 2 and 3 are mirrored left and
		// right slots set back along forward. The character screen returns the hero's world
		// position, and anything else returns zero.
		switch(m_SceneType)
		{
		case GUI3DWorld.SceneType.ArenaScreen:
			Transform arena = GameManager.GetGameManager().m_BuildingManager.m_ArenaPortal.m_Transform;

			Vector3 center = arena.localPosition;

			switch(index)
			{
			case 1:
				return center + arena.up * m_TranslateUp_Arena;
			case 2:
				return center - arena.right * m_ArenaHeroDistance.x - arena.forward * m_ArenaHeroDistance.z + arena.up * m_ArenaHeroDistance.y;
			case 3:
				return center + arena.right * m_ArenaHeroDistance.x - arena.forward * m_ArenaHeroDistance.z + arena.up * m_ArenaHeroDistance.y;
			}
			break;
		case GUI3DWorld.SceneType.CharacterScreen:
			if(m_Hero != null)
				return m_Hero.transform.position;
			break;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Only the arena scene parents, places and scales the object to 0.9 × size. Every object is
	/// tracked anyway so that CloseScene can release it.
	/// </summary>
	public void PutGameObjectToMobPosition(GameObject obj, int index , float size)
	{
		Transform Position = null;

		switch(m_SceneType)
		{
		case GUI3DWorld.SceneType.ArenaScreen:

			Position = GameManager.GetGameManager().m_BuildingManager.m_ArenaPortal.m_Transform;

			break;
		}

		if(Position != null)
		{
			Transform t = obj.transform;
			t.parent = Position;
			t.position = GetMobPosition(index);
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one * size * 0.9f;
		}

		m_MobsObjects.Add(obj);
	}
}
