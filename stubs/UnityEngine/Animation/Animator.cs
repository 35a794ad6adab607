// Stand-in for Unity's Mecanim animator (UnityEngine.Animator, AnimatorStateInfo,
// AnimatorControllerParameter, RuntimeAnimatorController, AnimatorCullingMode): nothing is animated.
// The animator keeps the parameters set on it (by name or hash) and reads them back; its controller has
// no states, so it is never in a transition and its state info is empty.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate,
		CullUpdateTransforms,
		CullCompletely
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public int nameHash { get; internal set; }
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public struct AnimatorStateInfo
	{
		public float length { get { return 0f; } }
		public float normalizedTime { get { return 0f; } }
	}

	public class Animator : Behaviour
	{
		private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

		private readonly Dictionary<int, AnimatorControllerParameter> m_Parameters = new Dictionary<int, AnimatorControllerParameter>();
		private readonly Dictionary<int, float> m_Values = new Dictionary<int, float>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public float speed { get; set; } = 1f;

		public bool isInitialized
		{
			get { return true; }
		}

		// A stable hash of the name (FNV-1a); the names are remembered so parameters can report them.
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name)
			{
				hash ^= c;
				hash *= 16777619;
			}
			lock (s_Names)
			{
				s_Names[(int)hash] = name;
			}
			return (int)hash;
		}

		// The parameters set on this animator so far, with the controller's defaults (0 / false).
		public AnimatorControllerParameter[] parameters
		{
			get { return new List<AnimatorControllerParameter>(m_Parameters.Values).ToArray(); }
		}

		public int parameterCount
		{
			get { return m_Parameters.Count; }
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 0f); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return Get(id) != 0f; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return Get(id); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return (int)Get(id); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public void Rebind()
		{
		}

		// The controller has no states to play.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
		}

		public void Update(float deltaTime)
		{
		}

		private void Set(int id, AnimatorControllerParameterType type, float value)
		{
			if (!m_Parameters.ContainsKey(id))
			{
				string name;
				lock (s_Names)
				{
					s_Names.TryGetValue(id, out name);
				}
				m_Parameters[id] = new AnimatorControllerParameter { name = name, nameHash = id, type = type };
			}
			m_Values[id] = value;
		}

		private float Get(int id)
		{
			float value;
			return m_Values.TryGetValue(id, out value) ? value : 0f;
		}
	}

	// Stand-in for Unity's legacy Animation component: plays nothing.
	public class Animation : Behaviour
	{
		public bool Play()
		{
			return false;
		}
	}
}
