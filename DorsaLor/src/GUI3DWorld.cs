/*
 * Static controller for 3D GUI scenes. Scene types up to VictoryScreen load as separate scenes
 * through a SceneLoader on a lazily created "GUI3DWorld" object, and later types are handed to
 * GUI3DWorld_New.m_Instance. Loading is asynchronous: OpenGUI3DScene sets m_Loading and starts a
 * load, requests made during a load are queued, and SceneWasLoaded either opens the next queued
 * type or takes over the camera, attaches it to the scene and fires the ready callback. Camera
 * input is disabled while a scene is shown and restored when it is removed, and helpers place
 * objects on mob platforms or in front of the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using FENNOVO;


	public class GUI3DWorld 
	{
		public enum SceneType
		{
			None = 0,
			AttackMobs,
			DefenceMobs,
			VictoryScreen,
			AchievementScreen,
			CharacterScreen,
			OnduScreen,
			ArenaScreen,
		}

		/// <summary>
		/// Stays null until the first old-style OpenGUI3DScene call creates it; SceneWasLoaded
		/// consumes it from the front.
		/// </summary>
		static List<SceneType> m_QueueOfScenes;
		static SceneType m_CurrentScene = SceneType.None;
		/// <summary>
		/// Routing compares enum order, so AchievementScreen, CharacterScreen, OnduScreen and
		/// ArenaScreen all go to GUI3DWorld_New, while None through VictoryScreen use the scene
		/// loader.
		/// </summary>
		private const SceneType LastOldStyleScene = SceneType.VictoryScreen;

		static GameObject m_CurrentRootGameObject;
		static Transform  m_PlatformsForMobs;

		enum CameraType
		{
			None = 0,
			Planet,
			Character
		}
		/// <summary>
		/// Remembers which input was disabled by TakeControlOfTheCamera, so
		/// ReturnControlOfTheCamera re-enables only that one.
		/// </summary>
		static CameraType m_LastCameraType = CameraType.None;
		static Vector3	  m_LastCameraPosition = Vector3.zero;


		/// <summary>
		/// Local offsets returned by GetDefaultStoneLocalPosition, indexed 0 to 2.
		/// </summary>
		static Vector3[] m_StonesPositionsForDrop = new Vector3[]{
			new Vector3(-0.334f, 0f, 0.66f),
			new Vector3(0.235f, 0f, 0.902f),
			new Vector3(-0.167f, 0f, 1.19f)
		};

		/// <summary>
		/// Saves the camera's local position, then disables the buildings input controller if it is
		/// active, or otherwise the local player's input controller. If neither is enabled the type
		/// stays None, and nothing is re-enabled later.
		/// </summary>
		public static void TakeControlOfTheCamera()
		{
			Transform cameraTrm = CameraTracker.m_CameraTrm;
			m_LastCameraPosition = cameraTrm.localPosition;
			m_LastCameraType = CameraType.None;
			if(InputControllerBuildings.m_Instance != null && InputControllerBuildings.m_Instance.enabled)
			{
				m_LastCameraType =  CameraType.Planet;
				InputControllerBuildings.m_Instance.Deactivate();
			}
			else
			{
				GameManager gameManager = GameManager.GetGameManager();
				if(gameManager != null)
				{
					GamePlayer player  = gameManager.m_MyPlayer;
					if(player != null && player.m_InputController != null && player.m_InputController.enabled)
					{
						m_LastCameraType =  CameraType.Character;
						player.m_InputController.enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// The camera is unparented before DontDestroyOnLoad because Unity applies that only to
		/// root objects; while parented under scene objects it would share their lifetime.
		/// </summary>
		public static void ReturnControlOfTheCamera()
		{
			Transform cameraTrm = CameraTracker.m_CameraTrm;
			if(cameraTrm != null)
			{
				cameraTrm.parent = null;
				cameraTrm.localPosition = m_LastCameraPosition;
				GameObject.DontDestroyOnLoad(cameraTrm.gameObject);
			}
			switch(m_LastCameraType)
			{
			case CameraType.Planet:
				InputControllerBuildings.m_Instance.Activate(false);
				break;
			case CameraType.Character:
				GameManager.GetGameManager().m_MyPlayer.m_InputController.enabled = true;
				break;
			}
			// Resetting to None keeps a second call from re-enabling input again.
			m_LastCameraType = CameraType.None;
		}

		static bool m_Loading = false;
		static SceneLoader m_SceneLoader;
		static GUI3DHelper m_Helper;
		static List<GameObject> m_MobsObjects = new List<GameObject>();
		/// <summary>
		/// Does nothing unless a scene root exists. SetCamera(null) unparents the camera before the
		/// loader lets go of the scene objects, and mobs tracked by PutGameObjectToMobPosition are
		/// returned to PrefabsBuffer.
		/// </summary>
		static void RemoveCurrentSceneObjects()
		{
			if(m_CurrentRootGameObject != null)
			{
				m_Helper.SetCamera(null);
				m_SceneLoader.LetGoAllObjects();
				m_CurrentRootGameObject = null;
				ReturnControlOfTheCamera();

				for(int i = 0; i < m_MobsObjects.Count; i++)
				{
					PrefabsBuffer.LetPrefabGo(m_MobsObjects[i], null, false);
				}
				m_MobsObjects.Clear();
			}
		}

		public static Vector3 GetMobPosition(int index)
		{
			if (m_CurrentScene > LastOldStyleScene) {
				return GUI3DWorld_New.m_Instance.GetMobPosition(index);
			}

			// Platforms are children named "Mob" plus the index, so index 2 looks up "Mob2"; with
			// no platforms root the result is Vector3.zero.
			if(m_PlatformsForMobs != null)
			{
				Transform platform = m_PlatformsForMobs.Find("Mob"+index);
				return platform.position;
			}
			return Vector3.zero;
		}

		public static void PutGameObjectToMobPosition(GameObject obj, int index, float size = 1f)
		{
			if (m_CurrentScene > LastOldStyleScene) {
				GUI3DWorld_New.m_Instance.PutGameObjectToMobPosition(obj, index, size);
				return;
			}
			if(m_PlatformsForMobs != null)
			{
				Transform platform = m_PlatformsForMobs.Find("Mob"+index);
				if(platform != null)
				{
					Transform objTrm = obj.transform;
					objTrm.parent = platform;
					objTrm.localPosition = Vector3.zero;
					objTrm.localRotation = Quaternion.identity;
					// Scale is 90% of size, so size 1 gives 0.9; the object is tracked so that
					// removing the scene releases it.
					objTrm.localScale = Vector3.one * size * 0.9f;

					m_MobsObjects.Add(obj);
				}
			}
		}

		/// <summary>
		/// Unlike the mob variant, this has no routing to GUI3DWorld_New, keeps the full scale and
		/// does not add the object to m_MobsObjects.
		/// </summary>
		public static void PutGameObjectToPosition(GameObject obj, string position, float scale = 1f)
		{
			if(m_PlatformsForMobs != null)
			{
				Transform platform = m_PlatformsForMobs.Find(position);
				if(platform != null)
				{
					Transform objTrm = obj.transform;
					objTrm.parent = platform;
					objTrm.localPosition = Vector3.zero;
					objTrm.localRotation = Quaternion.identity;
					objTrm.localScale = Vector3.one * scale;
				}
			}
		}

		public static void RemoveGameObject(GameObject obj)
		{
			if (m_CurrentScene > LastOldStyleScene) {
				GUI3DWorld_New.RemoveGameObject(obj);
				return;
			}
			
			// Untracking first keeps RemoveCurrentSceneObjects from releasing the object a second
			// time.
			if (m_MobsObjects.Contains (obj)) {
				m_MobsObjects.Remove (obj);
			}

			PrefabsBuffer.LetPrefabGo(obj, null, false);
		}

		public static bool IsAnySceneLoaded()
		{
			return m_CurrentRootGameObject != null;
		}

		/// <summary>
		/// Registered as SceneLoader's callback. The root is stored even when the load was
		/// cancelled, so the else branch can remove it. With queued requests, each loaded scene is
		/// discarded and the next type opened, so for a queue of A then B only B is finally shown.
		/// </summary>
		public static void SceneWasLoaded(GameObject root)
		{
			m_CurrentRootGameObject = root;
			if(m_Loading)
			{
				m_Loading = false;
				if(m_QueueOfScenes.Count > 0)
				{
					RemoveCurrentSceneObjects();
					SceneType nextType = m_QueueOfScenes[0];
					m_QueueOfScenes.RemoveAt(0);
					OpenGUI3DScene(nextType, m_SceneIsReadyCallback);
				}
				else
				{
					TakeControlOfTheCamera();
					m_Helper.SetCamera(m_SceneLoader.m_CameraTransform);

					m_CurrentRootGameObject.transform.localPosition = Vector3.up * 100f;
					m_PlatformsForMobs = m_CurrentRootGameObject.transform.Find("PlatformsForMobs");

					if (m_SceneIsReadyCallback != null) {
						m_SceneIsReadyCallback ();
						// Cleared so the callback fires once per opened scene.
						m_SceneIsReadyCallback = null;
					}
				}
			}
			else
			{
				RemoveCurrentSceneObjects();
			}
		}

		static UnityEngine.Events.UnityAction m_SceneIsReadyCallback;
		/// <summary>
		/// New-style types are prepared at once and the callback runs immediately without being
		/// stored. For old-style types a later request overwrites the stored callback, so only the
		/// latest request's callback fires.
		/// </summary>
		public static void OpenGUI3DScene(SceneType type, UnityEngine.Events.UnityAction callback)
		{
			m_CurrentScene = type;
			if (type > LastOldStyleScene) {
				GUI3DWorld_New.m_Instance.PrepareScene(type);

				if(callback != null)
				{
					callback();
				}
				return;
			}
			m_SceneIsReadyCallback = callback;
			if(m_SceneLoader == null)
			{
				m_QueueOfScenes = new List<SceneType>();
				GameObject go = new GameObject("GUI3DWorld");

				m_SceneLoader = go.AddComponent<SceneLoader>();
				m_Helper = go.AddComponent<GUI3DHelper>();
			}
				
			if(m_Loading)
			{
				m_QueueOfScenes.Add(type);
			}
			else
			{
				if(m_CurrentRootGameObject != null)
				{
					RemoveCurrentSceneObjects();
				}
				m_Loading = true;
				SceneLoader.m_SceneLoadedCallback = SceneWasLoaded;
				// The enum name is the scene name, e.g. SceneType.AttackMobs loads "AttackMobs".
				m_SceneLoader.StartScene(type.ToString(), null);
			}
		}

		public static void CloseLastScene()
		{
			if (m_CurrentScene > LastOldStyleScene) {
				GUI3DWorld_New.m_Instance.CloseScene();
				return;
			}
			// A pending load is flagged off and queued requests are dropped; SceneWasLoaded then
			// discards the scene when it arrives.
			if(m_Loading)
			{
				m_Loading = false;
				m_QueueOfScenes.Clear();
				return;
			}
			RemoveCurrentSceneObjects();
		}

		public static void RemoveObjectFromScreen(GameObject obj)
		{
			PrefabsBuffer.LetPrefabGo(obj, null, false);
		}

		const float c_Front_Scale = 0.45f;
		/// <summary>
		/// screenPos is a fraction of the screen, multiplied by its pixel size, and the object is
		/// placed 4.5 units from the camera facing it. With useScale, size 1 becomes 1 × 0.45 × 0.9
		/// = 0.405.
		/// </summary>
		public static void PutGameObjectInFrontOfTheCamera(GameObject gObj, Vector2 screenPos, float size, bool useScale = false)
		{
			if(useScale)
				size *= c_Front_Scale;

			Camera cameraRef = CameraTracker.m_Camera;
			Transform cameraTrm = CameraTracker.m_CameraTrm;			

			Transform trObj = gObj.transform;
			trObj.parent = cameraTrm;
			trObj.localScale = Vector3.one * size * 0.9f;
			trObj.position = cameraRef.ScreenToWorldPoint(
				new Vector3(screenPos.x * Screen.width,
					screenPos.y * Screen.height, 4.5f)
			);
			trObj.LookAt(cameraTrm.position, cameraTrm.up);
		}

		const float c_Back_Scale = 1.4f;
		/// <summary>
		/// Same placement but deeper, at GUIManager.CamWin_Distance plus 4.5; with useScale, size 1
		/// becomes 1 × 1.4 × 0.9 = 1.26.
		/// </summary>
		public static void PutGameObjectBehindUI(GameObject gObj, Vector2 screenPos, float size, bool useScale = false)
		{
			if(useScale)
				size *= c_Back_Scale;

			Camera cameraRef = CameraTracker.m_Camera;
			Transform cameraTrm = CameraTracker.m_CameraTrm;			

			Transform trObj = gObj.transform;
			trObj.parent = cameraTrm;
			trObj.localScale = Vector3.one * size * 0.9f;
			trObj.position = cameraRef.ScreenToWorldPoint(
				new Vector3(screenPos.x * Screen.width,
					screenPos.y * Screen.height, GUIManager.CamWin_Distance + 4.5f)
			);
			trObj.LookAt(cameraTrm.position, cameraTrm.up);
		}

		public static GameObject CreateCharacter(PrefabPlanetCharacters type, Vector2 screenPos, float size = 1f)
		{
			// Uses the StoryCharacters skin from the building manager, and the result may be null,
			// in which case nothing is placed.
			GameObject obj = PrefabManager.GetInstantiatedPrefab(
				type, 
				GameManager.GetGameManager().m_BuildingManager.GetSkin(BuildingManager.SkinType.StoryCharacters),
				true
			);
			if(obj != null)
			{
				PutGameObjectInFrontOfTheCamera(obj, screenPos, size, true);
			}
			return obj;
		}

		public static GameObject CreateCharacter(HeroType type, Vector2 screenPos, string skin)
		{
			GameObject obj = PrefabManager.GetInstantiatedCharacter(type, skin, true);
			if(obj != null)
			{
				AttachUIToObjects attaches = obj.GetComponent<AttachUIToObjects>();
				// Characters without AttachUIToObjects use size 1 before the front scaling.
				float size = attaches == null ? 1f : attaches.m_UIScale;

				PutGameObjectInFrontOfTheCamera(obj, screenPos, size, true);
			}
			return obj;
		}

		public static GameObject CreateArenaCountDown(Vector2 screenPos, float size = 1f)
		{
			GameObject obj = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.DigitsCountdown, true);
			if(obj != null)
			{
				PutGameObjectInFrontOfTheCamera(obj, screenPos, size, true);
			}
			return obj;
		}

		public static GameObject CreateResourceAnimation(PriceType type, Vector2 screenPos, float size = 1f)
		{
			// Magic and any unlisted price type use the GetAqiumAnim effect; no useScale is
			// passed, so size is only multiplied by 0.9.
			PrefabPlayerClient animType = PrefabPlayerClient.GetAqiumAnim;
			switch(type)
			{
			case PriceType.Crystals:
				animType = PrefabPlayerClient.GetCrystalAnim;
				break;
			case PriceType.Magic:
				animType = PrefabPlayerClient.GetAqiumAnim;
				break;
			case PriceType.Unics:
				animType = PrefabPlayerClient.GetIxvotraCoinsAnim;
				break;
			default:
				animType = PrefabPlayerClient.GetAqiumAnim;
				break;
			}
			GameObject obj = PrefabManager.GetClientOnlyPrefab(animType, true);
			if(obj != null)
			{
				PutGameObjectInFrontOfTheCamera(obj, screenPos, size);
			}
			return obj;
		}

		public static GameObject CreateGemsBuyAnimation(Vector2 screenPos, float size = 1f)
		{
			GameObject obj = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.GemBuyEffect, true);
			if(obj != null)
			{
				PutGameObjectInFrontOfTheCamera(obj, screenPos, size);
			}
			return obj;
		}

		public static Vector3 GetDefaultStoneLocalPosition(int num)
		{
			// Negative or out-of-range indices, such as 3, fall back to the first position.
			if(num >= 0 && num < m_StonesPositionsForDrop.Length)
			{
				return m_StonesPositionsForDrop[num];
			}
			return m_StonesPositionsForDrop[0];
		}

	}
