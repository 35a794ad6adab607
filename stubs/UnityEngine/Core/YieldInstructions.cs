// Stand-in for the Unity engine's coroutine yield types (the engine can't be had here):
// Coroutine, WaitForSeconds(Realtime), WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile,
// CustomYieldInstruction and AsyncOperation. The Engine's scheduler reads them.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeTime;
		internal int m_StepFrame;
		internal int m_StartFrame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntilTime = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntilTime < 0f)
					m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
				if (!wait)
					m_WaitUntilTime = -1f;
				return wait;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	// An operation that finishes on a later frame. The stand-ins that start one either mark it done
	// themselves (SetDone) or give it a check the Engine polls each frame; completed is raised on the main thread.
	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> m_Poll;
		internal Action m_OnDone;
		bool m_IsDone;
		float m_Progress;
		Action<AsyncOperation> m_Completed;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_IsDone ? 1f : m_Progress; }
			internal set { m_Progress = value; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone)
					value(this);
				else
					m_Completed += value;
			}
			remove { m_Completed -= value; }
		}

		internal void SetDone()
		{
			if (m_IsDone)
				return;
			m_IsDone = true;
			if (m_OnDone != null)
				m_OnDone();
			Action<AsyncOperation> c = m_Completed;
			m_Completed = null;
			if (c != null)
				c(this);
		}

		// true when done after this poll
		internal bool Poll()
		{
			if (!m_IsDone && m_Poll != null && m_Poll())
				SetDone();
			return m_IsDone;
		}

		internal static AsyncOperation Done()
		{
			AsyncOperation op = new AsyncOperation();
			op.SetDone();
			return op;
		}
	}
}
