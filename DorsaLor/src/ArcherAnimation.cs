/// <summary>
/// Maps each archer spell type to an Animator parameter after playing the spell's cast sound, and
/// drives it through the inherited ActivateTrigger and SetBoolValue helpers. Most spells fire a
/// one-shot trigger. The sniper shot instead sets a bool pose that stays on until StopSniperPose
/// clears it, and SniperShotWasMade fires the shot itself.
/// </summary>
public class ArcherAnimation : PlayerAnimation
{
	// http://forum.unity3d.com/threads/fastest-way-to-set-animation-properties.86268/ - About strings
	protected static int Animation_Trap					= UnityEngine.Animator.StringToHash("Trap");
	/// <summary>
	/// Parameter ids are hashed once when the class loads, so each animator call passes an int
	/// rather than a name.
	/// </summary>
	protected static int Animation_Jump					= UnityEngine.Animator.StringToHash("Jump");
	protected static int Animation_MassAttack			= UnityEngine.Animator.StringToHash("MassAttack");
	protected static int Animation_Volley				= UnityEngine.Animator.StringToHash("Volley");
	protected static int Animation_Chains				= UnityEngine.Animator.StringToHash("Chains");
	protected static int Animation_Detonation			= UnityEngine.Animator.StringToHash("Detonation");
	protected static int Animation_SniperPose			= UnityEngine.Animator.StringToHash("SniperPose");
	protected static int Animation_SniperShot			= UnityEngine.Animator.StringToHash("SniperShot");
	
	public void	StopSniperPose()
	{
		SetBoolValue(Animation_SniperPose, false);
	}

	public void	SniperShotWasMade()
	{
		ActivateTrigger(Animation_SniperShot);
	}

	public override void	PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		// The sound plays before the switch, so spell types with no case still get it while the
		// animator is left untouched.
		PlayCastSound(spell);
		
		switch (spell.m_SpellType)
		{
			case SpellType.ArcherTrap:
			{
				ActivateTrigger(Animation_Trap);
				break;
			}
			case SpellType.ArcherRangeAttack:
			{
				ActivateTrigger(Animation_Attack);
				break;
			}
			case SpellType.ArcherMassArrows:
			{
				ActivateTrigger(Animation_MassAttack);
				break;
			}
			case SpellType.ArcherJumpShot:
			{
				ActivateTrigger(Animation_Jump);
				break;
			}
			case SpellType.ArcherVolley:
			{
				ActivateTrigger(Animation_Volley);
				break;
			}
			case SpellType.ArcherSniperShot:
			{
				SetBoolValue(Animation_SniperPose, true);
				break;
			}
			case SpellType.ArcherChains:
			{
				ActivateTrigger(Animation_Chains);
				break;
			}
			case SpellType.ArcherDetonation:
			{
				ActivateTrigger(Animation_Detonation);
				break;
			}
		}
	}
}
