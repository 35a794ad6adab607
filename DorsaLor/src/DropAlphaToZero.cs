/*
 * Fades a renderer's material colour from its starting alpha down to zero over m_Duration seconds,
 * then returns the object to the pool. OnEnable restores the starting colour so the fade begins
 * again each time a pooled object is reused.
 */
using UnityEngine;

public class DropAlphaToZero : VisualAnimation {

    public	float 			m_Duration = 2;			// Sec

	private Material        m_Material;
	private	Color			m_DefaultColor;
	private	Color 			m_CurrentColor;
	private	float			m_FallSpeed;

	//=====================================================================
	protected override void Awake() {
		base.Awake();

		Renderer render = GetComponentInChildren<MeshRenderer>();
		
		m_Material 		= render.material;
		m_DefaultColor	= m_Material.GetColor(PrefabManager.DefaultColor);

		// The alpha lost per second. For example, a starting alpha of 1 and a 2-second duration
		// give 0.5 per second.
		m_FallSpeed = m_DefaultColor.a / m_Duration;
	}

	//=====================================================================
	void OnEnable() {

		m_CurrentColor = m_DefaultColor;
		m_Material.SetColor(PrefabManager.DefaultColor, m_CurrentColor);
	}

	//=====================================================================
	void Update () {

		m_CurrentColor.a -= m_FallSpeed * Time.deltaTime;

		// On the frame the alpha reaches zero, the colour is not written; the object goes back to
		// the pool instead.
		if(m_CurrentColor.a <= 0) {
           PrefabsBuffer.LetPrefabGo(gameObject);
		}
		else
			m_Material.SetColor(PrefabManager.DefaultColor, m_CurrentColor);
	}
}
