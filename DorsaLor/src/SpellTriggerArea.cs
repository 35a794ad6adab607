using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collider of an area spell. On the deciding side it applies its spell to each object inside,
/// once every period, until its life time runs out.
/// </summary>
public class SpellTriggerArea : SpellTrigger
{
	private class ObjectInside
	{
		public BaseObject m_Object;

		public float m_NextHitTime;
	}

	/// <summary>
	/// Clients keep the collider only where this is false (an area a client must also see hits of).
	/// </summary>
	public bool m_TurnOffColliderForClient = true;

	private List<ObjectInside> m_ObjectsInside = new List<ObjectInside>();

	private float m_Period;

	private float m_LifeTime;

	private float m_Time;

	private bool m_DestroyPlayers;

	private bool m_InstantTrigger;

	private bool m_Active;

	/// <summary>
	/// destroyPlayers: the area ends on its first hit on a player. instantTrigger: an object is hit
	/// as it enters, not one period later.
	/// </summary>
	public void SetEffect(ElementBase spell, float lifeTime, float period, bool destroyPlayers = false, bool instantTrigger = false)
	{
		m_Spell = spell;
		m_LifeTime = lifeTime;
		m_Period = period;
		m_DestroyPlayers = destroyPlayers;
		m_InstantTrigger = instantTrigger;
		m_Time = 0f;
		m_ObjectsInside.Clear();
		m_Active = true;
		enabled = true;
		if (m_Collider != null)
		{
			m_Collider.enabled = true;
		}
	}

	public override void DeactivateForClient()
	{
		if (m_TurnOffColliderForClient)
		{
			base.DeactivateForClient();
		}
	}

	/// <summary>
	/// The area stays in the scene but hits nothing more.
	/// </summary>
	public void StopCollisions()
	{
		m_Active = false;
		m_ObjectsInside.Clear();
		if (m_Collider != null)
		{
			m_Collider.enabled = false;
		}
	}

	public override void ClearEffect()
	{
		base.ClearEffect();
		m_Active = false;
		m_ObjectsInside.Clear();
		m_TurnOffColliderForClient = true;
	}

	protected virtual void Update()
	{
		// Only the side that makes decisions resolves hits.
		if (!m_Active || !IsResponsibleForDecisions())
		{
			return;
		}
		m_Time += Time.deltaTime;
		if (m_Time >= m_LifeTime)
		{
			StopCollisions();
			return;
		}
		for (int i = m_ObjectsInside.Count - 1; i >= 0; i--)
		{
			ObjectInside inside = m_ObjectsInside[i];
			if (inside.m_Object == null || inside.m_Object.IsDead())
			{
				m_ObjectsInside.RemoveAt(i);
			}
			else if (m_Time >= inside.m_NextHitTime)
			{
				inside.m_NextHitTime = m_Time + m_Period;
				HitObject(inside.m_Object);
				if (!m_Active)
				{
					return;
				}
			}
		}
	}

	private void HitObject(BaseObject target)
	{
		m_Spell.ApplyEffectOnTarget(target);
		if (m_DestroyPlayers && target is GamePlayer)
		{
			StopCollisions();
			m_Spell.GetGameManager().RemoveAreaTrigger(gameObject, DestroyType.Normal, target.m_InstanceId);
		}
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if (!m_Active || !IsResponsibleForDecisions())
		{
			return;
		}
		BaseObject target = CollidersLayerHelper.GetBaseObject(other);
		if (target == null || target.IsDead())
		{
			return;
		}
		for (int i = 0; i < m_ObjectsInside.Count; i++)
		{
			if (m_ObjectsInside[i].m_Object == target)
			{
				return;
			}
		}
		ObjectInside inside = new ObjectInside();
		inside.m_Object = target;
		inside.m_NextHitTime = m_InstantTrigger ? m_Time : (m_Time + m_Period);
		m_ObjectsInside.Add(inside);
	}

	protected virtual void OnTriggerExit(Collider other)
	{
		BaseObject target = CollidersLayerHelper.GetBaseObject(other);
		for (int i = m_ObjectsInside.Count - 1; i >= 0; i--)
		{
			if (m_ObjectsInside[i].m_Object == target)
			{
				m_ObjectsInside.RemoveAt(i);
			}
		}
	}
}
