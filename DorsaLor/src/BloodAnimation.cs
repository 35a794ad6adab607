/// <summary>
/// Turns blood spell casts into Animator parameter changes after playing the cast sound. Most
/// spells fire one trigger. BloodControl and BloodVampire fire a start trigger and also set a bool,
/// which stays on until StopBloodControl or StopVampire turns it off.
/// </summary>
public class BloodAnimation : PlayerAnimation
{
	// http://forum.unity3d.com/threads/fastest-way-to-set-animation-properties.86268/ - About strings
	protected static int Animation_LifeSteal					= UnityEngine.Animator.StringToHash("LifeSteal");
	protected static int Animation_Scream						= UnityEngine.Animator.StringToHash("Scream");
	protected static int Animation_Wave						= UnityEngine.Animator.StringToHash("Wave");
	protected static int Animation_BloodLink					= UnityEngine.Animator.StringToHash("BloodLink");
	protected static int Animation_BloodControl				= UnityEngine.Animator.StringToHash("BloodControl");
	protected static int Animation_BloodControlT				= UnityEngine.Animator.StringToHash("BloodControlT");
	protected static int Animation_BloodBoil					= UnityEngine.Animator.StringToHash("BloodBoil");
	/// <summary>
	/// The field is named Animation_BlooShield but hashes "BloodShield"; the BloodShield case uses
	/// it.
	/// </summary>
	protected static int Animation_BlooShield					= UnityEngine.Animator.StringToHash("BloodShield");
	protected static int Animation_Bats						= UnityEngine.Animator.StringToHash("Bats");
	protected static int Animation_Vampire					= UnityEngine.Animator.StringToHash("Vampire");
	protected static int Animation_VampireT					= UnityEngine.Animator.StringToHash("VampireT");
	
	public void	StopBloodControl()
	{
		SetBoolValue(Animation_BloodControl, false);
	}

	public void	StopVampire()
	{
		SetBoolValue(Animation_Vampire, false);
	}

	/// <summary>
	/// Only forwards to the base implementation.
	/// </summary>
	public override void	ReApplyAnimator()
	{
		base.ReApplyAnimator();
	}
	
	public override void	PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		PlayCastSound(spell);
		
		// Spell types without a case here only play the sound.
		switch (spell.m_SpellType)
		{
			case SpellType.BloodLifeSteal:
			{
				ActivateTrigger(Animation_LifeSteal);
				break;
			}
			case SpellType.BloodWave:
			{
				ActivateTrigger(Animation_Wave);
				break;
			}
			case SpellType.BloodScream:
			{
				ActivateTrigger(Animation_Scream);
				break;
			}
			case SpellType.BloodLink:
			{
				ActivateTrigger(Animation_BloodLink);
				break;
			}
			case SpellType.BloodBats:
			{
				ActivateTrigger(Animation_Bats);
				break;
			}
			case SpellType.BloodShield:
			{
				ActivateTrigger(Animation_BlooShield);
				break;
			}
			case SpellType.BloodBoil:
			{
				ActivateTrigger(Animation_BloodBoil);
				break;
			}
			case SpellType.BloodControl:
			{
				// The trigger enters the state and the bool keeps it there; without a later
				// StopBloodControl the bool stays true.
				ActivateTrigger(Animation_BloodControlT);
				SetBoolValue(Animation_BloodControl, true);
				break;
			}
			case SpellType.BloodVampire:
			{
				// Same trigger-then-bool pair as BloodControl, released by StopVampire.
				ActivateTrigger(Animation_VampireT);
				SetBoolValue(Animation_Vampire, true);
				break;
			}
		}
	}
}
