/*
 * Delays showing an effect's first child, and on request fires a "Disappear" trigger on its active
 * animators, then returns the object to PrefabsBuffer after m_DestroyTime seconds. Disabling hides
 * the child again, so each reuse starts hidden and shows it m_ShowDelay seconds after being
 * enabled.
 */
using UnityEngine;
using System.Collections;

public class AutoRemovableAnimation : MonoBehaviour {

	
	private Animator[] m_Animator;
	private GameObject m_Child;
	private static int Disappear_Trigger = Animator.StringToHash("Disappear");

	public float m_DestroyTime = 5f;
	public float m_ShowDelay = 3f;

	public void Awake() {
		m_Animator = GetComponentsInChildren<Animator>();
		// Requires at least one child.
		m_Child = transform.GetChild(0).gameObject;
		m_Child.SetActive(false);
	}

	void OnEnable() {
		StartCoroutine(ActivateAnimationWithDelay());
	}

	IEnumerator ActivateAnimationWithDelay() {
		yield return new WaitForSeconds(m_ShowDelay);
		m_Child.SetActive(true);
	}

	public void RemoveWithAnimation() {
		for( int i = 0; i < m_Animator.Length; i ++ ) {
			if(m_Animator[i].gameObject.activeInHierarchy)
				m_Animator[i].SetTrigger(Disappear_Trigger);
		}
		StartCoroutine(DestroyObject());
	}

	IEnumerator DestroyObject() {
		yield return new WaitForSeconds(m_DestroyTime);
		PrefabsBuffer.LetPrefabGo(gameObject);
	}

	void OnDisable() {
		m_Child.SetActive(false);
	}
}
