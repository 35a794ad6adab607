/*
 * Status-effect display in plain text: the status name followed by the time left, colored by
 * friend or enemy at setup; updates refresh only the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class TextEffectStatusInfo : EffectStatusInfo
	{
		public Text m_StatusText;

		protected override void SetData ()
		{
			// One decimal place, so 4.27 seconds left reads "4.3".
			m_StatusText.text = Status + " " + TimeLeft.ToString("0.0");
			m_StatusText.color = IsFriendly ? GUIColors.FRIEND : GUIColors.ENEMY;
		}

		protected override void UpdateData ()
		{
			m_StatusText.text = Status + " " + TimeLeft.ToString("0.0");
		}

		public override void Hide (bool hide)
		{
			base.Hide (hide);
			m_StatusText.ShowElement (!hide);
		}
	}
}
