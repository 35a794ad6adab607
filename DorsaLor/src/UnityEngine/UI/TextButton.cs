/*
 * Shows a button with a text label, capturing the starting colors of its back, icon and header
 * graphics once. When the button switches, each of those colors is multiplied by an interactive or
 * non-interactive tint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class TextButton : CommonButton {

		public Text m_Text;

		private Color m_BackColor;
		private Color m_IcoColor;
		private Color m_HeaderColor;

		/// <summary>
		/// Keeps the baseline colors from being recaptured if Init is called again after Awake.
		/// </summary>
		private bool m_Init = false;

		protected override void Awake()
		{
			base.Awake();
			Init();
		}

		public virtual void Init()
		{
			if(m_Init)
				return;

			m_Init = true;

			Image img = m_Back as Image;
			if(img != null)
				m_BackColor= img.color;

			// Icon and header may be an Image or a Text; for any other type the stored color keeps
			// its default value.
			img = m_Icon as Image;
			if(img != null)
				m_IcoColor = img.color;
			else
			{
				Text txt = m_Icon as Text;
				if(txt != null)
					m_IcoColor = txt.color;
			}

			img = m_GHeader as Image;
			if(img != null)
				m_HeaderColor = img.color;
			else
			{
				Text txt = m_GHeader as Text;
				if(txt != null)
					m_HeaderColor = txt.color;
			}
		}

		public void SetText(string text)
		{
			if(m_Text == null)
				return;

			m_Text.text = text;
		}

		public override bool SwitchButton(bool off, bool force = false)
		{
			if(!base.SwitchButton(off, force))
				return false;

			UpdateColors();
			return true;
		}

		private void UpdateColors()
		{
			if(m_Back != null)
				m_Back.color = m_Locked ? FENNOVO.GUIColors.NON_INTER * m_BackColor : FENNOVO.GUIColors.DEFAULT * m_BackColor;
			if(m_Icon != null)
				m_Icon.color = m_Locked ? FENNOVO.GUIColors.NON_INTER * m_IcoColor : FENNOVO.GUIColors.DEFAULT * m_IcoColor;
			if(m_GHeader != null)
				m_GHeader.color = m_Locked ? FENNOVO.GUIColors.NON_INTER * m_HeaderColor : FENNOVO.GUIColors.DEFAULT * m_HeaderColor;
		}

		public void SetBackColor(Color color)
		{
			// Replaces the baseline, so later switches tint the new color.
			m_BackColor = color;
			UpdateColors();
		}
	}
}
