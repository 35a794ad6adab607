/*
 * A spell that reads a duration from JSON and builds an immunity buff whenever the parent changes.
 * When the server confirms a cast, the decision side goes through every building and adds the buff
 * with sync to each living MOBA_Tower whose tag matches m_ImmuneTag.
 */
using System.Collections.Generic;
using SimpleJSONExt;

internal class SpellImmunity : ActiveSpell
{
	private float m_Duration;

	private BuildingImmune m_Buff;

	/// <summary>
	/// Selects which towers receive the buff; it is never set here, so until something assigns it
	/// the enum's zero value is used.
	/// </summary>
	public BaseObject.MobTag m_ImmuneTag;

	public SpellImmunity(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_Buff = new BuildingImmune(m_Duration);
		m_Buff.m_ParentSpell = this;
	}

	public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (GetGameManager().IsResponsibleForDecisions())
		{
			Dictionary<ushort, BuildingBase>.Enumerator enumerator = m_Parent.m_MyGameManager.m_BuildingManager.GetAllBuildings().GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<ushort, BuildingBase> current = enumerator.Current;
				if (current.Value is MOBA_Tower && current.Value.mobTag == m_ImmuneTag && !current.Value.IsDead())
				{
					// The same buff instance is passed to every matching tower.
					current.Value.AddBuffWithSync(m_Buff);
				}
			}
		}
		return true;
	}
}
