// Stand-in for the Unity engine's GameObject (the engine can't be had here): only what the game calls.
// A GameObject holds its components (the first is its Transform), its active flag, layer, tag and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal int m_SceneHandle;
		int m_Layer;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.RegisterGameObject(this);
			Type transformType = typeof(Transform);
			if (components != null)
			{
				foreach (Type t in components)
				{
					if (t != null && typeof(Transform).IsAssignableFrom(t))
						transformType = t;
				}
			}
			Engine.AttachTransform(this, transformType);
			if (components != null)
			{
				Engine.BeginDeferAwake();
				try
				{
					foreach (Type t in components)
					{
						if (t != null && !typeof(Transform).IsAssignableFrom(t))
							AddComponent(t);
					}
				}
				finally
				{
					Engine.EndDeferAwake();
				}
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				}
				return !m_Destroyed;
			}
		}

		[Obsolete]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		public int layer
		{
			get { return m_Layer; }
			// Any layer value is stored in this stub, unlike Unity, which accepts only layers 0 to
			// 31 and reports an error for any other value.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any tag string is accepted in this stub, and null or empty becomes "Untagged"; Unity
			// instead throws when the tag is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public Scene scene
		{
			get { return new Scene(transform.root.gameObject.m_SceneHandle); }
		}

		public bool CompareTag(string tag)
		{
			// This stub does a plain string comparison, so an undefined tag simply gives false;
			// Unity also reports an error for a tag that is not defined.
			return m_Tag == tag;
		}

		// Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && Engine.TypeNameIs(c.GetType(), type))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T)
					results.Add((T)(object)c);
			}
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInChildren(this, type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInChildren(this, typeof(T), includeInactive, list, false);
			results.Clear();
			foreach (Component c in list)
				results.Add((T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInChildren(this, type, includeInactive, list, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInParent(this, type, false, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInParent(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInParent(this, typeof(T), includeInactive, list, false);
			results.Clear();
			foreach (Component c in list)
				results.Add((T)(object)c);
		}

		public Component[] GetComponentsInParent(Type type)
		{
			return GetComponentsInParent(type, false);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInParent(this, type, includeInactive, list, false);
			return list.ToArray();
		}

		// Messages

		public void SendMessage(string methodName)
		{
			Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, value, true, options);
		}

		// Finding

		public static GameObject Find(string name)
		{
			return Engine.FindGameObject(name);
		}

		// A primitive is a plain object with the primitive's name; its mesh and collider belong to the rendering and physics stand-ins.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			return new GameObject(type.ToString());
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
