/*
 * A dash that stores charges. m_Count holds up to m_MaxCount charges, and each use spends one at
 * least m_Period after the last use. The first spend starts a recharge timer in m_LastTime, which
 * adds one charge every c_CooldownSpell seconds until the count is full and then stops. All timing
 * uses Time.realtimeSinceStartup.
 */
using UnityEngine;

public class SpellSomersault : FastMovement, IDecCooldownSpell
{
	/// <summary>
	/// -1 means no recharge is running.
	/// </summary>
	private float m_LastTime = -1f;

	private float m_Period;

	private int m_Count;

	private int m_MaxCount;

	private float m_CountTime;

	public SpellSomersault(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
		m_Count = (m_MaxCount = ElementBase.GetValueForKey("count", json, baseJson).AsInt);
	}

	/// <summary>
	/// Lowers the cooldown directly, so repeated calls stack.
	/// </summary>
	public void AddDecreaseCooldownEffect(float value)
	{
		c_CooldownSpell -= value;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (m_Count <= 0)
		{
			return false;
		}
		// The charge is taken before the base call and given back if the base rejects the cast.
		m_Count--;
		bool num = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
		if (!num)
		{
			m_Count++;
			return false;
		}
		GameObject instantiatedPrefab = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.SomersaultEffect, m_Parent.GetSkinForSpells());
		Transform transform = instantiatedPrefab.transform;
		transform.SetParent(GetGameManager().m_Spells);
		transform.localPosition = m_Parent.m_Transform.localPosition;
		transform.localRotation = m_Parent.m_Transform.localRotation;
		// The timer starts only when idle, so spending during a recharge does not reset its
		// progress.
		if (m_LastTime < 0f)
		{
			m_LastTime = Time.realtimeSinceStartup;
		}
		return true;
	}

	public override bool IsSpellReady()
	{
		if (!m_Parent.CanUseAbility(m_IgnoredStatesToUseAbilities) || m_ExecutionDelayInfo.m_Casting)
		{
			return false;
		}
		if (m_Count > 0)
		{
			// With charges left, only the m_Period spacing since the last use matters. With none
			// left, the spell waits for the recharge timer.
			return Time.realtimeSinceStartup - m_LastUsedTime >= m_Period;
		}
		return Time.realtimeSinceStartup - m_LastTime >= c_CooldownSpell;
	}

	public override float GetTimeLeft()
	{
		return c_CooldownSpell - (Time.realtimeSinceStartup - m_LastTime);
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);
		// For example, with max 3, count 1 and cooldown 5: after 5 s the count becomes 2 and the
		// timer restarts; after 10 s it becomes 3 and the timer stops.
		if (m_LastTime > 0f && m_LastTime + c_CooldownSpell <= Time.realtimeSinceStartup)
		{
			m_Count++;
			if (m_Count < m_MaxCount)
			{
				m_LastTime = Time.realtimeSinceStartup;
			}
			else
			{
				m_LastTime = -1f;
			}
		}
	}

	public void AddCount(int count)
	{
		// Raises the maximum and refills every charge.
		m_Count = (m_MaxCount += count);
	}

	public int GetCurrCount()
	{
		return m_Count;
	}

	public int GetMaxCount()
	{
		return m_MaxCount;
	}

	public float GetChargePeriod()
	{
		return m_Period;
	}

	public float GetLastTime()
	{
		return m_LastTime;
	}

	protected override void CheckPointsForCollision(Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged, float height = 0f)
	{
		// Any height passed in is replaced by 2.
		base.CheckPointsForCollision(FirstPoint, ref SecondPoint, out vectorsWereChanged, 2f);
	}

	protected override void MakeBuff()
	{
		m_FastBuff = new BuffSomersault(10f);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// [count] shows the maximum, not the current number of charges.
		loc = loc.Replace("[count]", m_MaxCount.ToString());
		return base.InsertParamsInLocalization(loc, player);
	}

	public override float GetDistanceForUI()
	{
		return GetDistance();
	}

	public override float GetCountForUI()
	{
		return GetCurrCount();
	}
}
