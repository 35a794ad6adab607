using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Quests.Info.ScrollTask;

namespace FENNOVO
{
	/// <summary>
	/// Button of the daily (scroll) tasks. SetupButton reads the player's scroll tasks: whether a
	/// chest can be claimed (m_IsClaim) and the task whose new round is nearest (m_TimeQuest).
	/// A click opens the daily tasks window.
	/// </summary>
	public class DailtyTasksButton : TextButton
	{
		public Image m_ClaimImage;

		protected List<ScrollQuestBase> m_ScrollQuestBases = new List<ScrollQuestBase>();
		protected ScrollQuestBase m_TimeQuest;
		protected bool m_IsClaim;
		protected int m_TimeLeft;
		protected int m_PrevTimeLeft = -1;

		protected override void Awake()
		{
			base.Awake();
			m_OnBtnClickClbck += ShowDailyTasksWindow;
		}

		public virtual void SetupButton()
		{
			m_IsClaim = false;
			m_TimeQuest = null;
			m_PrevTimeLeft = -1;
			m_ScrollQuestBases = new List<ScrollQuestBase>();

			GameManager gm = GUIManager.m_MyGameManager;
			if (gm == null || gm.GetPlayerInfo(null) == null) return;

			List<ScrollQuestBase> tasks = gm.GetPlayerInfo(null).PlayerQuests.GetScrollTasks();
			if (tasks == null) return;
			m_ScrollQuestBases = tasks;

			for (int i = 0; i < tasks.Count; i++)
			{
				// A completed chest waits for its reward.
				if (tasks[i].Status == QuestStatus.Complete)
				{
					m_IsClaim = true;
				}
				// A taken reward counts down to the next round; the nearest one is shown.
				else if (tasks[i].Status == QuestStatus.RewardTaken && tasks[i].TimeLeft > 0)
				{
					if (m_TimeQuest == null || tasks[i].TimeLeft < m_TimeQuest.TimeLeft)
						m_TimeQuest = tasks[i];
				}
			}
		}

		protected virtual void ShowDailyTasksWindow(ComplexButton button)
		{
			GUIManager.m_Instance.ButtonClick((bool allow) =>
			{
				if (allow) GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.DailyTasks, true);
			}, true);
		}
	}
}
