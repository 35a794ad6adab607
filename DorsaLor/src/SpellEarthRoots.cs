/*
 * Neutral area root with no price: on a server-confirmed cast the deciding instance applies the
 * area at secondPoint, and each affected target gets a shared DebuffRoots. It can be built from
 * explicit cooldown, radius and duration, or from JSON. The debuff exists only after
 * ApplyParentChange.
 */
using SimpleJSONExt;

public class SpellEarthRoots : SpellArea
{
	private DebuffRoots m_Roots;

	private float m_Duration;

	public SpellEarthRoots(float cooldown, float radius, float duration)
		: base(0, cooldown)
	{
		m_Radius = radius;
		m_Duration = duration;
	}

	public SpellEarthRoots(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		// Builds a fresh debuff from m_Duration; this override does not call
		// base.ApplyParentChange.
		m_Roots = new DebuffRoots(m_Duration);
		m_Roots.m_ParentSpell = this;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		GameManager gameManager = GetGameManager();
		// The deciding instance roots only enemies of the caster and returns 0 for anyone else;
		// other instances apply the root to any target they are given.
		if (!gameManager.IsResponsibleForDecisions() || gameManager.IsMyEnemy(m_Parent, target))
		{
			target.AddBuff(m_Roots);
			return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		}
		return 0;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Neutral;
	}

	public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		CreateRoots(creationTime, firstPoint, secondPoint);
		return true;
	}

	private void CreateRoots(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
	{
		GameManager gameManager = GetGameManager();
		if (gameManager.IsResponsibleForDecisions())
		{
			// Only secondPoint is used as the center; firstPoint is ignored.
			SpellCastArea.CastSpellAreaAtPoint(this, secondPoint);
		}
	}
}
