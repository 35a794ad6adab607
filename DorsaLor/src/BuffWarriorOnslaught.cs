/// <summary>
/// Jump-movement buff that takes its movement time from the spell. It tells the spell how the jump
/// ended: landed if the charge stopped normally, otherwise stop the animation.
/// </summary>
public class BuffWarriorOnslaught : BuffFastMovementJump
{
	private SpellWarriorOnslaught m_Spell;

	public BuffWarriorOnslaught(SpellWarriorOnslaught spell, float duration)
		: base(10f)
	{
		m_Spell = spell;
		m_MovementDuration = duration;
		c_g = 200f;
	}

	/// <summary>
	/// Has no body, so the duration set in the constructor is left as is.
	/// </summary>
	protected override void CalculateDuration()
	{
	}

	public override void StopCharging()
	{
		if (m_Charging)
		{
			base.StopCharging();
			if (m_StopCharging)
			{
				m_Spell.WarriorLanded();
			}
			else
			{
				m_Spell.StopAnimation();
			}
		}
	}
}
