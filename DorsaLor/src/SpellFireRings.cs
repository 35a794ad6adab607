/*
 * Reads duration and period from JSON and passes them to UpdateFullDamageForPeriodicSpells, whose
 * _FullDamage feeds the [damage] text. When the server confirms a cast, the rings prefab is placed
 * at the caster, scaled to m_Radius, set to follow the caster and started. The game manager is
 * then asked to run the area trigger for m_Duration, once per m_Period.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// Rings of fire that circle the caster for m_Duration and burn enemies within m_Radius once
/// every m_Period.
/// </summary>
public class SpellFireRings : SpellArea, IDurationSpell
{
	private float m_Duration;

	private float m_Period;

	public SpellFireRings(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
		m_Period = GetValueForKey("period", json, baseJson).AsFloat;
		UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedFireRings(type, m_Parent.GetSkinForSpells(), this);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		PrefabBufferAdvanced.PrefabInfoAreaSpell info = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.FireRings, PrefabSpellsCommon.FireRingsEnemy);
		PrefabBufferAdvanced.PrefabInfoAreaSpellFireRings rings = info as PrefabBufferAdvanced.PrefabInfoAreaSpellFireRings;
		Transform ringsTransform = info.m_Transform;
		ringsTransform.parent = GetGameManager().m_Spells;
		ringsTransform.localPosition = m_Parent.GetLocalPosition();
		ringsTransform.localRotation = m_Parent.m_Transform.localRotation;
		// The prefab's unit size becomes the radius, so a radius of 3 gives a scale of (3,3,3).
		ringsTransform.localScale = Vector3.one * m_Radius;
		if (rings != null)
		{
			if (rings.m_Follower != null)
			{
				rings.m_Follower.SetParent(m_Parent.m_Transform);
			}
			if (rings.m_RingsBehavior != null)
			{
				rings.m_RingsBehavior.StartRings(m_Duration);
			}
		}
		GetGameManager().PrepareTriggerAreaFullMethod(creationTime, info, this, m_Duration, m_Period, false, true);
		return true;
	}

	/// <summary>
	/// Only the stored duration grows; rings already started keep the length they were given.
	/// </summary>
	public void AddDuration(float duration)
	{
		m_Duration += duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// The base placeholders are not filled here; only [duration] and [damage] are replaced.
		loc = loc.Replace("[duration]", m_Duration.ToString());
		loc = loc.Replace("[damage]", _FullDamage.ToString());
		return loc;
	}
}
