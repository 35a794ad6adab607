/*
 * InitIceWall runs a coroutine that triggers the appear animation, waits the given duration,
 * triggers disappear and spawns the melt vapour prefab with the skin. It then waits 0.7 s more and
 * returns the wall to PrefabsBuffer.
 */
using System.Collections;
using UnityEngine;

public class IceWallAnimation : VisualAnimation 
{
	private Animator m_Animator;
	const float DisappearAnimationDuration = 0.7f;

	protected override void Awake ()
	{
		base.Awake ();

		m_Animator = GetComponentInChildren<Animator> ();
	}

	public void InitIceWall(float duration, string skin)
	{
		StartCoroutine (WaitToDisappear (duration, skin));
	}

	IEnumerator WaitToDisappear(float t, string skin)
	{
		m_Animator.SetTrigger (MobAnimation.Animation_Appear);

		yield return new WaitForSeconds (t);

		m_Animator.SetTrigger (MobAnimation.Animation_Disappear);

		PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.IceWallMeltVape, m_Transform, skin);
		yield return new WaitForSeconds (DisappearAnimationDuration);

		PrefabsBuffer.LetPrefabGo (gameObject);
	}
}
