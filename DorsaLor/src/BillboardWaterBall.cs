/*
 * Billboard for a water ball that grows in over AppearTime, then pulses its X and Y scale in
 * opposition and its tint alpha around m_MidAlpha, both driven by real time since startup so every
 * ball pulses in step regardless of time scale. PrepareToDestroy fades alpha to zero while growing
 * by DestroyScale over DestroyingTime, then disables the component and, if DestroyParent is set,
 * releases the parent to PrefabsBuffer.
 */
using UnityEngine;

public class BillboardWaterBall : Billboard
{
	public float m_MidAlpha = 0.4f;
	public float m_Amplitude = 0.1f;
	public float m_AmplitudeSize = 0.1f;
	public float AnimationTime = 0.7f;
	public float AppearTime = 0.1f;
	[SerializeField]
	bool DestroyParent = false;
	Vector3 m_InitialScale;
	Vector3 m_DestroyScale;
	bool m_Destroying = false;
	float m_Time = 0.0f;
	float m_InitialAlpha = 0.0f;
	public float DestroyScale = 0.3f;
	[SerializeField]
	float DestroyingTime = 0.15f;
	Material m_Material;
	Color m_Color;
	bool init = false;

	public void ChangeAlphaForFriend(bool friendly) 
	{
		if( friendly ){
			m_MidAlpha *= 0.6f;
		}else{
			m_MidAlpha /= 0.6f;
		}
	}

	override protected void Awake()
	{
		base.Awake();
		if( !init ){
			m_InitialScale = m_Transform.localScale;
			m_Material = GetComponent<Renderer>().material;
			m_Color = m_Material.GetColor( PrefabManager.TintColor );
			ApplyColor();
			m_Material.SetColor(PrefabManager.TintColor, m_Color);
		}
		PrepareForReuse();
	}

	public void PrepareToDestroy() 
	{
		m_Destroying = true;
		m_InitialAlpha = m_Color.a;
		m_DestroyScale = m_Transform.localScale;
		m_Time = DestroyingTime;
	}

	public void PrepareForReuse() 
	{
		m_Transform.localScale = Vector3.zero;
		m_Destroying = false;
		m_Time = 0.0f;
		m_InitialAlpha = 0.0f;
		enabled = true;
	}

	void ApplyColor()
	{
		// The phase advances twice as fast as the scale pulse, so with AnimationTime 0.7 alpha
		// repeats every 0.35 seconds.
		m_Color.a = m_MidAlpha + Mathf.Sin( (Time.realtimeSinceStartup) / AnimationTime * 2.0f * Mathf.PI * 2.0f ) * m_Amplitude;
	}

	void Update ()
	{
		if( m_Destroying ) {
			// Disabling waits until after this frame's writes, so the last frame lands at zero
			// alpha and full destroy scale.
			bool m_Disable = false;
			m_Time -= Time.deltaTime;
			if( m_Time <= 0.0f ) {
				m_Disable = true;
				m_Time = 0.0f;
				if (DestroyParent)
				{
					PrefabsBuffer.LetPrefabGo(m_Transform.parent.gameObject);
				}
			}
			m_Color.a = m_InitialAlpha * m_Time / DestroyingTime;
			m_Material.SetColor(PrefabManager.TintColor, m_Color);
			m_Transform.localScale = (1.0f + (DestroyingTime - m_Time) / DestroyingTime * DestroyScale ) * m_DestroyScale;
			if( m_Disable ) {
				enabled = false;
			}
		}else{
			float k = 1.0f;
			m_Time += Time.deltaTime;
			if( m_Time <= AppearTime ){
				k = m_Time / AppearTime;
			}

			float h = Mathf.Sin( (Time.realtimeSinceStartup) / AnimationTime * 2.0f * Mathf.PI );
			float scaleMod = h * m_AmplitudeSize;
			// Z is fixed at 1 times k rather than following the initial scale.
			m_Transform.localScale = new Vector3( m_InitialScale.x * (1f + scaleMod),   m_InitialScale.y * (1f - scaleMod),  1 ) * k;

			ApplyColor();
			m_Material.SetColor(PrefabManager.TintColor, m_Color);
		}
	}
}
