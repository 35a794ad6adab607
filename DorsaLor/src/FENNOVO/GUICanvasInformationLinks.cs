using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FENNOVO
{
	/// <summary>
	/// GUICanvasInformationLinks Окно с ссылками на информативные ресурсы
	/// </summary>
	public class GUICanvasInformationLinks : GUICanvasPage
	{
        #region Fields
        /// <summary>
        /// Описание
        /// </summary>
        public Text m_Description;

        /// <summary>
        /// Заголовок лиг
        /// </summary>
        public RectTransform m_RTrsLeagueInfo;

        /// <summary>
        /// Заголовок таблицы
        /// </summary>
        public RectTransform m_RTrsHeaderInfo;

        /// <summary>
        /// Кнока перехода на сайт FAQ
        /// </summary>
        public TextButton m_FAQButton;

        /// <summary>
        /// Скорл со ссылками 
        /// </summary>
        public SmartScroll m_PlayerScroll;

        /// <summary>
        /// Залинкованные секции сайта 
        /// </summary>
        private List<CommonParameters.WinInfromationLink> m_WinInfromationLinks;

        /// <summary>
        /// Смещение скрола
        /// </summary>
        private float m_ScrollOffset;

        /// <summary>
        /// Позиция информации о лиге
        /// </summary>
        private Vector2 m_GlobalLeaugueInfoPos;

        /// <summary>
        /// Глоабльные позиции заголовка таблицы
        /// </summary>
        private Vector2 m_GlHeaderInfoPosMin;
        private Vector2 m_GlHeaderInfoPosMax;

        /// <summary>
        /// Скролл позиции
        /// </summary>
        private Vector2 m_ScrHeaderInfoPosMin;
        private Vector2 m_ScrHeaderInfoPosMax;

        /// <summary>
        /// Локальные позиции 
        /// </summary>
        private Vector2 m_LocHdrInfoPosMin;
        private Vector2 m_LocHdrInfoPosMax;

        /// <summary>
        /// Глоабльная позиция лиги
        /// </summary>
        private Vector2 m_GlLeaguePos;

        /// <summary>
        /// Ссылка на фак
        /// </summary>
        private const string c_FAQLink = "http://en.gamestudio.example/faq";

        /// <summary>
        /// temp var for calcs
        /// </summary>
        private RectTransform m_TempRTrs;

        /// <summary>
        /// temp var for calcs
        /// </summary>
        private Vector2 m_TempPos;
        #endregion


        #region Getters/Setters
        protected override void UpdateUIAfteScale()
        {
            base.UpdateUIAfteScale();
            // After a scale change the scroll is set up again with the new parent scale.
            m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset, 0);
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Инициализация
        /// </summary>
        protected override void Awake()
		{
			base.Awake();
			m_WType = WindowType.InformationLinks;
            // The scroll reports its start, element refills, new elements and movement through
            // these callbacks.
            m_PlayerScroll.m_OnInitClbck += ScrollStart;
            m_PlayerScroll.m_OnElementChangeClbck += OnElementChangeClbck;
            m_PlayerScroll.m_OnSetupSubscriptionClbck += Subscribe;
            m_PlayerScroll.m_OnScrollMoveClbck += ScrollMove;

            m_FAQButton.m_OnBtnClickClbck += complexButton => GUIManager.m_Instance.ButtonClick(allowed =>
            {
                Application.OpenURL(c_FAQLink);
            }, false);
        }

		/// <summary>
		/// Локализация
		/// </summary>
		public override void Localize()
		{
			// Texts come from the localization keys win_il_h and win_il_faq.
			m_Description.text = LocalizationManager.GetLocalization("win_il_h");
			m_FAQButton.SetText(LocalizationManager.GetLocalization("win_il_faq"));
		}
		#endregion

        #region Private Methods
        /// <summary>
        /// Определение ключевых вычислений
        /// </summary>
        private void CalcDataForTableHeader()
        {
            // определение позиции лиги
            m_GlLeaguePos.x = m_WinWidth / 2 + m_RTransform.anchoredPosition.x;
            m_GlLeaguePos.y = m_WinHeight / 2 + m_RTransform.anchoredPosition.y;



            m_GlobalLeaugueInfoPos.x = m_GlLeaguePos.x + m_RTrsLeagueInfo.anchoredPosition.x;
            m_GlobalLeaugueInfoPos.y = m_GlLeaguePos.y + m_RTransform.rect.height / 2 + m_RTrsLeagueInfo.anchoredPosition.y;

            // глобальные параметры заголовка таблицы
            m_GlHeaderInfoPosMin.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMin.y = m_GlobalLeaugueInfoPos.y - m_RTrsLeagueInfo.sizeDelta.y/2 + m_RTrsHeaderInfo.sizeDelta.y/3;
            m_GlHeaderInfoPosMax.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMax.y = m_GlobalLeaugueInfoPos.y + m_RTrsLeagueInfo.sizeDelta.y / 2 - m_RTrsHeaderInfo.sizeDelta.y / 3;
         
            // скролл для заголовка таблице
            m_ScrHeaderInfoPosMin.x = m_GlHeaderInfoPosMin.x / m_WinScale;
            m_ScrHeaderInfoPosMin.y = m_GlHeaderInfoPosMin.y / m_WinScale;
            m_ScrHeaderInfoPosMax.x = m_GlHeaderInfoPosMax.x / m_WinScale;
            m_ScrHeaderInfoPosMax.y = m_GlHeaderInfoPosMax.y / m_WinScale;


            // локальные позиции заголовка таблицы
            m_LocHdrInfoPosMin.x = m_GlHeaderInfoPosMin.x - m_GlLeaguePos.x;
            m_LocHdrInfoPosMin.y = m_GlHeaderInfoPosMin.y - m_GlLeaguePos.y;
            m_LocHdrInfoPosMax.x = m_GlHeaderInfoPosMax.x - m_GlLeaguePos.x;
            m_LocHdrInfoPosMax.y = m_GlHeaderInfoPosMax.y - m_GlLeaguePos.y;
        }

        /// <summary>
        /// Обновить контент
        /// </summary>
        public override void UpdateContent()
        {
            base.UpdateContent();
            SetupScroll();
        }

        /// <summary>
        /// Готовность скролла к использованию
        /// </summary>
        private void ScrollStart()
        {
            // инициализация при первом включении
            m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset, 0);
            SetupScroll();
        }

        /// <summary>
        /// Подписка на события кнопок сокиальной сети 
        /// </summary>
        private void Subscribe(GameObject gobj)
        {
            // Elements without InformationLinksInfo are ignored.
            InformationLinksInfo informationLinksInfo = gobj.GetComponent<InformationLinksInfo>();
            if (informationLinksInfo == null)
            {
                return;
            }

            informationLinksInfo.m_OnInformationLinksInfoSelect += OnSelect;
        }

        /// <summary>
        /// Нажатие на кнопку перехода в социальную сеть
        /// </summary>
        private void OnSelect(InformationLinksInfo info)
        {
            // Entries marked m_IsRate go to the rating flow instead of opening their link.
            if (info.WinInfromationLink.m_IsRate)
            {
                GameHelper.m_Instance.GoToRate();
            }
            else
            {
                Application.OpenURL(info.m_Link);
            }
        }

        /// <summary>
        /// Настойка контента для скролла
        /// </summary>
        private void SetupScroll()
        {
            // The list is fetched and sorted even while the scroll is not ready, so
            // OnElementChangeClbck has data. The sorted order gives the scroll indices.
            m_WinInfromationLinks = CommonParameters.GetWinInfromationLinks();

            // Сортирует элементы списка
            m_WinInfromationLinks.Sort();

            if (!m_PlayerScroll.isInitialized())
            {
                return;
            }

            m_PlayerScroll.Setup(m_WinInfromationLinks.Count, PrfUIUnsortBuffered.InformationLinksInfo, true);
        }

        /// <summary>
        /// Изменение информации об интернет-ресурсе
        /// </summary>
        private void OnElementChangeClbck(GameObject gameObject, int index)
        {
            InformationLinksInfo informationLinksInfo = gameObject.GetComponent<InformationLinksInfo>();
            // Indexes beyond the list are ignored.
            if (informationLinksInfo != null && m_WinInfromationLinks.Count > index)
            {
                informationLinksInfo.WinInfromationLink = m_WinInfromationLinks[index];
            }
        }

        /// <summary>
        /// Скролл сдвинут
        /// </summary>
        private void ScrollMove(float offset)
        {
            // Any scroll movement hides the action panel.
            GUIManager.m_Instance.ActionPanel.Hide(true, false);
        }

        /// <summary>
        /// Ограничение позиции заголовка таблицы
        /// </summary>
        private void CalcHeaderInfoPos()
        {
            // calc tableHeader pos 
            if (m_PlayerScroll.isInitialized() && m_WinInfromationLinks != null && m_WinInfromationLinks.Count > 0)
            {
                // ограничение позиции таблицы 
                m_TempRTrs = m_PlayerScroll.GetFirstElement();
                if (m_TempRTrs != null)
                {
                    m_TempPos = RectTransformUtility.WorldToScreenPoint(CameraTracker.m_Camera, m_TempRTrs.position);

                    // x
                    m_TempPos.x = m_LocHdrInfoPosMin.x;
                    // y
                    m_TempPos.y /= m_WinScale;
                    m_TempPos.y += m_TempRTrs.sizeDelta.y / 2 + m_RTrsHeaderInfo.sizeDelta.y / 3;
                    m_TempPos.y -= m_GlLeaguePos.y;
                    m_TempPos.y = Mathf.Clamp(m_TempPos.y, m_LocHdrInfoPosMin.y,m_LocHdrInfoPosMax.y);
                    
                    m_RTrsHeaderInfo.anchoredPosition = m_TempPos;
                }
            }
        }

        /// <summary>
        /// Событие закрытия или скрытия окна до выполнения операции
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            // The list is dropped on close or hide and fetched again by SetupScroll.
            m_WinInfromationLinks = null;
        }
        #endregion
    }
}
