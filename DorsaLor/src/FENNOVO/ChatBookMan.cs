/*
 * Drives a row of chat-channel tabs where each tab's position doubles as a ChatRoom.ChatType
 * value. That value labels the tab, tells its chat window which channel to show, and picks which
 * tab counter SetBookCtr updates. The last opened tab is reopened after a frame and reset to the
 * first on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Network.Chat;

namespace FENNOVO
{
	public class ChatBookMan : BookmarkManager, ILocalizable {

		List<BookCtrToggle> m_CtrBooks;

		protected override void Start()
		{
			// Filled before base.Start runs; an entry is null wherever that bookmark is not a
			// BookCtrToggle.
			m_CtrBooks = new List<BookCtrToggle>();
			for(int i=0; i<m_Bookmarks.Count; ++i)
			{
				m_CtrBooks.Add(m_Bookmarks[i] as BookCtrToggle);
			}
			base.Start();
		}

		public override void Localize ()
		{
			for(int i=0; i< m_Bookmarks.Count; ++i)
			{
				// Bookmark order must match enum order: bookmark 0 gets the name of ChatType 0,
				// and so on.
				string chanName = LocalizationManager.GetChatRoomTypeLocalization((ChatRoom.ChatType) i);
				m_Bookmarks[i].SetText(chanName);
			}
		}

		protected override void OnBookmarkOpen(int index)
		{
			// Remembered so UpdateBooks can reopen this same tab.
			m_LastKeyOn = index;
			GUICanvasChatRoom chatWin = m_Bookmarks[index].m_Window as GUICanvasChatRoom;
			if(chatWin != null)
				chatWin.CType = (ChatRoom.ChatType) index;

			base.OnBookmarkOpen(index);
		}
	
		protected override IEnumerator UpdateBooks(GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count)
		{
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			m_Bookmarks[m_LastKeyOn].OpenBookmark();
		}

		public void SetBookCtr(ChatRoom.ChatType ctype, int value)
		{
			// Counter values sent before the inherited m_Initialized flag is set are dropped, not
			// queued.
			if(!m_Initialized)
				return;
			m_CtrBooks[(int) ctype].SetCounter(value);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// After this, the next UpdateBooks reopens the first tab.
			m_LastKeyOn = 0;
		}
	}
}
