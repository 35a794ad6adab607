/*
 * Base for animated scene objects: caches the transform, keeps a state guarded by a priority, and
 * provides SceneLoader hooks; saving stores the concrete type name under "class".
 */
using UnityEngine;
using SimpleJSONExt;

public class ObjectsAnimationBase : MonoBehaviour 
{
	protected ObjectState m_State;
	protected Transform m_Transform;

	protected int m_Priority = -1;	// greater num -> less priority (long chain of animations)

	public virtual void ResetObject()
	{
		m_State = ObjectState.None;
		m_Priority = -1;
	}

	//for SceneLoader
	public virtual JSONClass SaveForSceneLoader()
	{
		var res = new JSONClass ();

		res ["class"] = this.GetType ().ToString ();

		return res;
	}

	public virtual void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
	{
		
	}

	protected virtual void Awake()
	{
		m_Transform = transform;
	}

	protected virtual void Start ()
	{
		
	}

	protected virtual void StateWasChanged()
	{
		
	}

	/// <summary>
	/// A priority below the stored one is ignored; otherwise it is stored even if the state is
	/// unchanged. For example, stored 2 rejects 1 and accepts 3. StateWasChanged runs only on a
	/// real change.
	/// </summary>
	public virtual void SetState(ObjectState newState, int priority)
	{
		if (m_Priority > priority)
		{
			return;
		}

		m_Priority = priority;

		if (m_State != newState)
		{
			m_State = newState;
			StateWasChanged ();
		}
	}
}
