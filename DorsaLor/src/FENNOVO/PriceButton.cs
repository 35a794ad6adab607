/*
 * Shows the first resource of a price: its amount, an icon for its type, and red text when
 * IsResourcesEnough reports that the landlord can't pay the price.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class PriceButton : MonoBehaviour 
	{
		public Image m_Icon;
		public Text m_Price;

		public void SetPrice( Price price )
		{
			m_Price.text = price.GetResourcesCount( 0 ).ToString();
			bool res = GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough( price );
			m_Price.color = ( res ) ? GUIColors.DEFAULT : GUIColors.RED_COLOR;
			m_Icon.sprite = GUIPool.m_Instance.GetResourceImage( price.GetPriceType( 0 ) );
		}
	}
}
