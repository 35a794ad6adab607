/// <summary>
/// Maps fire spell casts to Animator parameters after playing the cast sound. Instant spells fire
/// triggers, while Phoenix, FireBeam and FireSpray set bools that hold their animation until
/// StopSpellAnimation clears them; StopAllSpellAnimation clears only the FireSpray and FireBeam
/// bools. FireRings can also be retriggered without sound, and its playback speed is driven through
/// a float parameter.
/// </summary>
public class DestructionAnimation : PlayerAnimation
{
	// http://forum.unity3d.com/threads/fastest-way-to-set-animation-properties.86268/ - About strings
	protected static int Animation_FireWall					= UnityEngine.Animator.StringToHash("FireWall");
	protected static int Animation_FireWave					= UnityEngine.Animator.StringToHash("FireWave");
	protected static int Animation_FireRings					= UnityEngine.Animator.StringToHash("FireRings");
	protected static int Animation_FireBoost					= UnityEngine.Animator.StringToHash("FireBoost");
	protected static int Animation_FireMortar					= UnityEngine.Animator.StringToHash("FireMortar");
	protected static int Animation_FirePillar					= UnityEngine.Animator.StringToHash("FirePillar");
	protected static int Animation_FirePhoenix				= UnityEngine.Animator.StringToHash("FirePhoenix");
	protected static int Animation_FireBeam					= UnityEngine.Animator.StringToHash("FireBeam");
	protected static int Animation_FireSpray					= UnityEngine.Animator.StringToHash("FireSpray");
	/// <summary>
	/// Float parameter written only by ChangeFireRingsAnimationSpeed; no cast touches it.
	/// </summary>
	protected static int Animation_FireRingSpeed				= UnityEngine.Animator.StringToHash("FireRingSpeed");
	protected static int Animation_FirePyroblast				= UnityEngine.Animator.StringToHash("FirePyroblast");
	
	/// <summary>
	/// Fires the same trigger as a FireRings cast but skips PlayCastSound.
	/// </summary>
	public void	PlayFireRingsAnimation()
	{
		ActivateTrigger(Animation_FireRings);
	}

	public override void	PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		PlayCastSound(spell);
		
		switch (spell.m_SpellType)
		{
			case SpellType.FireWall:
			{
				ActivateTrigger(Animation_FireWall);
				break;
			}
			case SpellType.FireWave:
			{
				ActivateTrigger(Animation_FireWave);
				break;
			}
			case SpellType.FireRings:
			{
				ActivateTrigger(Animation_FireRings);
				break;
			}
			case SpellType.FireBoost:
			{
				ActivateTrigger(Animation_FireBoost);
				break;
			}
			case SpellType.Mortar:
			{
				ActivateTrigger(Animation_FireMortar);
				break;
			}
			case SpellType.PillarOfFlame:
			{
				ActivateTrigger(Animation_FirePillar);
				break;
			}
			// Phoenix, FireBeam and FireSpray set bools instead of firing triggers, so each cast
			// needs a StopSpellAnimation call of the same type to end it.
			case SpellType.Phoenix:
			{
				SetBoolValue(Animation_FirePhoenix, true);
				break;
			}
			case SpellType.FireBeam:
			{
				SetBoolValue(Animation_FireBeam, true);
				break;
			}
			case SpellType.FireSpray:
			{
				SetBoolValue(Animation_FireSpray, true);
				break;
			}
			case SpellType.FireShield:
			{
				// FireShield and FireBall reuse the inherited Animation_Buff and Animation_Attack
				// parameters rather than fire-specific ones.
				ActivateTrigger(Animation_Buff);
				break;
			}
			case SpellType.Pyroblast:
			{
				ActivateTrigger(Animation_FirePyroblast);
				break;
			}
			case SpellType.FireBall:
			{
				ActivateTrigger(Animation_Attack);
				break;
			}
		}
	}

	public override void	StopSpellAnimation(SpellType type)
	{
		// Types other than these three fall through with no change.
		switch (type)
		{
			case SpellType.FireSpray:
			{
				SetBoolValue(Animation_FireSpray, false);
				break;
			}
			case SpellType.FireBeam:
			{
				SetBoolValue(Animation_FireBeam, false);
				break;
			}
			case SpellType.Phoenix:
			{
				SetBoolValue(Animation_FirePhoenix, false);
				break;
			}
		}
	}

	public override void	StopAllSpellAnimation()
	{
		// The Phoenix bool is left as is; only StopSpellAnimation with SpellType.Phoenix clears
		// it.
		SetBoolValue(Animation_FireSpray, false);
		SetBoolValue(Animation_FireBeam, false);
	}

	public void	ChangeFireRingsAnimationSpeed(float speed)
	{
		SetFloatValue(Animation_FireRingSpeed, speed);
	}
}
