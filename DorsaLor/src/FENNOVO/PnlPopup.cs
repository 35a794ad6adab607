/*
 * Shows a popup bubble with one text button per visible action, reusing pooled button objects
 * between showings. Show stores the action array, deactivates and unhooks every pooled button,
 * then hands out buttons in order through GetButtonForAction. New buttons are cloned from the
 * prefab loaded in Awake only when the pool runs short. The content is then placed at the target
 * and clamped inside the parent. A click is mapped back to its action by counting visible entries,
 * the action's callback runs and the popup hides.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using FENNOVO;
using UnityEngine.UI;

namespace FENNOVO
{
    // popup bubble with actions
    public sealed class PnlPopup : PnlBubble
    {
        /// <summary>
        /// Template cloned under m_Content whenever the pool has no free button.
        /// </summary>
        private GameObject m_ButtonPrefab;
        /// <summary>
        /// Every button ever created, in allocation order, so the k-th active button belongs to the
        /// k-th visible action.
        /// </summary>
        private List<GameObject> m_AllActions = new List<GameObject>();
        /// <summary>
        /// The array from the latest Show, hidden entries included; kept so OnButtonPressed can
        /// resolve clicks.
        /// </summary>
        private ActionData[] m_AllActionsData;
        /// <summary>
        /// Count of pool entries handed out since the last ClearAllButtons, and the index of the
        /// next one to reuse.
        /// </summary>
        private int m_AllocatedActions;
        
        public struct ActionData
        {
            public string m_Text;
            public UnityAction m_OnSelect;
            public bool m_Enabled;
            public bool m_Visible;

            public ActionData(string text, UnityAction onSelect, bool enabled = true, bool visible = true)
            {
                m_Text = text;
                m_OnSelect = onSelect;
                
                m_Enabled = enabled;
                m_Visible = visible;
            }
            
            public override string ToString()
            {
                return $"ActionData(text=\"{m_Text}\" onSelect={m_OnSelect} enabled={m_Enabled} visible={m_Visible})";
            }
        }
        
        protected override void Awake()
        {
            base.Awake();

            m_ButtonPrefab = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.BtnPopup) as GameObject;
        }

        public void Show(ICanParentScale window, RectTransform parent, params ActionData[] actions)
        {
            SetParent(window);
            Hide(false);

            m_AllActionsData = actions;

            // Clearing comes before the empty check, so a null or empty list leaves no stale
            // buttons or handlers.
            ClearAllButtons();

            if (actions == null || actions.Length == 0)
                return;

            for (int i = 0; i < actions.Length; ++i)
            {
                // Hidden actions get no button, which is why OnButtonPressed skips them when
                // mapping back.
                if (!actions[i].m_Visible)
                    continue;

                GameObject btnGO = GetButtonForAction();
                TextButton txtBtn = btnGO.GetComponent<TextButton>();

                txtBtn.SetText(actions[i].m_Text);
                // The enabled flag is negated here, so a disabled action passes true.
                txtBtn.SwitchButton(!actions[i].m_Enabled, true);
                // ClearAllButtons unsubscribes first, so a reused button holds only one handler.
                txtBtn.m_OnBtnClickClbck += OnButtonPressed;
            }
            
            LayoutRebuilder.MarkLayoutForRebuild(m_Content);

            SetPosition(parent);
        }

        protected override void SetPosition(RectTransform rtrs)
        {
            m_RtrsToAttach = rtrs;
            
            m_Content.pivot = new Vector2(0f, m_RTransform.pivot.y);
            m_Content.position = rtrs.position;

            Vector3 newPos = (Vector3)m_Content.anchoredPosition;

            // Example: parent 600 high and content 200 high at scale 1 give vertHeight 100, so y
            // stays within [100, 500]; an 800-wide parent and 300-wide content keep x within [0,
            // 500].
            float vertHeight = (m_Content.sizeDelta.y / 2f) * m_Content.localScale.y;
            float vertWidth = m_Content.sizeDelta.x * m_Content.localScale.x;
            newPos.y = Mathf.Clamp(newPos.y, vertHeight, m_Parent.GetHeight() - vertHeight);
            newPos.x = Mathf.Clamp(newPos.x, 0f, m_Parent.GetWidth() - vertWidth);

            m_Content.anchoredPosition = newPos;   
        }
        
        void OnButtonPressed(ComplexButton arg0)
        {
            int btnIndex = m_AllActions.IndexOf(arg0.gameObject);
            // Pooled buttons are only assigned to visible actions, so map the button to the matching visible action.
            int index = -1;
            // Example: actions A visible, B hidden, C visible and the second button (btnIndex 1):
            // A decrements to 0, B short-circuits without decrementing, C matches, so index is 2.
            for (int i = 0; i < m_AllActionsData.Length; ++i)
            {
                if (m_AllActionsData[i].m_Visible && btnIndex-- == 0)
                {
                    index = i;
                    break;
                }
            }
            if (m_AllActionsData[index].m_OnSelect != null)
            {
                m_AllActionsData[index].m_OnSelect();
            }
            
            Hide(true);
        }

        GameObject GetButtonForAction()
        {
            GameObject go = null;
            // Reuses a deactivated pooled button when one is free, otherwise grows the pool.
            if(m_AllocatedActions < m_AllActions.Count)
            {
                go = m_AllActions[m_AllocatedActions];
                go.SetActive(true);
            }
            else
            {
                go = Instantiate(m_ButtonPrefab, m_Content);
                m_AllActions.Add(go);            
            }

            m_AllocatedActions++;
            return go;
        }

        void ClearAllButtons()
        {
            foreach (GameObject go in m_AllActions)
            {
                TextButton tb = go.GetComponent<TextButton>();
                tb.m_OnBtnClickClbck -= OnButtonPressed;
                go.SetActive(false);
            }

            m_AllocatedActions = 0;
        }

        protected override void OnDisable()
        {
            // Unhooks and deactivates the buttons so a later Show starts from an empty pool
            // allocation.
            ClearAllButtons();
            Hide(true);
        }
    }

}
