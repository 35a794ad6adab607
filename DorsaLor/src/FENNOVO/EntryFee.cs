/*
 * Lets the user pick an entry price in whole steps between zero and a maximum price, and shows it
 * in a text field. The up and down buttons move the step by one. The MaxValue, Steps and
 * CurrentStep setters recompute the price from the step, while the Value setter stores a value
 * directly. After each change the buttons at either end are hidden, the value turns red when
 * CanBePaid is false, and listeners get the new step through m_OnChangeStep and the new price
 * through m_OnChangeValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public sealed class EntryFee : MonoBehaviour
	{
		public Text		m_Text;
		public ComplexButton
						m_PriceDown;
		public ComplexButton
						m_PriceUp;
		public Text		m_Value;
		public Image	m_Currency;

		private const	int			MIN_PRICE			= 0;

		private			int 		m_Step;
		private			int 		m_MaxSteps;
		private			int 		m_MaxPrice;
		private			bool		m_ReadOnly;
		private			int 		m_CurrentValue;
		private			bool		m_CanBePaid;

		public			Action<int>	m_OnChangeValue;
		public			Action<int> m_OnChangeStep;

		public int		Value		{
			set
			{
				m_CurrentValue = value;
				UpdateValue();
				NotifyChangeValue();
			}

			get
			{
				return m_CurrentValue;
			}
		}

		public int		MaxValue	{
			set
			{
				m_MaxPrice = value;
				RecalculateValue();
				UpdateState();
				NotifyChangeValue();
			}

			get
			{
				return m_MaxPrice;
			}
		}

		public bool		CanBePaid	{
			set
			{
				m_CanBePaid = value;
				UpdateState();
			}

			get
			{
				return m_CanBePaid;
			}

		}

		public int		Steps		{
			set
			{
				m_MaxSteps = value;

				// Shrinking the step count pulls the current step back into range, and step
				// listeners are told only when it actually moved.
				var step = Mathf.Clamp(m_Step, 0, m_MaxSteps);

				if (step != m_Step)
				{
					m_Step = step;
					NotifyStepChange();
				}
                
				RecalculateValue();
				UpdateState();
				NotifyChangeValue();
			}

			get
			{
				return m_MaxSteps;
			}
		}

		public int		CurrentStep	{
			set
			{
				m_Step = Mathf.Clamp(value, 0, m_MaxSteps);
				NotifyStepChange();
				RecalculateValue();
				UpdateState();
				NotifyChangeValue();
			}

			get
			{
				return m_Step;
			}
		}

		public bool IsReadOnly
        {
		    set
		    {
		        m_ReadOnly = value;
                m_PriceUp.Hide(m_ReadOnly);
                m_PriceDown.Hide(m_ReadOnly);
                UpdateState();
            }

		    get
		    {
		        return m_ReadOnly;
		    }
		}

		private void	Awake()
		{
			m_PriceDown.m_OnBtnClickClbck	+= OnPriceDown;
			m_PriceUp.m_OnBtnClickClbck		+= OnPriceUp;
		}

		private void	OnPriceDown(ComplexButton arg0)
		{
			// There is no bound check here; the step range relies on UpdateState hiding this
			// button at step zero.
			--m_Step;
			RecalculateValue();
			NotifyStepChange();
			UpdateState();
			NotifyChangeValue();
		}

		private void	OnPriceUp(ComplexButton arg0)
		{
			++m_Step;
			RecalculateValue();
			NotifyStepChange();
			UpdateState();
			NotifyChangeValue();
		}

		private void	NotifyChangeValue()
		{
			if (m_OnChangeValue != null)
			{
				m_OnChangeValue.Invoke(m_CurrentValue);
			}
		}

		private void	NotifyStepChange()
		{
			if (m_OnChangeStep != null)
			{
				m_OnChangeStep.Invoke(m_Step);
			}
		}

		void			OnEnable()
		{
			UpdateState();
		}

		private void	UpdateState()
		{
			m_PriceDown.Hide(m_ReadOnly || m_Step == 0);
			// When the step count is zero both buttons are hidden, since step zero is then also
			// the top step.
			m_PriceUp.Hide(m_ReadOnly || m_Step == m_MaxSteps);
			m_Value.color = m_CanBePaid ? GUIColors.NEUTRAL : GUIColors.RED_COLOR;
			UpdateValue();
		}

		private void	RecalculateValue()
		{
			m_CurrentValue = CalcualteCurrentPrice();
		}

		private int		CalcualteCurrentPrice()
		{
			// The price is the floor of step/steps of the way from zero to the maximum: max 100, 3
			// steps and step 1 give floor(33.33) = 33, and with no steps the price is 0.
			return m_MaxSteps > 0
				       ? Mathf.FloorToInt(Mathf.Lerp(MIN_PRICE, m_MaxPrice, (float) m_Step / m_MaxSteps))
				       : 0;

		}

		public void		SetCurrencyIcon(Sprite currency)
		{
			m_Currency.sprite = currency;
		}

		void			UpdateValue()
		{
			m_Value.text = m_CurrentValue.ToString();
		}

		public void 	SetText(string text)
		{
			m_Text.text = text;
		}
	}
}
