/*
 * Base for list pages that show a SmartScroll of TEntry components. Subclasses supply the prefab,
 * the item count and the per-element setup. The base wires the scroll callbacks and rebuilds the
 * list through UpdateList. That happens when the scroll initialises, and on UpdateContent once it
 * is initialised. When both optional header rects are assigned, the header follows the first list
 * element as it scrolls, clamped between two positions derived from the info panel.
 */
using FENNOVO;
using UnityEngine;

namespace FENNOVO
{
    public abstract class GUICanvasListPage<TEntry> : GUICanvasPage
        where TEntry : MonoBehaviour
    {
        public SmartScroll m_Scroll;

        [Header("Optional list headers")]
        public RectTransform m_RTHeader;
        public RectTransform m_RTInfo;

        private const float NICE_LOOKING_SHIFT_MUL = 0.33333333f;
        private const float BOTTOM_SHIFT_MUL       = 0.66666666f;

        /// <summary>
        /// Stays 0 unless both header rects are assigned, since only CalcDataForTableHeader sets
        /// it.
        /// </summary>
        private float     m_ScrollOffset;
        private Vector2   m_InfoBottomPosition;
        private Vector2   m_InfoTopPosition;
        private float     m_InfoPanelHeight;
        private float     m_HeaderHeight;

        protected abstract PrefabUnsorted PrefabType { get; }
        protected abstract int ItemCount { get; }

        protected abstract void OnSetupElement(TEntry entry, int index);

        protected virtual bool AddScale
        {
            get { return false; }
        }

        private bool NeedToMoveHeader
        {
            get { return m_RTHeader != null && m_RTInfo != null; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_Scroll.m_OnInitClbck                += OnScrollInit;
            m_Scroll.m_OnElementChangeClbck       += OnScrollElementChange;
            m_Scroll.m_OnSetupSubscriptionClbck   += OnScrolElementSubscription;
            m_Scroll.m_OnScrollMoveClbck          += OnScrollMove;

            if (NeedToMoveHeader)
            {
                CalcDataForTableHeader();
                m_RTHeader.anchoredPosition = m_InfoBottomPosition;
            }
        }
        
        private void OnScrollMove(float offset)
        {
            CalcHeaderInfoPos();
            OnMoved(offset);
        }

        /// <summary>
        /// Places the header 4/3 of its height plus the info height below the first element. With
        /// info height 90, header 30 and first element at local y 100, yPos is 100 - 130 = -30.
        /// That value is then clamped into the range found by CalcDataForTableHeader.
        /// </summary>
        private void CalcHeaderInfoPos()
        {
            if (m_Scroll.isInitialized() && NeedToMoveHeader && ItemCount > 0)
            {
                var firstElement = m_Scroll.GetFirstElement();
                var localPos     = transform.InverseTransformPoint(firstElement.position); // local pos for first element

                var yPos = localPos.y - (m_InfoPanelHeight + m_HeaderHeight * (1f + NICE_LOOKING_SHIFT_MUL));
                yPos = Mathf.Clamp(yPos, m_InfoBottomPosition.y, m_InfoTopPosition.y); // keep new pos between header starting pos and header ending pos
                var newAnchored = new Vector2(m_RTHeader.anchoredPosition.x, yPos);

                m_RTHeader.anchoredPosition = newAnchored;
            }
        }

        /// <summary>
        /// Example: info at y 0, height 90, header 30. Top is 0 - 10 = -10 and bottom is -10 - 90 +
        /// 20 = -80. The clamp range is valid only while the info height is at least 2/3 of the
        /// header height.
        /// </summary>
        private void CalcDataForTableHeader()
        {
            m_InfoPanelHeight = m_RTInfo.sizeDelta.y;
            m_HeaderHeight    = m_RTHeader.sizeDelta.y;

            m_InfoTopPosition.x = m_RTInfo.anchoredPosition.x;

            // set to the middle of info panel position and minor shift to make it looks like in design
            m_InfoTopPosition.y = m_RTInfo.anchoredPosition.y - m_HeaderHeight * NICE_LOOKING_SHIFT_MUL;
            m_InfoBottomPosition = m_InfoTopPosition;

            m_InfoBottomPosition.y -= m_InfoPanelHeight;
            m_InfoBottomPosition.y += m_HeaderHeight * BOTTOM_SHIFT_MUL;

            m_ScrollOffset = m_InfoPanelHeight;
        }

        private void OnScrolElementSubscription(GameObject go)
        {
            if (go == null)
            {
                Debug.LogError("Cant set subscription for null game object", gameObject);
                return;
            }

            var element = go.GetComponent<TEntry>();
            if (element != null)
                OnSubscribe(element);
        }

        /// <summary>
        /// Null objects or negative indices are logged and ignored; objects lacking TEntry are
        /// skipped silently.
        /// </summary>
        private void OnScrollElementChange(GameObject go, int index)
        {
            if (go == null || index < 0)
            {
                Debug.LogError("Can't change scroll element: GO is null or index is less than zero", gameObject);
                return;
            }

            var element = go.GetComponent<TEntry>();
            if (element != null)
                OnSetupElement(element, index);
        }

        private void OnScrollInit()
        {
            m_Scroll.TryInit(GetCanParentScale(), m_ScrollOffset);
            UpdateList();
        }

        public override void UpdateContent()
        {
            if (m_Scroll.isInitialized())
                UpdateList();
        }

        protected void UpdateList()
        {
            // Runs first so subclasses refresh their data before ItemCount and PrefabType are
            // read.
            OnSetupData();

            if(NeedToMoveHeader)
                m_RTHeader.anchoredPosition = m_InfoBottomPosition;

            // PrefabUnsorted.Count marks an unset prefab type.
            if (PrefabType != PrefabUnsorted.Count && ItemCount >= 0)
                m_Scroll.Setup(ItemCount, PrefabType, AddScale);
            else
                Debug.LogError("Can't get prefab type or item count is less than zero.", gameObject);
        }

        protected virtual void OnSetupData()
        {
        }

        protected virtual void OnSubscribe(TEntry entry)
        {
        }

        protected virtual void OnMoved(float offset)
        {
        }
    }
}
