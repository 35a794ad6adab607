/*
 * Raises a building's children out of the ground: Awake sinks every child by the bar height minus
 * one, and after a one-second delay they rise linearly back to their original positions over seven
 * seconds, or a third of that when forced. At the end the children are snapped home and
 * m_BuildingBack and this component are destroyed.
 */
using UnityEngine;

public class BuildingConstructionAnimation : VisualAnimation
{
	const float DelayTime = 1.0f;
	const float AnimationTime = 7.0f;
	const float DecHeight = 1.0f;
	const float ForceScale = 3.0f;

	bool m_Animating = false;
	float m_Time = 0.0f;
	OneTransform[] m_Children;
	bool m_Forced = false;
	BuildingBase m_Building;
	float m_TimeToAnimation;
	public GameObject m_BuildingBack = null;

	struct OneTransform
	{
		public Vector3 m_InitPosition;
		public Transform m_Transform;
	}

	override protected void Awake()
	{
		base.Awake();
		m_Building = GetComponent<BuildingBase>();
		if( m_Building == null ) {
			Debug.LogError("Attached to wrong object -> destroying");
			Destroy(this);
		}else{
			m_Children = new OneTransform[m_Transform.childCount];
			int i = 0;
			foreach (Transform child in m_Transform)
			{
				m_Children[i].m_InitPosition = child.localPosition;
				m_Children[i].m_Transform = child;
				child.localPosition = child.localPosition - Vector3.up * (m_Building.GetBarHeight() - DecHeight);
				i++;
			}
			m_TimeToAnimation = DelayTime;
		}
	}

	/// <summary>
	/// Skips any remaining delay and triples the speed; progress so far is kept.
	/// </summary>
	public void ForceAnimation() {
		m_Animating = true;
		m_Forced = true;
	}

	void StartAnimation() {
		m_Animating = true;
	}

	void Update ()
	{
		if( m_Animating ) {
			if(m_Forced) {
				m_Time += Time.deltaTime * ForceScale;
			}else{
				m_Time += Time.deltaTime;
			}
			if( m_Time >= AnimationTime ) {
				for( int i = 0; i < m_Children.Length; i ++ ) 
				{
					// Children destroyed meanwhile are skipped.
					if( m_Children[i].m_Transform != null ) {
						m_Children[i].m_Transform.localPosition = m_Children[i].m_InitPosition;
					}
				}
				Destroy(m_BuildingBack);
				Destroy(this);
			}else{
				// Example: bar height 5 gives a 4-unit sink, so at m_Time 3.5 children sit 2 units
				// low.
				float dh = (m_Building.GetBarHeight() - DecHeight) * (1 - m_Time / AnimationTime);
				for( int i = 0; i < m_Children.Length; i ++ ) 
				{
					if( m_Children[i].m_Transform != null ) {
						m_Children[i].m_Transform.localPosition = m_Children[i].m_InitPosition - dh * Vector3.up;
					}
				}
			}
		}else{
			m_TimeToAnimation -= Time.deltaTime;
			if( m_TimeToAnimation <= 0.0f ) {
				StartAnimation();
			}
		}
	}
}
