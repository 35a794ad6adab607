/*
 * Counter label that updates only when the count changes; the background shows when the count is
 * at least minShown. m_Count starts at -1, so the first call with a count of 0 or more redraws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class SimpleCounter : MonoBehaviour
	{
		public GameObject m_BgCounter;
		public Text m_Amount;

		private int m_Count = -1;

		public void SetCounter( int count , int minShown = 1)
		{
			if ( m_Count != count )
			{
				m_Count = count;
				m_BgCounter.SetActive( m_Count >= minShown );
				m_Amount.text = m_Count.ToString();
			}
		}
	}
}
