/*
 * When enabled, hides m_RealBall and shows m_AppearAnimation, then after m_AnimationDuration
 * seconds swaps them so only the real ball remains visible.
 */
using System.Collections;
using UnityEngine;

public class FakeEarthBallAppear : VisualAnimation
{
	public GameObject m_RealBall;
	public GameObject m_AppearAnimation;
	public float m_AnimationDuration = 0.5f;
	
	// Use this for initialization
	void OnEnable ()
	{
		m_RealBall.SetActive(false);
		m_AppearAnimation.SetActive(true);

		StartCoroutine(ChangeObjects());
	}

	IEnumerator ChangeObjects()
	{
		yield return new WaitForSeconds(m_AnimationDuration);
		m_RealBall.SetActive(true);
		m_AppearAnimation.SetActive(false);
	}
}
