// Stand-in for the Unity engine's UnityEngine.Events.UnityEvent types (the engine can't be had here):
// the listeners added from code, called in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase
	{
		public abstract void RemoveAllListeners();
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_Listeners.Remove(call);
		}

		public override void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke()
		{
			// A listener may add or remove listeners while the event runs.
			foreach (UnityAction call in m_Listeners.ToArray())
				call();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			m_Listeners.Remove(call);
		}

		public override void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_Listeners.ToArray())
				call(arg0);
		}
	}
}
