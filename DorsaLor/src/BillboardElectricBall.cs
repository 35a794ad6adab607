/*
 * Billboard that grows from zero to its authored scale over AppearTime and, once PrepareToDestroy
 * is called, swells by up to DestroyScale over DestroyingTime before deactivating itself.
 * PrepareForReuse restores the grow-in state.
 */
using UnityEngine;

public class BillboardElectricBall : Billboard
{
	Vector3 m_InitialScale;
	Vector3 m_DestroyScale;
	bool m_Destroying = false;
	float m_Time = 0.0f;
	const float DestroyingTime = 0.15f;
	const float DestroyScale = 0.3f;
	const float AppearTime = 0.2f;
	GameObject m_MyGameObject;

	public void ChangeAlphaForFriend(bool friendly) 
	{
		Material material = GetComponent<Renderer>().material;
		Color color = material.GetColor( PrefabManager.TintColor );
		if( friendly ){
			// Multiplying by 0.6 here and dividing on false lets a true/false pair restore the
			// original alpha.
			color.a *= 0.6f;
		}else{
			color.a /= 0.6f;
		}
		material.SetColor(PrefabManager.TintColor, color);
	}

	override protected void Awake()
	{
		base.Awake();
		m_InitialScale = m_Transform.localScale;
		m_Transform.localScale = Vector3.zero;
		m_MyGameObject = gameObject;
	}

	public void PrepareToDestroy() 
	{
		m_Destroying = true;
		m_DestroyScale = m_Transform.localScale;
		m_Time = DestroyingTime;
	}

	public void PrepareForReuse() 
	{
		m_Transform.localScale = Vector3.zero;
		m_Destroying = false;
		m_Time = 0.0f;
		m_MyGameObject.SetActive(true);
	}

	void Update ()
	{
		if( m_Destroying ) {
			m_Time -= Time.deltaTime;
			if( m_Time <= 0.0f ) {
				m_Time = 0.0f;
				m_MyGameObject.SetActive( false );
			}
			// Example: halfway through (m_Time 0.075) the factor is 1 + 0.5 * 0.3 = 1.15 of the
			// scale captured at PrepareToDestroy.
			m_Transform.localScale = (1.0f + (DestroyingTime - m_Time) / DestroyingTime * DestroyScale ) * m_DestroyScale;

		}else{
			float k = 1.0f;
			m_Time += Time.deltaTime;
			if( m_Time <= AppearTime ){
				k = m_Time / AppearTime;
			}
			m_Transform.localScale = m_InitialScale * k;
		}
	}
}
