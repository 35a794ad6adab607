/// <summary>
/// Passive periodic heal. Each tick recomputes the heal as a fraction of the target's current
/// maximum hit points, then runs the base heal.
/// </summary>
public class BuffWarriorRegeneration : BuffAddHP
{
	private float m_RecoverPercentage;

	public BuffWarriorRegeneration(float period, float percentage)
		: base(float.MaxValue, 0)
	{
		m_Period = period;
		m_Passive = true;
		m_RecoverPercentage = percentage;
		m_IcoType = PrefabUnsorted.IcoWarriorRegeneration;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// The percentage is a fraction: 0.05 of 400 max HP gives 20.
		m_Damage = ElementBase.RoundFloat((float)target.MaxHitPoints * m_RecoverPercentage);
		return base.ApplyEffectOnTargetFriend(target, flag, damageFromServer);
	}
}
