/*
 * Shield visual that pops in over AppearTime, then wobbles once per second, widening in X and Z
 * while squashing Y twice as much. After DestroyWithAnimation it fades to transparent and grows to
 * 1.7 times its last wobble shape over m_DestroyTime, while the base class counts down and
 * releases the parent.
 */
using UnityEngine;

public class BillboardFireShield : BillboardShield
{
	Vector3 m_InitialScale;

	const float AppearTime = 0.3f;
	const float Alpha = 1.0f;
	const float AppearAngle = 2.0420352248333655196865197238926f;
	float m_AnimationTime;

	Color m_Color;

	float AppearScale = 1.3f;
	float m_LastScale = 0.0f;
	Material m_Material;

	protected override void OnEnable ()
	{
		base.OnEnable ();
		// m_Material is only set after Start, so this reset only runs when the object is enabled
		// again later; Start handles the first appearance.
		if(m_Material != null) {
			m_Color.a = Alpha;
			m_Material.SetColor(PrefabManager.DefaultColor, m_Color);
			m_AnimationTime = 0.0f;
			m_Transform.localScale = Vector3.zero;
		}
	}

	protected override void Start() 
	{
		base.Start();
		m_InitialScale = m_Transform.localScale;
		m_AnimationTime = 0.0f;
		m_Transform.localScale = Vector3.zero;
		// Dividing by the sine at AppearAngle makes the pop-in end exactly at m_InitialScale when
		// progress reaches 1.
		AppearScale = 1.0f / Mathf.Sin( AppearAngle );

		m_Material = GetComponent<Renderer>().material;
		m_Color = m_Material.GetColor( PrefabManager.DefaultColor );
		m_Color.a = Alpha;
		m_Material.SetColor( PrefabManager.DefaultColor, m_Color );
	}

	protected override void Update ()
	{
		base.Update();
		m_AnimationTime += Time.deltaTime;

		if( m_Destroying ) {
			m_Color.a = Alpha * (1 - m_AnimationTime / m_DestroyTime);
			m_Material.SetColor( PrefabManager.DefaultColor, m_Color );
			m_Transform.localScale = new Vector3( m_InitialScale.x * (1 + m_LastScale), m_InitialScale.y * (1 - 2*m_LastScale), m_InitialScale.z * (1 + m_LastScale) ) * (1 + m_AnimationTime / m_DestroyTime * 0.7f);

		}else{
			if( m_AnimationTime >= AppearTime ) {
				m_LastScale = Mathf.Sin( - (m_AnimationTime - AppearTime) * Mathf.PI * 2 ) * 0.07f;
				m_Transform.localScale = new Vector3( m_InitialScale.x * (1 + m_LastScale), m_InitialScale.y * (1 - 2*m_LastScale), m_InitialScale.z * (1 + m_LastScale) );
			}else{
				m_LastScale = m_AnimationTime / AppearTime;
				m_Transform.localScale = m_InitialScale * Mathf.Sin( m_LastScale * AppearAngle) * AppearScale;
			}
		}
	}

	public override void DestroyWithAnimation()
	{
		base.DestroyWithAnimation();
		m_AnimationTime = 0.0f;
	}
}
