/*
 * Pulses the object passed to Init, which must precede the first Update: scale peaks at 1.2 times
 * after 0.15 seconds, is restored at 0.3, and the component removes itself.
 */
using UnityEngine;

public class BuildingSelectionScale : MonoBehaviour {
	
	Transform m_Transform;
	Vector3 m_InitialScale;

	const float ScaleTime = 0.3f;
	float m_CurrentTime = 0;
	float ScaleValue = 0.2f;

	public void Init (GameObject gObj)
	{
		m_Transform = gObj.transform;
		m_InitialScale = m_Transform.localScale;
	}

	void Update ()
	{
		m_CurrentTime += Time.deltaTime;
		if( m_CurrentTime >= ScaleTime ) {
			m_Transform.localScale = m_InitialScale;
			DestroyImmediate(this);
		}else{
			m_Transform.localScale = m_InitialScale * (1 + ScaleValue * Mathf.Sin( m_CurrentTime / ScaleTime * Mathf.PI ));
		}
	}

}
