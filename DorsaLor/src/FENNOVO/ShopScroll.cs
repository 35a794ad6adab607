/*
 * Lays out a horizontal strip of shop pages inside a parent window and stretches the scroll
 * content to fit them. Start reads the window width and derives a margin factor from the fixed
 * 850.5 page width. It then picks which pages are active, lets StretchScrollContent set the outer
 * border and the gap between pages, and finally lets Setup place each active page and size the
 * content. The order matters, because Setup reads m_Border, m_Displacement and m_CellPhone, which
 * only StretchScrollContent assigns.
 */
using UnityEngine;

namespace FENNOVO
{
    public class ShopScroll : MonoBehaviour
    {
        public UnityEngine.UI.ScrollRect m_ScrollRect;
        public RectTransform m_Content;
        public RectTransform[] m_Pages;
        public GUICanvasWindow m_Parent;
        public GameObject m_PageInapps;

        private const float COMMON_PAGE_WIDTH = 850.5f;
        private bool m_CellPhone = false;
        private float m_ParentWindowWidth;

        private float m_Border = 50.0f;
        private float m_Displacement = 10.0f;

        void Start()
        {
            m_ParentWindowWidth = m_Parent.GetWidth();
            // This is the share of the window that one standard page does not cover; a 1701-wide
            // window gives 1 - 850.5/1701 = 0.5.
            float reminder = 1 - COMMON_PAGE_WIDTH / m_ParentWindowWidth;

            GameObject gobj = null;
            // Activates each page that does not compare equal to gobj and deactivates the rest;
            // Setup lays out only the active pages.
            for (int i = 0; i < m_Pages.Length; i++)
            {
                if (m_Pages[i].gameObject == gobj)
                {
                    m_Pages[i].gameObject.SetActive(false);
                    continue;
                }
                m_Pages[i].gameObject.SetActive(true);
            }

            StretchScrollContent(reminder);
            Setup(reminder);
        }

        private void StretchScrollContent(float reminder)
        {
            // Screens wider than about 10:7, such as 1920x1080 (ratio 0.5625), count as phones.
            // They use 95% of the margin for borders and give the other 5% to widening each page.
            if ((float)Screen.height / (float)Screen.width < 0.7f)
            {
                m_CellPhone = true;
                m_Border = m_ParentWindowWidth * (reminder * 0.95f) / 2;
            }
            else
            {
                m_Border = m_ParentWindowWidth * reminder / 2;
            }
            m_Displacement = m_Border / 2;
        }

        private void Setup(float reminder)
        {
            float anchoredPos = 0;
            float resultPagesLength = 0;
            RectTransform currentPage = null;
            int activeWindowsCount = 0;
            for (int i = 0; i < m_Pages.Length; i++)
            {
                if (!m_Pages[i].gameObject.activeSelf)
                    continue;

                activeWindowsCount++;
                anchoredPos = m_Pages[i].sizeDelta.x;
                if (m_CellPhone)
                {
                    anchoredPos += reminder * 0.05f * m_ParentWindowWidth;
                    m_Pages[i].sizeDelta = new Vector2(anchoredPos, m_Pages[i].sizeDelta.y);
                }
                if (currentPage == null)
                {
                    m_Pages[i].anchoredPosition = new Vector2(m_Border + anchoredPos / 2, m_Pages[i].anchoredPosition.y);
                }
                else
                {
                    // Each later page's x is the previous page's x plus both half-widths and one
                    // gap, so x acts as the page's center.
                    m_Pages[i].anchoredPosition = new Vector2(currentPage.anchoredPosition.x + currentPage.sizeDelta.x / 2 + m_Displacement + anchoredPos / 2, m_Pages[i].anchoredPosition.y);
                }
                currentPage = m_Pages[i];

                resultPagesLength += anchoredPos;
            }
            // The total strip is the page widths, a border at each end and one gap between
            // neighbours; offsetMax.x extends the content by whatever exceeds the window. For
            // example, a 1701 window with two 400-wide pages gives 800 + 850.5 + 212.625 - 1701 =
            // 162.125.
            resultPagesLength += m_Border * 2 + m_Displacement * Mathf.Max(0, activeWindowsCount - 1);

            float offsetMax = resultPagesLength - m_ParentWindowWidth;
            m_Content.offsetMin = new Vector2(0, 0);
            m_Content.offsetMax = new Vector2(offsetMax, 0);
        }
    }
}
