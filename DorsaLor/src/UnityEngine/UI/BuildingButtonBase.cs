/*
 * Button for placing one building type from a build menu: it shows the type's header, its icon and
 * a current/max count for that building. SetInfo takes a BuildingInfoCommon as its first argument
 * and works out the level that sets the limits. SetupLevel then reads the current count from the
 * building manager and the maximum from that level's requirements. It marks the button unavailable
 * once the limit is reached.
 */
using UnityEngine;
using UnityEngine.UI;

using FENNOVO;

namespace UnityEngine.UI
{
	public class BuildingButtonBase : ComplexButton
	{
		public Text						m_Header;
		public Graphic					m_Back;
		public Text						m_AvailableAmount;
		public Image					m_ImgIcon;
		public BuildingType				m_BType;

		#region SET_INFO
		protected override void	SetInfo(params object[] obj)
		{
			// Null or empty arguments leave the previous info untouched.
			if (obj == null || obj.Length == 0)	return;
			
			m_Info				= obj[0];

			m_BuiddingInfo = m_Info as BuildingsInfo.BuildingInfoCommon;

			// An object of any other type is still stored in m_Info, but nothing on screen
			// changes.
			if (m_BuiddingInfo != null)
			{
				BuildingManager buildManager	= GUIManager.m_MyGameManager.m_BuildingManager;

				int currentTHLevel				= 0;
				bool hhCase						= BuildingManager.IsHeroHouse(m_BuiddingInfo.m_Type);
				if(hhCase)
				{
					var altar					= GUIManager.m_MyGameManager.m_BuildingManager.m_HeroAltar;
					if(altar != null)
						currentTHLevel			= Mathf.Max(altar.GetWorkingLevel() - 1, 0);
				} else {
					currentTHLevel				= buildManager.GetMyLevel();
				}

				m_BType			= m_BuiddingInfo.m_Type;
				
				m_Header.text	= LocalizationManager.GetBuildingLocalization(m_BuiddingInfo.m_Type);

				SetIconImage					(m_BuiddingInfo.m_Type);

				SetupLevel						(currentTHLevel);
			}
		}
		
		public void SetupLevel(int lvl)
		{
			BuildingManager						buildManager		= GUIManager.m_MyGameManager.m_BuildingManager;
			BuildingsInfo.BuildingsRequirements buildReq			= BuildingsInfo.GetBuildingsRequirements(lvl);

			m_CurrentBuildingCount												= buildManager.m_CurrentBuildingsCount[(int)m_BuiddingInfo.m_Type];
			m_MaxBuildingCount													= buildReq.m_AmmountOfBuildingsAvailable[(int)m_BuiddingInfo.m_Type].m_MaxAmmount;
			// For example, 4 built out of a maximum of 4 marks the button unavailable.
			m_NotAvailable		= m_CurrentBuildingCount >= m_MaxBuildingCount;

			// The count text is refreshed only when it is already visible.
			if(m_AvailableAmount.gameObject.activeSelf)
			{
				ShowAmount(true);
			}
		}

		public BuildingsInfo.BuildingInfoCommon GetInfo()
		{
			return m_BuiddingInfo;
		}

		protected void SetIconImage(BuildingType btype)
		{
			Sprite img							= GUIPool.m_Instance.GetBuildingImg(btype, 0);

			// A type with no image hides the icon object instead of keeping the previous sprite.
			if(img == null)
			{
				m_ImgIcon.gameObject.SetActive(false);
				return;
			}

			m_ImgIcon.gameObject.SetActive(true);
			m_ImgIcon.sprite					= img;
		}

		public void ShowAmount(bool state)
		{
			m_AvailableAmount.ShowElement(state);
			if(!state)	return;

			m_AvailableAmount.text			= m_CurrentBuildingCount.ToString();
			m_AvailableAmount.text			+= "/" + m_MaxBuildingCount;
		}
		#endregion

		#region ACCESSORS
		public int CurrentBuildingCount
		{
			get { return m_CurrentBuildingCount; }
		}

		public int MaxBuildingCount
		{
			get { return m_MaxBuildingCount; }
		}

		public bool NotAvailable
		{
			get { return m_NotAvailable; }
		}
		#endregion

		#region OBJECTS
		private object								m_Info;
		protected BuildingsInfo.BuildingInfoCommon	m_BuiddingInfo;
		#endregion

		#region MEMBERS
		private int									m_CurrentBuildingCount;
		private int									m_MaxBuildingCount;
		private bool								m_NotAvailable;
		#endregion
	}
}
