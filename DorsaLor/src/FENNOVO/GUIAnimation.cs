/*
 * Drives open, close and fake-hide transitions on an Animator and reports when each one finishes.
 * Init records the kind, makes the CanvasGroup non-interactable and fires the matching trigger.
 * OnAnimationDone makes the group interactable again and runs the callback for the recorded kind.
 * It then clears that callback, so it fires only once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace FENNOVO
{
	public class GUIAnimation : MonoBehaviour
	{
		/// <summary>
		/// Trigger names are hashed once so Animator calls use ints instead of strings; this class
		/// fires only Open, Close and FakeHide.
		/// </summary>
		public static readonly int c_Open = Animator.StringToHash("Open");
		public static readonly int c_Close = Animator.StringToHash("Close");
		public static readonly int c_Appear = Animator.StringToHash("Appear");
		public static readonly int c_FakeHide = Animator.StringToHash("FakeHide");
		public static readonly int c_Bounce = Animator.StringToHash("Bounce");
		public static readonly int c_Unwrap = Animator.StringToHash("Unwrap");
		public static readonly int c_BounceBlue = Animator.StringToHash("BounceBlue");
		public static readonly int c_BounceGreen = Animator.StringToHash("BounceGreen");
		public static readonly int c_PlayNew = Animator.StringToHash("PlayNew");
		public static readonly int c_Play = Animator.StringToHash("Play");
		public static readonly int c_Heal = Animator.StringToHash("Heal");
		public static readonly int c_Damage = Animator.StringToHash("Damage");

		public enum AnimationType
		{
			Open = 0,
			Close = 1,
			FakeHide = 2
		}

		public Animator m_Animator;

		public CanvasGroup m_CanvasGroup;

		/// <summary>
		/// This field is not serialized, so it holds the enum default, Open, until Init sets it.
		/// </summary>
		[NonSerialized]
		public AnimationType m_AnimationType;

		public UnityAction m_OnCloseAnimationDoneClbck;
		public UnityAction m_OnOpenAnimationDoneClbck;
		public UnityAction m_OnFakeHideAnimationDoneClbck;

		public void OnAnimationDone()
		{
			m_CanvasGroup.interactable = true;

			switch( m_AnimationType )
			{
			case AnimationType.Close:
				if(m_OnCloseAnimationDoneClbck!=null)
				{
					m_OnCloseAnimationDoneClbck();
					m_OnCloseAnimationDoneClbck = null;
				}
				break;
			case AnimationType.Open:
				if(m_OnOpenAnimationDoneClbck!=null)
				{
					m_OnOpenAnimationDoneClbck();
					m_OnOpenAnimationDoneClbck = null;
				}
				break;
			// Any type other than Close or Open lands here, and in this enum that is only
			// FakeHide.
			default:
				if(m_OnFakeHideAnimationDoneClbck!=null)
				{
					m_OnFakeHideAnimationDoneClbck();
					m_OnFakeHideAnimationDoneClbck = null;
				}
				break;
			}
		}

		public void Init( AnimationType type )
		{
			m_AnimationType = type;
			m_CanvasGroup.interactable = false;

			switch( m_AnimationType )
			{
			case AnimationType.Close:
				m_Animator.SetTrigger (c_Close);
				break;
			case AnimationType.Open:
				m_Animator.SetTrigger (c_Open);
				break;
			case AnimationType.FakeHide:
				m_Animator.SetTrigger (c_FakeHide);
				break;
			}
		}

		/// <summary>
		/// Waits on PrefabManager's yield instruction, then fires the Open trigger without changing
		/// m_AnimationType or interactability.
		/// </summary>
		System.Collections.IEnumerator WaitAndShow()
		{
			yield return PrefabManager.Coroutine_WaitForFixedUpdate;

			m_Animator.SetTrigger (c_Open);
		}

	}
}
