/*
 * Fills an image to show a spell cooldown or the time left on a buff. ResetTimer starts the
 * per-frame update, which stops once the spell is ready or the buff is no longer active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerButton : MonoBehaviour
{
	[NonSerialized]
	public ElementBase m_Effect;

	public Image m_Fill;

	public Image m_Icon;

	[NonSerialized]
	public float m_Duration;

	private bool m_ResetTimer;

	[NonSerialized]
	public bool m_isSpell = true;

	private void Update()
	{
		if ( !m_ResetTimer )
			return;
		
		if ( m_isSpell )
		{
			m_Fill.fillAmount = m_Effect.GetTimeLeftProgress();

			if ( m_Effect.IsSpellReady() )
				m_ResetTimer = false;
		}
		else
		{
			BuffBase buff = m_Effect as BuffBase;
			if ( buff != null && !buff.m_Passive )
			{
				// The fill is one minus the buff's duration value over m_Duration: a duration of 3
				// with m_Duration 12 gives 0.75.
				m_Fill.fillAmount = 1f - buff.GetDuration() / m_Duration;
				if ( !buff.isActive() )
					m_ResetTimer = false;
			}
		}
    }

	public void ResetTimer()
	{
		m_ResetTimer = true;
		if ( m_isSpell )
			m_Fill.fillAmount = 1;
	}
}
