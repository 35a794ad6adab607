// Stand-in for the Unity engine's SceneManager and Scene (the engine can't be had here). Scenes are not
// written here: a load raises the objects the host registered for that scene name (EngineHost.RegisterScene),
// or none; a single load first destroys every object that is not DontDestroyOnLoad. Loads take effect
// on the next frame, like the engine's.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene : IEquatable<Scene>
	{
		readonly int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		internal int handle
		{
			get { return m_Handle; }
		}

		internal SceneData Data
		{
			get { return SceneManager.GetData(m_Handle); }
		}

		public string name
		{
			get { return Data != null ? Data.m_Name : null; }
		}

		public int buildIndex
		{
			get { return Data != null ? Data.m_BuildIndex : -1; }
		}

		public bool isLoaded
		{
			get { return Data != null && Data.m_Loaded; }
		}

		public bool IsValid()
		{
			return Data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (go.transform.parent == null && go.m_SceneHandle == m_Handle)
					roots.Add(go);
			}
			return roots.ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
		public override int GetHashCode() { return m_Handle; }
	}

	internal class SceneData
	{
		internal int m_Handle;
		internal string m_Name;
		internal int m_BuildIndex;
		internal bool m_Loaded;
	}

	public static class SceneManager
	{
		internal const int c_DontDestroyOnLoadHandle = -1;

		static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
		static readonly List<SceneData> s_LoadedOrder = new List<SceneData>();
		static int s_LastHandle;
		static int s_ActiveHandle;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		static readonly SceneData s_DontDestroyOnLoad = new SceneData { m_Handle = c_DontDestroyOnLoadHandle, m_Name = "DontDestroyOnLoad", m_BuildIndex = -1, m_Loaded = true };

		internal static SceneData GetData(int handle)
		{
			if (handle == c_DontDestroyOnLoadHandle)
				return s_DontDestroyOnLoad;
			SceneData data;
			return s_Scenes.TryGetValue(handle, out data) ? data : null;
		}

		// The scene new objects go to: the active one (made on first use, before the host loads any).
		internal static int ActiveHandle
		{
			get
			{
				if (s_ActiveHandle == 0)
					s_ActiveHandle = NewScene("Untitled", -1).m_Handle;
				return s_ActiveHandle;
			}
		}

		static SceneData NewScene(string name, int buildIndex)
		{
			SceneData data = new SceneData();
			data.m_Handle = ++s_LastHandle;
			data.m_Name = name;
			data.m_BuildIndex = buildIndex;
			data.m_Loaded = true;
			s_Scenes[data.m_Handle] = data;
			s_LoadedOrder.Add(data);
			return data;
		}

		public static Scene GetActiveScene()
		{
			return new Scene(ActiveHandle);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueSceneLoad(() => op.allowSceneActivation, () =>
			{
				Load(sceneName, mode);
				op.SetDone();
			});
			// Progress reads 0.9 at once, whereas in Unity it climbs from 0 as the load advances
			// and stops at 0.9 while allowSceneActivation is false.
			op.progress = 0.9f;
			return op;
		}

		static void Unload(SceneData data)
		{
			foreach (GameObject go in new Scene(data.m_Handle).GetRootGameObjects())
				Engine.DestroyNow(go);
			data.m_Loaded = false;
			s_LoadedOrder.Remove(data);
			s_Scenes.Remove(data.m_Handle);
			if (s_ActiveHandle == data.m_Handle)
				s_ActiveHandle = s_LoadedOrder.Count > 0 ? s_LoadedOrder[0].m_Handle : 0;
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in s_LoadedOrder.ToArray())
					Unload(old);
			}
			// A name missing from EngineHost.SceneNames still makes a scene here, with build index
			// -1, and a single load still unloads every scene first. Unity instead logs an error
			// for a scene not in the build settings and loads nothing.
			SceneData data = NewScene(sceneName, EngineHost.SceneNames.IndexOf(sceneName));
			int previous = s_ActiveHandle;
			s_ActiveHandle = data.m_Handle;
			if (mode == LoadSceneMode.Single)
				Time.s_LevelLoadTime = Time.s_Time;
			Engine.BeginDeferAwake();
			try
			{
				EngineHost.RaiseScene(sceneName);
			}
			finally
			{
				// objects raised by the scene belong to it, even though an additive load leaves the active scene as it was
				if (mode == LoadSceneMode.Additive)
					s_ActiveHandle = previous != 0 ? previous : data.m_Handle;
				Engine.EndDeferAwake();
			}
			if (sceneLoaded != null)
				sceneLoaded(new Scene(data.m_Handle), mode);
		}
	}
}
