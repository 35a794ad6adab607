/*
 * Shows a congratulations window for the local player's league. On Awake it wires the exit and
 * show buttons, subscribes to the scene-load player-init event and fills the league icon and the
 * "name + Roman division" label right away. While the window is enabled, a 3D gladiator character
 * stays on screen: it is created in OnEnable and removed in OnDisable. The show button opens the
 * League window behind an event blocker, and the exit button returns either to the parent scene
 * window through a blur or to the previous window. A callback given to SetData runs once before
 * any close or hide.
 */
using UnityEngine;
using DorsaLor.Guild;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUICanvasLeagueUpdate : GUICanvasFloat, IEventable
	{
		public CommonButton m_BtnEscape;
		public TextButton m_BtnShow;
		public Text m_Header;
		public Text m_Hint;
		public Image m_IcoLeague;
		public Text m_LeaguesName;

		private GameObject m_Gladiator;
		
		private UnityAction m_CloseCallback;
		
		protected override void Awake()
		{
			m_WType = WindowType.LeagueUpdate;
			base.Awake();
			m_BtnEscape.onClick.AddListener(OnBtnExit);
			m_BtnShow.m_OnBtnClickClbck += ShowLeagues;
			GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
			// Called directly as well as on the event, so the labels are filled when player data
			// already exists and not only after a later scene load.
			FirstScenePlayerInit();
		}

		public override void Localize()
		{
			m_BtnShow.SetText(LocalizationManager.GetLocalization("win_show"));
			m_Header.text = LocalizationManager.c_Gratz;
			m_Hint.text = LocalizationManager.GetLocalization("win_lu_ht");
		}

		protected override bool FirstScenePlayerInit()
		{
			// Returns false and leaves the labels untouched when the base init or the planet GUI
			// check fails.
			if (!base.FirstScenePlayerInit())
			{
				return false;
			}
			if (!GUIManager.CanUpdateMyPlanetGUI())
			{
				return false;
			}
			if (GUIManager.m_MyGameManager.m_LandLord != null)
			{
				var leagueInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
				// Outside a league the icon and name keep whatever they showed before; for a
				// league in division 3 the label becomes "<league name> III".
				if (leagueInfo.IsInLeague())
				{
					m_IcoLeague.sprite = GUIPool.m_Instance.GetLeagueImage(leagueInfo.GetLeague());
					var leagueName = LocalizationManager.GetLeagueNameLocalization(leagueInfo.GetLeague());
					m_LeaguesName.text = StringBuffer.GetConcatString(leagueName, " ", LocalizationManager.GetRomanNumber(leagueInfo.GetDivision()));
				}
			}
			return true;
		}
		
		public void SetData(UnityAction callback)
		{
			// Only one callback is held: a second SetData before closing replaces the first.
			m_CloseCallback = callback;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Clears any building selection when the window appears.
			if(InputControllerBuildings.m_Instance != null)
				InputControllerBuildings.m_Instance.SelectObject(null);
			SwitchChick(true);
		}

		private void SwitchChick(bool on)
		{
			if (on)
			{
				// The null check keeps a single gladiator even if OnEnable runs again without an
				// OnDisable in between.
				if (m_Gladiator == null)
				{
					m_Gladiator = GUI3DWorld.CreateCharacter(PrefabPlanetCharacters.Gladiator, new Vector2(0.15f, 0f), 1f);
				}
			}
			else if (m_Gladiator != null)
			{
				GUI3DWorld.RemoveObjectFromScreen(m_Gladiator);
				m_Gladiator = null;
			}
		}

		private void ShowLeagues(ComplexButton cbtn)
		{
			// ButtonClick reports through allow; when it is false nothing happens.
			GUIManager.m_Instance.ButtonClick(allow =>
			{
				if (!allow) return;
				// Registers a blocker for the League window, then closes this window and opens
				// League.
				AddEventBlocker();
				CloseAndOpen(WindowType.League, true);
			}, true);
		}
		
		public void GetEventData()
		{
		}

		public void AddEventBlocker()
		{
			GUIManager.m_Instance.AddEventBlocker(WindowType.League);
		}

		public void MarkEventAsShown()
		{
		}

		protected override void OnBeforeAnyCloseOrHide()
		{
			base.OnBeforeAnyCloseOrHide();
			// Clearing after the call makes the callback fire at most once per SetData.
			if (m_CloseCallback != null)
			{
				m_CloseCallback();
				m_CloseCallback = null;
			}
		}
		
		protected override void OnBtnExit()
		{
			GUIManager.m_Instance.ButtonClick(allow =>
			{
				if (!allow) return;
				MarkEventAsShown();
				// When the parent is not a GUICanvasWindow, the code falls back to simply
				// reopening the previous window.
				var win = m_Parent as GUICanvasWindow;
				if (win != null)
				{
					// The parent's base window type decides the route: scene windows are reopened
					// together with their scene once the blur is switched on, and other windows
					// just go back to the previous one.
					var wtype = GetBaseWType(win.m_WType);
					if (GUIManager.isSceneWindow(wtype))
					{
						UnityAction callback = () => GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(true, win.m_WType, false, false, true, true);
						GUIManager.m_Instance.m_WinWait.SwitchBlur(true, callback);
					}
					else
					{
						CloseAndOpenPrev(true);
					}
				}
				else
				{
					CloseAndOpenPrev(true);
				}
			}, true);
		}

		protected override void OnDisable()
		{
			// Removes the character so it does not stay in the 3D world while the window is
			// hidden.
			SwitchChick(false);
		}
	}
}
