using UnityEngine;

public class GlowAnimation : VisualAnimation
{
	/// <summary>
	/// Minimum color of glow (in the middle of animation period).
	/// </summary>
	public Color m_MinColor;
	/// <summary>
	/// Maximum color of glow (in the begining of animation period).
	/// </summary>
	public Color m_MaxColor;
	/// <summary>
	/// Animation period.
	/// </summary>
	public float m_Period = 1;
	private Material m_Material;

	void Update ()
	{
		if(m_Material != null)
		{
			// lerp swings between 0 and 1 once per m_Period of real time, so time scale does not
			// affect it. A quarter period in, lerp is 1 and the color is m_MinColor.
			float lerp = ( Mathf.Sin (Time.realtimeSinceStartup / m_Period * 2 * Mathf.PI) + 1 ) / 2;
			Color c = lerp * m_MinColor + (1 - lerp) * m_MaxColor;
			m_Material.SetColor(PrefabManager.GlowColor, c);
		}
	}

	protected override void Start ()
	{
		base.Start ();
		MeshRenderer mr = GetComponentInChildren<MeshRenderer> ();
		// This is the shared material, so every renderer using it pulses together.
		m_Material = mr.sharedMaterial;
	}
}
