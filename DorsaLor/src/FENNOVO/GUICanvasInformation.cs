/*
 * Information window: a floating canvas that hosts a bookmark manager and hides the listed
 * disabled bookmarks on Awake. Each frame it updates only the open page, and only when that page
 * allows it. Changing the bookmark rescales and refreshes the new page. Enabling the window,
 * rescaling, the manager's init event and a reward-claim response all re-enable the manager
 * through UpdateBookMan. Escape and Back both ask the GUI manager's click check before closing and
 * reopening the previous window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Mail;

namespace FENNOVO
{
	/// <summary>
	/// GUICanvasInformation - окно "Информация"
	/// </summary>
    public class GUICanvasInformation : GUICanvasFloat 
	{
		#region Properties
        /// <summary>
        /// Кнопка выхода из окна
        /// </summary>
        public CommonButton m_BtnEscape;        

		/// <summary>
		/// Bookmark - закладки
		/// </summary>
		public InformationBookmarkManager m_BookMan;

		/// <summary>
		/// Неактивные закладки
		/// </summary>
		public List<Bookmark> m_DisabledBookmark;
		#endregion

        #region Getters / Setters
        public override void ScaleChange()
        {
            base.ScaleChange();
            // Every bookmark that has a window is flagged for scale recalculation; bookmarks
            // without one are skipped.
            for (int i = 0; i < m_BookMan.m_Bookmarks.Count; i++)
            {
                if (m_BookMan.m_Bookmarks[i].m_Window == null)
                {
                    continue;
                }

                m_BookMan.m_Bookmarks[i].m_Window.SetRecalcScale();
            }
            UpdateBookMan();
        }
        #endregion

        protected override void Awake()
		{
			// The type is set before base.Awake runs, so any use of m_WType during base setup
			// already sees Information.
			m_WType = WindowType.Information;
			base.Awake();

            m_BtnEscape.onClick.AddListener(OnBtnExit);
			m_BookMan.m_OnManagerInit += BookManInit;
			m_BookMan.m_OnBookmarkOpenClbck += PageChange;
            GUIEventManager.m_OnClaimRewardClbck += RewardClaimResponse;

            // отключение закладок, если так нужно
            for (int i = 0; i < m_DisabledBookmark.Count; i++)
            {
                m_DisabledBookmark[i].Hide(true);
            }
		}
        
		public override void Localize()
		{
		}

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateBookMan();
        }
			
        public override void UpdateObject(float time)
        {
			var curPage = m_BookMan.GetCurrPage();
			if (curPage != null 
				&& curPage.isUpdateAllowed())
			{
				curPage.UpdateObject(time);
			}
        }

		/// <summary>
		/// BookMan реагирует на инициализацию
		/// </summary>
		private void BookManInit()
		{
			// Count is passed instead of a concrete window type, the value BookmarkManager
			// subclasses treat as no requested window.
			m_BookMan.Enable(WindowType.Count);
		}

		/// <summary>
		/// Закладка поменялась
		/// </summary>
		private void PageChange()
		{
			var curPage = m_BookMan.GetCurrPage();
			if (curPage != null)
			{
				curPage.ScaleChange();
				curPage.UpdateContent();
			}
		}

        /// <summary>
        ///  Сервер прислал ответ на получение награды
        /// </summary>
        private void RewardClaimResponse(MailMessage message)
        {
            UpdateBookMan();
        }
        
        /// <summary>
        /// Обновить книжку
        /// </summary>
        private void UpdateBookMan()
		{
            // While the GameObject is inactive this does nothing, so reward responses and rescales
            // that arrive while hidden wait until OnEnable calls it again.
            if (!gameObject.activeSelf)
            {
                return;
            }
			m_BookMan.Enable(WindowType.Count);
        }

		protected override void Back()
		{
			GUIManager.m_Instance.ButtonClick((allow) =>
			{
				if(allow)
				{
					CloseAndOpenPrev(true);
				}
			}, true);
		}

		protected override void OnBtnExit()
		{
			GUIManager.m_Instance.ButtonClick((allow) =>
			{
				if(allow)
				{
					CloseAndOpenPrev(true);
				}
			}, true);
		}
    }
}
