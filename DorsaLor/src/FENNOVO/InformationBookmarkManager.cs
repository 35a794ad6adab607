/*
 * Manages the information window tabs. Start records which bookmark holds the links page, calls
 * SwitchElement(true, true) on every other bookmark, and sets LastKey to 1 before the base setup.
 * UpdateBooks waits until end of frame, then opens the tab for the requested window type, or the
 * last opened tab when the type is Count.
 */
using System.Collections;

namespace FENNOVO
{
	public class InformationBookmarkManager : BookmarkManager
	{
		private int m_LinksKey = -1;

		protected override void Start()
		{
			for ( int i = 0; i < m_Bookmarks.Count; i++ )
			{
				if ( m_Bookmarks[i].m_Window is GUICanvasInformationLinks )
					m_LinksKey = i;
				else
					m_Bookmarks[i].SwitchElement( true, true );
			}
			LastKey = 1;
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
		/// Only the links window maps to its own tab; any other type maps to index 0.
		/// </summary>
		protected override int GetIndexByWType( GUICanvasWindow.WindowType wtype )
		{
			if ( wtype == GUICanvasWindow.WindowType.InformationLinks )
				return m_LinksKey;
			return 0;
		}

		public override void Localize()
		{
			if ( m_LinksKey < m_Bookmarks.Count && m_LinksKey >= 0 )
				m_Bookmarks[m_LinksKey].SetText( LocalizationManager.GetLocalization( "win_il_b_h" ) );
		}
	}
}
