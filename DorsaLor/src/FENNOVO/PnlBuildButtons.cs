/*
 * Drives the building HUD panel: a group of action buttons for the selected building, plus a
 * floating collect button that follows the magic core on screen. Awake wires the button callbacks
 * and the resource-collected event, and SetParent supplies the scale source and shows the panel.
 * While isUpdateAllowed holds, each UpdateObject call re-checks and repositions the collect
 * button. ShowBldButtons subscribes to the selected building's state and construction events, so
 * SwitchButtonsForBulding can refresh the visible buttons as that building changes. Hide and
 * BlockForTutorial gate all of this, and Hide also removes the last fly-out numbers spawned by
 * CollectMagic.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace FENNOVO
{
	public class PnlBuildButtons : MonoBehaviour, IUpdateble, ITutorialBlocker
	{
		public CommonButton m_BtnMagic;
		public GameObject m_GrBuildButtons;
		public List<BuildingButton> m_Buttons;

		//--------------References------------------

		//-----in panel
		float m_ShieldCheckTime;
		/// <summary>
		/// When true, the next update re-evaluates whether the collect button should show;
		/// otherwise m_ShieldCheckTime counts down to the next re-evaluation.
		/// </summary>
		bool m_CheckShield = false;

		//----out of panel
		ICanParentScale m_Parent;

		//----------------------------------

		private bool m_Hidden = true;

		/// <summary>
		/// Turns on debug logging of the collect button's computed screen position and the values
		/// it was built from.
		/// </summary>
		public bool m_ShowLogs = false;

		private bool m_Started = false;
		private bool m_Visible = false;

		/// <summary>
		/// Re-read from the building manager on every update, so it is null whenever no magic core
		/// exists.
		/// </summary>
		private BuildingMineCore m_MagicCore;
		/// <summary>
		/// Destruction handle of the latest fly-out numbers from CollectMagic; Hide destroys them
		/// early if they are still active.
		/// </summary>
		private ObjDestruction m_NumbersDestruction;

		/// <summary>
		/// Seconds between the periodic visibility re-checks of the collect button.
		/// </summary>
		static float c_ShieldCheckTime = 1f;

		/// <summary>
		/// Working vectors and value reused by UpdateCollectBar for its positioning math.
		/// </summary>
		Vector3 m_VTemp;
		Vector3 m_CamPos;
		/// <summary>
		/// Dot values below this count as the core facing away from the camera and switch to the
		/// alternate placement.
		/// </summary>
		static float m_ScalarTolerance = -0.7f;//Dot, -1 = vectors are pointing in - 1, 0 = perpendicular, 1 means same way

		float m_Value;

		/// <summary>
		/// Local scale given to the collect effect while it is still parented under the button's
		/// parent.
		/// </summary>
		const float m_AkviumScale = 100;

		/// <summary>
		/// Hooks each build button to Click, the collect button to CollectMagic, and the global
		/// resource-collected event to MagicCollected.
		/// </summary>
		void Awake()
		{
			GUIEventManager.m_OnResourceCollectClbck += MagicCollected;
			for (int i = 0; i < m_Buttons.Count; i++)
			{
				m_Buttons[i].m_OnBtnClickClbck += Click;
			}
			m_BtnMagic.m_OnBtnClickClbck += CollectMagic;
		}

		/// <summary>
		/// Setting m_CheckShield makes the first allowed update re-evaluate the collect button at
		/// once instead of waiting out a countdown.
		/// </summary>
		void OnEnable()
		{
			m_Visible = true;
			m_CheckShield = true;
		}

		// Use this for initialization
		void Start()
		{
			m_Started = true;
		}

		#region Initialization

		/// <summary>
		/// UpdateCollectBar divides by m_Parent.GetScale(), so the parent must be set before the
		/// panel updates; Hide(false) also shows the panel.
		/// </summary>
		public void SetParent(ICanParentScale parent)
		{
			m_Parent = parent;
			Hide(false);
		}

		#endregion

		#region Iupdateble implementation

		public virtual bool isInitialized()
		{
			return m_Started;
		}

		/// <summary>
		/// Updates need Start to have run, the object to be enabled and the panel not hidden
		/// through Hide.
		/// </summary>
		public virtual bool isUpdateAllowed()
		{
			return (isInitialized() && m_Visible && !m_Hidden);
		}

		public virtual void UpdateObject(float time)
		{
			UpdateCollectBar(time);
		}

		#endregion

		/// <summary>
		/// Keeps the collect button's visibility and screen position in step with the magic core.
		/// Visibility is re-checked at once when m_CheckShield is set, and otherwise after the
		/// c_ShieldCheckTime countdown runs out; with 1 s and 0.02 s frames, that is roughly every
		/// 50 frames.
		/// </summary>
		private void UpdateCollectBar(float time)
		{
			m_MagicCore = GUIManager.m_MyGameManager.m_BuildingManager.m_MagicCore;
			// While shields can't be shown or the tutorial blocks the panel, nothing is touched,
			// so the button keeps its current state.
			if (!GUIManager.CanShowShields() || m_BlockedForTutorial) { return; }//for updation stop

			// Without a core the button is hidden and the flag stays set, so a core that appears
			// later is checked on its first update.
			if (m_MagicCore == null) { m_BtnMagic.Hide(true); m_CheckShield = true; return; }

			//CHECk SELF
			if (m_CheckShield)
			{
				m_CheckShield = false;
				m_ShieldCheckTime = c_ShieldCheckTime;

				// Hidden when the core doesn't show its shield or when the core is itself the
				// selected building.
				m_BtnMagic.Hide(!m_MagicCore.isShowShield() ||
					GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding == m_MagicCore);
			}
			else if (m_ShieldCheckTime > 0) { m_ShieldCheckTime -= time; }
			else
			{
				// The countdown has ended: re-arm it and request a check on the next update, not
				// on this one.
				m_ShieldCheckTime = c_ShieldCheckTime;
				m_CheckShield = true;
			}


			// Positioning runs only while the button is visible, including on the frame it was
			// just shown.
			if (!m_BtnMagic.m_Hidden)
			{
			m_CamPos = (CameraTracker.m_Camera.transform.position).normalized;
			m_VTemp = (m_MagicCore.GetPosition()).normalized;
			// Compares the directions from the origin to the camera and to the core; opposite
			// directions give -1, which is below the tolerance.
			m_Value = Vector3.Dot(m_CamPos, m_VTemp);
			if (m_Value < m_ScalarTolerance)
			{
				// Far side: the anchor goes along the direction halfway between camera and core,
				// at the core's distance. With the core at (0,0,10) and camera direction
				// (0.6,0,-0.8), the dot is -0.8, the sum (0.6,0,0.2) normalizes to about
				// (0.95,0,0.32), and scaling gives (9.5,0,3.2).
				m_VTemp = ((m_VTemp + m_CamPos).normalized) * m_MagicCore.GetPosition().magnitude;
			}
			else
			{
				// Otherwise the anchor sits above the core along its own up axis, raised by its
				// bar height.
				m_VTemp = m_MagicCore.GetPosition() + (m_MagicCore.m_Transform.up).normalized * m_MagicCore.GetBarHeight();
			}

				m_VTemp = CameraTracker.m_Camera.WorldToScreenPoint(m_VTemp);
				// Screen pixels are divided by the parent's scale to get anchored UI units, so
				// (800, 600) at scale 2 becomes (400, 300); z is dropped when assigned to the 2D
				// anchoredPosition.
				m_VTemp.x /= m_Parent.GetScale();
				m_VTemp.y /= m_Parent.GetScale();
				m_BtnMagic.m_RTransform.anchoredPosition = m_VTemp;

				if (m_ShowLogs)
				{
					Debug.Log(">>vt  " + m_VTemp);
					Debug.Log(">>nrm  " + m_MagicCore.GetPosition());
					Debug.Log(">>sc  " + m_Parent.GetScale());
				}
			}
		}

		#region Build buttons handlers

		/// <summary>
		/// Routes a build-button click to the handler for that button's action; any action not in
		/// the switch is ignored.
		/// </summary>
		private void Click(ComplexButton btn)
		{
			BuildingButton bbBtn = btn as BuildingButton;
			switch (bbBtn.m_BAction)
			{
				case BuildingButton.BuildAction.Info:
					ShowBuildingInfo();
					break;
				case BuildingButton.BuildAction.Rotate:
					RotateBuilding();
					break;
				case BuildingButton.BuildAction.SpeedUp:
					SpeedUpBuilding();
					break;
				case BuildingButton.BuildAction.Upgrade:
					UpgradeBuilding();
					break;
				case BuildingButton.BuildAction.Action:
					ExecuteAction();
					break;
				case BuildingButton.BuildAction.Mail:
					ShowMailWindow();
					break;
				case BuildingButton.BuildAction.Repair:
					RepeairTrap();
					break;
				case BuildingButton.BuildAction.RepairAll:
					RepeairAllTraps();
					break;
			}
		}

		/// <summary>
		/// Shows the button group for a selected building, excluding obstacles, and subscribes to
		/// its state and construction events. Buttons are laid out now only if the building is
		/// already Selected and IsPlanetBuilding holds; otherwise BuildingStateChange lays them out
		/// later.
		/// </summary>
		public void ShowBldButtons()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building != null && !(building is BuildingObstacle))
			{
				building.OnStateChange += BuildingStateChange;
				building.AddUnderConstructChangeListener(UnderConstructChange);

				HideBldButtons(false);

				if (building.m_BuildingState == BaseObject.BuildingState.Selected &&
					GameManager.GetGameManager().IsPlanetBuilding())
				{
					SwitchButtonsForBulding(building);
				}
			}
		}

		/// <summary>
		/// Only toggles the group's active state.
		/// </summary>
		public void HideBldButtons(bool hide = true, bool animate = false)
		{
			m_GrBuildButtons.SetActive(!hide);
		}

		public bool isBldButtonsShown()
		{
			return m_GrBuildButtons.activeSelf;
		}

		//for tutorial
		public ComplexButton GetSpeedBtn()
		{
			// Returns null when no button has the SpeedUp action.
			return m_Buttons.Find(x => x.m_BAction == BuildingButton.BuildAction.SpeedUp);
		}

		/// <summary>
		/// The building is re-read from the selection, so this acts on whatever is selected when
		/// the event fires. Normal removes both listeners added in ShowBldButtons, Selected lays
		/// the buttons out again, and Construction changes nothing.
		/// </summary>
		private void BuildingStateChange()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null || building is BuildingObstacle) { return; }

			switch (building.m_BuildingState)
			{
				case BaseObject.BuildingState.Normal:
					building.OnStateChange -= BuildingStateChange;
					building.RemoveUnderConstructChangeListener(UnderConstructChange);
					break;
				case BaseObject.BuildingState.Construction:
					break;
				case BaseObject.BuildingState.Selected:
					if (GameManager.GetGameManager().IsPlanetBuilding())
					{
						SwitchButtonsForBulding(building);
					}
					break;
			}
		}

		/// <summary>
		/// Ignores construction changes from any building other than the current selection.
		/// </summary>
		private void UnderConstructChange(BuildingBase building)
		{
			BuildingBase selBuilding = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (selBuilding == null || selBuilding != building) { return; }

			SwitchButtonsForBulding(selBuilding);
		}

		/// <summary>
		/// Linear search that returns the first button with the action, or null.
		/// </summary>
		private BuildingButton GetButton(BuildingButton.BuildAction action)
		{
			for (int i = 0; i < m_Buttons.Count; i++)
			{
				if (m_Buttons[i].m_BAction == action) { return m_Buttons[i]; }
			}

			return null;
		}

		/// <summary>
		/// Fraction of a magic price the player can cover, used as a button fill. 30 magic against
		/// a price of 120 gives 0.25, and 200 magic gives 1. Zero or negative magic gives 0, and a
		/// price of 0 with positive magic divides to infinity, which clamps to 1.
		/// </summary>
		private float GetNormMagicPriceNeeded(int magicPrice)
		{
			int currMagic = GUIManager.m_MyGameManager.m_LandLord.Magic;
			return currMagic <= 0 ? 0 : Mathf.Min((float)currMagic / magicPrice, 1f);
		}

		/// <summary>
		/// Info is always shown, rotate follows CanRotate and mail appears only for a mailbox.
		/// Action and repair buttons start hidden and are reopened by building type below.
		/// GetButton results are used without null checks, so m_Buttons must hold a button for
		/// every action.
		/// </summary>
		private void SwitchButtonsForBulding(BuildingBase building, bool construction = false)
		{
			BuildingButton infoBtn = GetButton(BuildingButton.BuildAction.Info);
			infoBtn.Hide(false);

			BuildingButton rotateBtn = GetButton(BuildingButton.BuildAction.Rotate);
			rotateBtn.Hide(!building.CanRotate());

			BuildingButton speedBtn = GetButton(BuildingButton.BuildAction.SpeedUp);
			BuildingButton upgradeBtn = GetButton(BuildingButton.BuildAction.Upgrade);
			BuildingButton actBtn = GetButton(BuildingButton.BuildAction.Action);
			BuildingButton mailBtn = GetButton(BuildingButton.BuildAction.Mail);
			BuildingButton repairBtn = GetButton(BuildingButton.BuildAction.Repair);
			BuildingButton repairAllBtn = GetButton(BuildingButton.BuildAction.RepairAll);

			mailBtn.Hide(!(building.m_BuildingType == BuildingType.MailBox));

			actBtn.Hide(true);
			repairBtn.Hide(true);
			repairAllBtn.Hide(true);

			// A building under construction offers speed-up instead of upgrade.
			if (building.m_UnderConstruction)
			{
				speedBtn.Hide(false);
				upgradeBtn.Hide(true);
			}
			else
			{
				speedBtn.Hide(true);
				if (building.CanGetNextLeveInfoToUpgrade())
				{
					upgradeBtn.Hide(false);
					BuildingsInfo.BuildingInfoCommon upgradeInfo = BuildingsInfo.GetUpgradeInfo(building);
					// The fill shows how much of the upgrade's magic cost the player already
					// holds.
					float progr = GetNormMagicPriceNeeded(upgradeInfo.m_Price.GetResourcesCount(GameResourceType.Magic));
					upgradeBtn.SetProgress(progr);
				}
				else
				{
					upgradeBtn.Hide(true);
				}
			}

			switch (building.m_BuildingType)
			{
				case BuildingType.AntimageHouse:
				case BuildingType.FireHouse:
				case BuildingType.WaterHouse:
				case BuildingType.EarthHouse:
				case BuildingType.AirHouse:
				case BuildingType.HeroAltar:
				case BuildingType.ArenaPortal:
					// Action is hidden only for a level-1 building that is still under
					// construction.
					if ((building.m_Level == 1 && !building.m_UnderConstruction) ||
						building.m_Level > 1)
					{
						actBtn.Hide(false);
						actBtn.SetAction(building);
					}
					break;
				case BuildingType.Trap_Spikes:
				case BuildingType.Trap_Bomb:
				case BuildingType.Trap_Trampoline:
				case BuildingType.Trap_Trap:
					TrapBuilding trap = building as TrapBuilding;
					// Broken traps get both repair buttons, each filled against its own magic
					// price: this trap's, and the building manager's price for repairing all.
					if (trap != null && trap.IsBroken())
					{
						repairBtn.Hide(false);
						repairAllBtn.Hide(false);

						Price repPr = trap.GetRepairPrice();
						float prg = GetNormMagicPriceNeeded(repPr.GetResourcesCount(GameResourceType.Magic));
						repairBtn.SetProgress(prg);

						repPr = GUIManager.m_MyGameManager.m_BuildingManager.GetRepairAllPrice();
						prg = GetNormMagicPriceNeeded(repPr.GetResourcesCount(GameResourceType.Magic));
						repairAllBtn.SetProgress(prg);
					}
					break;
			}
		}

		#endregion

		#region Collect handling

		/// <summary>
		/// Deselects, collects from the core, then spawns the collect effect and "+N" fly-out
		/// numbers at the button's position. m_MagicCore comes from the latest update, and the
		/// button is hidden whenever that value is null.
		/// </summary>
		private void CollectMagic(ComplexButton cbtn)
		{
			DeselectBuilding();

			int collectedMagic = m_MagicCore.CollectResources();

			GameObject akv = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Get_MineResources, true);
			Transform corrTransform = akv.transform;
			// Parenting under the button's parent lets position and scale be set in UI space; the
			// later parent = null keeps the resulting world placement.
			corrTransform.parent = m_BtnMagic.m_RTransform.parent;
			corrTransform.localPosition = m_BtnMagic.m_RTransform.localPosition;
			corrTransform.localRotation = Quaternion.identity;
			corrTransform.localScale = Vector3.one * m_AkviumScale;
			corrTransform.parent = null;

			//FlyOut Numbers
			GameObject go = PrefabManager.GetInstantiatedChestFlyOutNumbers();
			FlyOutNumbersInfo foni = go.GetComponent<FlyOutNumbersInfo>();
			// Kept so that Hide can destroy the numbers early.
			m_NumbersDestruction = go.GetComponent<ObjDestruction>();
			foni.SetupFlyOutNumbersInfo(GUIColors.CHEST_TEXT_APPIRE_TEXT_AQVIUM, GUIColors.CHEST_TEXT_APPIRE_TEXT_AQVIUM_SECOND, "+" + collectedMagic);
			// worldPositionStays false keeps local values, which the next lines overwrite to match
			// the button.
			foni.m_RectTransform.SetParent(m_BtnMagic.transform.parent, false);
			foni.m_RectTransform.localScale = Vector2.one;
			foni.m_RectTransform.localRotation = Quaternion.identity;
			foni.m_RectTransform.localPosition = m_BtnMagic.m_RTransform.localPosition;
		}

		/// <summary>
		/// Resource collection anywhere triggers an immediate visibility re-check of the collect
		/// button.
		/// </summary>
		private void MagicCollected()
		{
			ForceShield();
		}

		/// <summary>
		/// Requests a re-check on the next update; ignored while the panel is hidden, since updates
		/// don't run then.
		/// </summary>
		public void ForceShield()
		{
			if (!m_Hidden)
			{
				m_CheckShield = true;
			}
		}

		#endregion

		#region // building action handlers

		/// <summary>
		/// Confirms construction when the player holds the level's full price; otherwise opens the
		/// crystal dialog for construction.
		/// </summary>
		private void AcceptConstruction()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null) { return; }

			BuildingsInfo.BuildingInfoCommon infoFL = BuildingsInfo.GetInfoForLevel(building.m_BuildingType, building.m_Level);
			if (infoFL == null) { return; }

			if (!GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(infoFL.m_Price))
			{
				GUIManager.m_Instance.OpenUseCrystalsForBuilding(building, GUICanvasUseCrystals.UseType.Construct);
			}
			else
			{
				building.ConfirmConstruction();
			}
		}

		private void RejectConstruction()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null) { return; }

			building.DenyConstruction();
		}

		/// <summary>
		/// Opens the crystal speed-up dialog, but only when level info exists for the building's
		/// type and level.
		/// </summary>
		private void SpeedUpBuilding()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null) { return; }

			BuildingsInfo.BuildingInfoCommon infoFL = BuildingsInfo.GetInfoForLevel(building.m_BuildingType, building.m_Level);
			if (infoFL == null) { return; }

			GUIManager.m_Instance.OpenUseCrystalsForBuilding(building, GUICanvasUseCrystals.UseType.SpeedUp);
		}

		private void DeselectBuilding()
		{
			if (InputControllerBuildings.m_Instance != null)
			{
				InputControllerBuildings.m_Instance.SelectObject(null);
			}
		}

		private void UpgradeBuilding()
		{
			GUIManager.m_Instance.OpenUpgrade();
			DeselectBuilding();
		}

		private void ShowBuildingInfo()
		{
			GUIManager.m_Instance.OpenInfo();
			DeselectBuilding();
		}

		private void ShowMailWindow()
		{
			GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.Mail, true, true, false);
		}

		/// <summary>
		/// Shows a spend-resources confirmation with the trap's repair price, and the trap is
		/// captured at click time. The repair runs only in the callback, which shows any non-OK
		/// result as a localized message and then deselects.
		/// </summary>
		private void RepeairTrap()
		{
			TrapBuilding trap = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as TrapBuilding;
			if (trap != null)
			{
				string txt = GUICanvasPlanet.c_FixHeader;
				string txt2 = GUICanvasPlanet.c_FixTrapMessage;
				Price repPr = trap.GetRepairPrice();
				UnityEngine.Events.UnityAction clbck = () =>
				{
					InstanceErrors result = trap.RepairTrap();
					if (result != InstanceErrors.OK)
					{
						GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(result), GUICanvasMessage.Kind.Normal);
					}
					DeselectBuilding();
				};
				GUIManager.m_Instance.OpenSpendResources(txt, txt2, repPr, clbck);
			}
		}

		/// <summary>
		/// Same flow as RepeairTrap, but for all traps, priced and repaired by the building
		/// manager.
		/// </summary>
		private void RepeairAllTraps()
		{
			string txt = GUICanvasPlanet.c_FixHeader;
			string txt2 = GUICanvasPlanet.c_FixAllTrapsMessage;
			Price repPr = GUIManager.m_MyGameManager.m_BuildingManager.GetRepairAllPrice();
			UnityEngine.Events.UnityAction clbck = () =>
			{
				InstanceErrors result = GUIManager.m_MyGameManager.m_BuildingManager.RepairAllTraps();
				if (result != InstanceErrors.OK)
				{
					GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(result), GUICanvasMessage.Kind.Normal);
				}
				DeselectBuilding();
			};
			GUIManager.m_Instance.OpenSpendResources(txt, txt2, repPr, clbck);
		}

		private void RotateBuilding()
		{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null) { return; }

			building.RotateBuilding();
		}

		/// <summary>
		/// The selection is read inside the ButtonClick callback, and only when allowed, so it
		/// reflects that moment. Each building type opens its own window; ArenaPortal deselects
		/// first, and unlisted types do nothing.
		/// </summary>
		private void ExecuteAction()
		{
			GUIManager.m_Instance.ButtonClick((allow) =>
			{
				if (allow)
				{
			BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
			if (building == null) { return; }

			switch (building.m_BuildingType)
			{
				case BuildingType.ArenaPortal:
					if (InputControllerBuildings.m_Instance != null)
					{
						InputControllerBuildings.m_Instance.SelectObject(null);
					}
					GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.PreArena, true, false, true);
					break;
				case BuildingType.AntimageHouse:
				case BuildingType.FireHouse:
				case BuildingType.WaterHouse:
				case BuildingType.EarthHouse:
				case BuildingType.AirHouse:
				case BuildingType.HeroAltar:
					GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.ScrollTree, true, false, true);
					break;
				case BuildingType.CreaturesPortal:
					GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.ArmyManager, true, false, false, true);
					break;
				case BuildingType.House:
					GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.ArmyDefense, true, false, false, true);
					break;
					}
				}
			}, true);
		}

		#endregion

		#region ITutorialBlocker implementation

		/// <summary>
		/// Checked by UpdateCollectBar so the collect button stays hidden while the tutorial blocks
		/// it.
		/// </summary>
		bool m_BlockedForTutorial = false;

		/// <summary>
		/// Method allows off/on blocking interactive objects
		/// </summary>
		/// <param name="off"></param>
		public virtual void BlockForTutorial(bool off)
		{
			m_BlockedForTutorial = off;
			// Blocking hides the collect button directly; unblocking re-checks it instead of
			// showing it outright.
			if (off)
			{
				m_BtnMagic.Hide(true);
			}
			else
			{
				ForceShield();
			}
		}

		#endregion

		//----------------------------------

		public void Hide(bool hide, bool animate = false)
		{
			// Repeating the current state is a no-op, so repeated SetParent calls don't re-run
			// this.
			if (m_Hidden == hide) { return; }
			m_Hidden = hide;

			if (hide)
			{
				HideBldButtons(true);
				m_BtnMagic.Hide(true);

				// Destroys fly-out numbers still on screen so they don't outlive the hidden panel.
				if (m_NumbersDestruction != null && m_NumbersDestruction.gameObject.activeSelf)
				{
					m_NumbersDestruction.DestroyNow();
				}
			}

			// The reference is dropped on show as well as on hide.
			m_NumbersDestruction = null;

			// Toggling the object fires OnEnable/OnDisable, which keep m_Visible in step and set
			// m_CheckShield on show.
			gameObject.SetActive(!hide);
		}

		void OnDisable()
		{
			m_Visible = false;
		}
	}
}
