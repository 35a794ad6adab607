using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Button of a running shop event (discount packs, tournament) showing the time until the
	/// event ends.
	/// </summary>
	public class EventButton : TextButton
	{
		public Text m_Timer;

		private ShopParameters.EventBundlesInfo m_Event;
		private long m_PrevTime = -1;

		public void SetEvent(ShopParameters.EventBundlesInfo info)
		{
			m_Event = info;
			m_PrevTime = -1;
			UpdateTimer();
		}

		public override void UpdateObject(float time)
		{
			UpdateTimer();
		}

		private void UpdateTimer()
		{
			if (m_Timer == null) return;

			// An event without an end date shows no timer.
			if (m_Event == null || !m_Event.HasDateLimitations())
			{
				m_Timer.text = string.Empty;
				return;
			}

			long left = (long)(m_Event.GetTo().Value - ServerTime.GetUTCDate()).TotalSeconds;
			if (left < 0) left = 0;
			// Redrawn only when the whole seconds change.
			if (left == m_PrevTime) return;

			m_PrevTime = left;
			m_Timer.text = LocalizationManager.GetTimeLocalization(left);
		}
	}
}
