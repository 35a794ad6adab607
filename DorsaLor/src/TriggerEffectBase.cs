using UnityEngine;
using SimpleJSONExt;

/// <summary>
/// Scene effect that a trigger (TriggerConditionBase) switches. SceneLoader adds it from the
/// scene's "t_eff" list. Like ObjectsAnimationBase, a lower priority than the current one is
/// ignored; a new state is passed on as a command to the scripted object it sits on.
/// </summary>
public class TriggerEffectBase : MonoBehaviour
{
	protected ObjectState m_State;

	protected int m_Priority = -1;

	public virtual void ResetObject()
	{
		m_State = ObjectState.None;
		m_Priority = -1;
	}

	//for SceneLoader
	public virtual JSONClass SaveForSceneLoader()
	{
		var res = new JSONClass();

		res["class"] = GetType().ToString();

		return res;
	}

	public virtual void LoadFromSceneLoader(JSONNode json, SceneLoader loader)
	{
	}

	/// <summary>
	/// target is the object that made the trigger fire, or null. loadedFromServer marks a state
	/// restored from the server rather than a new change.
	/// </summary>
	public virtual void SetState(BaseObject target, ObjectState newState, int priority, bool loadedFromServer)
	{
		if (m_Priority > priority)
		{
			return;
		}

		m_Priority = priority;

		if (m_State != newState)
		{
			m_State = newState;
			StateWasChanged(target, loadedFromServer);
		}
	}

	protected virtual void StateWasChanged(BaseObject target, bool loadedFromServer)
	{
		ScriptedBoss boss = GetComponent<ScriptedBoss>();
		if (boss != null)
		{
			boss.ApplyCommand(target, m_State);
		}
	}
}
