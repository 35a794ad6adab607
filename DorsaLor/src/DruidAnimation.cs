/// <summary>
/// Plays the cast sound for a druid spell and then fires one Animator trigger chosen by spell type.
/// Every case is a trigger, so this class keeps no held state.
/// </summary>
public class DruidAnimation : PlayerAnimation
{
	// http://forum.unity3d.com/threads/fastest-way-to-set-animation-properties.86268/ - About strings
	protected static int Animation_Roots				= UnityEngine.Animator.StringToHash("Roots");
	/// <summary>
	/// Animation_Wine hashes "Wine" and is fired for DruidVine, and Animation_GradeOfFlowers
	/// likewise serves DruidGladeOfFlowers, so these strings must match the Animator's parameter
	/// names exactly.
	/// </summary>
	protected static int Animation_Wine				= UnityEngine.Animator.StringToHash("Wine");
	protected static int Animation_FlyingLeaves		= UnityEngine.Animator.StringToHash("FlyingLeaves");
	protected static int Animation_Pollen				= UnityEngine.Animator.StringToHash("Pollen");
	protected static int Animation_TreeOfLife			= UnityEngine.Animator.StringToHash("TreeOfLife");
	protected static int Animation_NatureShield		= UnityEngine.Animator.StringToHash("NatureShield");
	protected static int Animation_GradeOfFlowers		= UnityEngine.Animator.StringToHash("GradeOfFlowers");
	protected static int Animation_LifeLink			= UnityEngine.Animator.StringToHash("LifeLink");
	
	public override void	PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		PlayCastSound(spell);
		
		// Unlisted spell types leave the animator unchanged after the sound.
		switch (spell.m_SpellType)
		{
			case SpellType.DruidAttack:
			{
				// Animation_Attack is not declared here and comes from the base class.
				ActivateTrigger(Animation_Attack);
				break;
			}
			case SpellType.DruidRoots:
			{
				ActivateTrigger(Animation_Roots);
				break;
			}
			case SpellType.DruidVine:
			{
				ActivateTrigger(Animation_Wine);
				break;
			}
			case SpellType.DruidLeaves:
			{
				ActivateTrigger(Animation_FlyingLeaves);
				break;
			}
			case SpellType.DruidPollen:
			{
				ActivateTrigger(Animation_Pollen);
				break;
			}
			case SpellType.DruidTreeOfLife:
			{
				ActivateTrigger(Animation_TreeOfLife);
				break;
			}
			case SpellType.DruidEarthShield:
			{
				ActivateTrigger(Animation_NatureShield);
				break;
			}
			case SpellType.DruidGladeOfFlowers:
			{
				ActivateTrigger(Animation_GradeOfFlowers);
				break;
			}
			case SpellType.DruidLifeLink:
			{
				ActivateTrigger(Animation_LifeLink);
				break;
			}
		}
	}
}
