/*
 * Copies one BanInfo into five labels; duration goes through ToString and the rest is shown as
 * returned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class UserBansInfo : MonoBehaviour
	{
		public Text m_Admin, m_Date, m_Reason, m_Duration, m_ChatName;

		public void Init(BanInfo info)
		{
			m_ChatName.text = info.GetName ();
			m_Reason.text = info.GetReason ();
			m_Duration.text = info.GetDuration ().ToString ();
			m_Date.text = info.GetDate ();
			m_Admin.text = info.GetAdmin ();
		}
	}
}
