using UnityEngine;

/// <summary>
/// The archer's debuff: damage over time that stacks up to its count, shown as a shadow on the
/// target.
/// </summary>
public class DebuffShadow : DebuffTakeDamage
{
	private GameObject m_Effect;

	public DebuffShadow(int damage, float duration, int stacks)
	{
		m_Damage = damage;
		SetDuration(duration);
		m_MaxStacksCount = (short)stacks;
		m_DamageType = DamageType.Physic;
		m_IcoType = PrefabUnsorted.IcoArcherRangeAttack;
	}

	protected override void AttachAnimation()
	{
		m_Effect = InstantiatedPrefabAtParent(PrefabSpellsCommon.ShadowDebuff, m_Target.m_Transform);
		if (m_Effect != null)
		{
			m_Target.NewObjectWasAttached(m_Effect);
		}
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		if (m_Effect != null)
		{
			m_Target.RemoveAttachedObject(m_Effect);
			PrefabsBuffer.LetPrefabGo(m_Effect);
			m_Effect = null;
		}
	}

	/// <summary>
	/// Only enemies take it.
	/// </summary>
	public override BuffBase ApplyDebuffEffect(BaseObject target)
	{
		if (GetGameManager().IsMyFriend(m_Parent, target))
		{
			return null;
		}
		return base.ApplyDebuffEffect(target);
	}
}
