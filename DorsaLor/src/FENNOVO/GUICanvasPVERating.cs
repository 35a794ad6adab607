/*
 * Lists the players' PVE rating in a recycled SmartScroll, showing RatingHistory's top list and
 * the player's own history part as one sequence. SetupScroll counts the cells: it merges the two
 * lists when their positions overlap or touch, and otherwise leaves one empty spacer cell between
 * them. OnElementChange maps each cell index back to an entry by the same rule, so both methods
 * must stay in step through m_ConnectedCellsCount. Content is rebuilt when the scroll initializes,
 * on UpdateContent, and when a Players rating answer arrives while the page is active. Clicking a
 * row opens the action panel for that player and guild.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	public sealed class GUICanvasPVERating : GUICanvasPage
	{
		public SmartScroll m_Scroll;
		
		[Header("Headers for localization")]
		public Text m_PlName;

		protected override void UpdateUIAfteScale()
		{
			base.UpdateUIAfteScale();
			m_Scroll.TryInit(GetCanParentScale(), 0f, 0);
		}

		protected override void Awake()
		{
			base.Awake();
			m_WType = WindowType.PVERating;
			m_Scroll.m_OnInitClbck += OnInitScroll;
			m_Scroll.m_OnElementChangeClbck += OnElementChange;
			m_Scroll.m_OnSetupSubscriptionClbck += OnSetupSibscription;
			GUIEventManager.m_OnRatingHistoryAnswerClbck += OnRatingHistory;
		}

		private void OnSetupSibscription(GameObject arg0)
		{
			var mapVIL = arg0.GetComponent<PVEPlayerInfo>();
			if (mapVIL != null)
			{
				// Each newly set up cell gets the select handler, which opens the action bubble
				// anchored at that row.
				mapVIL.m_OnSelect += OnSelect;
			}
		}

		private void OnSelect(PVEPlayerInfo obj)
		{
			GUIManager.m_Instance.ActionPanel.ShowActions(obj.GetComponent<RectTransform>(),PnlActions.BubbleType.Everywhere,obj.GuildName  ,  obj.GuildId,obj.GuildType,obj.PlayerName ,true, true);
		}

		public override void Localize()
		{
			base.Localize();
			m_PlName.text = LocalizationManager.GetLocalization("win_name");
		}

		public override void UpdateContent()
		{
			if (m_Scroll.isInitialized())
			{
				SetupScroll();
			}
		}

		private void OnRatingHistory(RatingHistory.RatingType rt)
		{
			// Answers arriving while the page is inactive, or for other rating types, are ignored
			// here.
			if (!gameObject.activeSelf)
				return;
			if (rt != RatingHistory.RatingType.Players)
				return;
			UpdateContent();
		}

		private void OnInitScroll()
		{
			m_Scroll.TryInit(GetCanParentScale(), 0f, 0);
			SetupScroll();
		}

		/// <summary>
		/// Counts the history rows that repeat or directly follow the top list, as lastTop + 1 -
		/// firstHist + 1; 0 means the lists are apart and a spacer cell sits between them.
		/// </summary>
		private int m_ConnectedCellsCount = 0;
		
		private void SetupScroll()
		{
			var arrTop = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Players, true);
			var arrHist = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Players, false);
			m_ConnectedCellsCount = 0;
			var count = 0;
			if (arrTop != null)
			{
				count = arrTop.Count;
				if (arrHist != null)
				{
					if (arrHist.Count > 0)
					{
						var positionFirstHist = arrHist[0]["pos"].AsInt;
						var positionLastTop = arrTop[arrTop.Count - 1]["pos"].AsInt;
						// Example: the top list ends at pos 10. A history starting at 9 gives
						// 10+1-9+1 = 3, a history starting at 11 gives 1, and a history starting
						// at 12 fails the test and leaves 0.
						if (positionFirstHist <= (positionLastTop + 1))
						{
							m_ConnectedCellsCount = positionLastTop + 1 - positionFirstHist + 1;
						}
					}
					
					// Example: 10 top rows and 5 history rows starting at pos 9 give connected 3
					// and a count of 10+5+1-3 = 13, so history positions 9 and 10 are dropped.
					// With no history array the count is the top list alone, and with no top list
					// it is 0.
					count += arrHist.Count + 1 - m_ConnectedCellsCount;
				}
			}
			
			m_Scroll.Setup(count, PrefabUnsorted.LeaguePVEInfo, false);
		}

		private void OnElementChange(GameObject go, int index)
		{
			var mapVIL = go.GetComponent<PVEPlayerInfo>();
			if (mapVIL != null)
			{
				var arrTop = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Players, true);
				var arrHist = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Players, false);

				SimpleJSONExt.JSONClass json = null;
				// Indices below the top count read the top list directly.
				if (index < arrTop.Count)
				{
					json = arrTop[index].AsObject;
				}
				else
				{
					if (m_ConnectedCellsCount != 0)
					{
						// Skips the connected - 1 duplicated history rows. With 10 top rows and
						// connected 3, index 10 reads arrHist[2] and index 12 reads arrHist[4].
						json = arrHist[index - arrTop.Count + (m_ConnectedCellsCount - 1)].AsObject;
					}
					else
					{
						if (index == arrTop.Count)
						{
							// Used only when the lists are apart: the cell at index arrTop.Count
							// becomes the spacer, json stays null and nothing is parsed.
							mapVIL.SetSpace(true);
						}
						else
						{
							// After the spacer, index 11 maps to arrHist[0] for a 10-row top list.
							json = arrHist[index - (arrTop.Count + 1)].AsObject;
						}
					}
				}	
				
				if (json != null)
				{
					mapVIL.ParseJson(json);
					mapVIL.gameObject.SetActive(true);
				}
			}
		}
	}
}
