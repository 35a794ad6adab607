/*
 * Builds the guild window tabs, showing a different set of tabs for each guild role of the player.
 * Start finds which bookmark holds each known window type, records its index, and builds three bit
 * masks, one per role, with a bit for each tab that role may see. On Enable, UpdateBooks picks the
 * role mask. If that mask differs from the last one applied, it shows the allowed tabs, opens My
 * Guild or Profile, then hides the rest; otherwise it reopens the last opened tab. GMDestroy
 * clears both stored masks, so the next Enable rebuilds the tabs.
 */
using UnityEngine;
using System.Collections;

namespace FENNOVO
{
	public class GuildBookmarkManager : BookmarkManager
	{
		/// <summary>
		/// Each key stays -1 when no bookmark holds that window, and Localize then skips that tab.
		/// </summary>
		[System.NonSerialized]
		public int m_MyGuildKey = -1;
		[System.NonSerialized]
		public int m_SearchGuildKey = -1;
		[System.NonSerialized]
		public int m_CreateGuildKey = -1;
		[System.NonSerialized]
		public int m_FriendsKey = -1;
		[System.NonSerialized]
		public int m_ProfileKey = -1;

		/// <summary>
		/// Bit for each bookmark index: index i maps to 1 &lt;&lt; i, so index 2 maps to 4.
		/// </summary>
		private byte[] m_ToggleIndexes;

		/// <summary>
		/// Role masks of allowed tabs. For example, search at 0, create at 1 and my guild at 2 give
		/// Newbie 3 (binary 011) and GuildMaster and GuildMate 5 (101).
		/// </summary>
		private byte GuildMaster;
		private byte Newbie;
		private byte GuildMate;

		private byte m_PrevState;
		private byte m_CurrState;

		protected override void Start()
		{
			// The masks are bytes, so they have room for bookmark indexes 0 to 7.
			m_ToggleIndexes = new byte[m_Bookmarks.Count];

			for ( byte i = 0; i < m_Bookmarks.Count; i++ )
			{
				if ( m_Bookmarks[i].m_Window is GUICanvasSearchGuild )
				{
					GuildMaster |= (byte)(1 << i);
					Newbie |= (byte)(1 << i);
					GuildMate |= (byte)(1 << i);
					m_SearchGuildKey = i;
				}

				if ( m_Bookmarks[i].m_Window is GUICanvasCreateGuild )
				{
					Newbie |= (byte)(1 << i);
					m_CreateGuildKey = i;
				}

				if ( m_Bookmarks[i].m_Window is GUICanvasMyGuild )
				{
					GuildMaster |= (byte)(1 << i);
					GuildMate |= (byte)(1 << i);
					m_MyGuildKey = i;
				}

				if ( m_Bookmarks[i].m_Window is GUICanvasFriends )
				{
					GuildMaster |= (byte)(1 << i);
					GuildMate |= (byte)(1 << i);
					Newbie |= (byte)(1 << i);
					m_FriendsKey = i;
				}

				if( m_Bookmarks[i].m_Window is GUICanvasProfile )
				{
					GuildMaster |= (byte)(1 << i);
					GuildMate |= (byte)(1 << i);
					Newbie |= (byte)(1 << i);
					m_ProfileKey = i;
				}

				m_ToggleIndexes[i] = (byte)(1 << i);
			}

			GUIEventManager.AddGameManagerDestroyListener( new EventManager.EventWithNoParameters( GMDestroy ) );
			// base.Start runs after the keys are found, because the Localize it calls reads them.
			base.Start();
		}

		public override void Localize()
		{
			if ( m_CreateGuildKey < m_Bookmarks.Count && m_CreateGuildKey >= 0 )
				m_Bookmarks[m_CreateGuildKey].SetText( LocalizationManager.GetLocalization( "win_gm_guildcr_hdr" ) );

			if ( m_MyGuildKey < m_Bookmarks.Count && m_MyGuildKey >= 0 )
				m_Bookmarks[m_MyGuildKey].SetText( LocalizationManager.GetLocalization( "win_gm_guildmy_hdr" ) );

			if ( m_FriendsKey < m_Bookmarks.Count && m_FriendsKey >= 0 )
				m_Bookmarks[m_FriendsKey].SetText( LocalizationManager.GetLocalization( "win_friends" ) );

			if ( m_SearchGuildKey < m_Bookmarks.Count && m_SearchGuildKey >= 0 )
				m_Bookmarks[m_SearchGuildKey].SetText( LocalizationManager.GetLocalization( "win_gm_guildsr_hdr" ) );

			if ( m_ProfileKey < m_Bookmarks.Count && m_ProfileKey >= 0 )
				m_Bookmarks[m_ProfileKey].SetText( LocalizationManager.GetLocalization( "win_pr_wh" ) );
		}

		protected override void OnBookmarkOpen( int index )
		{
			m_LastKeyOn = index;
			base.OnBookmarkOpen( index );
		}

		private byte GetCurrentState()
		{
			// A player in a guild gets the master or mate mask; a player with no guild gets
			// Newbie.
			if ( GUIManager.m_MyGameManager.m_LandLord.Guild != null )
			{
				if ( GUIManager.m_MyGameManager.m_LandLord.Guild.AreYouGuildMaster() )
					return GuildMaster;
				return GuildMate;
			}
			return Newbie;
		}

		protected override IEnumerator UpdateBooks( GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count )
		{
			byte state = GetCurrentState();
			SetCurrentState( state );
			// Tabs are rebuilt only when the role mask changed since the last rebuild. Because
			// m_PrevState starts at 0, the first Enable rebuilds whenever the mask is nonzero.
			if ( m_PrevState != m_CurrState )
			{
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;

				// A tab is allowed when its bit is in the role mask: with mask 5, index 2 (bit 4)
				// passes and index 1 (bit 2) does not.
				for ( int i = 0; i < m_ToggleIndexes.Length; i++ )
					if ( ( m_CurrState & m_ToggleIndexes[i] ) > 0 )
						m_Bookmarks[i].gameObject.SetActive( true );

				// Guild members land on My Guild and everyone else on Profile; the chosen key must
				// have been found in Start, since -1 is not a valid list index.
				if ( m_CurrState == GuildMate || m_CurrState == GuildMaster )
					m_LastKeyOn = m_MyGuildKey;
				else
					m_LastKeyOn = m_ProfileKey;

				m_Bookmarks[m_LastKeyOn].OpenBookmark();
				for ( int i = 0; i < m_ToggleIndexes.Length; i++ )
					if ( ( m_CurrState & m_ToggleIndexes[i] ) <= 0 )
						m_Bookmarks[i].gameObject.SetActive( false );

				SetPrevState( m_CurrState );
			}
			else
				m_Bookmarks[m_LastKeyOn].OpenBookmark();
		}

		void SetCurrentState( byte value )
		{
			m_CurrState = value;
		}

		void SetPrevState( byte value )
		{
			m_PrevState = value;
		}

		void GMDestroy()
		{
			// Clearing both states makes the next UpdateBooks see a change for any nonzero role
			// mask, so the tabs are rebuilt.
			SetCurrentState( 0 );
			SetPrevState( m_CurrState );
		}
	}
}
