/// <summary>
/// Charge movement buff that adds the warrior rush animation on top of the base fast-movement
/// behaviour. Attach and detach run the base first and then switch the rush on or off.
/// </summary>
public class BuffWarriorCharge : BuffFastMovement
{
	public BuffWarriorCharge(float duration)
		: base(duration)
	{
	}

	public override BuffFastMovement InitCharging(UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint, BaseObject target)
	{
		return base.InitCharging(firstPoint, secondPoint, target);
	}

	/// <summary>
	/// Does nothing unless the target is a GameMobBase whose animation is a WarriorAnimation.
	/// </summary>
	private void SetRushAnimation(bool active)
	{
		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			WarriorAnimation warriorAnimation = gameMobBase.m_MobAnimation as WarriorAnimation;
			if (warriorAnimation != null)
			{
				warriorAnimation.SetRushAnimation(active);
			}
		}
	}

	protected override void AttachAnimation()
	{
		base.AttachAnimation();
		SetRushAnimation(active: true);
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		SetRushAnimation(active: false);
	}
}
