/*
 * Timer widget for a flag: the flag image shows only while the flag is taken, and the score label
 * updates only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class ArenaTimerFlag : MonoBehaviour
	{
		public Image m_Back;
		public Image m_Flag;
		public Text m_Score;

		public void SetFlag(ArenaFlag flag)
		{
			if (flag == null)
			{
				return;
			}
			if (flag.m_FlagState == ArenaFlag.FlagState.Dropped || flag.m_FlagState == ArenaFlag.FlagState.OnBase)
			{
				m_Flag.gameObject.SetActive(false);
			}
			else if (flag.m_FlagState == ArenaFlag.FlagState.Taken)
			{
				m_Flag.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Starts at -1, so the first SetScore call with a non-negative value always writes the
		/// text.
		/// </summary>
		private int m_CurrValue = -1;

		public void SetScore(int value)
		{
			if (m_CurrValue != value)
			{
				m_CurrValue = value;
				m_Score.text	= m_CurrValue.ToString();
			}
		}
	}
}
