using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Horizontal row of hero toggles or buttons taken from the prefab buffer. Setup_New gives
    /// each new element to m_OnSubscribeClbck with its index; ForceHide returns them all.
    /// </summary>
    public class HeroScroll : MonoBehaviour, IUpdateble
    {
        public ScrollRect m_ScrollRect;
        public RectTransform m_RTrsContent;
        public float m_Border = 0f;
        public float m_Displacement = 0f;

        public UnityAction m_OnInitClbck;
        public UnityAction<PrefabBufferAdvanced.PrefabInfoRUI, int> m_OnSubscribeClbck;

        private List<PrefabBufferAdvanced.PrefabInfoRUI> m_Toggles = new List<PrefabBufferAdvanced.PrefabInfoRUI>();
        private ICanParentScale m_Parent;

        private bool m_Started = false;
        private bool m_Visible = false;

        private Vector2 m_VTemp;

        private void OnInit()
        {
            if (m_OnInitClbck != null)
                m_OnInitClbck();
        }

        private void OnSubscribe(PrefabBufferAdvanced.PrefabInfoRUI info, int index)
        {
            if (m_OnSubscribeClbck != null)
                m_OnSubscribeClbck(info, index);
        }

        void Start()
        {
            m_Started = true;
            OnInit();
        }

        void OnEnable()
        {
            m_Visible = true;
        }

        void OnDisable()
        {
            m_Visible = false;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Replaces the elements with count new ones; before Start it does nothing.
        /// </summary>
        public void Setup_New(ICanParentScale parent, int count, PrfUIUnsortBuffered type)
        {
            if (!m_Started)
                return;

            m_Parent = parent;
            ClearElements();

            for (int i = 0; i < count; i++)
            {
                PrefabBufferAdvanced.PrefabInfoRUI info = PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted),
                    type.ToString(), null, this, CreatePrefabInfo) as PrefabBufferAdvanced.PrefabInfoRUI;
                if (info == null)
                    break;

                info.m_RectTransform.SetParent(m_RTrsContent, false);
                m_Toggles.Add(info);
                OnSubscribe(info, i);
            }

            UpdateElementPositions();
        }

        /// <summary>
        /// The info type follows the prefab: toggles and hero buttons get their own.
        /// </summary>
        private static PrefabsBuffer.PrefabInfo CreatePrefabInfo(PrefabsBuffer.ListOfGameObjects list, object parent, GameObject instantiatedObject)
        {
            GameObject source = instantiatedObject != null ? instantiatedObject : list.m_Prefab as GameObject;
            if (source == null)
                return null;

            PrefabBufferAdvanced.PrefabInfoRUI info;
            if (source.GetComponent<CharToggle>() != null)
                info = new PrefabBufferAdvanced.PrefabInfoToggle();
            else if (source.GetComponent<CharButton>() != null)
                info = new PrefabBufferAdvanced.PrefabInfoButton();
            else
                info = new PrefabBufferAdvanced.PrefabInfoRUI();
            info.Init(list, parent, instantiatedObject);
            return info;
        }

        /// <summary>
        /// Left to right from m_Border, m_Displacement apart; the content is as wide as they need.
        /// </summary>
        private void UpdateElementPositions()
        {
            float x = m_Border;
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                RectTransform rt = m_Toggles[i].m_RectTransform;
                m_VTemp = rt.anchoredPosition;
                m_VTemp.x = x + rt.sizeDelta.x / 2f;
                rt.anchoredPosition = m_VTemp;
                x += rt.sizeDelta.x + m_Displacement;
            }

            float width = m_Parent != null ? m_Parent.GetWidth() : 0f;
            m_RTrsContent.offsetMin = new Vector2(0, 0);
            m_RTrsContent.offsetMax = new Vector2(Mathf.Max(0f, x + m_Border - m_Displacement - width), 0);
            if (m_ScrollRect != null)
                m_ScrollRect.horizontalNormalizedPosition = 0;
        }

        public List<PrefabBufferAdvanced.PrefabInfoRUI> GetToggles()
        {
            return m_Toggles;
        }

        public void SwitchElement(bool off, bool force)
        {
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                if (m_Toggles[i].m_ISwitchable != null)
                    m_Toggles[i].m_ISwitchable.SwitchElement(off, force);
            }
        }

        /// <summary>
        /// Gives every element back to the buffer.
        /// </summary>
        public void ForceHide()
        {
            ClearElements();
        }

        private void ClearElements()
        {
            for (int i = m_Toggles.Count - 1; i >= 0; i--)
            {
                PrefabsBuffer.LetPrefabGo(m_Toggles[i].m_GameObject);
            }
            m_Toggles.Clear();
        }

        #region IUpdateble implementation
        public bool isInitialized()
        {
            return m_Started;
        }

        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public void UpdateObject(float time)
        {
            if (!isUpdateAllowed())
                return;

            for (int i = 0; i < m_Toggles.Count; i++)
            {
                IUpdateble upd = m_Toggles[i].m_IUpdateble;
                if (upd != null && upd.isUpdateAllowed())
                    upd.UpdateObject(time);
            }
        }
        #endregion
    }
}
