/*
 * Shows a chest's scrolls in an animated fly-out. CreateScrollsFlyOut takes an instance from
 * PrefabManager and pins the scrolls to its anchor points. Appear then starts the animation and
 * shows the scrolls, and OnEndFlyOut returns the same list to the chest through OnScrollsReady.
 * Setup has to run before Appear or OnEndFlyOut, because both read the stored list and the stored
 * chest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollsFlyOut : MonoBehaviour {
	public Animator m_Animator;
	public Transform[] m_ScrollsPoints;
	public Vector3 m_ScrollScale = new Vector3 (0.9f, 0.9f, 0.9f);
	
	private List<ChestScroll> m_Scrolls;
	private ScrollsChest m_ScrollsChest;

	// Use this for initialization
	void Start () {
	
	}

	public static ScrollsFlyOut CreateScrollsFlyOut(List<ChestScroll> scrolls, ScrollsChest scrollsChest){
		GameObject prefab = PrefabManager.GetInstantiatedScrollsFlyOut();
		if (prefab == null)
						return null;
		ScrollsFlyOut flyOut = prefab.GetComponent<ScrollsFlyOut>();
		if (flyOut == null)
						return null;

		flyOut.SetupScrollsFlyOut(scrolls, scrollsChest);
		return flyOut;
	}

	private void SetupScrollsFlyOut(List<ChestScroll> scrolls, ScrollsChest scrollsChest){
		m_ScrollsChest = scrollsChest;
		m_Scrolls = scrolls;

		// Only as many scrolls as there are anchor points are moved: with 5 scrolls and 3 points,
		// scrolls 3 and 4 keep their transforms, but ShowScrolls still shows them and OnEndFlyOut
		// still hands them back.
		int count = Mathf.Min(m_ScrollsPoints.Length, m_Scrolls.Count);
		for (int i = 0; i < count; i++) {
			m_Scrolls[i].transform.SetParent(m_ScrollsPoints[i]);
			m_Scrolls[i].transform.localPosition = Vector3.zero;
			m_Scrolls[i].transform.localScale = m_ScrollScale; 
			m_Scrolls[i].transform.localRotation = Quaternion.identity;
		}
	}

	public void OnEndFlyOut(){
		m_ScrollsChest.OnScrollsReady(m_Scrolls);
	}

	public void SetAnimationSpeed(float speed){
		m_Animator.speed = speed;
	}

	public void Appear(){
		if (m_Animator != null) {
			m_Animator.SetTrigger(MobAnimation.Animation_Appear);
			StartCoroutine(ShowScrolls());
		} else {
			Debug.LogError ("There is no Animator " + gameObject);
		}
	}

	IEnumerator ShowScrolls(){
		yield return null;
	  for(int i=0;i<m_Scrolls.Count;i++){
			m_Scrolls[i].gameObject.SetActive(true);
			m_Scrolls[i].SetIdle();
		}
	}
}
