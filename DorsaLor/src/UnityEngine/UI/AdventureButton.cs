/*
 * Adventure entry button that shows a header and an optional lock reason, and swaps its lock and
 * add icons according to the lock state.
 */
using FENNOVO;

namespace UnityEngine.UI
{
	public class AdventureButton : CommonButton
	{
		public Text			m_Header;
		public GameObject	m_AddIcon;
		public GameObject	m_Lock;
		public Text			m_LockReason;

		public void SetInfo(string header, string reason)
		{
			m_Header.text = header;

			if(m_LockReason != null)
				m_LockReason.text = reason;
		}

		public void SwitchByRequirement(bool locked)
		{
			// The icons change only when the base switch reports that it applied the change.
			if (!base.SwitchButton(locked, true)) return;

			m_Lock.SetActive(locked);
			if(m_LockReason != null)
				m_LockReason.gameObject.SetActive(locked);
			if(m_AddIcon != null)
				m_AddIcon.SetActive(!locked);
		}

		#region SPECIALS
		public override void BlockForTutorial(bool off)
		{
			// While m_Locked is set, tutorial blocking is skipped.
			if (m_Locked)	return;

			base.BlockForTutorial(off);
		}
		#endregion
	}
}
