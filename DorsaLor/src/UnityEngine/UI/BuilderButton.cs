/*
 * Shop button for buying one more builder: it shows either the crystal price of the next builder
 * with a current/max count, or a max-reached label with the price hidden. SetInfo ignores its
 * arguments and reads the builder count from the building manager. UpdateVisual greys the icon
 * when the button is switched off.
 */
using UnityEngine;
using UnityEngine.UI;

using  FENNOVO;

namespace UnityEngine.UI
{
	public class BuilderButton : ComplexButton
	{
		public Text			m_Header;
		public Text			m_Amount;
		public Image		m_Icon;
		public GameObject	m_GrPrice;
		public ResourceInfo	m_ResInfo;
		public GameObject	m_Shadow;

		#region SETINFO
		public override void	Localize()
		{
			m_Header.text = LocalizationManager.GetLocalization("w_sh_bld");
			// The label is stored in a static field, so every instance shares the last localized
			// text.
			c_MaxBought = LocalizationManager.GetLocalization("w_sh_mb");
		}

		protected override void SetInfo(params object [] obj)
		{
			SetBuilderInfo();
		}

		protected override void UpdateVisual()
		{
			switch (BtnState)
			{
			case ButtonState.Normal:
			case ButtonState.BlockedForTutorial:
				{
					m_Icon.color = GUIColors.DEFAULT;
					break;
				}
			case ButtonState.SwitchedOff:
			case ButtonState.SwitchedAndBlocked:
				{
					m_Icon.color = GUIColors.NON_INTER;
					break;
				}
			}
		}

		private void SetBuilderInfo()
		{
			int buildersCount = GUIManager.m_MyGameManager.m_BuildingManager.m_BuildersCount;
			// At or above the maximum, the price group is hidden and no price is looked up.
			bool maxBuilders = buildersCount >= CommonParameters.GetBuildersInfo().GetMaxBuildersCount();
			if(maxBuilders)
			{
				m_GrPrice.SetActive(false);
				m_Amount.text = c_MaxBought;
			} else {
				m_GrPrice.SetActive(true);
				// The price is looked up for the builder that would be bought next; with 2
				// builders, that is index 3.
				int newIndex = GUIManager.m_MyGameManager.m_BuildingManager.m_BuildersCount + 1;
				int price = CommonParameters.GetBuildersInfo().GetPrice(newIndex);
				m_ResInfo.SetInfo(PriceType.Crystals, price, true);
			
				m_Amount.text = StringBuffer.GetConcatString(
					buildersCount.ToString(),"/", CommonParameters.GetBuildersInfo().GetMaxBuildersCount().ToString());
			}
		}

		private static string c_MaxBought;
		#endregion

		#region EVENTS
		/// <summary>
		/// Both overrides are empty, so these base hooks do nothing on this button.
		/// </summary>
		protected override void SwitchButton_Old(bool off){}

		protected override void TurnOffRaycastForTutorial(bool off){}
		#endregion
	}
}
