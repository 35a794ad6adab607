/*
 * Base player animation that adds cast sounds, win, battle and dance states, a hip-attached shadow
 * and an always-animate period after resurrection. Battle and dance requests are held back until
 * one second has passed since PlayAppearAnimation, using the time it records.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnimation : MobAnimation
{
	protected static int Animation_Blink = Animator.StringToHash("Blink");
	protected static int Animation_StartScene = Animator.StringToHash("StartScene");
	protected static int Animation_Select = Animator.StringToHash("StartSceneAction");

	private const float Duration_Appear = 1f;
	private float m_LastAppearTime;

	public void PlayStartAnimation()
	{
		SetBoolValue(Animation_StartScene, true);
	}

	protected virtual int GetRandomAnimationsCount()
	{
		return 3;
	}

	protected void PrepareSound(string name)
	{
		// Sounds are placed only while the mob is visible; the asset is parented to the mob at its
		// origin.
		if (m_MobBase.m_Visible)
		{
			var assetObj = PrefabManager.GetHeroAsset(m_HeroType, name);
			if (assetObj != null)
			{
				Transform asset = assetObj.transform;
				asset.parent = m_MobBase.m_Transform;
				asset.localPosition = Vector3.zero;
				asset.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.LogError("No sounds for spell " + name);
			}
		}
	}

	protected override void PlayCastSound(ActiveSpell spell)
	{
		// A voice spell plays its voice asset instead of the cast sound; Food and ReturnToTheShip
		// never play a cast sound, and others play one only when TryToPlayCastSound returns true.
		if (spell.m_PlayVoice)
		{
			PrepareSound(SpellManager.GetVoiceForSpell(spell.m_SpellType));
		}
		else if (spell.m_SpellType != SpellType.Food && spell.m_SpellType != SpellType.ReturnToTheShip)
		{
			if (TryToPlayCastSound())
			{
				PrefabManager.GetInstantiatedCastSound(m_HeroType, m_Transform, m_MobBase.GetSkinForModel());
			}
		}
	}

	public void PlayWinAnimation(bool active = true)
	{
		SetBoolValue(active ? Animation_WinActive : Animation_WinCalm, true);
	}

	public void StopWinAnimations()
	{
		SetBoolValue(Animation_WinCalm, false);
		SetBoolValue(Animation_WinActive, false);
	}

	protected override void PlayAppearAnimation()
	{
		base.PlayAppearAnimation();
		m_LastAppearTime = Time.realtimeSinceStartup;
	}

	private IEnumerator PlayBattleAnimationWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		SetBoolValue(Animation_Battle, true);
		ActivateTrigger(Animation_BattleT);
	}

	public override bool RessurectMob()
	{
		if (base.RessurectMob())
		{
			StartCoroutine(AnimateAnimatorAlways(2f));
			return true;
		}
		return false;
	}

	IEnumerator AnimateAnimatorAlways(float duration)
	{
		// For two seconds after a successful resurrection the Animator animates even when off
		// screen, then returns to culling transform updates.
		m_Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		yield return new WaitForSeconds(duration);
		m_Animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
	}

	public void PlayBattleAnimation()
	{
		// Example: appear at 10.0 and a call at 10.3 gives delay 0.7, so the state is set after
		// 0.7 seconds; a call at 11.2 sets it at once.
		float delay = Duration_Appear - (Time.realtimeSinceStartup - m_LastAppearTime);
		if (delay > 0)
		{
			StartCoroutine(PlayBattleAnimationWithDelay(delay));
		}
		else
		{
			SetBoolValue(Animation_Battle, true);
			ActivateTrigger(Animation_BattleT);
		}
	}

	private IEnumerator PlayDanceAnimationWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		SetBoolValue(Animation_Dance, true);
	}

	public override void PlayDanceAnimation()
	{
		float delay = Duration_Appear - (Time.realtimeSinceStartup - m_LastAppearTime);
		if (delay > 0)
		{
			// If the Animator is inactive during the delay, no coroutine starts and the dance
			// request is dropped.
			if (m_Animator.isActiveAndEnabled)
			{
				StartCoroutine(PlayDanceAnimationWithDelay(delay));
			}
		}
		else
		{
			SetBoolValue(Animation_Dance, true);
		}
	}

	protected override void PrepareShadow()
	{
		Transform hips = PrefabManager.FindChild(m_Transform, PrefabManager.Hips);
		// No shadow is created when the model has no hips bone.
		if (hips != null)
		{
			m_ShadowBlob = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.BlobShadowProjector, true);
			m_ShadowPlane = m_ShadowBlob.GetComponent<LocalTransformFollowerPlane>();
			m_ShadowPlane.SetParent(hips);
			m_ShadowBlob.transform.localScale = Vector3.one * GetFinalShadowScale();
		}
	}
}
