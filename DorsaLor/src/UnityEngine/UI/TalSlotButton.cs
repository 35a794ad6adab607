/*
 * Shows a talent slot with its icon and lock marker and forwards pointer events to optional
 * callbacks. A press held 0.15 s fires the down callback and marks the press as a hold, so the
 * following click skips normal click handling. Releasing earlier cancels that delayed call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class TalSlotButton : CommonButton
	{
		public Image m_ImgIcon;
		public GameObject m_Lock;

        /// <summary>
        /// Set at runtime through SetInfo and not serialized; null marks an empty slot.
        /// </summary>
        [System.NonSerialized]
		public TalentBase m_Talent;

		/// <summary>
		/// All optional; each receives this button, so one handler can serve many slots.
		/// </summary>
		public UnityAction<TalSlotButton> m_OnBtnDownClbck;
		public UnityAction<TalSlotButton> m_OnBtnUpClbck;
		public UnityAction<TalSlotButton> m_OnBtnEnterClbck;
		public UnityAction<TalSlotButton> m_OnBtnExitClbck;

		/// <summary>
		/// True once the hold delay has elapsed; the next OnPointerClick reads and clears it.
		/// </summary>
		bool m_DownFired = false;

		/// <summary>
		/// Set only by the two-argument SetInfo; keeps the icon dimmed in SwitchButton even when
		/// the button is on.
		/// </summary>
		bool m_LockedTalent = false;

		//------------------------------------------------------------------------
		private void OnBtnDown()
		{
			if(m_OnBtnDownClbck != null)
				m_OnBtnDownClbck(this);
		}

		//------------------------------------------------------------------------
		private void OnBtnUp()
		{
			if(m_OnBtnUpClbck != null)
				m_OnBtnUpClbck(this);
		}

		//------------------------------------------------------------------------
		private void OnBtnEnter()
		{
			if(m_OnBtnEnterClbck != null)
				m_OnBtnEnterClbck(this);
		}

		//------------------------------------------------------------------------
		private void OnBtnExit()
		{
			if(m_OnBtnExitClbck != null)
				m_OnBtnExitClbck(this);
		}

		//------------------------------------------------------------------------
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			StartCoroutine(FireDown());			
		}

		private IEnumerator FireDown()
		{
			// Example: released after 0.1 s, OnPointerUp stops this coroutine before OnBtnDown
			// runs, so only the up callback and a normal click follow.
			yield return new WaitForSeconds(0.15f);
			OnBtnDown();
			m_DownFired = true;
		}
		//------------------------------------------------------------------------
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			StopAllCoroutines();
			OnBtnUp();
		}
		//------------------------------------------------------------------------
		public override void OnPointerClick(PointerEventData eventData)
		{
			StopAllCoroutines();
			// After a hold the down callback already ran, so the normal click is skipped; the flag
			// is cleared for the next press.
			if(!m_DownFired)
				base.OnPointerClick(eventData);
			m_DownFired = false;
		}
		//------------------------------------------------------------------------
		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			OnBtnEnter();
		}
		//------------------------------------------------------------------------
		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
			OnBtnExit();
		}
		//------------------------------------------------------------------------
		public void SetInfo(TalentBase talent)
		{
			m_Talent = talent;
			// The pool lookup runs only for a non-null talent; a null talent hides the icon and
			// shows the lock.
			m_ImgIcon.sprite = m_Talent != null ? FENNOVO.GUIPool.m_Instance.GetElemImage(talent.TalentIco) : null;
			m_ImgIcon.gameObject.SetActive(m_Talent != null);
			
			m_Lock.SetActive(m_Talent == null);
		}

		//------------------------------------------------------------------------
		public void SetInfo(TalentBase talent, bool locked)
		{
			m_Talent = talent;
			m_LockedTalent = locked;
			m_ImgIcon.sprite = m_Talent != null ? FENNOVO.GUIPool.m_Instance.GetElemImage(talent.TalentIco) : null;
			// Tints the inherited m_Icon, which is separate from m_ImgIcon.
			m_Icon.color = m_LockedTalent ? FENNOVO.GUIColors.NON_INTER : FENNOVO.GUIColors.DEFAULT;
			// In this overload the lock follows the flag rather than emptiness.
			m_Lock.SetActive(locked);
		}

		//------------------------------------------------------------------------
		public override bool SwitchButton(bool off, bool force = false)
		{
			// When the base refuses the switch, colors are left untouched.
			if(!base.SwitchButton(off, force))
				return false;

			if(m_Back != null)
				m_Back.color = off ? FENNOVO.GUIColors.NON_INTER : FENNOVO.GUIColors.DEFAULT;
			if(m_Icon != null)
				m_Icon.color = off ? FENNOVO.GUIColors.NON_INTER : m_LockedTalent ? FENNOVO.GUIColors.NON_INTER : FENNOVO.GUIColors.DEFAULT;

			return true;
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			// Cancels a pending FireDown so the down callback never fires on a disabled button.
			StopAllCoroutines();
		}
	}

}
