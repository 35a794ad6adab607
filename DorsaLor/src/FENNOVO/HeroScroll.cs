/*
 * Elements for a ComplexScroll come from PrefabsBuffer, and each one is tracked in three lists:
 * m_Toggles for SwitchElement and release, m_List for layout, and m_ToUpdate for updates.
 * Setup_New empties all three through ForceHide before asking for new elements, then lays them out
 * and scrolls back to the left edge.
 */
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
    public class HeroScroll : ComplexScroll
    {
        /// <summary>
        /// Called once per element, after it is parented and added to the lists. The int is the
        /// loop index, so the first element gets 0.
        /// </summary>
        public UnityAction<PrefabBufferAdvanced.PrefabInfoRUI, int> m_OnSubscribeClbck;

        private List<PrefabBufferAdvanced.PrefabInfoRUI> m_Toggles = new List<PrefabBufferAdvanced.PrefabInfoRUI>();

        private void OnSubscribe(PrefabBufferAdvanced.PrefabInfoRUI info, int index)
        {
            if (m_OnSubscribeClbck != null)
                m_OnSubscribeClbck(info, index);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Replaces the elements with count new ones; before initialisation it does nothing.
        /// </summary>
        public void Setup_New(ICanParentScale parent, int count, PrfUIUnsortBuffered type)
        {
            if (!isInitialized())
                return;

            m_Parent = parent;
            // Old elements go back to the buffer first; otherwise they would stay in m_List and be
            // laid out next to the new ones.
            ForceHide();

            for (int i = 0; i < count; i++)
            {
                PrefabBufferAdvanced.PrefabInfoRUI info = PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted),
                    type.ToString(), null, this, CreatePrefabInfo) as PrefabBufferAdvanced.PrefabInfoRUI;
                // If the buffer returns null, the row stops early and holds fewer than count
                // elements. Indices passed to the callback still run from 0 with no gaps.
                if (info == null)
                    break;

                info.m_RectTransform.SetParent(m_RTrsContent, false);
                m_Toggles.Add(info);
                m_List.Add(info.m_RectTransform);
                // Only elements that carry an IUpdateble are updated by the scroll.
                if (info.m_IUpdateble != null)
                    m_ToUpdate.Add(info.m_IUpdateble);
                OnSubscribe(info, i);
            }

            UpdateElementPositions();
            // Zero puts the scroll at its left edge, so the first element shows.
            if (m_ScrollRect != null)
                m_ScrollRect.horizontalNormalizedPosition = 0;
        }

        /// <summary>
        /// The info type follows the prefab: toggles and hero buttons get their own.
        /// </summary>
        private static PrefabsBuffer.PrefabInfo CreatePrefabInfo(PrefabsBuffer.ListOfGameObjects list, object parent, GameObject instantiatedObject)
        {
            // When no object has been instantiated yet, the prefab's own components decide the
            // info type.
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

        public List<PrefabBufferAdvanced.PrefabInfoRUI> GetToggles()
        {
            return m_Toggles;
        }

        public void SwitchElement(bool off, bool force)
        {
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                // Plain elements with no ISwitchable are skipped.
                if (m_Toggles[i].m_ISwitchable != null)
                    m_Toggles[i].m_ISwitchable.SwitchElement(off, force);
            }
        }

        /// <summary>
        /// Gives every element back to the buffer.
        /// </summary>
        public void ForceHide()
        {
            for (int i = m_Toggles.Count - 1; i >= 0; i--)
            {
                PrefabsBuffer.LetPrefabGo(m_Toggles[i].m_GameObject);
            }
            // The lists are cleared only after every element has been released, so they never
            // refer to objects the buffer may hand out again.
            m_Toggles.Clear();
            m_List.Clear();
            m_ToUpdate.Clear();
        }
    }
}
