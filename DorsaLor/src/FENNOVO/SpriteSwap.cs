/*
 * Two-state button visual. Each click flips a flag, and SetState sets it directly. When on, m_On
 * is shown and m_Off hidden; when off, the reverse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	[RequireComponent( typeof( Button ) )]
	public class SpriteSwap : MonoBehaviour
	{
		public GameObject m_On;
		public GameObject m_Off;

		private bool m_isOn;
		[NonSerialized]
		public Button m_Button;

		private void Awake()
		{
			m_Button = GetComponent<Button>();
			m_Button.onClick.AddListener( ButtonClicked );
		}

		private void ButtonClicked()
		{
			m_isOn = !m_isOn;
			SwapSprites();
		}

		public void SetState(bool on)
		{
			m_isOn = on;
			SwapSprites();
		}

		private void SwapSprites()
		{
			m_On.SetActive( m_isOn );
			m_Off.SetActive( !m_isOn );
		}
	}
}
