/*
 * Command bar button for a spell or effect: it shows a cooldown fill, a countdown text and a
 * charge counter. SetEffect binds the effect and starts the timer if the effect is not ready.
 * CalcLogic must then be called repeatedly to advance the fill until the spell is ready.
 * SwitchHint decides whether the countdown text may be shown.
 */
using UnityEngine;
using UnityEngine.UI;

using FENNOVO;

namespace UnityEngine.UI
{
	public class CommBarButton : CommonButton
	{
		public Image							m_Timer;
		public Text								m_Cooldown;
		public SimpleCounter					m_Counter;

		private ElementBase						m_Effect;
		private bool							m_ResetTimer;
		private bool							m_ShowHint;

		#region COOLDOWN_SHOW
		public virtual void						SetEffect(ElementBase effect)
		{
			m_Effect							= effect;
			SwitchTimer							(!EffectIsReady());
			UpdateCounter						();
		}
		#endregion

		#region TIMER
		public void CalcLogic()
		{
			CalcTimer();
		}

		private bool							CalcTimer()
		{
			// Returns false when the timer is off or no effect is bound, so the fill stays
			// cleared.
			if (!m_ResetTimer || m_Effect == null)		return false;
			
			// The fill is one minus the effect's progress, so a progress of 0.25 fills three
			// quarters.
			m_Timer.fillAmount					= 1f - m_Effect.GetTimeLeftProgress();
			if(m_Cooldown.gameObject.activeSelf)
				m_Cooldown.text					= m_Effect.GetTimeLeft().ToString("F1");
			if (m_Effect.IsSpellReady())		SwitchTimer(false);

			return true;
		}

		public void SwitchTimer(bool on)
		{
			m_ResetTimer						= on;
			// Turning the timer on or off both start from an empty fill and an empty text.
			m_Timer.fillAmount					= 0f;
			m_Cooldown.text						= string.Empty;
			TryToSwitchCoolGesture				();
		}

		public void SwitchHint					(bool on, bool force = false)
		{
			if (m_ShowHint == on && !force)		return;
			m_ShowHint							= on;

			m_Icon.color						= on ? GUIColors.NON_INTER : GUIColors.DEFAULT;
			
			TryToSwitchCoolGesture				();
		}
		#endregion

		#region PRIVATE

		private bool							EffectIsReady()
		{
			if (m_Effect == null)		return false;
			return m_Effect.GetTimeLeft() <= 0f;
		}

		private void							TryToSwitchCoolGesture()
		{
			// The countdown text shows only while the hint is on and the effect is still cooling
			// down.
			if (m_ShowHint && m_Effect != null)
			{
				bool switchEx					= EffectIsReady();
				m_Cooldown.gameObject.SetActive(!switchEx);
			}
			else
			{
				m_Cooldown.gameObject.SetActive(false);
			}
		}
		#endregion

		#region TOUCH_USE_COUNTER
		public void UpdateCounter()
		{
			ActiveSpell spell						= m_Effect as ActiveSpell;
			int chargesAmount						= 0;
			if(spell != null)
			{
				// Spells without a charge limit show 0 charges.
				chargesAmount						= (spell.MaxSpellCharges > 0) ? spell.SpellChargesCount : 0;
			}
			SetCounter(chargesAmount);
		}

		private void SetCounter(int count)
		{
			if(m_Counter != null)
				m_Counter.SetCounter				(count, 1);
		}
		#endregion
	}
}
