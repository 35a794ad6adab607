/*
 * Bookmark manager for the battle activities book. It labels each bookmark with the
 * BattleActivities value at the same position and remembers the last opened index in m_LastKeyOn.
 * After waiting one frame, it reopens either that bookmark or the one mapped from a requested
 * window type. Disabling resets the remembered index to the first bookmark.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class BattleActBookMan : BookmarkManager 
	{
		protected override void Start()
		{
			base.Start();
		}

		public override void Localize()
		{
			for(int index = 0; index < m_Bookmarks.Count; ++index)
			{
                // The bookmark position is cast straight to BattleActivities, so list order must
                // match enum order; index 2 gets the enum's third value.
                string localizationKey = LocalizationManager.GetBattleActivitiesLocalization((GUICanvasLeague.BattleActivities) index); 
            	m_Bookmarks[index].SetText(localizationKey);
            }
		}

		protected override void OnBookmarkOpen(int index)
		{
			m_LastKeyOn = index;
			base.OnBookmarkOpen(index);
		}

		protected override IEnumerator UpdateBooks(GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count)
		{
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;

			// Count is the default and means no window was requested, so the last opened bookmark
			// is reopened.
			if(wtype != GUICanvasWindow.WindowType.Count)
			{
				m_LastKeyOn = GetIndexByWType(wtype);
			}

			m_Bookmarks[m_LastKeyOn].OpenBookmark();
		}

        /// <summary>
        /// Получить индекс закладки по типу окна
        /// </summary>
        protected override int GetIndexByWType(GUICanvasWindow.WindowType wtype)
        {
            switch (wtype)
            {
                case GUICanvasWindow.WindowType.StatisticForAll:
                    {
                        return 0;
                    }
                case GUICanvasWindow.WindowType.League:
                    {
                        return 1;
                    }
                case GUICanvasWindow.WindowType.GuildRating:
                    {
                        return 2;
                    }
                case GUICanvasWindow.WindowType.PVERating:
                    {
                        return 3;
                    }
            }

            // Any window type not listed above falls back to the first bookmark.
            return 0;
        }


        protected override void OnDisable()
		{
			base.OnDisable();
			m_LastKeyOn = 0;
		}
    }
}
