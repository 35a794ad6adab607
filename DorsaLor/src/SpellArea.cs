using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A spell that acts on everything inside m_Radius around a point.
/// </summary>
public class SpellArea : ActiveSpell
{
	public float m_Radius;

	public SpellArea(int damage, float cooldown, float powerScale = 0f)
		: base(damage, cooldown, powerScale)
	{
	}

	public SpellArea(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
	}

	public SpellArea(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	/// <summary>
	/// Acts on friends and enemies inside radius around point; each side gets its own
	/// ApplyEffectOnTarget branch. effect, when given, is shown there on visible points.
	/// Returns the number of targets hit.
	/// </summary>
	protected int CastSpellAreaAtPoint(ElementBase spell, Vector3 point, float radius, PrefabSpellsCommon effect = PrefabSpellsCommon.Count)
	{
		GameManager gameManager = GetGameManager();
		if (effect != PrefabSpellsCommon.Count && gameManager.IsPointVisible(point))
		{
			GameObject effectObject = GetInstantiatedPrefab(effect);
			if (effectObject != null)
			{
				Transform effectTransform = effectObject.transform;
				effectTransform.parent = gameManager.m_Spells;
				effectTransform.localPosition = point;
				effectTransform.up = -GetPhysicsManager().GetGravityForPosition(point);
			}
		}
		return SpellCastArea.CastSpellAreaAtPoint(spell, point, radius, SpellCastArea.AllFlag);
	}

	/// <summary>
	/// Moves point onto the closest target within searchRadius of it. The target must stand within
	/// maxDistance of the caster.
	/// </summary>
	protected BaseObject.ErrorType GetClosestTarget(ref Vector3 point, float searchRadius, float maxDistance)
	{
		BaseObject target = SpellCastArea.GetClosestObjectInRadius(m_Parent, point, searchRadius, GetTargetFlag());
		if (target == null)
		{
			return BaseObject.ErrorType.NoTargetFound;
		}
		Vector3 targetPosition = target.GetLocalPosition();
		if ((targetPosition - m_Parent.GetLocalPosition()).magnitude > maxDistance)
		{
			return BaseObject.ErrorType.TargetIsTooFar;
		}
		point = targetPosition;
		return BaseObject.ErrorType.None;
	}

	public virtual float GetRadius()
	{
		return m_Radius;
	}

	public override float GetRadiusForUI()
	{
		return GetRadius();
	}
}
