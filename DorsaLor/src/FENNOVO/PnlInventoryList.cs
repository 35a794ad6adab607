/*
 * Keeps one InventItemButton per inventory slot under m_Content and passes their clicks up as slot
 * numbers through m_OnSlotClickClbck. InitList matches the button count to the slot array and
 * refills every button. UpdateInventoryItem refreshes one slot in place. PnlInventory reads the
 * public m_Hidden flag to toggle the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using FENNOVO;

namespace FENNOVO
{
    public class PnlInventoryList : MonoBehaviour, ITutorialBlocker
    {
        public RectTransform m_RTransform;
        public RectTransform m_Content;

        public PnlBack m_Background;

        /// <summary>
        /// Set by PnlInventory; while it is null, slot clicks do nothing.
        /// </summary>
        public UnityAction<int> m_OnSlotClickClbck;

        private List<InventItemButton> m_Items = new List<InventItemButton>();
        
        /// <summary>
        /// Starts true, so the first Hide(false) or InitList activates the object.
        /// </summary>
        public bool m_Hidden = true;

        private void OnSlotClick(int slotNumber)
        {
            if (m_OnSlotClickClbck != null)
            {
                m_OnSlotClickClbck.Invoke(slotNumber);
            }
        }

        private void Awake()
        {
        }

        private void OnEnable()
        {
        }

        public void InitList(ItemNewSlot[] slots)
        {
            // The list is shown and unblocked before anything else, so every call leaves it
            // visible and clickable, even with null slots.
            Hide(false);
            BlockForTutorial(false);

            if (slots != null)
            {
                if (slots.Length != m_Items.Count)
                {
                    if (slots.Length > m_Items.Count)
                    {
                        // New buttons are instantiated from the loaded prefab rather than taken
                        // from the buffer; if loading fails nothing is added and only the existing
                        // buttons get data.
                        GameObject bttnPref = PrefabManager.LoadUnsortedPrefab(PrfUIUnsortBuffered.BtnInventItem) as GameObject;
                        if (bttnPref != null)
                        {
                            GameObject batBtnObj = null;
                            InventItemButton newBtn = null;
                            int startI = m_Items.Count;
                            for (int i = startI;i < slots.Length;i++)
                            {
                                batBtnObj = GameObject.Instantiate(bttnPref);
                                newBtn = batBtnObj.GetComponent<InventItemButton>();
                                newBtn.m_RTransform.SetParent(m_Content, false);
                                m_Items.Add(newBtn);
                            }
                        }
                    }
                    else
                    {
                        // Shrinks from the end: with 5 buttons and 3 slots, indices 4 and 3 are
                        // destroyed and the loop stops at 2.
                        for (int i = m_Items.Count - 1;i >= 0;i--)
                        {
                            if (i >= slots.Length)
                            {
                                Destroy(m_Items[i].gameObject);
                                m_Items.RemoveAt(i);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }


                for (int i = 0;i < m_Items.Count;i++)
                {
                    m_Items[i].GiveData(slots[i], i);
                    // Assigned with = rather than +=, so repeated InitList calls leave a single
                    // handler per button.
                    m_Items[i].m_OnBtnClickClbck = ClickOnItem;
                }
            }
        }

        public void UpdateInventoryItem(ItemNewSlot itemNewSlot, int slotIndex)
        {
            // Negative or too-large indices are ignored, so events for slots beyond the built list
            // change nothing.
            if (slotIndex < 0)
            {
                return;
            }
            if (slotIndex < m_Items.Count)
            {
                m_Items[slotIndex].GiveData(itemNewSlot, slotIndex);
            }
        }

        private void ClickOnItem(ComplexButton cbtn)
        {
            InventItemButton invItmBtn = cbtn as InventItemButton;
            OnSlotClick(invItmBtn.m_ItemSlotNumber);
        }

        public void BlockForTutorial(bool off)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].SwitchElement(off);
            }
        }

        public void Show()
        {
            Hide(false);
        }
        public virtual void Hide(bool hide, bool animate = false)
        {
            if (m_Hidden == hide)
            {
                return;
            }
            m_Hidden = hide;
            
            gameObject.SetActive(!hide);
        }
    }
}
