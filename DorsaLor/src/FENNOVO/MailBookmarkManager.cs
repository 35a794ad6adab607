/*
 * Manages the mail window tabs for the inbox and news pages. Start records which bookmark holds
 * each page and sets LastKey to 0. UpdateBooks waits until end of frame, then opens the tab for
 * the requested window type, or the last opened one when the type is Count, the default.
 */
using System.Collections;

namespace FENNOVO
{
	public class MailBookmarkManager : BookmarkManager
	{
		private int m_NewsKey = -1;
		private int m_InboxKey = -1;

		protected override void Start()
		{
			for ( int i = 0; i < m_Bookmarks.Count; i++ )
			{
				if ( m_Bookmarks[i].m_Window is GUICanvasInbox )
					m_InboxKey = i;

				if ( m_Bookmarks[i].m_Window is GUICanvasNews )
					m_NewsKey = i;
			}

			LastKey = 0;
			base.Start();
		}

		protected override void OnBookmarkOpen( int index )
		{
			m_LastKeyOn = index;
			base.OnBookmarkOpen( index );
		}

		protected override IEnumerator UpdateBooks( GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count )
		{
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;

			if ( wtype != GUICanvasWindow.WindowType.Count )
				m_LastKeyOn = GetIndexByWType( wtype );

			m_Bookmarks[m_LastKeyOn].OpenBookmark();
		}

		/// <summary>
		/// Inbox and News map to their recorded indexes, which stay -1 if no such tab was found;
		/// other types map to 0.
		/// </summary>
		protected override int GetIndexByWType( GUICanvasWindow.WindowType wtype )
		{
			switch ( wtype )
			{
				case GUICanvasWindow.WindowType.Inbox: return m_InboxKey; 
				case GUICanvasWindow.WindowType.News: return m_NewsKey;

				default: return 0;
			}
		}

		public override void Localize()
		{
			if ( m_InboxKey < m_Bookmarks.Count && m_InboxKey >= 0 )
			{
				m_Bookmarks[m_InboxKey].SetText( LocalizationManager.GetLocalization( "win_mail_b_inbox" ) );
				m_Bookmarks[m_NewsKey].SetText( LocalizationManager.GetLocalization( "ma_News" ) );
			}
		}
	}
}
