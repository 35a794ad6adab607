/*
 * Price button that shows a currency icon and an amount, writing the free label for zero and
 * coloring the text by whether the player can afford it. It caches the type, the value and the
 * affordability, so the icon, text and color are reassigned only when they change.
 */
using UnityEngine;
using UnityEngine.UI;

using FENNOVO;

namespace UnityEngine.UI
{
	public class CashButton : TextButton
	{
		public Image m_CashIcon;

		private	PriceType			m_PriceType;

		/// <summary>
		/// -1 marks a button that has never been given a price.
		/// </summary>
		private int					m_PriceValue = -1;
		private bool				m_NewEnough;
		private static bool			m_TempEnough;
		private static bool			m_CurrencyChange = false;

		public void SetInfo(Price price)
		{
			SetInfo(price.m_Type, price.m_Value);
		}
		public void SetInfo(PriceType ptype, int value)
		{
			m_CurrencyChange				= false;
			if(m_PriceType != ptype)
			{
				m_PriceType					= ptype;
				m_CashIcon.sprite			= GUIPool.m_Instance.GetResourceImage(m_PriceType);
				m_CurrencyChange			= true;
			}
			
			if(m_PriceValue == -1)
			{
				m_TempEnough				= isEnough(m_PriceType, value);
				// On the first call, the cached affordability is set to the opposite value so that
				// the color below is applied once.
				m_NewEnough					= !m_TempEnough;
			}
			else {
				m_TempEnough				= isEnough(m_PriceType, value);
			}

			if(m_PriceValue != value || m_CurrencyChange)
			{
				m_PriceValue				= value;
				if(m_PriceValue == 0)
				{
					SetText					(LocalizationManager.c_Free);
				} else {
					SetText					(m_PriceValue.ToString());
				}
			}

			if(m_NewEnough != m_TempEnough)
			{
				m_NewEnough					= m_TempEnough;
				m_Text.color				= m_NewEnough ? GUIColors.DEFAULT : GUIColors.NENOUGH_RES;
			}
		}

		private bool isEnough(PriceType ptype, int value)
		{
			switch (m_PriceType) {
			case PriceType.Magic:
				return GUIManager.m_MyGameManager.m_LandLord.Magic >= value;
			case PriceType.Crystals:
				return GUIManager.m_MyGameManager.m_LandLord.Crystals >= value;
			case PriceType.Unics:
				return GUIManager.m_MyGameManager.m_LandLord.Unics >= value;
			default:
				// Types other than magic, crystals and unics always count as affordable.
				return true;
			}
		}

		public int GetCash()		{ return m_PriceValue; }
	}
}
