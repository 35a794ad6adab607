// Stand-in for the Unity engine's native core (the engine can't be had here): the object registry, the
// lifecycle calls (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, found by
// name whatever their access), coroutines, Invoke, Instantiate's copy, Destroy at the end of the frame, and
// the frame loop itself (RunFrame, driven by EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_DelayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> s_PendingDestroys = new List<Object>();
		static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
		static readonly List<KeyValuePair<Func<bool>, Action>> s_SceneLoads = new List<KeyValuePair<Func<bool>, Action>>();
		static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
		// per thread, so that tests running side by side don't hold back each other's Awake
		[ThreadStatic]
		static int s_DeferDepth;
		[ThreadStatic]
		static List<MonoBehaviour> t_DeferredAwake;
		// the registries may be touched from more than one thread (tests side by side): their list operations take this lock
		static readonly object s_Lock = new object();
		static int s_MainThreadId = Environment.CurrentManagedThreadId;
		[ThreadStatic]
		internal static bool s_CreatingAsset;
		internal static bool s_Trace;

		class InvokeEntry
		{
			internal MonoBehaviour m_Owner;
			internal string m_Method;
			internal float m_Due;
			internal float m_Repeat;
		}

		static List<MonoBehaviour> s_DeferredAwake
		{
			get { return t_DeferredAwake ?? (t_DeferredAwake = new List<MonoBehaviour>()); }
		}

		static void Add<T>(List<T> list, T item)
		{
			lock (s_Lock)
			{
				list.Add(item);
			}
		}

		static void Remove<T>(List<T> list, T item)
		{
			lock (s_Lock)
			{
				list.Remove(item);
			}
		}

		static T[] Snapshot<T>(List<T> list)
		{
			lock (s_Lock)
			{
				return list.ToArray();
			}
		}

		internal static bool IsMainThread
		{
			get { return Environment.CurrentManagedThreadId == s_MainThreadId; }
		}

		internal static void SetMainThread()
		{
			s_MainThreadId = Environment.CurrentManagedThreadId;
		}

		// ---- registry -------------------------------------------------------------------------------

		internal static void RegisterGameObject(GameObject go)
		{
			go.m_IsAsset = s_CreatingAsset;
			go.m_SceneHandle = s_CreatingAsset ? 0 : SceneManager.ActiveHandle;
			Add(s_GameObjects, go);
		}

		internal static bool InScene(GameObject go)
		{
			Transform t = go.m_Transform;
			if (t == null)
				return !go.m_IsAsset;
			return !t.root.m_GameObject.m_IsAsset;
		}

		// the GameObjects in the scenes (not assets, not destroyed)
		internal static List<GameObject> LiveGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Snapshot(s_GameObjects))
			{
				if (!go.m_Destroyed && InScene(go))
					list.Add(go);
			}
			return list;
		}

		internal static bool TypeNameIs(Type type, string name)
		{
			return type.Name == name || type.FullName == name;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactiveAndAssets)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Snapshot(s_GameObjects))
			{
				if (go.m_Destroyed)
					continue;
				if (!includeInactiveAndAssets && (!InScene(go) || !go.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(go))
					list.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
						list.Add(c);
				}
			}
			return list;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string rootName = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in LiveGameObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (slash < 0)
				{
					if (go.name == path && (!name.StartsWith("/") || go.m_Transform.m_Parent == null))
						return go;
				}
				else if (go.m_Transform.m_Parent == null && go.name == rootName)
				{
					Transform t = go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_GameObject.activeInHierarchy)
						return t.m_GameObject;
				}
			}
			if (slash >= 0 && !name.StartsWith("/"))
			{
				// a relative path may start below a root
				foreach (GameObject go in LiveGameObjects())
				{
					if (go.name == rootName && go.activeInHierarchy)
					{
						Transform t = go.m_Transform.Find(path.Substring(slash + 1));
						if (t != null && t.m_GameObject.activeInHierarchy)
							return t.m_GameObject;
					}
				}
			}
			return null;
		}

		internal static int RootSiblingIndex(Transform t)
		{
			int index = 0;
			int scene = t.m_GameObject.m_SceneHandle;
			foreach (GameObject go in Snapshot(s_GameObjects))
			{
				if (go.m_Transform == t)
					return index;
				if (!go.m_Destroyed && go.m_Transform != null && go.m_Transform.m_Parent == null && go.m_SceneHandle == scene)
					index++;
			}
			return index;
		}

		static void CollectSubtree(Transform t, List<Transform> list)
		{
			list.Add(t);
			foreach (Transform c in t.m_Children)
				CollectSubtree(c, list);
		}

		internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					list.Add(c);
					if (firstOnly)
						return;
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				CollectInChildren(child.m_GameObject, type, includeInactive, list, firstOnly);
				if (firstOnly && list.Count > 0)
					return;
			}
		}

		internal static void CollectInParent(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.m_GameObject.m_Components)
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						list.Add(c);
						if (firstOnly)
							return;
					}
				}
			}
		}

		// ---- components -----------------------------------------------------------------------------

		internal static void AttachTransform(GameObject go, Type transformType)
		{
			Transform t = (Transform)Activator.CreateInstance(transformType, true);
			t.m_GameObject = go;
			go.m_Transform = t;
			go.m_Components.Insert(0, t);
		}

		// A Transform subclass (RectTransform) takes the place of the plain Transform, keeping its place in the tree.
		static Transform ReplaceTransform(GameObject go, Type transformType)
		{
			Transform old = go.m_Transform;
			Transform t = (Transform)Activator.CreateInstance(transformType, true);
			t.m_GameObject = go;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
				old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
			t.m_Children.AddRange(old.m_Children);
			foreach (Transform c in t.m_Children)
				c.m_Parent = t;
			old.m_Children.Clear();
			old.m_Destroyed = true;
			go.m_Components[go.m_Components.IndexOf(old)] = t;
			go.m_Transform = t;
			return t;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go == null)
				throw new NullReferenceException("AddComponent on a destroyed GameObject");
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (go.m_Transform.GetType() == type || type.IsAssignableFrom(go.m_Transform.GetType()))
				{
					Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
					return null;
				}
				return ReplaceTransform(go, type);
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
			{
				Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because it doesn't allow multiple instances of the same type!");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (required != null && required != type && go.GetComponent(required) == null && !required.IsAbstract)
						AddComponent(go, required);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(go, c);
			return c;
		}

		// Adds a made component to the GameObject and wakes it when the GameObject is active in a scene.
		internal static void AttachComponent(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && InScene(go) && go.activeInHierarchy)
			{
				if (s_DeferDepth > 0)
					s_DeferredAwake.Add(mb);
				else
					Awaken(mb);
			}
		}

		// While deferred (a scene being raised, an object tree being copied), Awake and OnEnable wait
		// until every object of it exists, like the engine's.
		internal static void BeginDeferAwake()
		{
			s_DeferDepth++;
		}

		internal static void EndDeferAwake()
		{
			if (--s_DeferDepth > 0)
				return;
			while (s_DeferredAwake.Count > 0)
			{
				MonoBehaviour[] list = s_DeferredAwake.ToArray();
				s_DeferredAwake.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (!mb.m_Destroyed && InScene(mb.m_GameObject) && mb.m_GameObject.activeInHierarchy)
						Awaken(mb);
				}
			}
		}

		// ---- lifecycle ------------------------------------------------------------------------------

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.m_Awoken || mb.m_Destroyed)
				return;
			mb.m_Awoken = true;
			Add(s_Behaviours, mb);
			Call(mb, "Awake");
			if (!mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
				DoEnable(mb);
		}

		static void DoEnable(MonoBehaviour mb)
		{
			if (mb.m_Live)
				return;
			mb.m_Live = true;
			Call(mb, "OnEnable");
		}

		static void DoDisable(MonoBehaviour mb)
		{
			if (!mb.m_Live)
				return;
			mb.m_Live = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || !InScene(mb.m_GameObject) || !mb.m_GameObject.activeInHierarchy)
				return;
			if (!mb.m_Awoken)
				return;
			if (mb.m_Enabled)
				DoEnable(mb);
			else
				DoDisable(mb);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_ActiveSelf == value)
				return;
			bool was = go.activeInHierarchy;
			go.m_ActiveSelf = value;
			bool now = go.activeInHierarchy;
			if (was != now && InScene(go))
				ActivationChanged(go, now);
		}

		static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || go.activeInHierarchy != active)
					continue;
				if (active)
				{
					if (!mb.m_Awoken)
					{
						if (s_DeferDepth > 0)
							s_DeferredAwake.Add(mb);
						else
							Awaken(mb);
					}
					else if (mb.m_Enabled)
						DoEnable(mb);
				}
				else
				{
					DoDisable(mb);
					StopAllCoroutines(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.m_Destroyed)
					ActivationChanged(child.m_GameObject, active);
			}
		}

		internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
		{
			if (parent == t.m_Parent)
				return;
			if (parent != null && parent.IsChildOf(t))
			{
				Debug.LogError("Can't set the parent of " + t.name + " to its own child");
				return;
			}
			GameObject go = t.m_GameObject;
			Vector3 pos = t.position, scale = t.lossyScale;
			Quaternion rot = t.rotation;
			bool wasLive = InScene(go) && go.activeInHierarchy;
			GameObject oldRoot = t.root.m_GameObject;
			if (t.m_Parent != null)
				t.m_Parent.m_Children.Remove(t);
			else
			{
				// a root leaves its place among the roots; keep the order of the others
				Remove(s_GameObjects, go);
				Add(s_GameObjects, go);
			}
			t.m_Parent = parent;
			if (parent != null)
				parent.m_Children.Add(t);
			else
			{
				go.m_SceneHandle = oldRoot.m_SceneHandle;
				go.m_IsAsset = oldRoot.m_IsAsset;
			}
			if (worldPositionStays)
			{
				t.position = pos;
				t.rotation = rot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				t.m_LocalScale = new Vector3(ps.x == 0f ? scale.x : scale.x / ps.x, ps.y == 0f ? scale.y : scale.y / ps.y, ps.z == 0f ? scale.z : scale.z / ps.z);
			}
			bool nowLive = InScene(go) && go.activeInHierarchy;
			if (wasLive != nowLive)
				ActivationChanged(go, nowLive);
		}

		static string MethodKey(Type type, string name, int parameters)
		{
			return type.AssemblyQualifiedName + "|" + name + "|" + parameters;
		}

		// The most derived instance method of that name (any access) with that many parameters, below the engine's own classes.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			string key = MethodKey(type, name, parameters);
			MethodInfo found;
			lock (s_MethodCache)
			{
				if (s_MethodCache.TryGetValue(key, out found))
					return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			lock (s_MethodCache)
			{
				s_MethodCache[key] = found;
			}
			return found;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// A lifecycle message; Start may be a coroutine.
		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null)
				return;
			if (s_Trace && (name == "Awake" || name == "Start" || name == "OnDestroy"))
				Trace(name + " " + mb.GetType().FullName + " on '" + mb.m_GameObject.name + "'");
			IEnumerator routine = Invoke(m, mb, null) as IEnumerator;
			if (routine != null && !mb.m_Destroyed)
				StartCoroutine(mb, routine, name);
		}

		internal static bool HasMethod(MonoBehaviour mb, string name)
		{
			return FindMethod(mb.GetType(), name, 0) != null;
		}

		internal static object CallByName(MonoBehaviour mb, string name, object value, bool hasValue, bool logMissing)
		{
			MethodInfo m = hasValue ? FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0) : FindMethod(mb.GetType(), name, 0);
			if (m == null)
			{
				if (logMissing)
					Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			return Invoke(m, mb, m.GetParameters().Length == 1 ? new object[] { value } : null);
		}

		internal static bool SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				MethodInfo m = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
				if (m == null)
					continue;
				received = true;
				Invoke(m, mb, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
			return received;
		}

		// ---- destroying -----------------------------------------------------------------------------

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			if (t > 0f)
				Add(s_DelayedDestroys, new KeyValuePair<Object, float>(obj, Time.time + t));
			else
			{
				lock (s_Lock)
				{
					if (!s_PendingDestroys.Contains(obj))
						s_PendingDestroys.Add(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not allowed; destroy its GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			if (obj is ScriptableObject)
			{
				CallMessage(obj, "OnDisable");
				CallMessage(obj, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		// A message without arguments to an object that is not a MonoBehaviour (a ScriptableObject).
		internal static void CallMessage(Object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m != null)
				Invoke(m, target, null);
		}

		static readonly HashSet<Object> s_Destroying = new HashSet<Object>(ReferenceEqualityComparer.Instance);

		static void DestroyGameObject(GameObject go)
		{
			// a second destroy from its own OnDisable/OnDestroy is a no-op
			if (!s_Destroying.Add(go))
				return;
			try
			{
				DestroyTree(go);
			}
			finally
			{
				s_Destroying.Remove(go);
			}
		}

		static void DestroyTree(GameObject go)
		{
			List<Transform> tree = new List<Transform>();
			CollectSubtree(go.m_Transform, tree);
			if (InScene(go))
			{
				foreach (Transform t in tree)
				{
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed)
							DoDisable(mb);
					}
				}
				foreach (Transform t in tree)
				{
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed && mb.m_Awoken)
							Call(mb, "OnDestroy");
					}
				}
			}
			if (go.m_Transform.m_Parent != null)
				go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			foreach (Transform t in tree)
			{
				GameObject g = t.m_GameObject;
				foreach (Component c in g.m_Components)
					Forget(c);
				g.m_Destroyed = true;
				Remove(s_GameObjects, g);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (s_Destroying.Contains(c))
				return;
			s_Destroying.Add(c);
			try
			{
				DestroyOneComponent(c);
			}
			finally
			{
				s_Destroying.Remove(c);
			}
		}

		static void DestroyOneComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.m_GameObject != null && InScene(c.m_GameObject))
			{
				DoDisable(mb);
				if (mb.m_Awoken)
					Call(mb, "OnDestroy");
			}
			if (c.m_GameObject != null)
				c.m_GameObject.m_Components.Remove(c);
			Forget(c);
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.m_Live = false;
				Remove(s_Behaviours, mb);
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
			}
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).m_GameObject;
			if (go == null)
				return;
			if (go.m_Transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			if (!go.m_IsAsset)
				go.m_SceneHandle = SceneManager.c_DontDestroyOnLoadHandle;
		}

		// ---- Instantiate ----------------------------------------------------------------------------

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			if (srcRoot == null && original is Component)
				srcRoot = ((Component)original).m_GameObject;
			if (srcRoot == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			BeginDeferAwake();
			try
			{
				clone = CopyTree(srcRoot.m_Transform, null, map).m_GameObject;
				clone.name = srcRoot.name + "(Clone)";
				clone.m_SceneHandle = SceneManager.ActiveHandle;
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				{
					Component src = pair.Key as Component;
					if (src != null)
						CopyFields(src, (Component)pair.Value, map);
				}
				// the copy starts inactive in its own tree until placed, so that nothing wakes early
				Transform t = clone.m_Transform;
				if (parent != null)
					SetParent(t, parent, worldPositionStays && !position.HasValue);
				if (position.HasValue)
					t.position = position.Value;
				if (rotation.HasValue)
					t.rotation = rotation.Value;
			}
			finally
			{
				EndDeferAwake();
			}
			if (original is GameObject)
				return clone;
			object mapped;
			return map.TryGetValue(original, out mapped) ? (Object)mapped : clone;
		}

		static Transform CopyTree(Transform src, Transform parent, Dictionary<object, object> map)
		{
			GameObject srcGo = src.m_GameObject;
			GameObject go = new GameObject(srcGo.name, src.GetType());
			go.m_ActiveSelf = srcGo.m_ActiveSelf;
			go.layer = srcGo.layer;
			go.tag = srcGo.tag;
			Transform t = go.m_Transform;
			t.m_LocalPosition = src.m_LocalPosition;
			t.m_LocalRotation = src.m_LocalRotation;
			t.m_LocalScale = src.m_LocalScale;
			if (parent != null)
			{
				Remove(s_GameObjects, go);
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				Add(s_GameObjects, go);
			}
			map[srcGo] = go;
			map[src] = t;
			// the components first (made, not yet woken), then the children
			List<KeyValuePair<Component, Component>> made = new List<KeyValuePair<Component, Component>>();
			foreach (Component c in srcGo.m_Components)
			{
				if (c == src || c.m_Destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				map[c] = copy;
				made.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (KeyValuePair<Component, Component> pair in made)
				AttachComponent(go, pair.Value);
			foreach (Transform child in src.m_Children)
				CopyTree(child, t, map);
			return t;
		}

		static readonly object s_Skip = new object();

		// Copies what the engine would: every field of its own (stand-in) classes, and of the game's
		// classes the serialized ones (public or [SerializeField], not [NonSerialized]); references to
		// objects inside the copied tree point to their copies.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			if (src is Behaviour)
				((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
			CopyObjectFields(src, dst, map, 0);
		}

		static void CopyObjectFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject))
					continue;
				bool all = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !all)
						continue;
					if (!all && (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))))
						continue;
					object value = CopyValue(f.GetValue(src), map, all, depth);
					if (value != s_Skip)
						f.SetValue(dst, value);
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool all, int depth)
		{
			// A null field stays null in the copy, a null array or List<T> included; Unity's
			// serializer gives the clone an empty array or list instead, and a new instance for a
			// null [Serializable] class field.
			if (value == null)
				return null;
			Object uo = value as Object;
			if (!ReferenceEquals(uo, null))
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
				return value;
			if (value is Delegate || depth > 7)
				return s_Skip;
			if (type.IsArray)
			{
				Array array = (Array)value;
				// An array of rank above 1 is cloned shallowly here; Unity does not serialize
				// multidimensional arrays, so its clone keeps the field's initial value.
				if (array.Rank != 1)
					return array.Clone();
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object v = CopyValue(array.GetValue(i), map, all, depth + 1);
					copy.SetValue(v == s_Skip ? null : v, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					object v = CopyValue(item, map, all, depth + 1);
					if (v != s_Skip)
						copy.Add(v);
				}
				return copy;
			}
			if (!all && !type.IsDefined(typeof(SerializableAttribute), false))
				return s_Skip;
			// A dictionary on a game class reaches this copy because Dictionary<,> carries
			// [Serializable]; Unity does not serialize dictionaries, so its clone keeps the
			// field's initial value instead.
			if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				IDictionary copy;
				try
				{
					copy = (IDictionary)Activator.CreateInstance(type, true);
				}
				catch (MissingMethodException)
				{
					return value;
				}
				foreach (DictionaryEntry e in dict)
				{
					object v = CopyValue(e.Value, map, all, depth + 1);
					copy[e.Key] = v == s_Skip ? null : v;
				}
				return copy;
			}
			// A game-class field of another [Serializable] collection, such as a HashSet, ends up
			// sharing the original's object here; Unity does not serialize such fields, so its
			// clone keeps the field's initial value.
			if (value is IEnumerable || type.Namespace != null && type.Namespace.StartsWith("System"))
				return value;
			object dst;
			try
			{
				dst = Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				dst = RuntimeHelpers.GetUninitializedObject(type);
			}
			CopyObjectFields(value, dst, map, depth + 1);
			return dst;
		}

		// ---- coroutines -----------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.m_GameObject != null ? owner.m_GameObject.name : "") + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			co.m_Stack.Push(routine);
			co.m_StartFrame = Time.frameCount;
			Add(s_Coroutines, co);
			if (s_Trace)
				Trace("coroutine " + CoroutineName(co) + " started");
			Step(co);
			return co;
		}

		static void Trace(string text)
		{
			Console.WriteLine("[" + Time.frameCount + "] engine: " + text);
		}

		static string CoroutineName(Coroutine co)
		{
			string name = co.m_Routine.GetType().Name;
			int lt = name.IndexOf('<'), gt = name.IndexOf('>');
			if (lt >= 0 && gt > lt)
				name = name.Substring(lt + 1, gt - lt - 1);
			return co.m_Owner.GetType().FullName + "." + name;
		}

		static void Finish(Coroutine co)
		{
			if (s_Trace && !co.m_Done)
				Trace("coroutine " + CoroutineName(co) + " ended (started in frame " + co.m_StartFrame + ")");
			co.m_Done = true;
			co.m_Stack.Clear();
			Remove(s_Coroutines, co);
		}

		// Runs the coroutine to its next wait.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Owner.m_Destroyed)
				{
					Finish(co);
					return;
				}
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done)
					return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
					{
						Finish(co);
						// a coroutine that waits on this one goes on at once
						foreach (Coroutine waiter in Snapshot(s_Coroutines))
						{
							if (waiter.m_Wait == co && !waiter.m_Done)
								Step(waiter);
						}
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = current;
				co.m_StepFrame = Time.frameCount;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
					co.m_ResumeTime = Time.time + seconds.m_Seconds;
				return;
			}
		}

		enum Phase
		{
			Update,
			Fixed,
			EndOfFrame
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object wait = co.m_Wait;
			if (wait is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame;
			if (wait is WaitForFixedUpdate)
				return phase == Phase.Fixed && co.m_StepFrame < Time.frameCount;
			if (phase != Phase.Update || co.m_StepFrame >= Time.frameCount)
				return false;
			if (wait is WaitForSeconds)
				return Time.time >= co.m_ResumeTime;
			Coroutine other = wait as Coroutine;
			if (other != null)
				return other.m_Done;
			AsyncOperation op = wait as AsyncOperation;
			if (op != null)
				return op.isDone;
			return true;
		}

		static void ResumeCoroutines(Phase phase)
		{
			foreach (Coroutine co in Snapshot(s_Coroutines))
			{
				if (!co.m_Done && Ready(co, phase))
					Step(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (Coroutine co in Snapshot(s_Coroutines))
			{
				if (co.m_Owner != owner)
					continue;
				if ((routine != null && co.m_Routine == routine) || (coroutine != null && co == coroutine) || (methodName != null && co.m_MethodName == methodName))
					Finish(co);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in Snapshot(s_Coroutines))
			{
				if (co.m_Owner == owner)
					Finish(co);
			}
		}

		// ---- Invoke ---------------------------------------------------------------------------------

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			if (FindMethod(owner.GetType(), methodName, 0) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			InvokeEntry e = new InvokeEntry();
			e.m_Owner = owner;
			e.m_Method = methodName;
			e.m_Due = Time.time + Mathf.Max(0f, time);
			e.m_Repeat = repeatRate;
			Add(s_Invokes, e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			lock (s_Lock)
			{
				s_Invokes.RemoveAll(e => e.m_Owner == owner && (methodName == null || e.m_Method == methodName));
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			lock (s_Lock)
			{
				return s_Invokes.Exists(e => e.m_Owner == owner && (methodName == null || e.m_Method == methodName));
			}
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in Snapshot(s_Invokes))
			{
				lock (s_Lock)
				{
					if (!s_Invokes.Contains(e))
						continue;
				}
				if (e.m_Owner.m_Destroyed)
				{
					Remove(s_Invokes, e);
					continue;
				}
				if (Time.time < e.m_Due)
					continue;
				if (e.m_Repeat > 0f)
					e.m_Due += e.m_Repeat;
				else
					Remove(s_Invokes, e);
				CallByName(e.m_Owner, e.m_Method, null, false, false);
			}
		}

		// ---- operations and scene loads -------------------------------------------------------------

		// An operation the Engine polls each frame until its check says done.
		internal static void Track(AsyncOperation op, Func<bool> isDone)
		{
			op.m_Poll = isDone;
			lock (s_Operations)
			{
				s_Operations.Add(op);
			}
		}

		internal static void CompleteNextFrame(AsyncOperation op)
		{
			int frame = Time.frameCount;
			Track(op, () => Time.frameCount > frame);
		}

		static void PollOperations()
		{
			AsyncOperation[] ops;
			lock (s_Operations)
			{
				ops = s_Operations.ToArray();
			}
			foreach (AsyncOperation op in ops)
			{
				bool done;
				try
				{
					done = op.Poll();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
				}
				if (done)
				{
					lock (s_Operations)
					{
						s_Operations.Remove(op);
					}
				}
			}
		}

		internal static void QueueSceneLoad(Func<bool> allowed, Action load)
		{
			s_SceneLoads.Add(new KeyValuePair<Func<bool>, Action>(allowed, load));
		}

		internal static void RunSceneLoads()
		{
			// in order; a load waiting for allowSceneActivation holds back the ones after it, like the engine's
			while (s_SceneLoads.Count > 0 && s_SceneLoads[0].Key())
			{
				Action load = s_SceneLoads[0].Value;
				s_SceneLoads.RemoveAt(0);
				try
				{
					load();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// ---- the frame ------------------------------------------------------------------------------

		static MonoBehaviour[] Running()
		{
			return Snapshot(s_Behaviours);
		}

		static void RunStarts()
		{
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Running())
				{
					if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
					{
						mb.m_Started = true;
						any = true;
						Call(mb, "Start");
					}
				}
				if (!any)
					return;
			}
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.m_Live && mb.m_Started && !mb.m_Destroyed)
					Call(mb, name);
			}
		}

		internal static void BroadcastToAll(string name, object value, bool hasValue)
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.m_Destroyed)
					continue;
				MethodInfo m = hasValue ? FindMethod(mb.GetType(), name, 1) : FindMethod(mb.GetType(), name, 0);
				if (m != null)
					Invoke(m, mb, hasValue ? new object[] { value } : null);
			}
		}

		static float s_LastFrameTime = -1f;

		internal static void RunFrame()
		{
			float now = Time.realtimeSinceStartup;
			float unscaled = s_LastFrameTime < 0f ? 0.02f : Mathf.Min(now - s_LastFrameTime, Time.maximumDeltaTime);
			s_LastFrameTime = now;
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = unscaled;
			Time.s_UnscaledTime += unscaled;
			Time.s_DeltaTime = unscaled * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;

			RunSceneLoads();
			PollOperations();
			RunStarts();

			// At most 10 fixed steps run per frame. When more were due, s_FixedTime jumps to
			// s_Time and the rest are dropped: with fixedDeltaTime at 0.02 and a 0.3 s frame, 15
			// steps are due, 10 run and 5 are lost. Unity runs every due step; only
			// maximumDeltaTime bounds how far it catches up.
			int steps = 0;
			while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time && steps++ < 10)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixedStep = true;
				try
				{
					CallAll("FixedUpdate");
					ResumeCoroutines(Phase.Fixed);
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}
			if (steps > 10)
				Time.s_FixedTime = Time.s_Time;

			CallAll("Update");
			RunInvokes();
			ResumeCoroutines(Phase.Update);
			CallAll("LateUpdate");

			foreach (KeyValuePair<Object, float> d in Snapshot(s_DelayedDestroys))
			{
				if (Time.time >= d.Value)
				{
					Remove(s_DelayedDestroys, d);
					Destroy(d.Key, 0f);
				}
			}
			ResumeCoroutines(Phase.EndOfFrame);
			DestroyPending();
			// This frame loop calls PlayerPrefs.SaveIfChanged at the end of every frame. Unity's
			// frame loop writes no preferences; it saves them on quit or when PlayerPrefs.Save is
			// called.
			PlayerPrefs.SaveIfChanged();
		}

		static void DestroyPending()
		{
			while (true)
			{
				Object[] list;
				lock (s_Lock)
				{
					if (s_PendingDestroys.Count == 0)
						return;
					list = s_PendingDestroys.ToArray();
					s_PendingDestroys.Clear();
				}
				foreach (Object o in list)
					DestroyNow(o);
			}
		}

		// On quit: OnApplicationQuit to every script, then every object is destroyed; a scene load still waiting is dropped.
		internal static void Shutdown()
		{
			BroadcastToAll("OnApplicationQuit", null, false);
			s_SceneLoads.Clear();
			foreach (GameObject go in Snapshot(s_GameObjects))
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					DestroyNow(go);
			}
			PlayerPrefs.Save();
		}
	}
}
