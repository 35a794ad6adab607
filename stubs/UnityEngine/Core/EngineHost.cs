// Stand-in for the part of the Unity engine that the player host does (the engine can't be had here):
// the program's start registers what the missing scenes and Resources prefabs hold, loads the first
// scene and drives the frames through this class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>(StringComparer.Ordinal);
		static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> SceneNames = new List<string>();
		static readonly Stopwatch s_FrameClock = new Stopwatch();

		// What loading the scene of that name raises: the action makes its objects (they wake once all exist).
		public static void RegisterScene(string sceneName, Action raise)
		{
			if (!SceneNames.Contains(sceneName))
				SceneNames.Add(sceneName);
			s_Scenes[sceneName] = raise;
		}

		// What Resources.Load gives for that path (without extension), e.g. a prefab made with CreatePrefab.
		public static void RegisterResource(string path, Object asset)
		{
			s_Resources[path] = asset;
		}

		// A prefab: a GameObject that belongs to no scene, whose scripts do not run; Instantiate copies it into the scene.
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			Engine.s_CreatingAsset = true;
			try
			{
				return new GameObject(name, components);
			}
			finally
			{
				Engine.s_CreatingAsset = false;
			}
		}

		// Loads the first scene at once (the engine loads the boot scene before the first frame).
		public static void LoadFirstScene(string sceneName)
		{
			Engine.SetMainThread();
			SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
			Engine.RunSceneLoads();
		}

		// Logs Awake, Start and OnDestroy of every script, and each coroutine's start and end, with the frame.
		public static bool trace
		{
			get { return Engine.s_Trace; }
			set { Engine.s_Trace = value; }
		}

		public static bool quitRequested
		{
			get { return Application.s_QuitRequested; }
		}

		// One frame; then waits out the rest of the frame's time (Application.targetFrameRate, else 60 a second).
		// False once the game has called Application.Quit.
		public static bool RunFrame()
		{
			s_FrameClock.Restart();
			Engine.RunFrame();
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			double rest = 1000.0 / fps - s_FrameClock.Elapsed.TotalMilliseconds;
			if (rest > 1.0)
				System.Threading.Thread.Sleep((int)rest);
			return !Application.s_QuitRequested;
		}

		// The end of the program: OnApplicationQuit, every object destroyed, PlayerPrefs saved.
		public static void Shutdown()
		{
			Engine.Shutdown();
		}

		internal static void RaiseScene(string sceneName)
		{
			Action raise;
			if (s_Scenes.TryGetValue(sceneName, out raise))
				raise();
			else
				Debug.LogWarning("Scene '" + sceneName + "' holds nothing here (no objects registered for it)");
		}

		internal static Object LoadResource(string path, Type type)
		{
			if (type == null)
				type = typeof(Object);
			Object asset;
			if (path != null && s_Resources.TryGetValue(path, out asset) && asset != null)
			{
				if (type.IsInstanceOfType(asset))
					return asset;
				GameObject go = asset as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(type))
					return go.GetComponent(type);
			}
			return Placeholder(type, path);
		}

		internal static List<Object> LoadAllResources(string path, Type type)
		{
			List<Object> list = new List<Object>();
			string prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, Object> pair in s_Resources)
			{
				if (pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase))
				{
					Object asset = LoadResource(pair.Key, type);
					if (asset != null && s_Resources.ContainsKey(pair.Key) && type.IsInstanceOfType(asset))
						list.Add(asset);
				}
			}
			return list;
		}

		// The art is missing: a blank asset of the asked type, the same one for the same name and type.
		internal static Object Placeholder(Type type, string name)
		{
			if (type == null)
				type = typeof(Object);
			string key = type.FullName + ":" + name;
			Object asset;
			if (s_Placeholders.TryGetValue(key, out asset))
				return asset;
			string shortName = name == null ? "" : name.Substring(name.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject))
				asset = CreatePrefab(shortName);
			else if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
					return null;
				GameObject go = CreatePrefab(shortName);
				asset = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
			}
			else if (type == typeof(TextAsset))
				asset = new TextAsset("");
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
				asset = ScriptableObject.CreateInstance(type);
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				try
				{
					asset = (Object)Activator.CreateInstance(type, true);
				}
				catch (Exception)
				{
					asset = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				}
			}
			if (asset == null)
				return null;
			if (!(asset is Component))
				asset.name = shortName;
			s_Placeholders[key] = asset;
			return asset;
		}
	}
}
