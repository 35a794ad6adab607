/*
 * Plays story character animations by int id: PlayAnimaton starts one, stores an optional callback
 * and switches back to DefaultAnimation at the end of that frame; GUIAnimCallBack runs the stored
 * callback once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class StoryCharacterAnimation : MobAnimation
{

// Do not rename these methods!
// Animation will not work, because there are events also!
	public const int Evil_HandGesture = 1;
	public const int Evil_CastRing = 2;
	public const int Evil_CastBall = 3;
	public const int Evil_Laugh = 4;

	public const int Fairy_CastTime = 1;

	public const int DefaultTalkAnimation = 10;

	public PrefabPlanetCharacters m_Type;
	private UnityEngine.Events.UnityAction m_Callback;

	protected override void PlayAppearAnimation()
	{
		PlayAnimaton(DefaultTalkAnimation);
	}
	
	protected override void PrepareShadow()
	{
		// do nothing
	}

	public void PlayAnimaton(int hash, UnityAction callback = null)
	{
		// A new call replaces any callback still waiting, so only the latest one can run.
		m_Callback = callback;
		PlayAnimation(hash);
		StartCoroutine(ResetAnimation());
	}

	private IEnumerator ResetAnimation()
	{
		yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		PlayAnimation(DefaultAnimation);
	}

	protected void GUIAnimCallBack()
	{
		if (m_Callback != null)
		{
			m_Callback();
			m_Callback = null;
		}
	}
}
