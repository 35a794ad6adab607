/*
 * Base class for timed and passive effects attached to a BaseObject target. UpdateBuff counts
 * m_Duration down, and isActive and ShouldHaveBeenRemoved read that counter. The StopBuff variants
 * end a buff by zeroing the counter and choosing which vapor effect DetachAnimation spawns.
 * AddBuff and RemoveBuff put the buff into or take it out of the target's list and run the attach
 * and detach hooks. Subclasses override the virtual Change* methods to alter damage and heal
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuffBase : ElementBase
{
	public const float CustomPeriod = 1f;


	public short m_MaxStacksCount = 1;
	public short m_StacksCount = 1;

	public bool m_Passive;
	private float m_Duration;
	protected float m_FullDuration;
	public BaseObject m_Target;
	public BuffType m_BuffType;
	private ElementBase _ParentSpell;
	private SpellTrigger.DestroyType m_DestroyType;

	public static bool isBuffIncluded(int buffFlags, BuffType buff)
	{
		// Each BuffType is a bit position: a type with value 3 is included when bit 1 << 3 = 8 is
		// set in buffFlags.
		int flag = 1 << (int)buff;
		return (buffFlags & flag) > 0;
	}

	public ElementBase m_ParentSpell
	{
		get
		{
			return _ParentSpell;
		}
		set
		{
			// Setting the parent spell also copies its icon type and owner into m_Parent, which
			// GetGameManager and DetachAnimation read; a null value throws here.
			_ParentSpell = value;
			m_IcoType = _ParentSpell.m_IcoType;
			m_Parent = _ParentSpell.m_Parent;
		}
	}

	public void StopBuff()
	{
		m_DestroyType = SpellTrigger.DestroyType.Instant;
		m_Duration = 0f;
	}

	public void StopBuffWithVape()
	{
		m_DestroyType = SpellTrigger.DestroyType.Vapor;
		m_Duration = 0f;
	}

	public void StopBuffWithVapeFrost()
	{
		m_DestroyType = SpellTrigger.DestroyType.VaporFrost;
		m_Duration = 0f;
	}

	public void StopBuffWithVapeBlood()
	{
		m_DestroyType = SpellTrigger.DestroyType.VaporBlood;
		m_Duration = 0f;
	}

	public virtual bool IsTheSameBuff(BaseObject parent, byte id)
	{
		return m_Parent == parent && GetSpellUniqueId() == id;
	}

	public virtual bool IsTheSameBuff(BuffBase buff)
	{
		return m_Parent == buff.m_Parent && GetSpellUniqueId() == buff.GetSpellUniqueId();
	}

	public SpellTrigger.DestroyType GetDestroyType()
	{
		return m_DestroyType;
	}

	public void SetDestroyType(SpellTrigger.DestroyType type)
	{
		m_DestroyType = type;
	}

	public void StopAndRemoveBuff()
	{
		RemoveBuff(m_Target.GetMobBuffs());
	}

	public void DecreaseDuration(float sec)
	{
		m_Duration -= sec;
	}

	public virtual void SetDuration(float duration)
	{
		// Resets both the remaining and the full duration, so GetDurationProportion starts again
		// at 1.
		m_FullDuration = m_Duration = duration;
	}

	public void ChangeDuration(float duration)
	{
		m_Duration = duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public virtual float GetDurationProportion()
	{
		return m_Duration / m_FullDuration;
	}

	public float GetFullDuration()
	{
		return m_FullDuration;
	}

	public virtual void UpdateBuff(float deltaTime)
	{
		m_Duration -= deltaTime;
	}

	public virtual void UpdateBuffIfNecessary(BuffBase spell)
	{
		// Merges a reapplied copy. The stacked values are divided back to one stack, each keeps
		// the larger of the two, the stack count rises up to m_MaxStacksCount, and the values are
		// multiplied again. Example: _Damage 20 at 2 stacks becomes 10, the incoming 12 wins, and
		// 3 stacks give 36.
		_DamagePowered /= m_StacksCount;
		_Damage /= m_StacksCount;
		if (spell.m_Duration > m_Duration)
		{
			SetDuration(spell.m_Duration);
		}
		if (spell._DamagePowered > _DamagePowered)
		{
			_DamagePowered = spell._DamagePowered;
		}
		if (spell._Damage > _Damage)
		{
			_Damage = spell._Damage;
		}
		if (m_MaxStacksCount > m_StacksCount)
		{
			m_StacksCount++;
		}
		_DamagePowered *= m_StacksCount;
		_Damage *= m_StacksCount;
	}

	public virtual void AddBuff(List<BuffBase> buffList)
	{
		// A null list is tolerated, but the animation and physics hooks still run.
		if (buffList != null)
		{
			buffList.Add(this);
		}
		AttachAnimation();
		AttachBuffPhysics();
	}

	public virtual void RemoveBuff(List<BuffBase> buffList)
	{
		// Acts only while the buff is in the list, so a second call does nothing; zeroing the
		// duration makes isActive false.
		if (buffList != null && buffList.Contains(this))
		{
			m_Duration = 0f;
			buffList.Remove(this);
			DetachAnimation();
			m_Target.OnBuffRemove(this);
			DetachBuffPhysics();
		}
	}

	public bool isActive()
	{
		if (m_Passive) return true;
		return (m_Duration > 0.001f);
	}

	public bool ShouldHaveBeenRemoved()
	{
		if (m_Passive) return false;
		// Removal falls due only once the counter is 3 seconds past zero, later than isActive
		// turns false at 0.001.
		return (m_Duration < -3f);
	}

	public BuffBase ShallowCopy()
	{
		// MemberwiseClone shares reference fields such as m_Target with the original.
		return (BuffBase)this.MemberwiseClone();
	}

	public virtual byte ChangeOutgoingDamageValue(ElementBase spell, ref int damageValue)
	{
		return 0;
	}

	public virtual byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		return 0;
	}

	public virtual bool ChangeHealValue(ElementBase spell, ref int healValue)
	{
		return true;
	}

	public override GameManager GetGameManager()
	{
		if (m_Parent == null)
		{
			return m_Target.m_MyGameManager;
		}
		return m_Parent.m_MyGameManager;
	}

	public virtual bool CanAddBuff(BuffBase buff)
	{
		return true;
	}

	protected virtual void AttachAnimation()
	{

	}

	protected virtual void DetachAnimation()
	{
		// Only the three vapor destroy types spawn an effect, placed 1.5 units along the target's
		// up axis; other types leave go null.
		GameObject go = null;
		switch (m_DestroyType)
		{
			case SpellTrigger.DestroyType.Vapor:
				go = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Vape, m_Parent.GetSkinForSpells());
				break;
			case SpellTrigger.DestroyType.VaporFrost:
				go = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.VapeFrost, m_Parent.GetSkinForSpells());
				break;
			case SpellTrigger.DestroyType.VaporBlood:
				go = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.VapeBlood, m_Parent.GetSkinForSpells());
				break;
		}

		if (go != null)
		{
			Transform trm = go.transform;
			trm.localPosition = m_Target.GetLocalPosition() + m_Target.m_Transform.up * 1.5f;
			trm.localRotation = m_Target.m_Transform.localRotation;
		}
	}

	public virtual BuffBase ApplyDebuffEffect(BaseObject target)
	{
		return target.AddBuffWithSync(this);
	}

	public virtual bool CanBeRemoved()
	{
		return !m_Passive;
	}

	public virtual bool IsFunny()
	{
		return false;
	}

	public virtual bool CanBeDispelledFromFriend()
	{
		return false;
	}

	public virtual bool CanBeDispelledFromEnemy()
	{
		return true;
	}

	public virtual bool CanTeleportWithThisBuff()
	{
		return true;
	}

	protected virtual void AttachBuffPhysics()
	{

	}

	protected virtual void DetachBuffPhysics()
	{

	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_FullDuration.ToString());
		return base.InsertParamsInLocalization(loc, player);
	}
}
