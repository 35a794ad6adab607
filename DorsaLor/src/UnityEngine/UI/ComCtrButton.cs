/*
 * Common button with a number badge; the badge is hidden for counts of zero or below, and the text
 * is updated only when the count changes.
 */
using UnityEngine;
using UnityEngine.UI;

using FENNOVO;

namespace UnityEngine.UI
{
	public class ComCtrButton : CommonButton
	{
		public GameObject							m_BgCounter;
		public Text									m_Counter;

		/// <summary>
		/// -1 makes the first SetCounter call, even with 0, update the badge.
		/// </summary>
		protected int								m_Ctr				= -1;

		#region PUBLIC
		public virtual void SetCounter(int amount)
		{
			if(m_Ctr != amount)
			{
				m_BgCounter.SetActive				(amount > 0);
				m_Counter.text						= amount.ToString();
				m_Ctr								= amount;
			}
		}

		public virtual void Clear()
		{
			SetCounter(0);
		}
		#endregion
	}
}
