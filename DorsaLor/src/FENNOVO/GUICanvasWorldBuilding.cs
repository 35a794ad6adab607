/*
 * Shows confirm and reject buttons around the selected building while it is placed for
 * construction, and a name and level label above it when it is selected. Awake subscribes to the
 * selected-building event; BuildingSelected then hooks that building's state-change, move and
 * under-construct events, and BuildingStateChange shows or hides the controls for each state,
 * unhooking them once the state is Normal. Each LateUpdateObject projects the building to screen
 * space and converts it to canvas units with the scale from CalcScaleFactor to place the label and
 * buttons. Confirming checks the resource price first and opens the crystals window if it falls
 * short.
 */
using UnityEngine;



using UnityEngine.UI;

namespace FENNOVO{
	public class GUICanvasWorldBuilding : MonoBehaviour, IUpdateble, ILocalizable
	{
		/// <summary>
		/// Angle in radians between the two buttons, centred on straight up.
		/// </summary>
		public static float BTN_ANGLE=0.75f;
		/// <summary>
		/// Distance of each button from the building's projected base, in canvas units.
		/// </summary>
		public static float BTN_RADIUS=125f;

		public IcoTextButton m_BtnYes;
		public IcoTextButton m_BtnNo;
		public RectTransform m_RTransform;
		public RectTransform m_GrLabels;
		public Text m_BuildName;
		public Text m_BuildLevel;

		/// <summary>
		/// Selects the canvas used for the scale factor and for the camera setup in OnEnable.
		/// </summary>
		public GUICanvasWindow.CanvasType m_CanType=GUICanvasWindow.CanvasType.Screen1;
		/// <summary>
		/// Localized level prefix cached by Localize and put before the building level.
		/// </summary>
		private string m_Level;
		private float m_WinScale;
		private float m_WinHeight,m_WinWidth;

		private bool m_Awaken=false;
		private bool m_Started=false;

		private bool m_Visible=false;
		private static int c_ActiveButtons=2;
		private int m_Counter = 0;
		private Vector2 m_VTemp;

		#region MAIN
		private void CalcScaleFactor()
		{
			RectTransform rt = GUIManager.m_Instance.GetCanvasRTrsByType(m_CanType);

			if (rt == null)
			{
				return;
			}
			// This works out to Screen.height / canvas height. On a 1920x1080 screen with a
			// 1280x720 canvas: 1920 / ((720 * 1920) / 1080) = 1920 / 1280 = 1.5 pixels per canvas
			// unit.
			m_WinScale = Screen.width / ((rt.sizeDelta.y * Screen.width) / Screen.height);
			m_WinHeight = rt.sizeDelta.y;
			m_WinWidth = rt.sizeDelta.x;
		}

		public void ScaleChange()
		{
			// Ignored until Awake has finished, because the canvas lookup and buttons are set up
			// there.
			if (!m_Awaken)
				return;

			CalcScaleFactor();
		}



		private void Awake()
		{
			GUIManager.m_Instance.SubscribeToLocalChange(this);
			GUIEventManager.m_OnSelectedBuildingChgClbck += BuildingSelected;
			m_BtnYes.Init ();
			m_BtnNo.Init ();
			m_BtnYes.m_OnBtnClickClbck += Confirm;
			m_BtnNo.m_OnBtnClickClbck += Reject;
			// Buttons start hidden until a building enters the Construction state.
			m_BtnYes.Hide (true);
			m_BtnNo.Hide (true);
			Localize();
			CalcScaleFactor();
			m_Awaken=true;
		}
		public void Localize()
		{
			m_Level=LocalizationManager.GetLocalization ("win_lvl");
		}

	    private void Start()
	    {
	        m_Started = true;
	    }

		/// <summary>
		/// Each enable hides the controls and points the canvas at the tracking camera at the
		/// GUIManager plane distance.
		/// </summary>
		void OnEnable () {
			HideBuildingButtons ();

			Canvas can = GUIManager.m_Instance.GetCanvasByType (m_CanType);
			if (can != null) {
				can.worldCamera = CameraTracker.m_Camera;
				can.planeDistance = GUIManager.CamWin_Distance;
			}
		}


		private void Confirm(ComplexButton btn){
			AcceptConstruction();
		}

		private void Reject(ComplexButton btn){
			RejectConstruction ();
		}

		#endregion

		private void BuildingSelected()
		{
            BuildingManager bldMgr = GUIManager.m_MyGameManager.m_BuildingManager;
			BuildingBase building = bldMgr.m_SelectedBuilding as BuildingBase;
			if (building == null || building is BuildingObstacle)
			{
				HideBuildingButtons();
				return;
			}
			// These handlers stay attached until the building reaches the Normal state.
			bldMgr.m_SelectedBuilding.OnStateChange += BuildingStateChange;
			bldMgr.m_SelectedBuilding.OnMakeMove +=  BuildingMove;
			building.AddUnderConstructChangeListener(UnderConstructChange);
		}



		private void UnderConstructChange(BuildingBase building){
			BuildingBase currSelBld = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (currSelBld == null || currSelBld != building)
				return;
		}


		private void BuildingMove()
		{
            BuildingManager bldMgr = GUIManager.m_MyGameManager.m_BuildingManager;
			BuildingBase building = bldMgr.m_SelectedBuilding as BuildingBase;
			if (building == null || building.m_BuildingState != BaseObject.BuildingState.Construction)
				return;
			// The yes button's first SwitchButton argument is true when the current spot is not
			// appropriate.
			m_BtnYes.SwitchButton(!building.IsPossitionAppropriate(),true);
		}

