using UnityEngine;

/// <summary>
/// An archer's trap on the ground; the caster's enemies do not see it.
/// </summary>
public class AreaSpellBaseTrap : AreaSpellBase
{
	public ElementBase m_Spell;

	public void MakeInvisible()
	{
		SetVisible(false);
	}

	public override void PrepareToReuse()
	{
		base.PrepareToReuse();
		SetVisible(true);
	}

	private void SetVisible(bool visible)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = visible;
		}
	}
}
