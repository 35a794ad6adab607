/*
 * Pulses the tint colour of the shared material by up to 20 percent, following a sine of real time
 * with one cycle about every 6.28 seconds. Alpha is scaled as well, so an original alpha of 0.5
 * swings between 0.4 and 0.6.
 */
using UnityEngine;
public class VolumeLightAnimation : MonoBehaviour {
	public void InitColor(Color c){
		m_OriginalColor = c;
		GetComponent<Renderer>().material.SetColor(PrefabManager.TintColor, c);
	}
	private MeshRenderer m_Renderer;
	private Color m_OriginalColor;
  const float Amplitude = 0.2f;
	// Use this for initialization
	void Start () {
		m_Renderer = GetComponent<MeshRenderer>() as MeshRenderer;
		m_OriginalColor = m_Renderer.sharedMaterial.GetColor(PrefabManager.TintColor);
	}
	
	// Update is called once per frame
	void Update () {
		Color now = m_OriginalColor * (1.0f + Amplitude * Mathf.Sin(Time.realtimeSinceStartup));
		m_Renderer.sharedMaterial.SetColor(PrefabManager.TintColor, now);
	}
}
