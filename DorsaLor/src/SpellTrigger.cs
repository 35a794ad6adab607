using UnityEngine;

/// <summary>
/// Collider of a spell in the scene (a flying ball or an area). Only the side that makes decisions
/// resolves its hits; other sides switch it off with DeactivateForClient.
/// </summary>
public class SpellTrigger : MonoBehaviour
{
	/// <summary>
	/// Why a spell object ends; sent over the network as a byte, so the order is fixed.
	/// </summary>
	public enum DestroyType
	{
		Normal,
		Instant,
		DefaultLayer,
		NoCollision,
		Vapor,
		VaporFrost,
		VaporBlood
	}

	/// <summary>
	/// Effects a ball picks up on its way; AreaSpellBallBase keeps them as bit 1 &lt;&lt; value, and
	/// reads Lava as bit 4.
	/// </summary>
	public enum EffectsType
	{
		Fire,
		Frost,
		Lava
	}

	public Transform m_Transform;

	public Collider m_Collider;

	public ElementBase m_Spell;

	protected virtual void Awake()
	{
		m_Transform = transform;
		m_Collider = GetComponent<Collider>();
	}

	public ElementBase GetSpell()
	{
		return m_Spell;
	}

	/// <summary>
	/// A focused spell (one that homes on its target) is not avoided by bots.
	/// </summary>
	public virtual bool IsSpellFocused()
	{
		return false;
	}

	protected bool IsResponsibleForDecisions()
	{
		return m_Spell != null && m_Spell.GetGameManager().IsResponsibleForDecisions();
	}

	/// <summary>
	/// A side that makes no decisions only shows the spell: no hits are resolved there.
	/// </summary>
	public virtual void DeactivateForClient()
	{
		if (m_Collider != null)
		{
			m_Collider.enabled = false;
		}
		enabled = false;
	}

	/// <summary>
	/// Called when the object goes back to the buffer.
	/// </summary>
	public virtual void ClearEffect()
	{
		m_Spell = null;
		if (m_Collider != null)
		{
			m_Collider.enabled = true;
		}
	}
}
