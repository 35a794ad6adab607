/*
 * Hides the caster. ApplyParentChange builds one stealth buff from the current duration, and that
 * buff is reused for every cast. A successful server creation adds the buff to the caster and
 * plays a smoke effect at the first point if the point is visible.
 */
using UnityEngine;

public class SpellStealth : ActiveSpell, IDurationSpell
{
	private float m_Duration;

	private BuffStealth m_Buff;

	public SpellStealth(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		m_Buff = new BuffStealth(m_Duration);
		m_Buff.m_ParentSpell = this;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// The buff is null until ApplyParentChange has run, and then no buff is added.
		if (m_Buff != null)
		{
			m_Parent.AddBuff(m_Buff);
		}
		if (GetGameManager().IsPointVisible(firstPoint))
		{
			CreateSmokeExplosion(firstPoint);
		}
		return true;
	}

	public void AddDuration(float duration)
	{
		m_Duration += duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public void CreateSmokeExplosion(Vector3 pos)
	{
		GameManager gameManager = GetGameManager();
		GameObject instantiatedPrefab = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.NinjaBlink, m_Parent.GetSkinForSpells());
		Transform transform = instantiatedPrefab.transform;
		transform.SetParent(gameManager.m_Spells);
		transform.localPosition = pos;
		transform.localRotation = m_Parent.m_Transform.localRotation;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// The base placeholders are filled first, then [duration].
		loc = base.InsertParamsInLocalization(loc, player);
		loc = loc.Replace("[duration]", m_Duration.ToString());
		return loc;
	}

	public override float GetDurationForUI()
	{
		return GetDuration();
	}
}
