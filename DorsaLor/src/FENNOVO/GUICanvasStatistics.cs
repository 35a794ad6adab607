/*
 * Shows the end-of-match statistics table for every connected player in a scrolling list. When
 * enabled, it takes a sorted copy of the arena's connected players and finds the local player's
 * entry unless spectating. It then sizes the scroll from that copy. If the scroll is not ready
 * yet, its init callback later runs TryInit and the same sizing. The scroll then asks for each
 * visible row through ScrollElementChange, which fills the cell from the copied list. Battle
 * Royale orders players by deaths; every other arena mode orders them by team tag.
 */
#define ENABLE_STAT_LOG

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using global::FENNOVO;

namespace FENNOVO
{
	public class GUICanvasStatistics : GUICanvasFloat
	{
		enum PlayerSort {DeathsCount,PlayersTeam}

		public Text 			m_Header	   = null;	

		public SmartScroll		m_PlayerScroll = null;
		public CommonButton		m_BtnEscape	   = null;

		public RectTransform	m_RTrsTableInfo = null;

		public Text				m_HdrHero     = null;
		public Text				m_HdrLeague   = null;
		public Text				m_HdrName     = null;
		public Text				m_HdrKills    = null;		
		public Text				m_HdrSupport  = null;		
		public Text				m_HdrDeaths	  = null;
		public Text				m_HdrDamage	  = null;
		public Text				m_HdrHeal	  = null;

		public ComplexButton 	m_BtnHero	  = null;
		public ComplexButton 	m_BtnLeague	  = null;
		public ComplexButton 	m_BtnName	  = null;
		public ComplexButton 	m_BtnKills    = null;
		public ComplexButton 	m_BtnSupport  = null;
		public ComplexButton 	m_BtnDeaths	  = null;
		public ComplexButton 	m_BtnDamage	  = null;
		public ComplexButton 	m_BtnHeal	  = null;
		public IcoTextButton 	m_BtnShare    = null;

		PlayerSort				m_PSType      = PlayerSort.PlayersTeam;
		List<PlayersInfo>		m_Players	  = null;

		PlayersInfo			    m_MyPlInfo    = null;			
		bool				    m_Spectator   = false;
		float					m_ScrollOffset= 0;

		protected override void Awake ()
		{
			m_WType = WindowType.Statistics;
			base.Awake();
			// The table header's height becomes the scroll's top offset, which is passed to
			// TryInit when the scroll initializes.
			m_ScrollOffset = m_RTrsTableInfo.sizeDelta.y;
			// Handlers are combined onto the scroll's delegates rather than replacing them, so any
			// callbacks already attached stay in place.
			m_PlayerScroll.m_OnInitClbck 				=  m_PlayerScroll.m_OnInitClbck + ScrollStart;
			m_PlayerScroll.m_OnElementChangeClbck 		=  m_PlayerScroll.m_OnElementChangeClbck + ScrollElementChange;
			m_PlayerScroll.m_OnSetupSubscriptionClbck 	=  m_PlayerScroll.m_OnSetupSubscriptionClbck + Subscribe;
			m_PlayerScroll.m_OnScrollMoveClbck 			=  m_PlayerScroll.m_OnScrollMoveClbck + ScrollMove;
			m_BtnBack.onClick.AddListener(Back);
			m_BtnEscape.onClick.AddListener(OnBtnExit);
			m_BtnShare.m_OnBtnClickClbck += Share;
			m_BtnShare.Hide(false);
		}

		public override void Localize()
		{
			m_Header.text      =   LocalizationManager.GetLocalization("ba_StatisticForAll");
			m_HdrHero.text     =   LocalizationManager.GetLocalization("win_st_hr");
			m_HdrLeague.text   =   LocalizationManager.GetLocalization("win_st_lg");
			m_HdrName.text     =   LocalizationManager.GetLocalization("win_name");
			m_HdrKills.text    =   LocalizationManager.GetLocalization("win_st_ks");
			m_HdrSupport.text  =   LocalizationManager.GetLocalization("win_st_sp");
			m_HdrDeaths.text   =   LocalizationManager.GetLocalization("win_st_ds");
			m_HdrDamage.text   =   LocalizationManager.GetLocalization("win_st_dm");
			m_HdrHeal.text     =   LocalizationManager.GetLocalization("win_st_hl");
			m_BtnShare.SetText(LocalizationManager.c_FbShare);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Players must be filled first, because AssignMyPlayerInfo searches m_Players. The
			// list is a copy, so players who connect or leave later do not shift rows already on
			// screen until the window is enabled again.
			m_Players    = GetSortedPlayers();
			m_Spectator  = GUIManager.m_Instance.isSpectator();
			m_MyPlInfo   = AssignMyPlayerInfo(m_Spectator);
			// The negated login state of the shared Facebook object is passed to Hide, which ties
			// the Share button to that login.
			m_BtnShare.Hide(!IxvotraFB.GetSharedFB().IsLoggedIn());
			
			// On the first enable the scroll may not be initialized yet; in that case ScrollStart
			// sets it up once the scroll reports its init.
			if (m_PlayerScroll.isInitialized())
			{
				SetupScroll();
			}
		}

