using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Base of the horizontal element scrolls: a list of element transforms inside m_RTrsContent.
    /// On initialisation (Start, or ForceInitialize before it) each element is offered to
    /// m_OnSetupSubscriptionClbck and then m_OnInitClbck runs. UpdateElementPositions places them;
    /// subclasses report new data through OnElementChange.
    /// </summary>
    public class ComplexScroll : MonoBehaviour, IUpdateble
    {
        public ScrollRect m_ScrollRect;
        public RectTransform m_RTrsContent;
        public List<RectTransform> m_List = new List<RectTransform>();

        public UnityAction m_OnInitClbck;
        public UnityAction<RectTransform, int> m_OnSetupSubscriptionClbck;
        public UnityAction<RectTransform, int> m_OnElementChangeClbck;

        /// <summary>
        /// Space before the first element and between two elements.
        /// </summary>
        public float m_Border = 0f;
        public float m_Displacement = 0f;

        protected ICanParentScale m_Parent;
        /// <summary>
        /// Offset of the content given by the owner (TryInit, Setup).
        /// </summary>
        protected float m_IniContDisp;

        protected List<IUpdateble> m_ToUpdate = new List<IUpdateble>();

        private bool m_Initialized;
        private bool m_Visible;

        #region Events
        private void OnInit()
        {
            if (m_OnInitClbck != null)
                m_OnInitClbck();
        }

        protected void OnSetupItemSubscription(RectTransform rtrs, int index)
        {
            if (m_OnSetupSubscriptionClbck != null)
                m_OnSetupSubscriptionClbck(rtrs, index);
        }

        protected void OnElementChange(RectTransform rtrs, int index)
        {
            if (m_OnElementChangeClbck != null)
                m_OnElementChangeClbck(rtrs, index);
        }
        #endregion

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            ForceInitialize();
        }

        protected virtual void OnEnable()
        {
            m_Visible = true;
        }

        protected virtual void OnDisable()
        {
            m_Visible = false;
        }

        /// <summary>
        /// Initialises now instead of at Start; does nothing the second time.
        /// </summary>
        public void ForceInitialize()
        {
            if (m_Initialized)
                return;

            m_Initialized = true;
            m_ToUpdate.Clear();
            for (int i = 0; i < m_List.Count; i++)
            {
                OnSetupItemSubscription(m_List[i], i);
                IUpdateble updObj = m_List[i].GetComponent<IUpdateble>();
                if (updObj != null)
                    m_ToUpdate.Add(updObj);
            }
            OnInit();
        }

        public virtual void TryInit(ICanParentScale parent, float iniContentDisp = 0)
        {
            m_Parent = parent;
            m_IniContDisp = iniContentDisp;
            UpdateElementPositions();
        }

        /// <summary>
        /// Before initialisation nothing is set up; subclasses check isInitialized after this.
        /// </summary>
        public virtual void Setup(int count, PrefabUnsorted type, float iniContentDisp = 0)
        {
            if (!isInitialized())
                return;

            m_IniContDisp = iniContentDisp;
        }

        /// <summary>
        /// Places the elements left to right after the content offset and m_Border, m_Displacement
        /// apart, and makes the content wide enough to scroll the last one to the same offset from
        /// the right. Example: offset 0, border 20, two elements 100 wide, gap 10: centres at 70 and
        /// 180, content 250 wide.
        /// </summary>
        public virtual void UpdateElementPositions()
        {
            float x = m_IniContDisp + m_Border;
            for (int i = 0; i < m_List.Count; i++)
            {
                Vector2 pos = m_List[i].anchoredPosition;
                pos.x = x + m_List[i].sizeDelta.x / 2f;
                m_List[i].anchoredPosition = pos;
                x += m_List[i].sizeDelta.x + m_Displacement;
            }

            float width = m_List.Count > 0 ? x - m_Displacement + m_Border + m_IniContDisp : 0f;
            float parentWidth = m_Parent != null ? m_Parent.GetWidth() : 0f;
            m_RTrsContent.offsetMin = new Vector2(0, 0);
            m_RTrsContent.offsetMax = new Vector2(Mathf.Max(0f, width - parentWidth), 0);
        }

        public virtual void Tutorial()
        {
        }

        #region IUpdateble implementation
        public bool isInitialized()
        {
            return m_Initialized;
        }

        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public virtual void UpdateObject(float time)
        {
            for (int i = 0; i < m_ToUpdate.Count; i++)
            {
                if (m_ToUpdate[i].isUpdateAllowed())
                    m_ToUpdate[i].UpdateObject(time);
            }
        }
        #endregion
    }
}
