/*
 * Shows a rating leaderboard as a scroll built from two JSON arrays of the current rating type: a
 * top list and a bottom list, each entry carrying a "pos" rank. SetupScroll measures how far the
 * bottom list's ranks overlap or touch the top list's and stores the result in
 * m_ConnectedCellsCount. ScrollElemChange uses that count to map each row index to an entry,
 * inserting one hidden gap row when the two lists are apart. Clicking a row opens the shared
 * action panel for that player or guild; scrolling or rebuilding hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUICanvasTopRating : GUICanvasPage
	{
		public      SmartScroll 				m_TopScroll;

		public 		RatingHistory.RatingType    m_RatingType = RatingHistory.RatingType.PlayerPVE;
		
		/// <summary>
		/// Counts the bottom-list rows absorbed by the top list, plus one for the gap row that is
		/// then not needed; it is zero when the lists are apart.
		/// </summary>
		private    	int    						m_ConnectedCellsCount;
		private		bool						m_isPlayer;
		private		bool						m_isPVE;

		protected override void UpdateUIAfteScale()
		{
			base.UpdateUIAfteScale();
			
			// After a rescale, the scroll is initialized again with the new parent scale and no
			// offset.
			m_TopScroll.TryInit(GetCanParentScale(), 0);
		}
		
		protected override void Awake()
		{
			m_WType = WindowType.TopRating;
			base.Awake ();
			
			m_TopScroll.m_OnInitClbck 				= m_TopScroll.m_OnInitClbck + ScrollStart;
			m_TopScroll.m_OnElementChangeClbck 		= m_TopScroll.m_OnElementChangeClbck + ScrollElemChange;
			m_TopScroll.m_OnSetupSubscriptionClbck 	= m_TopScroll.m_OnSetupSubscriptionClbck + ScrollSubscribe;
			m_TopScroll.m_OnScrollMoveClbck 		= m_TopScroll.m_OnScrollMoveClbck + ScrollMove;
		} 
		
		public override void Localize()
		{
		}
		
		public  override void UpdateContent()
		{
			if (m_TopScroll.isInitialized())
			{
				SetupScroll();
			}	 
		}
		
		/// <summary>
		/// Only stores the type. Resolve reads it on each call, so the new lists appear on the next
		/// SetupScroll or row change.
		/// </summary>
		public 		void			SetTopType(RatingHistory.RatingType  type)
		{	
			m_RatingType = type;
		}
		
		SimpleJSONExt.JSONArray Resolve(bool top)
		{
			SimpleJSONExt.JSONArray   arr = null;
			arr = (GUIManager.m_Instance.m_RatingHistory.GiveHistory(m_RatingType, top));
			return arr;
		}	
		
		/// <summary>
		/// Derives the player/guild and PVE/PVP flags from m_RatingType; an unlisted type leaves
		/// the previous flags as they were.
		/// </summary>
		private void isPVEisPlayer()
		{
			switch(m_RatingType)
			{
				case RatingHistory.RatingType.GuildPVE:
					m_isPVE = true;
					m_isPlayer = false; 
					break;
				case RatingHistory.RatingType.GuildPVP:
					m_isPlayer = false; 
					m_isPVE = false;
					break;
				case RatingHistory.RatingType.PlayerPVE:
					m_isPlayer = true;
					m_isPVE = true;
					break;
				case RatingHistory.RatingType.PlayerPVP:
					m_isPlayer = true;
					m_isPVE = false;
					break;
				default:
				{   break;}
			}
		}
		
		void   ScrollStart()
		{
			m_TopScroll.TryInit(GetCanParentScale(), 0);
			SetupScroll();
		}

		void   ScrollSubscribe(GameObject gobj)
		{
			RatingInfo info = gobj.GetComponent<RatingInfo>();
			// Each cell's info click opens the action panel through OpenTopMenu.
			info.AddInfoClickListener(this.OpenTopMenu);
		}

		void   ScrollElemChange(GameObject gobj, int index)
		{
			SimpleJSONExt.JSONArray top = Resolve(true);
			SimpleJSONExt.JSONArray bot = Resolve(false);
			
			isPVEisPlayer();
			
			RatingInfo info = gobj.GetComponent<RatingInfo>();
			info.SetPlayer(m_isPlayer);
			info.SetPVE(m_isPVE);
			
			SimpleJSONExt.JSONClass json = null;
			
			// Row mapping, for example with top ranks 1-10. With bottom ranks 9-20 the count is 3,
			// and row 10 reads bot[2] (rank 11). With bottom ranks starting at 11 the count is 1,
			// and row 10 reads bot[0]. With bottom ranks starting at 15 the count is 0, row 10 is
			// the hidden gap, and row 11 reads bot[0].
			if(index < top.Count)
			{
				json = top [index].AsObject;
			}
			else if(m_ConnectedCellsCount != 0)	
			{
				json = bot[index - top.Count + (m_ConnectedCellsCount - 1) ].AsObject;
			}
			else if(index == top.Count)			
			{
				// The gap row gets no JSON, so it stays inactive below.
				info.gameObject.SetActive(false);
			}
			else
			{
				json = bot[index - (top.Count + 1) ].AsObject;
			}
			
			if (json != null)
			{
				info.ParseJson(json);
				info.gameObject.SetActive(true);
			}
		}
		
		void   SetupScroll()
		{
			HideActionPanel();
			
			SimpleJSONExt.JSONArray  top = Resolve(true);
			SimpleJSONExt.JSONArray  bot = Resolve(false);
			
			isPVEisPlayer();
			
			m_ConnectedCellsCount = 0;		
			int counts = 0;
			if(top != null)
			{                   	 
				counts = top.Count;
				if (bot != null)
				{
					if (bot.Count > 0)
					{	
						// Compares the first bottom rank with the last top rank, treating both
						// arrays as ordered by pos.
						int downMin = bot[0]["pos"].AsInt;
						int topMax = top[top.Count - 1]["pos"].AsInt;
					
						if (downMin <=  topMax + 1)
						{
							// Example: top ends at 10 and bottom starts at 9, giving 10 + 1 - 9 +
							// 1 = 3. That is two duplicated ranks plus the gap row.
							m_ConnectedCellsCount = topMax + 1 -  downMin + 1;	
						}
					}
					// counts is top rows plus bottom rows plus one gap row, minus the absorbed
					// count: 10 + 12 + 1 - 3 = 20 for ranks 1-20 above. It stays at top.Count when
					// bot is null and at 0 when top is null.
					counts += (bot.Count + 1 - m_ConnectedCellsCount);	
				}	                                          
			}       
		}			
		
		void   ScrollMove(float offset)
		{
			// The action panel is anchored to a cell's RectTransform, so it is hidden whenever the
			// list moves.
			HideActionPanel();
		}							 
		
		void OpenTopMenu(RatingInfo info)
		{
			// Player rows pass the player id together with their guild; guild rows pass an empty
			// player id and the guild's own fields.
			if (info.m_isPlayer)
			{
				GUIManager.m_Instance.ActionPanel.ShowActions(info.m_RTransform, 
				                                              PnlActions.BubbleType.Everywhere,
				                                              info.m_PlayerId,
				                                              info.m_PlayerGuildId, info.m_PlayerGuildType, info.m_PlayerName.text,
				                                              true, false);
			}
			else
			{
				GUIManager.m_Instance.ActionPanel.ShowActions(info.m_RTransform, 
                                                              PnlActions.BubbleType.Everywhere,
                                                              string.Empty,
                                                              info.m_GuildId, info.m_GuildType, info.m_GuildName.text,
                                                              true, false);
			}
		}
		
		void HideActionPanel()
		{
			GUIManager.m_Instance.ActionPanel.Hide(true, false);
		}
	}
}
