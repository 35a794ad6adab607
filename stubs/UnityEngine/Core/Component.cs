// Stand-in for the Unity engine's Component (the engine can't be had here): only what the game calls.
// A component belongs to one GameObject; its lookups and messages go to that GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.m_Transform : null; }
		}

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set
			{
				if (m_GameObject != null)
					m_GameObject.name = value;
				else
					base.name = value;
			}
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		/// <summary>
		/// These lookups and messages go straight to m_GameObject without checking whether this
		/// component was destroyed; Unity throws a MissingReferenceException when a destroyed
		/// component is used.
		/// </summary>
		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> results)
		{
			m_GameObject.GetComponents(results);
		}

		public Component[] GetComponents(Type type)
		{
			return m_GameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type t)
		{
			return m_GameObject.GetComponentInChildren(t);
		}

		public Component GetComponentInChildren(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren(t, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			m_GameObject.GetComponentsInChildren(results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			m_GameObject.GetComponentsInChildren(includeInactive, result);
		}

		public Component[] GetComponentsInChildren(Type t)
		{
			return m_GameObject.GetComponentsInChildren(t);
		}

		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren(t, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type t)
		{
			return m_GameObject.GetComponentInParent(t);
		}

		public T[] GetComponentsInParent<T>()
		{
			return m_GameObject.GetComponentsInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInParent<T>(includeInactive);
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			m_GameObject.GetComponentsInParent(includeInactive, results);
		}

		public Component[] GetComponentsInParent(Type t)
		{
			return m_GameObject.GetComponentsInParent(t);
		}

		public Component[] GetComponentsInParent(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentsInParent(t, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}
	}
}
