// Stand-in for the Unity engine's Object (the engine can't be had here): only what the game calls.
// The base of every engine object: its name, its id, its life (== null once destroyed), copying and destroying.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_LastInstanceID;

		int m_InstanceID = Interlocked.Increment(ref s_LastInstanceID);
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		// A shallow copy with its own id, for Instantiate of an object that is not a GameObject or component.
		internal Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = Interlocked.Increment(ref s_LastInstanceID);
			copy.m_Destroyed = false;
			return copy;
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return IsNull(this);
			return ReferenceEquals(this, other);
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		// Copying

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Engine.Instantiate(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Engine.Instantiate(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Instantiate(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Engine.Instantiate(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Engine.Instantiate(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Engine.Instantiate(original, parent, true, position, rotation);
		}

		// Destroying

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// This stub ignores allowDestroyingAssets, so both DestroyImmediate overloads destroy the
		/// same way; Unity refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Engine.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Engine.Destroy(obj, 0f);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Engine.DontDestroyOnLoad(target);
		}

		// Finding

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type, false))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, false).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = Engine.FindObjects(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = (T)found[i];
			return result;
		}
	}

}
