using UnityEngine;

/// <summary>
/// A glow whose colour shows a team: Team1 magic, Team2 gold, anyone else neutral.
/// </summary>
public class ChangingGlowColorAnimation : VisualAnimation
{
	private Renderer[] m_Renderers;

	public static Color GetColorFromTeam(BaseObject.MobTag team)
	{
		switch (team)
		{
		case BaseObject.MobTag.Team1:
			return PrefabManager.MagicColor;
		case BaseObject.MobTag.Team2:
			return PrefabManager.GoldColor;
		default:
			return PrefabManager.NeutralColor;
		}
	}

	/// <summary>
	/// The colour of the team that fights team.
	/// </summary>
	public static Color GetColorFromEnemyTeam(BaseObject.MobTag team)
	{
		switch (team)
		{
		case BaseObject.MobTag.Team1:
			return PrefabManager.GoldColor;
		case BaseObject.MobTag.Team2:
			return PrefabManager.MagicColor;
		default:
			return PrefabManager.NeutralColor;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_Renderers = GetComponentsInChildren<Renderer>(true);
	}

	public void ChangeColor(Color color)
	{
		if (m_Renderers == null)
		{
			return;
		}
		for (int i = 0; i < m_Renderers.Length; i++)
		{
			if (m_Renderers[i] != null && m_Renderers[i].material != null)
			{
				m_Renderers[i].material.SetColor(PrefabManager.TintColor, color);
			}
		}
	}
}