		private void BuildingStateChange()
		{
            BuildingManager bldMgr = GUIManager.m_MyGameManager.m_BuildingManager;
			BuildingBase building = bldMgr.m_SelectedBuilding as BuildingBase;
			if (building == null)
				return;
			switch (building.m_BuildingState)
			{
			case BaseObject.BuildingState.Normal:
				{
					building.OnStateChange -= BuildingStateChange;
					building.OnMakeMove -= BuildingMove;
					building.RemoveUnderConstructChangeListener(UnderConstructChange);
					HideBuildingButtons();
				}
				break;
			case BaseObject.BuildingState.Construction:
				{
					m_BtnYes.Hide(false);
					m_BtnNo.Hide(false);
					m_BtnYes.SwitchButton(!building.IsPossitionAppropriate(),true);
				}
				break;
			case BaseObject.BuildingState.Selected:
				{
					HideBuildingButtons();
					// Traps get no name or level label.
					if(!(building is DungeonTrap)){
						m_GrLabels.gameObject.SetActive(true);
						m_BuildName.text = LocalizationManager.GetBuildingLocalization(building.m_BuildingType);
						m_BuildLevel.text =  m_Level+" "+building.m_Level;
					}
				}
				break;
			}
		}

	    public bool isInitialized()
	    {
	        return m_Started;
	    }

	    public bool isUpdateAllowed()
	    {
	        // UpdateCircleBtns dereferences these managers and the camera without checks, so each
	        // must exist before updates are allowed.
	        return isInitialized() && m_Visible && GUIManager.m_MyGameManager != null && GUIManager.m_MyGameManager.m_BuildingManager != null && InputControllerBuildings.m_Instance != null && CameraTracker.m_Camera != null;
	    }

	    public void LateUpdateObject(float time)
		{
            UpdateCircleBtns();
        }
	    public void UpdateObject(float time)
	    {
	    }

        private void UpdateCircleBtns()
		{
            if (GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding != null)
			{
				BaseObject obj = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding;


				if(obj is BuildingObstacle){
					return;
				}

				// The label is anchored at bar height above the object.
				Vector2 objScreen =  CameraTracker.m_Camera.WorldToScreenPoint (obj.GetPosition()+obj.m_Transform.up.normalized*obj.GetBarHeight());

				// Divides pixels by the scale and subtracts half the canvas size, moving the
				// origin to the centre. With scale 1.5 and a 1280x720 canvas, pixel (960,540)
				// becomes (0,0).
				objScreen = new Vector2 (objScreen.x/m_WinScale-m_WinWidth/2, objScreen.y/m_WinScale-m_WinHeight/2);

				m_GrLabels.anchoredPosition=objScreen;

				objScreen =  CameraTracker.m_Camera.WorldToScreenPoint (obj.GetPosition());

				objScreen = new Vector2 (objScreen.x/m_WinScale-m_WinWidth/2, objScreen.y/m_WinScale-m_WinHeight/2);

				SetButtonPos (m_BtnYes,objScreen, 0);
				SetButtonPos (m_BtnNo,objScreen, 1);
			}
		}
		private void SetButtonPos(ComplexButton cbtn,Vector2 bldPos, int index){
			// Hidden buttons are not repositioned.
			if (cbtn.m_Hidden) return;
			// Index 0 sits at pi/2 - 0.375, about 1.196 rad, giving an offset of about (45.7,
			// 116.3) at radius 125; index 1 sits at about 1.946 rad, the mirror offset (-45.7,
			// 116.3).
			float angle = Mathf.PI / 2 - BTN_ANGLE / 2 + index * BTN_ANGLE;

			m_VTemp.y = bldPos.y + Mathf.Sin (angle) * BTN_RADIUS;
			m_VTemp.x = bldPos.x + Mathf.Cos (angle) * BTN_RADIUS;
			cbtn.m_RTransform.anchoredPosition = m_VTemp;
		}
		private void AcceptConstruction()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;

			if (building == null)
				return;
			// Price is looked up for the building's type and current level; with no entry nothing
			// happens.
			BuildingsInfo.BuildingInfoCommon info=BuildingsInfo.GetInfoForLevel (building.m_BuildingType, building.m_Level);
			if (info == null) return;
			// With too few resources the player is sent to the crystals window instead of
			// confirming.
			if(!(GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(info.m_Price))){
				GUIManager.m_Instance.OpenUseCrystalsForBuilding(building, GUICanvasUseCrystals.UseType.Construct);
			}else{
				building.ConfirmConstruction ();
			}






		}
		private void RejectConstruction()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null)
				return;

			building.DenyConstruction ();
		}
		private void HideBuildingButtons()
		{
            // Exceptions from hiding are caught and dropped, so callers carry on.
            try{
                m_BtnYes.Hide(true);
                m_BtnNo.Hide(true);
                m_GrLabels.gameObject.SetActive(false);
            }catch(System.Exception){

            }
        }

		/// <summary>
		/// Unlike the world canvas, switching off only deactivates; it leaves the subscriptions in
		/// place.
		/// </summary>
		public void Switch(bool on){
			gameObject.SetActive (on);
			m_Visible = on;
		}
    }
}
