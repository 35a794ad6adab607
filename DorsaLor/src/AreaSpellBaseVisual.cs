using UnityEngine;

/// <summary>
/// Spell object that looks different for the caster's friends and enemies.
/// </summary>
public class AreaSpellBaseVisual : AreaSpellBase
{
	public ElementBase m_Spell;

	protected bool m_Friendly;

	private bool m_SideSet;

	/// <summary>
	/// Called by PrefabBufferAdvanced each time the object is given to a spell.
	/// </summary>
	public void InitWithSpell(ElementBase spell)
	{
		m_Spell = spell;
		PrepareToReuse();
		if (spell != null && spell.m_Parent != null)
		{
			MakeFriendSpell(spell.GetGameManager().IsMyFriend(spell.m_Parent));
		}
	}

	/// <summary>
	/// Returns true when the side changed (or was set the first time), so subclasses recolour only
	/// then.
	/// </summary>
	protected virtual bool MakeFriendSpell(bool friendly)
	{
		if (m_SideSet && m_Friendly == friendly)
		{
			return false;
		}
		m_SideSet = true;
		m_Friendly = friendly;
		return true;
	}
}
