/*
 * Keeps a number between 0 and 2000 that two buttons step down or up by 100, showing it in a text
 * label after every change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class MinRequirement : MonoBehaviour 
	{
		public ComplexButton m_BtnMin;
		public ComplexButton m_BtnMax;
		public Text m_LblValue;

		const int c_MinDelta = 100;
		const int c_MaxDelta = 100;
		const int c_Min = 0;
		const int c_Max = 2000;

		int m_Value;
		public int Value {
			set {
				// Clamping stops steps at the bounds: 1950 plus 100 gives 2000, and 0 minus 100
				// stays 0.
				m_Value = Mathf.Clamp (value, c_Min, c_Max);
				m_LblValue.text = m_Value.ToString ();
			}
			get {
				return m_Value;
			}
		}

		void Awake()
		{
			m_BtnMin.m_OnBtnClickClbck += GoDown;
			m_BtnMax.m_OnBtnClickClbck += GoUp;
			// Goes through the property so the label shows 0 from the start.
			Value = 0;
		}

		void GoDown(ComplexButton cbtn)
		{
			Value -= c_MinDelta;
		}

		void GoUp(ComplexButton cbtn)
		{
			Value += c_MaxDelta;
		}
	}
}
