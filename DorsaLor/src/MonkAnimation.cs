/*
 * Maps monk spell types onto Animator parameters: most spells fire a one-shot trigger, while wave
 * form, water spray and water bomb set bools that stay on until a stop call clears them. Every
 * cast first goes through PlayCastSound, and any unlisted type falls back to the generic attack
 * trigger.
 */
using UnityEngine;

// ReSharper disable once InconsistentNaming
public class MonkAnimation : PlayerAnimation
{
	/// <summary>
	/// Parameter names are hashed once with Animator.StringToHash so each call passes an int
	/// instead of a string.
	/// </summary>
	protected static int Animation_WaterWave = Animator.StringToHash("WaterWave");
	protected static int Animation_WaterForm = Animator.StringToHash("WaterForm");
	protected static int Animation_Cleanse = Animator.StringToHash("Cleanse");
	protected static int Animation_Cloud = Animator.StringToHash("WaterCloud");
	protected static int Animation_WaterSpray = Animator.StringToHash("WaterWaterSpray");
	protected static int Animation_WaterBomb = Animator.StringToHash("WaterWaterBomb");
	protected static int Animation_WaterKarmaShield = Animator.StringToHash("WaterKarmaShield");
	protected static int Animation_WaterSphere = Animator.StringToHash("WaterWaterSphere");
	protected static int Animation_HealingRain = Animator.StringToHash("HealingRain");

	public void StopWaveForm()
	{
		SetBoolValue(Animation_WaterForm, false);
	}

	public override void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		PlayCastSound(spell);

		switch (spell.m_SpellType)
		{
		case SpellType.MonkCleanse:
			ActivateTrigger(Animation_Cleanse);
			break;
		case SpellType.MonkWaterWave:
			ActivateTrigger(Animation_WaterWave);
			break;
		case SpellType.MonkWaveForm:
			// Stays true until StopWaveForm; neither StopSpellAnimation nor StopAllSpellAnimation
			// clears it.
			SetBoolValue(Animation_WaterForm, true);
			break;
		case SpellType.Cloud:
			ActivateTrigger(Animation_Cloud);
			break;
		case SpellType.WaterSpray:
			SetBoolValue(Animation_WaterSpray, true);
			break;
		case SpellType.WaterBomb:
			m_Animator.SetBool(Animation_WaterBomb, true);
			break;
		case SpellType.KarmaShield:
			ActivateTrigger(Animation_WaterKarmaShield);
			break;
		case SpellType.MonkWaterSphere:
			ActivateTrigger(Animation_WaterSphere);
			break;
		case SpellType.MonkWaterShield:
			// Water shield reuses the inherited buff trigger.
			ActivateTrigger(Animation_Buff);
			break;
		case SpellType.MonkHealingRain:
			ActivateTrigger(Animation_HealingRain);
			break;
		default:
			ActivateTrigger(Animation_Attack);
			break;
		}
	}

	public override void StopSpellAnimation(SpellType type)
	{
		switch (type)
		{
		case SpellType.WaterSpray:
			SetBoolValue(Animation_WaterSpray, false);
			break;
		case SpellType.WaterBomb:
			SetBoolValue(Animation_WaterBomb, false);
			break;
		}
	}

	/// <summary>
	/// Clears only the spray and bomb bools, the two held states StopSpellAnimation can also end.
	/// </summary>
	public override void StopAllSpellAnimation()
	{
		SetBoolValue(Animation_WaterSpray, false);
		SetBoolValue(Animation_WaterBomb, false);
	}
}
