/*
 * Reads a duration from the spell's JSON. When a server cast succeeds in the base class, it adds
 * the prepared buff to the caster, and it writes the duration into localized descriptions.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A spell that puts m_Buff, made by the subclass, on its own caster for m_Duration.
/// </summary>
public class SpellApplyBuffOnParent : ActiveSpell
{
	protected BuffBase m_Buff;

	protected float m_Duration;

	public SpellApplyBuffOnParent(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		// Read once, at construction; nothing else in this class changes it afterwards.
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	public SpellApplyBuffOnParent(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Buff;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// With no buff set the cast still succeeds and returns true, just without an effect.
		if (m_Buff != null)
		{
			m_Parent.AddBuff(m_Buff);
		}
		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		// Runs after the base substitutions, so the duration pattern is replaced in text the base
		// has already processed.
		loc = loc.Replace(BasePropertyStrings.DURATIONPATTERN, m_Duration.ToString());
		return loc;
	}
}
