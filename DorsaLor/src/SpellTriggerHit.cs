using System.Collections;
using UnityEngine;

/// <summary>
/// A melee hit that lands after a delay: either on everything inside a sphere in front of the
/// attacker, or on one target.
/// </summary>
public static class SpellTriggerHit
{
	/// <summary>
	/// After delay, hits the enemies inside radius around the attacker's position moved by offset.
	/// </summary>
	public static void SetEffect(ActiveSpell spell, float delay, Vector3 offset, float radius)
	{
		spell.GetScriptForCoroutines().StartCoroutine(HitArea(spell, delay, offset, radius));
	}

	/// <summary>
	/// After delay, hits target, unless it died in the meantime.
	/// </summary>
	public static void SetEffect(ActiveSpell spell, float delay, BaseObject target)
	{
		spell.GetScriptForCoroutines().StartCoroutine(HitTarget(spell, delay, target));
	}

	private static IEnumerator HitArea(ActiveSpell spell, float delay, Vector3 offset, float radius)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (spell.m_Parent != null && !spell.m_Parent.IsDead())
		{
			SpellCastArea.CastSpellAreaAtPoint(spell, spell.m_Parent.GetLocalPosition() + offset, radius, SpellCastArea.EnemyFlag);
		}
	}

	private static IEnumerator HitTarget(ActiveSpell spell, float delay, BaseObject target)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (spell.m_Parent != null && !spell.m_Parent.IsDead() && target != null && !target.IsDead())
		{
			spell.ApplyEffectOnTarget(target);
		}
	}
}
