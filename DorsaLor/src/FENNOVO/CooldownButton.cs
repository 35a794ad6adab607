using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Text button that can be put on a cooldown: SetCooldown switches it off and UpdateObject
	/// switches it on again when the time is over, showing the rest as a fill. SetTimers shows a
	/// cooldown that someone else keeps (the arena barrier).
	/// </summary>
	public class CooldownButton : TextButton
	{
		public Image m_CooldownFill;

		private float m_CooldownEnd;
		private float m_CooldownMax;

		public bool IsLocked
		{
			get { return m_Locked; }
		}

		/// <summary>
		/// Ends any cooldown and switches the button on.
		/// </summary>
		public void MakeAvailable()
		{
			m_CooldownEnd = 0f;
			m_CooldownMax = 0f;
			SetTimers(0f, 0f);
			SwitchButton(false);
		}

		public void SetCooldown(float seconds)
		{
			if (seconds <= 0f)
			{
				MakeAvailable();
				return;
			}

			m_CooldownMax = seconds;
			m_CooldownEnd = Time.realtimeSinceStartup + seconds;
			SwitchButton(true);
			SetTimers(m_CooldownMax, seconds);
		}

		/// <summary>
		/// Fill is the part of the cooldown still to run: 3 of 10 seconds left gives 0.3.
		/// </summary>
		public void SetTimers(float max, float current)
		{
			if (m_CooldownFill == null) return;

			m_CooldownFill.fillAmount = (max > 0f && current > 0f) ? Mathf.Clamp01(current / max) : 0f;
		}

		public override void UpdateObject(float time)
		{
			// Only a cooldown started by SetCooldown runs out here.
			if (m_CooldownEnd <= 0f) return;

			float left = m_CooldownEnd - Time.realtimeSinceStartup;
			if (left <= 0f)
			{
				MakeAvailable();
			}
			else
			{
				SetTimers(m_CooldownMax, left);
			}
		}
	}
}
