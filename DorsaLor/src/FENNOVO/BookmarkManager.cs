/*
 * Base manager for a set of bookmark tabs, each tied to a window page. Start numbers each
 * bookmark, hooks its open callback, localizes, then sets Initialized, which fires
 * m_OnManagerInit. Enable and BlockForTutorial do nothing before that. Enable runs UpdateBooks as
 * a coroutine, which subclasses override to choose and open a tab. LastKey holds the index of the
 * tab that subclasses reopen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace FENNOVO
{
	public class BookmarkManager : MonoBehaviour, ITutorialBlocker, ILocalizable
	{
		public List<Bookmark> m_Bookmarks;

		protected bool m_Initialized;
		public bool Initialized
		{
			get { return m_Initialized; }
			// The init callback fires only when the value changes, so setting true twice raises it
			// once.
			protected set
			{
				if ( m_Initialized != value )
				{
					m_Initialized = value;
					OnManagerInit();
				}
			}
		}

		public UnityAction m_OnManagerInit;
		private void OnManagerInit()
		{
			if ( m_OnManagerInit != null )
				m_OnManagerInit();
		}

		public UnityAction m_OnBookmarkOpenClbck;
		/// <summary>
		/// Subclasses record the index; the base callback takes no arguments, so its listeners
		/// learn only that some tab opened.
		/// </summary>
		protected virtual void OnBookmarkOpen( int index )
		{
			if ( m_OnBookmarkOpenClbck != null )
				m_OnBookmarkOpenClbck();
		}

		protected int m_LastKeyOn;
		public int LastKey
		{
			get { return m_LastKeyOn; }
			protected set { m_LastKeyOn = value; }
		}

		protected virtual void Start()
		{
			GUIManager.m_Instance.SubscribeToLocalChange( this );

			for ( int i = 0; i < m_Bookmarks.Count; i++ )
			{
				m_Bookmarks[i].Init( i );
				m_Bookmarks[i].SetBookmarkIndex( i );
				m_Bookmarks[i].m_OnBookmarkOpenClbck += OnBookmarkOpen;
			}

			Localize();
			Initialized = true;
		}

		public virtual void Localize()
		{ }

		public void Enable( GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count )
		{
			if ( !m_Initialized )
				return;
			StartCoroutine( UpdateBooks( wtype ) );
		}

		protected virtual IEnumerator UpdateBooks( GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count )
		{
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}

		public GUICanvasPage GetCurrPage()
		{
			if ( m_Bookmarks == null )
				return null;

			// Returns the window of the first bookmark that is on, or null if none is on.
			for ( int i = 0; i < m_Bookmarks.Count; i++ )
				if ( m_Bookmarks[i].isOn )
					return m_Bookmarks[i].m_Window;

			return null;
		}

		protected virtual int GetIndexByWType( GUICanvasWindow.WindowType wtype )
		{
			return 0;
		}

		public void SwitchBookmarks( bool off, bool force = false )
		{
			for ( int i = 0; i < m_Bookmarks.Count; i++ )
				m_Bookmarks[i].SwitchToggle( off, force );
		}

		public virtual void BlockForTutorial( bool off )
		{
			if ( !m_Initialized )
				return;

			for ( int i = 0; i < m_Bookmarks.Count; i++ )
				m_Bookmarks[i].BlockForTutorial( off );
		}

		protected virtual void OnDisable()
		{
			for ( int i = 0; i < m_Bookmarks.Count; i++ )
				m_Bookmarks[i].CloseBookmark();
		}
	}
}
