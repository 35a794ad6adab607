using System.Collections;
using UnityEngine;

/// <summary>
/// On a hero's helper object (MobAnimation): plays the object's own disappearance before it goes
/// back to the prefab buffer.
/// </summary>
public class AnimatorHelper : MonoBehaviour
{
	private Animator m_Animator;

	private void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	/// <summary>
	/// obj is the helper's root, which is released when the disappear state has played once.
	/// Without an animator it is released at once.
	/// </summary>
	public void Disappear(GameObject obj)
	{
		if (m_Animator == null || !gameObject.activeInHierarchy)
		{
			PrefabsBuffer.LetPrefabGo(obj, null, false);
			return;
		}
		m_Animator.SetTrigger(MobAnimation.Animation_Disappear);
		StartCoroutine(ReleaseAfterDisappear(obj));
	}

	private IEnumerator ReleaseAfterDisappear(GameObject obj)
	{
		// The trigger is taken on the next animator update; then the disappear state is current.
		yield return PrefabManager.Coroutine_WaitForFixedUpdate;
		yield return new WaitForSeconds(m_Animator.GetCurrentAnimatorStateInfo(0).length);
		PrefabsBuffer.LetPrefabGo(obj, null, false);
	}
}
