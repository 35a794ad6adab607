/*
 * Builds a level from a scene JSON description. StartScene looks the scene up, first in a memory
 * cache and then in a file, and optionally creates an inactive GameManager and a camera. It
 * records every static and dynamic node as an AllObjects entry keyed by its s_id and gathers the
 * bundles those nodes name. LoadAllAssetsAndInstanciateObjects requests missing bundles one at a
 * time, re-entering itself from each load callback. Once all are present it instantiates,
 * positions and parents the objects, attaches the components the JSON lists, activates the
 * GameManager and fires m_SceneLoadedCallback once.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Networking;

public class SceneLoader : MonoBehaviour
{
	public const string New_GoblinArena = "New_GoblinArena";
	public const string New_TrainArena = "New_TrainArena";
	public const string New_FlagArena = "New_FlagArena";
	public const string Planet_Scene = "PlanetScene";
	public const string Planet_BattleRoyale = "Planet_BattleRoyale";
	public const string RandomArena = "RandomArena";
	
	/// <summary>
	/// Maps each of four skin bundle paths to the shared path "planet/obstacles".
	/// </summary>
	public static readonly Dictionary<string, string> SkinAssets = new Dictionary<string, string>
	{
		{"planet/halloweenobstacles", "planet/obstacles"},
		{"planet/snowobstacles", "planet/obstacles"},
		{"planet/sandobstacles", "planet/obstacles"},
		{"planet/vaneltineobstacles", "planet/obstacles"},
	};
	
	/// <summary>
	/// Field of view given to the scene camera when its JSON node has no "visible" value.
	/// </summary>
	public const float DefaultFieldOfView = 20.0f;

	/// <summary>
	/// Record for one scene node: its s_id, its source JSON, the instantiated GameObject, whether
	/// it came from the "dynamic" list, and the BaseObject component added for it.
	/// </summary>
	public class AllObjects
	{
		public int m_Id;
		public GameObject m_GameObject;
		public JSONClass m_Node;
		public bool m_Dynamic;
		public BaseObject m_BaseObject;
	}

	/// <summary>
	/// One bundle needed by the scene. m_AssetName is the dictionary key, which is the node's skin
	/// or, without a skin, its folder. m_RealName holds the folder only when a skin was given and
	/// is null otherwise. m_Bundle stays null until the load callback fills it.
	/// </summary>
	private class LoadedBundle
	{
		public string m_RealName;
		public string m_AssetName;
		public AssetBundle m_Bundle;
		public List<UnityEngine.Object> m_LoadedObjects = new List<UnityEngine.Object>();
	}

	/// <summary>
	/// Keyed by bundle name and set to null once instantiation finishes, so it exists only between
	/// StartScene and the end of loading.
	/// </summary>
	private Dictionary<string, LoadedBundle> m_AllBundles;
	/// <summary>
	/// Keyed by each node's s_id; ids must be unique across the static and dynamic lists because
	/// Dictionary.Add throws on a duplicate key.
	/// </summary>
	private Dictionary<int, AllObjects> m_AllObjects;
	private GameObject m_GameManager;
	public GameManager m_MyGameManager;
	/// <summary>
	/// The s_id of the scene's "main" node; objects whose parent equals it are placed under the
	/// GameManager.
	/// </summary>
	private int m_GameManagerId;

	/// <summary>
	/// Keeps the in-flight bundle request referenced until its callback runs.
	/// </summary>
	private BundleRequest m_CurrentRequest;

	/// <summary>
	/// Process-wide cache of parsed scenes by name, filled by AddScene and by file loads in
	/// GetSceneByName.
	/// </summary>
	private static Dictionary<string, JSONClass> m_SceneJson = new Dictionary<string, JSONClass>();

	private GameObject m_RootGameObject;
	public Transform m_CameraTransform;

	public delegate void EventCallBackHandler();

	public delegate void EventCallBackHandlerWithRootObject(GameObject obj);

	/// <summary>
	/// Scene name loaded by Awake and by both network callbacks.
	/// </summary>
	public static string m_LoadingLevelName = Planet_Scene;

	/// <summary>
	/// Invoked with the root object after loading and then cleared, so each assignment fires once.
	/// When it is set before Awake, Awake loads at once without waiting for the network.
	/// </summary>
	public static EventCallBackHandlerWithRootObject m_SceneLoadedCallback = null;

	public bool m_AutoLoad = true;

	/// <summary>
	/// Returns the instantiated object for a scene s_id; an unknown id logs an error and yields
	/// null instead of throwing.
	/// </summary>
	public GameObject GetGameObjectById(int id)
	{
		if (m_AllObjects.ContainsKey(id))
			return m_AllObjects[id].m_GameObject;

		Debug.LogError("Object wasn't found " + id);
		return null;
	}

	/// <summary>
	/// Hands every scene object and the camera back to PrefabsBuffer, then empties the id map;
	/// m_CameraTransform keeps its reference.
	/// </summary>
	public void LetGoAllObjects()
	{
		foreach (KeyValuePair<int, AllObjects> pair in m_AllObjects)
		{
			PrefabsBuffer.LetPrefabGo(pair.Value.m_GameObject);
		}

		if (m_CameraTransform != null)
		{
			PrefabsBuffer.LetPrefabGo(m_CameraTransform.gameObject);
		}

		m_AllObjects.Clear();
	}

	/// <summary>
	/// All three overloads return the Transform's instance id, so a GameObject, its Transform and a
	/// BaseObject on it map to the same number.
	/// </summary>
	public static int GetInstanceId(GameObject obj)
	{
		return obj.transform.GetInstanceID();
	}
	
	public static int GetInstanceId(Transform obj)
	{
		return obj.GetInstanceID();
	}

	public static int GetInstanceId(BaseObject obj)
	{
		return obj.transform.GetInstanceID();
	}

	/// <summary>
	/// Sets world position, world rotation and local scale from the px/py/pz, qx/qy/qz/qw and
	/// sx/sy/sz keys. It then applies an optional tag and, when "res_angel" is present, adds the
	/// RessurectionAngel type named by its "class" and lets it read that node.
	/// </summary>
	private void ApplyPositionForObject(GameObject obj, JSONClass node)
	{
		Vector3 pos = new Vector3();
		pos.x = node["px"].AsFloat;
		pos.y = node["py"].AsFloat;
		pos.z = node["pz"].AsFloat;

		obj.transform.position = pos;

		Quaternion rot = new Quaternion();
		rot.x = node["qx"].AsFloat;
		rot.y = node["qy"].AsFloat;
		rot.z = node["qz"].AsFloat;
		rot.w = node["qw"].AsFloat;

		obj.transform.rotation = rot;

		Vector3 scale = new Vector3();
		scale.x = node["sx"].AsFloat;
		scale.y = node["sy"].AsFloat;
		scale.z = node["sz"].AsFloat;

		obj.transform.localScale = scale;
		
		if (node.ContainsKey("tag"))
		{
			obj.tag = node["tag"];
		}
		if (node.ContainsKey("res_angel"))
		{
			System.Type zType = System.Type.GetType(node["res_angel"]["class"]);
			RessurectionAngel script = (RessurectionAngel)obj.AddComponent(zType);
			if (script != null)
			{
				script.LoadFromSceneLoader(node["res_angel"].AsObject, this);
			}
		}
	}

	/// <summary>
	/// Refreshes an object that already has its components. Condition components carrying this
	/// object's s_id are loaded again from "t_cond", or created when none exist. Effect components
	/// are destroyed and rebuilt from "t_eff". Existing animation components are reset rather than
	/// reloaded.
	/// </summary>
	private void ReapplyParametersForObject(AllObjects allObject)
	{
		if (allObject.m_Node.ContainsKey("t_cond"))
		{
			JSONArray array = allObject.m_Node["t_cond"].AsArray;
			if (array != null)
			{
				TriggerConditionBase[] commponents = allObject.m_GameObject.GetComponents<TriggerConditionBase>();
				if (commponents == null || commponents.Length == 0)
				{
					for (int i = 0; i < array.Count; i++)
					{
						System.Type zType = System.Type.GetType(array[i]["class"]);
						TriggerConditionBase script = (TriggerConditionBase)allObject.m_GameObject.AddComponent(zType);
						script.LoadFromSceneLoader(array[i].AsObject, this);
						script.m_SceneUniqueId = allObject.m_Id;
					}
				}
				else
				{
					for (int i = 0; i < array.Count; i++)
					{
						for (int j = 0; j < commponents.Length; j++)
						{
							if (commponents[j].m_SceneUniqueId == allObject.m_Id)
							{
								commponents[j].LoadFromSceneLoader(array[i].AsObject, this);
							}
						}
					}
				}
			}
		}

		if (allObject.m_Node.ContainsKey("t_eff"))
		{
			TriggerEffectBase[] commponents = allObject.m_GameObject.GetComponents<TriggerEffectBase>();
			if (commponents != null && commponents.Length > 0)
			{
				foreach (TriggerEffectBase comp in commponents)
				{
					// Object.Destroy is deferred to the end of the frame, so the old effects still
					// exist while the new ones are added below.
					Object.Destroy(comp);
				}
			}

			JSONArray array = allObject.m_Node["t_eff"].AsArray;
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					System.Type zType = System.Type.GetType(array[i]["class"]);
					TriggerEffectBase script = (TriggerEffectBase)allObject.m_GameObject.AddComponent(zType);
					script.LoadFromSceneLoader(array[i], this);
				}
			}
		}

		if (allObject.m_Node.ContainsKey("t_anim"))
		{
			ObjectsAnimationBase[] commponents = allObject.m_GameObject.GetComponents<ObjectsAnimationBase>();
			if (commponents != null && commponents.Length > 0)
			{
				foreach (ObjectsAnimationBase comp in commponents)
				{
					comp.ResetObject();
				}
			}
			else
			{
				JSONArray array = allObject.m_Node["t_anim"].AsArray;
				if (array != null)
				{
					for (int i = 0; i < array.Count; i++)
					{
						System.Type zType = System.Type.GetType(array[i]["class"]);
						ObjectsAnimationBase script = (ObjectsAnimationBase)allObject.m_GameObject.AddComponent(zType);
						script.LoadFromSceneLoader(array[i].AsObject, this);
					}
				}
			}
		}
	}

	/// <summary>
	/// First component pass, run after every object is positioned and parented. It adds the
	/// components whose types are named by each entry's "class" string and lets each read its own
	/// JSON. The order is conditions, ArenaObject id and data, effects, animations, the
	/// LoaderObject type, then additional visual animations. Objects whose prefab failed to
	/// instantiate are skipped.
	/// </summary>
	private void ApplyParametersForObject(AllObjects allObject)
	{
		if (allObject.m_GameObject == null)
		{
			return;
		}

		if (allObject.m_Node.ContainsKey("t_cond"))
		{
			JSONArray array = allObject.m_Node["t_cond"].AsArray;
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					System.Type zType = System.Type.GetType(array[i]["class"]);
					TriggerConditionBase script = (TriggerConditionBase)allObject.m_GameObject.AddComponent(zType);
					script.LoadFromSceneLoader(array[i].AsObject, this);
				}
			}
		}

		ArenaObject arenaScript = allObject.m_GameObject.GetComponent<ArenaObject>();
		if (arenaScript != null)
		{
			// The ArenaObject gets its scene id from s_id even when the node has no "arena_obj"
			// data.
			arenaScript.m_SceneUniqueId = allObject.m_Node["s_id"].AsInt;
			if (allObject.m_Node.ContainsKey("arena_obj"))
			{
				arenaScript.LoadFromSceneLoader(allObject.m_Node["arena_obj"].AsObject, this);
			}
		}

		if (allObject.m_Node.ContainsKey("t_eff"))
		{
			JSONArray array = allObject.m_Node["t_eff"].AsArray;
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					System.Type zType = System.Type.GetType(array[i]["class"]);
					TriggerEffectBase script = (TriggerEffectBase)allObject.m_GameObject.AddComponent(zType);
					script.LoadFromSceneLoader(array[i], this);
				}
			}
		}

		if (allObject.m_Node.ContainsKey("t_anim"))
		{
			JSONArray array = allObject.m_Node["t_anim"].AsArray;
			if (array != null)
			{
				// When the prefab already carries an ObjectsAnimationBase, every "t_anim" entry is
				// loaded into that component instead of adding new ones.
				ObjectsAnimationBase existing = allObject.m_GameObject.GetComponent<ObjectsAnimationBase>();
				for (int i = 0; i < array.Count; i++)
				{
					System.Type zType = System.Type.GetType(array[i]["class"]);
					ObjectsAnimationBase script = existing;
					if (script == null)
					{
						script = (ObjectsAnimationBase)allObject.m_GameObject.AddComponent(zType);
					}
					script.LoadFromSceneLoader(array[i].AsObject, this);
				}
			}
		}

		if (allObject.m_Node.ContainsKey("l_obj"))
		{
			JSONClass node = allObject.m_Node["l_obj"].AsObject;
			if (node != null)
			{
				System.Type zType = System.Type.GetType(node["class"]);
				// Only adds the component here; its data is loaded in ApplyParametersForObject2,
				// after every object has gone through this pass.
				allObject.m_GameObject.AddComponent(zType);
			}
		}

		if (allObject.m_Node.ContainsKey("a_anim"))
		{
			JSONArray array = allObject.m_Node["a_anim"].AsArray;
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					System.Type zType = System.Type.GetType(array[i]["class"]);
					AdditionalVisualAnimation script = (AdditionalVisualAnimation)allObject.m_GameObject.AddComponent(zType);
					script.LoadFromSceneLoader(array[i].AsObject, this);
				}
			}
		}
	}

	/// <summary>
	/// Running this as a separate pass means every object's other components are already added and
	/// loaded by the time a LoaderObject reads its "l_obj" data.
	/// </summary>
	private void ApplyParametersForObject2(AllObjects allObject)
	{
		if (allObject.m_GameObject != null && allObject.m_Node.ContainsKey("l_obj"))
		{
			JSONClass node = allObject.m_Node["l_obj"].AsObject;
			LoaderObject lScript = allObject.m_GameObject.GetComponent<LoaderObject>();
			if (lScript != null)
			{
				lScript.LoadFromSceneLoader(node, this);
			}
		}
	}

	/// <summary>
	/// Creates the record without instantiating anything. For example, folder "planet/obstacles"
	/// with skin "planet/snowobstacles" gives bundle key "planet/snowobstacles" and real name
	/// "planet/obstacles". Without a skin, the key is the folder and the real name stays null. Only
	/// the first node per key creates the bundle entry.
	/// </summary>
	private AllObjects CreateObjectFromNode(JSONClass node)
	{
		AllObjects allObject = new AllObjects();
		allObject.m_Id = node["s_id"].AsInt;
		allObject.m_Node = node;

		if (node.ContainsKey("folder"))
		{
			string bundleName = null;
			string bundleSkinName = null;
			if (node.ContainsKey("skin"))
			{
				bundleName = node["skin"];
				bundleSkinName = node["folder"];
			}
			else
			{
				bundleName = node["folder"];
			}

			LoadedBundle bundle = null;
			if (m_AllBundles.ContainsKey(bundleName))
				bundle = m_AllBundles[bundleName];

			if (bundle == null)
			{
				bundle = new LoadedBundle();
				bundle.m_RealName = bundleSkinName;
				bundle.m_AssetName = bundleName;
				m_AllBundles[bundleName] = bundle;
			}
		}
		return allObject;
	}

	/// <summary>
	/// Creates one GameObject per record. A node with a folder gets its named prefab from the
	/// bundle chosen by the same skin-or-folder key as CreateObjectFromNode. Any other node gets an
	/// empty PrefabsBuffer object named after its "name".
	/// </summary>
	private void InstantiateAllObjects()
	{
		// Reset here; the parenting pass in LoadAllAssetsAndInstanciateObjects assigns it.
		m_RootGameObject = null;
		foreach (KeyValuePair<int, AllObjects> pair in m_AllObjects)
		{
			AllObjects obj = pair.Value;
			string name = obj.m_Node["name"];
			if (obj.m_Node.ContainsKey("folder"))
			{
				string bundleName = obj.m_Node.ContainsKey("skin") ? obj.m_Node["skin"] : obj.m_Node["folder"];
				LoadedBundle bundle = null;
				if (m_AllBundles.ContainsKey(bundleName))
					bundle = m_AllBundles[bundleName];

				if (bundle == null)
				{
					Debug.LogError("Bundle problems");
				}

				obj.m_GameObject = PrefabManager.GetInstantiatedPrefab(bundle.m_AssetName, name);
			}
			else
			{
				obj.m_GameObject = PrefabsBuffer.GetNewGameObject(null);
				obj.m_GameObject.name = name;
			}
		}
	}

	/// <summary>
	/// Each call finds the first bundle whose m_Bundle is still null, starts a BundleRequest that
	/// calls this method back when done, and returns. A pass that finds every bundle loaded builds
	/// the scene. With three bundles the method runs four times: three passes start requests and
	/// the last one instantiates. The scene-loaded callback is reached only on that last pass,
	/// because request passes return early.
	/// </summary>
	private void LoadAllAssetsAndInstanciateObjects()
	{
		bool isResourcesLoaded = false;

		m_CurrentRequest = null;
		foreach (KeyValuePair<string, LoadedBundle> pair in m_AllBundles)
		{
			LoadedBundle bundle = pair.Value;
			if (bundle.m_Bundle == null)
			{
				isResourcesLoaded = true;
				m_CurrentRequest = new BundleRequest(bundle, LoadAllAssetsAndInstanciateObjects);
				return;
			}
		}

		if (!isResourcesLoaded)
		{
			InstantiateAllObjects();

			foreach (KeyValuePair<int, AllObjects> pair in m_AllObjects)
			{
				AllObjects obj = pair.Value;
				if (obj.m_GameObject == null)
				{
					continue;
				}
				// Transforms are set before any parenting and SetParent keeps the world pose, so
				// the JSON values act as world position, rotation and scale.
				ApplyPositionForObject(obj.m_GameObject, obj.m_Node);

				// Only dynamic nodes get a BaseObject component, and its GameManager reference is
				// set before LoadFromSceneLoader runs.
				if (obj.m_Dynamic && obj.m_Node.ContainsKey("base_obj"))
				{
					System.Type zType = System.Type.GetType(obj.m_Node["base_obj"]["class"]);
					BaseObject script = (BaseObject)obj.m_GameObject.AddComponent(zType);
					obj.m_BaseObject = script;
					script.m_MyGameManager = m_MyGameManager;
					
					if (obj.m_Node.ContainsKey("base_obj"))
					{
						script.LoadFromSceneLoader(obj.m_Node["base_obj"].AsObject, this);
					}
				}
			}
			foreach (KeyValuePair<int, AllObjects> pair in m_AllObjects)
			{
				AllObjects obj = pair.Value;

				if (obj.m_GameObject == null)
				{
					continue;
				}
				
				// A parent of 0 marks a root. Otherwise the parent is the GameManager, when the id
				// matches the main node's s_id, or another scene object. An id matching neither
				// leaves parentTransform null, and SetParent(null) moves the object to the top of
				// the hierarchy.
				int parent = obj.m_Node["parent"].AsInt;
				if (parent != 0)
				{
					Transform parentTransform = null;
					if (m_GameManagerId == parent)
					{
						parentTransform = m_GameManager.transform;
					}
					else if (m_AllObjects.ContainsKey(parent))
					{
						GameObject parentObject = m_AllObjects[parent].m_GameObject;
						if (parentObject != null)
						{
							parentTransform = parentObject.transform;
						}
					}
					obj.m_GameObject.transform.SetParent(parentTransform);
				}
				else
				{
					// With several parentless objects, the last one visited becomes the root that
					// is passed to the callback and used for the camera.
					m_RootGameObject = obj.m_GameObject;
				}
			}

			foreach (KeyValuePair<int, AllObjects> pair in m_AllObjects)
			{
				ApplyParametersForObject(pair.Value);
			}

			foreach (KeyValuePair<int, AllObjects> pair in m_AllObjects)
			{
				ApplyParametersForObject2(pair.Value);
			}
			
			// Assigning Transform.parent keeps the world pose, so the camera stays where its JSON
			// placed it.
			if (m_CameraTransform != null && m_RootGameObject != null)
			{
				m_CameraTransform.parent = m_RootGameObject.transform;
			}

			// The GameManager has been inactive since StartScene; it is activated and its managers
			// initialised only after every object has its components.
			if (m_GameManager != null)
			{
				m_GameManager.SetActive(true);
				m_MyGameManager.InitManagers();
			}
			
			// Drops references to the bundles and their loaded objects; m_AllBundles becomes null,
			// so a further load needs a new StartScene call.
			foreach (KeyValuePair<string, LoadedBundle> pair in m_AllBundles)
			{
				LoadedBundle bundle = pair.Value;
				bundle.m_LoadedObjects.Clear();
				bundle.m_LoadedObjects = null;
				bundle.m_Bundle = null;
			}

			m_AllBundles.Clear();
			m_AllBundles = null;
		}

		if (m_SceneLoadedCallback != null)
		{
			m_SceneLoadedCallback(m_RootGameObject);
			m_SceneLoadedCallback = null;
		}
	}

	/// <summary>
	/// A pending m_SceneLoadedCallback starts loading at once. Otherwise, with auto loading on,
	/// loading waits for the network to report start or failure.
	/// </summary>
	private void Awake()
	{
		if (m_SceneLoadedCallback != null)
		{
			StartScene(m_LoadingLevelName);
		}
		else if (m_AutoLoad)
		{
			// Callbacks must be set before prepare network
			UnnyNet.AddListenerServerStarted(ServerStarted);
			UnnyNet.AddListenerServerFailedToStart(ServerFailed);
			BaseNetwork.PrepareNetwork();
		}
	}

	/// <summary>
	/// Start and failure load the same scene; the error value is not inspected.
	/// </summary>
	private void ServerStarted(NetworkError error)
	{
		StartScene(m_LoadingLevelName);
	}

	private void ServerFailed(NetworkError error)
	{
		StartScene(m_LoadingLevelName);
	}

	/// <summary>
	/// Because GetSceneByName checks this cache first, a registered scene takes precedence over a
	/// file of the same name.
	/// </summary>
	public static void AddScene(string name, JSONClass json)
	{
		if (m_SceneJson.ContainsKey(name))
		{
			m_SceneJson[name] = json;
		}
		else
		{
			m_SceneJson.Add(name, json);
		}
	}

	/// <summary>
	/// Each call returns a fresh tree parsed from a string captured on the first call, so one
	/// caller's edits don't reach the cache or other callers. The string is not refreshed if
	/// AddScene later replaces "PlanetNew".
	/// </summary>
	public static JSONClass GetPlanetScene()
	{
		JSONClass node = GetSceneByName("PlanetNew");

		if (m_PlanetJsonString == null) {
			m_PlanetJsonString = node.ToString();
		}

		return (JSONNode.Parse(m_PlanetJsonString)) as JSONClass;
	}

	private static string m_PlanetJsonString = null;

	public static JSONClass GetPlanetArenaScene(string name)
	{
		return GetSceneByName(name);
	}

	/// <summary>
	/// Reads "Scene_" plus the name from the path PrefabManager gives. A missing file logs and
	/// returns null without caching, so a later call tries the file again.
	/// </summary>
	private static JSONClass GetSceneByName(string name)
	{
		if (m_SceneJson.ContainsKey(name))
		{
			return m_SceneJson[name];
		}

		JSONClass node = null;
		string path = PrefabManager.GetPathForFile("Scene_" + name);
		if (File.Exists(path))
		{
			node = JSONNode.LoadFromFile(path) as JSONClass;
		}
		else
		{
			Debug.Log("No file found " + "Scene_" + name);
		}
		if (node != null)
		{
			m_SceneJson.Add(name, node);
		}
		return node;
	}

	/// <summary>
	/// Each call starts with empty object and bundle maps, so records from an earlier load are no
	/// longer reachable here.
	/// </summary>
	public void StartScene(string sceneName, Room room = null)
	{
		m_AllObjects = new Dictionary<int, AllObjects>();
		m_AllBundles = new Dictionary<string, LoadedBundle>();

		JSONClass node = GetSceneByName(sceneName);

		// load game manager
		if (node.ContainsKey("gametype"))
		{
			Object prefab = Resources.Load("PermanentPrefabs/GameManager", typeof(GameObject));
			m_GameManager = Instantiate(prefab) as GameObject;
			m_MyGameManager = m_GameManager.GetComponent<GameManager>();

			GameManager.GameType type = EnumHelper.ParseEnum<GameManager.GameType>(node["gametype"]);
			m_MyGameManager.SetGameType(type);

			// Stays inactive until the end of LoadAllAssetsAndInstanciateObjects.
			m_GameManager.SetActive(false);
			// Remembering the main s_id lets objects that name it as their parent attach under the
			// GameManager.
			m_GameManagerId = node["main"]["s_id"].AsInt;

			ArenaManager arManager = m_GameManager.GetComponent<ArenaManager>();
			arManager.m_MaxPlayers = node["max_players"].AsInt;
			arManager.m_ArenaMode = EnumHelper.ParseEnum<ArenaMode>(node["arena_mode"]);
			arManager.m_MaxScores = node["scores"].AsInt;
			arManager.m_ArenaDuration = node["duration"].AsInt;
			arManager.m_ArenaStartDelay = node["delay"].AsInt;

			if (node.ContainsKey("assets"))
			{
				JSONArray assets = node["assets"].AsArray;
				m_MyGameManager.m_RequiredAssets = new PrefabGroup[assets.Count];
				for (int i = 0; i < assets.Count; i++)
				{
					m_MyGameManager.m_RequiredAssets[i] = EnumHelper.ParseEnum<PrefabGroup>(assets[i]);
				}
			}

			JSONArray customDrop = node["custom_drop"].AsArray;
			if (customDrop != null && customDrop.Count > 0)
			{
				m_MyGameManager.m_CustomDropInfo = new DropInfo[customDrop.Count];
				for (int i = 0; i < customDrop.Count; ++i)
				{
					m_MyGameManager.m_CustomDropInfo[i].LoadFromSceneLoader(node["custom_drop"][i]);
				}
			}
			// The GameManager takes the main node's position, rotation and scale.
			ApplyPositionForObject(m_GameManager, node["main"].AsObject);
		}

		if (node.ContainsKey("camera"))
		{
			JSONClass camNode = node["camera"].AsObject;
			GameObject camObj = PrefabsBuffer.GetNewGameObject(null);
			m_CameraTransform = camObj.transform;
			// These are set while the camera has no parent, so they act as world values until the
			// camera is attached to the root object.
			m_CameraTransform.localPosition = new Vector3(camNode["px"].AsFloat, camNode["py"].AsFloat, camNode["pz"].AsFloat);
			m_CameraTransform.localRotation = new Quaternion(camNode["qx"].AsFloat, camNode["qy"].AsFloat, camNode["qz"].AsFloat, camNode["qw"].AsFloat);

			GUI3DCamera camScript = camObj.AddComponent<GUI3DCamera>();
			camScript.m_FogCloseDistance = camNode["fog"]["x"].AsFloat;
			camScript.m_FogFarDistance = camNode["fog"]["y"].AsFloat;
            // "visible" overrides the field of view; without it DefaultFieldOfView (20) is used.
            camScript.m_FieldOfView = camNode.ContainsKey("visible") ?  camNode["visible"].AsFloat : DefaultFieldOfView;
		}

		// separate static & dynamic objects
		JSONArray array = node["main"]["static"].AsArray;
		// Static and dynamic nodes share one map; only dynamic ones are flagged, which decides
		// whether they get a BaseObject component.
		for (int i = 0; i < array.Count; i++)
		{
			AllObjects newObject = CreateObjectFromNode(array[i].AsObject);
			if (newObject != null)
			{
				m_AllObjects.Add(newObject.m_Id, newObject);
			}
		}

		array = node["main"]["dynamic"].AsArray;

		for (int i = 0; i < array.Count; i++)
		{
			AllObjects newObject = CreateObjectFromNode(array[i].AsObject);
			if (newObject != null)
			{
				newObject.m_Dynamic = true;
				m_AllObjects.Add(newObject.m_Id, newObject);
			}
		}
		// Finishes within this call when no bundle is needed; otherwise it finishes only after the
		// bundle callbacks.
		LoadAllAssetsAndInstanciateObjects();
	}

	/// <summary>
	/// Starts loading as soon as it is constructed. When PrefabManager hands back the AssetBundle,
	/// it is stored on the LoadedBundle before the callback runs, so the callback's next scan sees
	/// this bundle as loaded. Without a real name only the asset name is passed; with a skin the
	/// folder is passed, followed by the skin name.
	/// </summary>
	private class BundleRequest
	{
		private LoadedBundle m_Bundle;

		private EventCallBackHandler m_Callback;

		public BundleRequest(LoadedBundle bundle, EventCallBackHandler callback)
		{
			m_Bundle = bundle;
			m_Callback = callback;
			if (m_Bundle.m_RealName == null)
			{
				PrefabManager.m_Instance.LoadPrefabsForGroup(m_Bundle.m_AssetName, null, BundleWasLoaded);
			}
			else
			{
				PrefabManager.m_Instance.LoadPrefabsForGroup(m_Bundle.m_RealName, m_Bundle.m_AssetName, BundleWasLoaded);
			}
		}

		private void BundleWasLoaded(AssetBundle bundle)
		{
			m_Bundle.m_Bundle = bundle;
			m_Callback();
		}
	}
}
