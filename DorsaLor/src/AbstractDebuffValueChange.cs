/*
 * Base for debuffs that carry one numeric strength, m_SlowVal, and are typed as a slowdown by
 * default. Subclasses decide what the value acts on during ticks and which visual prefab, if any,
 * is shown.
 */
using UnityEngine;

public abstract class AbstractDebuffValueChange : DebuffBase
{
	public float m_SlowVal;

	protected abstract GameObject GetObjectPrefab ();

	public AbstractDebuffValueChange ()
	{
		m_BuffType = BuffType.DebuffSlowDown;
	}

	public AbstractDebuffValueChange (float duration, float slowdownValue) : this ()
	{
		SetDuration (duration);
		m_SlowVal = slowdownValue;
	}

	/// <summary>
	/// Registers this same instance on the target before the shared enemy handling runs.
	/// </summary>
	protected override int ApplyEffectOnTargetEnemy (BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		target.AddBuff (this);
		return base.ApplyEffectOnTargetEnemy (target, flag, damageFromServer);
	}
}
