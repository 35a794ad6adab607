/*
 * Drives ninja Animator parameters for spells, stealth and kicks. Auto attacks rotate through
 * three variants by an int parameter that a coroutine resets, and ActivateTrigger is overridden to
 * block triggers for 4.401 seconds after StartJudgement. Unlisted spell types get only the
 * PlayCastSound call.
 */
using System.Collections;
using UnityEngine;

// ReSharper disable once InconsistentNaming
public class NinjaAnimation : PlayerAnimation
{
	private const int MaxAutoAttacks = 3;
	
	protected static int Animation_Execute = Animator.StringToHash("Execute");
	protected static int Animation_Attack1 = Animator.StringToHash("Attack1");
	protected static int Animation_Attack2 = Animator.StringToHash("Attack2");
	protected static int Animation_Attack3 = Animator.StringToHash("Attack3");
	protected static int Animation_Punch = Animator.StringToHash("Punch");
	protected static int Animation_Shuriken = Animator.StringToHash("Shuriken");
	protected static int Animation_Sommersault = Animator.StringToHash("Sommersault");
	protected static int Animation_SmokeGrenade = Animator.StringToHash("SmokeGrenade");
	protected static int Animation_BladeDance = Animator.StringToHash("BladeDance");
	protected static int Animation_BladeDanceTrigger = Animator.StringToHash("BladeDanceT");
	protected static int Animation_Judgment = Animator.StringToHash("Judgement");
	protected static int Animation_AutoAttack = Animator.StringToHash("AutoAttack");

	public static int Animation_FlightKick = Animator.StringToHash("FlightKick");
	public static int Animation_Kick = Animator.StringToHash("Kick");

	private int LastAutoAttackAnimation = 1;

	private bool m_Attacking;
	private float m_JudgmentStartTime;

	public override void PlayStealthAnimation()
	{
		base.PlayStealthAnimation();
		// Besides the bool, spawns the stealth sound prefab through GetPrefab with the mob's spell
		// skin.
		SetBoolValue(Animation_Stealth, true);
		GetPrefab(PrefabSpellsCommon.StealthSound);
	}
	public override void StopStealthAnimation()
	{
		SetBoolValue(Animation_Stealth, false);
	}

	private GameObject GetPrefab(PrefabSpellsCommon psNinja)
	{
		return PrefabManager.GetInstantiatedPrefab(psNinja, m_Transform, m_MobBase.GetSkinForSpells());
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// If the object was deactivated while StopAutoAttack waited, Unity stopped that coroutine,
		// so the auto-attack int is reset here.
		if (m_Attacking)
		{
			SetIntValue(Animation_AutoAttack, 0);
			m_Attacking = false;
		}
	}

	void PlayNextAutoAttackAnimation()
	{
		// Exclude last animation
		int result = 0;
		// Picks one of the two variants other than the last; LastAutoAttackAnimation starts at 1,
		// so the first pick is 2 or 3, chosen by whether Random.value is above 0.5.
		switch (LastAutoAttackAnimation)
		{
		case 1: // 2 3
			result = (Random.value > 0.5f) ? 2 : 3;
			break;
		case 2: // 1 3
			result = (Random.value > 0.5f) ? 1 : 3;
			break;
		default: // 1 - 2
			result = (Random.value > 0.5f) ? 1 : 2;
			break;
		}

		LastAutoAttackAnimation = result;
		// The reset coroutine starts only when SetIntValue returns true.
		if (SetIntValue(Animation_AutoAttack, result))
		{
			// Start timer
			StartCoroutine(StopAutoAttack());
		}
	}

	IEnumerator StopAutoAttack()
	{
		m_Attacking = true;
		yield return PrefabManager.Coroutine_WaitForSeconds01;
		// m_Attacking stays true if the reset call returns false, so OnEnable retries the reset
		// later.
		if (SetIntValue(Animation_AutoAttack, 0))
		{
			m_Attacking = false;
		}
	}

	public override void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
	{
		PlayCastSound(spell);

		switch (spell.m_SpellType)
		{
		case SpellType.NinjaSecondAttack:
		case SpellType.Shuriken:
			ActivateTrigger(Animation_Shuriken);
			break;

		case SpellType.NinjaAutoAttack:
			PlayNextAutoAttackAnimation();
			break;

		case SpellType.NinjaAttack:
			// Values 0 to 2 pick an attack trigger and its matching sound; any other value does
			// nothing beyond the cast sound.
			switch (animation)
			{
			case 0:
				ActivateTrigger(Animation_Attack1);
				GetPrefab(PrefabSpellsCommon.AttackSound1);
				break;
			case 1:
				ActivateTrigger(Animation_Attack2);
				GetPrefab(PrefabSpellsCommon.AttackSound2);
				break;
			case 2:
				ActivateTrigger(Animation_Attack3);
				GetPrefab(PrefabSpellsCommon.AttackSound3);
				break;
			}
			break;

		case SpellType.Somersault:
			ActivateTrigger(Animation_Sommersault);
			break;

		case SpellType.Kick:
			ActivateTrigger(Animation_Kick);
			break;

		case SpellType.NinjaSmokeGrenade:
			ActivateTrigger(Animation_SmokeGrenade);
			break;

		case SpellType.BladeDance:
			SetBoolValue(Animation_BladeDance, true);
			ActivateTrigger(Animation_BladeDanceTrigger);
			break;
		}
	}

	public override void ActivateTrigger(int hash)
	{
		// Example: a judgement at realtime 10 blocks triggers until 14.401. While
		// m_JudgmentStartTime is still 0, triggers pass only once realtime exceeds 4.401.
		if (UnnyNet.m_LastRealtime - m_JudgmentStartTime > 4.401f)
		{
			base.ActivateTrigger(hash);
		}
	}

	public void StartJudgement()
	{
		// The trigger fires before the start time is updated, so it is itself subject to any
		// earlier judgement window.
		ActivateTrigger(Animation_Judgment);
		m_JudgmentStartTime = UnnyNet.m_LastRealtime;
	}
	
	public override void StopSpellAnimation(SpellType type)
	{
		switch (type)
		{
		case SpellType.BladeDance:
			SetBoolValue(Animation_BladeDance, false);
			break;
		}
	}
	
	public override void StopAllSpellAnimation()
	{
		SetBoolValue(Animation_BladeDance, false);
	}
	public override void StartKickAnimation()
	{
		SetBoolValue(Animation_FlightKick, true);
	}
	public override void StopKickAnimation()
	{
		SetBoolValue(Animation_FlightKick, false);
	}
}
