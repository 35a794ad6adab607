using UnityEngine;

/// <summary>
/// Slowdown applied while casting, with no icon and no prefab. Its strength and duration come per
/// hero from ChangeParamsForHero. The slowdown fades in step with the remaining duration.
/// </summary>
public class DebuffCastSlowdown : DebuffSlowdown {
	
	private float m_OriginalSlowdown;

	/// <summary>
	/// Both values start at zero, so the debuff has no effect until ChangeParamsForHero is called.
	/// </summary>
	public DebuffCastSlowdown() : base(0, 0)
	{
		m_ShowIcon = false;
	}

	public void ChangeParamsForHero(HeroType hero)
	{
		m_SlowVal = m_OriginalSlowdown = CommonParameters.GetCastSlowdown(hero);
		SetDuration(CommonParameters.GetCastSlowdownDuration(hero));
	}

	protected override GameObject GetObjectPrefab ()
	{
		return null;
	}

	public override void UpdateBuff (float deltaTime)
	{
		m_ShowIcon = false;
		
		// Scaled before the base update uses it. With an original value of 0.4 and half the
		// duration left, the slowdown is 0.2.
		m_SlowVal = GetDurationProportion () * m_OriginalSlowdown;
		
		base.UpdateBuff (deltaTime);
	}
}
