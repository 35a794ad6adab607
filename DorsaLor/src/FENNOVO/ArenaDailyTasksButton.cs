/*
 * Drives the daily-tasks button on the arena screen, switching between a claim panel and a
 * two-line panel that shows a label plus either a progress count or a countdown. SetupButton and
 * OnEnable choose the panel from the claim flag kept by the base class. UpdateObject refreshes the
 * countdown while a timed quest exists. A click asks GUIManager for permission before it opens the
 * daily tasks window. The labels that SetupButton shows are filled only in Localize, and the tint
 * base color is captured only in Init.
 */
using UnityEngine.Events;

namespace FENNOVO
{
	public class ArenaDailyTasksButton : DailtyTasksButton
	{
		public UnityEngine.GameObject m_OneWordsPanel;
		public UnityEngine.GameObject m_TwoWordsPanel;

		public UnityEngine.UI.Text m_TwoPanelFirstText;
		public UnityEngine.UI.Text m_TwoPanelSecondText;

		private string m_CurrentTasks;
		private string m_NewTasks;

		private UnityEngine.Color m_TextColor;

		protected override void Awake()
		{
			base.Awake();
		}

		public override void SetupButton()
		{
			base.SetupButton();

			// Nothing below runs off the player's own planet, so the panels keep their previous
			// state there.
			if (!GUIManager.m_MyGameManager.IsOnMyPlanet()) return;

			// A running timed quest that cannot yet be claimed gets only its label here;
			// UpdateObject fills its second line as the countdown changes.
			if (m_IsClaim == false && m_TimeQuest != null)
			{
				m_TwoPanelFirstText.text = m_NewTasks;
			}
			else
			{
				if (m_TimeQuest == null)
				{
					// Completed and suspended quests both count as done, so 3 done of 5 shows
					// "3/5".
					int completed = 0;
					for (int i = 0; i < m_ScrollQuestBases.Count; i++)
					{
						if (m_ScrollQuestBases[i].Status == QuestStatus.Completed || m_ScrollQuestBases[i].Status == QuestStatus.Suspend)
							completed++;
					}

					m_TwoPanelFirstText.text = m_CurrentTasks;
					m_TwoPanelSecondText.text = completed + "/" + m_ScrollQuestBases.Count;
				}
				SetupPanels(m_IsClaim);
			}
		}

		#region UPDATE

		public override void UpdateObject(float time)
		{
			if (m_TimeQuest == null) return;

			// A claimable quest is treated as having zero time left, which blanks the second line.
			m_TimeLeft = m_IsClaim ? 0 : m_TimeQuest.TimeLeft;
			// The text is rebuilt only when the remaining time changes, not on every update.
			if (m_PrevTimeLeft != m_TimeLeft)
			{
				m_PrevTimeLeft = m_TimeLeft;
				if (m_PrevTimeLeft > 0)
					m_TwoPanelSecondText.text = LocalizationManager.
												GetTimeLocalization(SunnyFunctions.ConvertTimeToShortForm(m_PrevTimeLeft));
				else
					m_TwoPanelSecondText.text = string.Empty;
			}
		}
		#endregion

		protected override void ShowDailyTasksWindow(UnityEngine.UI.ComplexButton button)
		{
			// Runs after GUIManager decides whether the click is allowed; when there is no current
			// window, nothing opens.
			UnityAction<bool> action = (bool allow) =>
			{
				if (allow)
				{
					GUICanvasWindow currWindow = GUIManager.m_Instance.GetCurrWindow();
					if (currWindow != null)
					{
						if (currWindow.m_WType == GUICanvasWindow.WindowType.PreArena)
						{
							currWindow.FakeHideAndOpen(GUICanvasWindow.WindowType.DailyTasks, true);
						}
						else
						{
							GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.DailyTasks, true, false);
						}
					}
				}
			};

			GUIManager.m_Instance.ButtonClick(action, true);
		}

		public override void Localize()
		{
			base.Localize();
			
			var locHeader = LocalizationManager.GetLocalization("win_dt_tasks");
			SetText(locHeader);

			m_CurrentTasks = LocalizationManager.GetLocalization("win_dt_a");
			m_NewTasks = LocalizationManager.GetLocalization("win_dt_nt");
		}

		private void SetupPanels(bool state)
		{
			m_TwoWordsPanel.SetActive(!state);
			m_OneWordsPanel.SetActive(state);

			// A coroutine can only be started on an active object, so the claim image waits here;
			// OnEnable calls this again to catch up.
			if (IsActive())
			{
				StartCoroutine(Enable(state));
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetupPanels(m_IsClaim);
		}

		private System.Collections.IEnumerator Enable(bool state)
		{
			yield return null;
			m_ClaimImage.gameObject.SetActive(state);
		}

		#region SPECIALS

		public override void SwitchElement(bool off, bool force)
		{
			base.SwitchElement(off, force);

			// All three texts are tinted relative to the header color captured in Init, which
			// replaces their own colors.
			m_Text.color = off ? GUIColors.NON_INTER * m_TextColor : GUIColors.DEFAULT * m_TextColor;
			m_TwoPanelFirstText.color = off ? GUIColors.NON_INTER * m_TextColor : GUIColors.DEFAULT * m_TextColor;
			m_TwoPanelSecondText.color = off ? GUIColors.NON_INTER * m_TextColor : GUIColors.DEFAULT * m_TextColor;
		}

		public override void Init()
		{
			base.Init();
			m_TextColor = m_GHeader.color;
		}
		#endregion
	}
}
