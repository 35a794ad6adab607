/*
 * A speed buff that keeps its target immune while active. Immunity is added and removed together
 * with the buff, ImmuneObject is renewed on each update, and ChangeDamageValue sets any incoming
 * damage to zero.
 */
using System.Collections.Generic;

public class BuffIncSpeedWithImmune : BuffIncSpeed
{
	public BuffIncSpeedWithImmune(float duration, float incSpeedVal) : base(duration, incSpeedVal)
	{
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		m_Target.ImmuneObject();
	}

	public override void AddBuff(List<BuffBase> buffList)
	{
		base.AddBuff(buffList);
		m_Target.AddImmune();
	}

	public override void RemoveBuff(List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		m_Target.RemoveImmune();
	}

	public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		damageValue = 0;
		return 4;
	}
}