		/// <summary>
		/// Only BattleRoyale maps to DeathsCount; any other mode falls through to team sorting.
		/// </summary>
		PlayerSort        GetSortTypeByArenaMode()
		{
			ArenaMode mode = GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode;
			
			switch (mode)
			{
				case ArenaMode.BattleRoyale : 
				{
					return PlayerSort.DeathsCount;
				}			
			}	
			return PlayerSort.PlayersTeam;
		}

		List<PlayersInfo> GetSortedPlayers()
		{
			List<PlayersInfo>	list = new List<PlayersInfo>(GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers);

			switch (GetSortTypeByArenaMode())
			{
				case PlayerSort.DeathsCount:
					list.Sort(CompareDeaths);
					break;
				case PlayerSort.PlayersTeam:
					list.Sort(CompareTeams);
					break;
			}

			return list;
		}

		/// <summary>
		/// Returns null for spectators or when no entry matches the local player's id. Entries with
		/// a null or empty id are skipped, so an empty local id can never match one of them.
		/// </summary>
		PlayersInfo       AssignMyPlayerInfo(bool isSpectator)
		{
			if(!(isSpectator))
			{
				for(int i = 0; i < m_Players.Count; ++i)
				{
					if(string.IsNullOrEmpty(m_Players[i].m_PlayerInfo.PlayerId))
					{
						continue;
					}
					
					if(string.Equals(m_Players[i].m_PlayerInfo.PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId))
					{
						return m_Players[i];
					}		
				}
			}
			return null;
		}
		
		/// <summary>
		/// Nulls sort first, then players by deaths in descending order, because pl2 is compared to
		/// pl1; ties are broken by PlayerId. Example: with deaths 3 and 5, 5.CompareTo(3) = 1, so
		/// the player with 5 deaths comes first.
		/// </summary>
		static int CompareDeaths(PlayersInfo pl1,PlayersInfo pl2)
		{
			if (pl1 == null)
				if (pl2 == null)
					return 0;
				else
					return -1;
            if (pl2 == null)
                return 1;
                
            var ret = pl2.m_DeathNumber.CompareTo(pl1.m_DeathNumber);
            if (ret == 0)
            	return string.Compare(pl1.m_PlayerInfo.PlayerId, pl2.m_PlayerInfo.PlayerId);
            	
            return ret;
		}

		/// <summary>
		/// Nulls sort first, then players by the ascending numeric value of m_MobTag, so players
		/// with the same tag stay together. Equal tags fall back to PlayerId for a fixed order.
		/// </summary>
		static int CompareTeams(PlayersInfo pl1,PlayersInfo pl2)
		{
			if (pl1 == null)
				if (pl2 == null)
					return 0;
				else
					return -1;
            if (pl2 == null)
                return 1;
                
				int i1 = (int)pl1.m_MobTag;
				int i2 = (int)pl2.m_MobTag;

				int ret = i1.CompareTo(i2);
            if (ret == 0)
            	return string.Compare(pl1.m_PlayerInfo.PlayerId, pl2.m_PlayerInfo.PlayerId);
            	
            return ret;
		}
		
		void   ScrollStart()
		{
			m_PlayerScroll.TryInit(this, m_ScrollOffset); 
			SetupScroll();
		}

		void   Subscribe(GameObject gobj)
		{
			ArenaPlayerInfo cell = gobj.GetComponent<ArenaPlayerInfo>();
			if (cell == null)
			{
				return;
			}
			cell.m_OnMemClickClbck += OpenMemMenu;
		}

		void   SetupScroll()
		{
			// With no list, the scroll is set up with zero rows.
			int counsts =  m_Players == null ? 0 : m_Players.Count;
			
			m_PlayerScroll.Setup(counsts, PrefabUnsorted.ArenaPlayerInfo);
		}

		void   ScrollElementChange(GameObject gobj, int index)
		{
			if(m_Players != null)
			{
				ArenaPlayerInfo info = gobj.GetComponent<ArenaPlayerInfo>();
			
				// Rows past the end of the list, and objects without an ArenaPlayerInfo, are left
				// unchanged.
				if (info == null || m_Players.Count <= index)
				{
					return;
				}
				
				// Each row also receives the local player's entry (null for spectators), its row
				// index and the spectator flag.
				info.SetInfo(m_Players[index], m_MyPlInfo, index, m_Spectator);
			}
		}

		void   ScrollMove(float offset)
		{
			
		}

		void   OpenMemMenu(ArenaPlayerInfo info)
		{
		}

		void Share(ComplexButton cbtn)
		{
			// The screenshot is posted only when ButtonClick reports allow as true.
			GUIManager.m_Instance.ButtonClick((allow) =>
			{
				if (allow) { GUIManager.m_Instance.PostScreenShotOnFacebook(); }
			}, true); 		
		}

		/// <summary>
		/// Exit, Back and a background click all close the window the same way.
		/// </summary>
		protected  override void OnBtnExit()
		{
			Close(true);
		}
		protected override void Back()
		{
			Close(true);
		}
		protected override void OnBackground()
		{
			Close(true);
		}		
	}
}
