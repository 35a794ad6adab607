/*
 * Mirrors each visual state into the child Animator's Active flag. The flag is true when the trap
 * is shown or broken, and false for the helper, hidden and repaired states. Base visibility
 * changes are applied as well.
 */
using UnityEngine;

public class TrapInfoAnimator : TrapInfo
{
	private Animator m_Animator;

	protected override void Awake()
	{
		base.Awake();

		m_Animator = GetComponentInChildren<Animator>();
	}

	private void SetAnimator(bool active)
	{
		m_Animator.SetBool(MobAnimation.Animation_Active, active);
	}

	public override void ShowVisual()
	{
		base.ShowVisual();

		SetAnimator(true);
	}

	public override void ShowHelper()
	{
		base.ShowHelper();

		SetAnimator(false);
	}
	
	public override void HideVisual()
	{
		SetAnimator(false);

		base.HideVisual();
	}

	public override void MakeBrokenVersion()
	{
		base.MakeBrokenVersion();
		SetAnimator(true);
	}

	public override void FixBrokenVersion()
	{
		base.FixBrokenVersion();
        SetAnimator(false);
	}
}
