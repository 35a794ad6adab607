/*
 * Maps warrior spell types to Animator triggers, tracks whether the shield cover pose was taken so
 * ResetShield can restore it once, and exposes the rush bool and onslaught hit trigger for direct
 * use.
 */
using UnityEngine;

public class WarriorAnimation : PlayerAnimation
{
	/// <summary>
	/// Hashes are computed once so trigger calls pass ints rather than strings.
	/// </summary>
	protected static int Animation_Onslaught = Animator.StringToHash("Onslaught");
	protected static int Animation_OnslaughtHit = Animator.StringToHash("OnslaughtHit");
	protected static int Animation_Scream = Animator.StringToHash("Scream");
	protected static int Animation_Shieldbash = Animator.StringToHash("Shieldbash");
	protected static int Animation_Reflection = Animator.StringToHash("Reflection");
	protected static int Animation_LastStand = Animator.StringToHash("Laststand");
	protected static int Animation_Rush = Animator.StringToHash("Rush");
	protected static int Animation_Throw = Animator.StringToHash("Throw");
	protected static int Animation_ShieldCover = Animator.StringToHash("ShieldCover");
	protected static int Animation_ShieldRestore = Animator.StringToHash("ShieldRestore");
	
	private bool m_ShieldWasTaken;
	
	public void SetRushAnimation(bool active)
	{
		SetBoolValue(Animation_Rush, active);
	}

	public void PlayOnslaughtHit()
	{
		ActivateTrigger(Animation_OnslaughtHit);
	}

	public void ResetShield()
	{
		// The restore fires only after a shield cover cast and clears the flag, so repeated calls
		// do nothing until the next cover.
		if (m_ShieldWasTaken)
		{
			ActivateTrigger(Animation_ShieldRestore);
			m_ShieldWasTaken = false;
		}
	}

	public override void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		PlayCastSound(spell);
		
		// Scream and hymn share one trigger; unlisted types get only the PlayCastSound call.
		switch (spell.m_SpellType)
		{
		case SpellType.WarriorAttack:
			ActivateTrigger(Animation_Attack);
			break;
		case SpellType.WarriorShieldCover:
			// Recorded here so a later ResetShield fires the restore trigger.
			m_ShieldWasTaken = true;
			ActivateTrigger(Animation_ShieldCover);
			break;
		case SpellType.WarriorSpearThrow:
			ActivateTrigger(Animation_Throw);
			break;
		case SpellType.WarriorOnslaught:
			ActivateTrigger(Animation_Onslaught);
			break;
		case SpellType.WarriorScream:
		case SpellType.WarriorHymn:
			ActivateTrigger(Animation_Scream);
			break;
		case SpellType.WarriorShieldBash:
			ActivateTrigger(Animation_Shieldbash);
			break;
		case SpellType.WarriorReflection:
			ActivateTrigger(Animation_Reflection);
			break;
		case SpellType.WarriorLastStand:
			ActivateTrigger(Animation_LastStand);
			break;
		}
	}
}
