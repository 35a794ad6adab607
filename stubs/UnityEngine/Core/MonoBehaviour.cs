// Stand-in for the Unity engine's MonoBehaviour (the engine can't be had here): only what the game calls.
// The base of the game's scripts: its lifecycle methods are found by name (see Engine), plus coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Live;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.CallByName(this, methodName, value, value != null, true) as IEnumerator;
			if (routine == null)
				return null;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, routine, null, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutines(this, null, routine, null);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, null, null, methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopAllCoroutines(this);
		}

		// Invoke

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return Engine.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.IsInvoking(this, methodName);
		}
	}
}
