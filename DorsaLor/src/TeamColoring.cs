using UnityEngine;

/// <summary>
/// Team coloring.
/// </summary>
public class TeamColoring : VisualAnimation
{
	/// <summary>
	/// Objects with glow materials (updated via <see cref="PrefabManager.GetMaterial"/>).
	/// </summary>
	public Renderer[] m_GlowMaterials;
	/// <summary>
	/// Objects with color materials (updated via <see cref="PrefabManager.GetMaterial"/>).
	/// </summary>
	public Renderer[] m_TintMaterials;
	/// <summary>
	/// Objects with crystal materials (updated via <see cref="PrefabManager.GetMaterial"/>).
	/// </summary>
	public Renderer[] m_CrystalMaterials;
	/// <summary>
	/// Particle systems (to recolor).
	/// </summary>
	public ParticleSystem[] m_ParticleSystems;
	/// <summary>
	/// Objects activated for friendly team.
	/// </summary>
	public GameObject[] m_GameObjectsFriend;
	/// <summary>
	/// Objects activated for enemy team.
	/// </summary>
	public GameObject[] m_GameObjectsEnemy;

	/// <summary>
	/// Each renderer's material is looked up by nameWithSkin followed by the renderer's own name,
	/// per material type.
	/// </summary>
	public void ColorEverything (bool friend, string nameWithSkin)
	{
		for(int i = 0; i < m_GlowMaterials.Length; ++i)
		{
			Renderer renderer = m_GlowMaterials [i];
			renderer.sharedMaterial = PrefabManager.GetMaterial ( renderer.sharedMaterial, nameWithSkin + renderer.name, friend, PrefabManager.MaterialType.Glow);
		}

		for(int i = 0; i < m_TintMaterials.Length; ++i)
		{
			Renderer renderer = m_TintMaterials [i];
			renderer.sharedMaterial = PrefabManager.GetMaterial ( renderer.sharedMaterial, nameWithSkin + renderer.name, friend, PrefabManager.MaterialType.Tint);
		}

		for(int i = 0; i < m_CrystalMaterials.Length; ++i)
		{
			Renderer renderer = m_CrystalMaterials [i];
			renderer.sharedMaterial = PrefabManager.GetMaterial ( renderer.sharedMaterial, nameWithSkin + renderer.name, friend, PrefabManager.MaterialType.Crystal);
		}

		for(int i = 0; i < m_ParticleSystems.Length; ++i)
		{
			ParticleSystem ps = m_ParticleSystems [i];
			// main and startColor are value copies, so the color takes effect only once it is
			// assigned back.
			var main = ps.main;
			var c = main.startColor;
			c.color = friend ? FENNOVO.GUIColors.FRIEND : FENNOVO.GUIColors.ENEMY;
			main.startColor = c;
		}

		// Every listed object is set on each call, so calling with the other side flips both
		// groups.
		for(int i = 0; i < m_GameObjectsFriend.Length; ++i)
		{
			m_GameObjectsFriend [i].SetActive (friend);
		}

		for(int i = 0; i < m_GameObjectsEnemy.Length; ++i)
		{
			m_GameObjectsEnemy [i].SetActive (!friend);
		}
	}
}
