/*
 * Manages the in-game inventory overlay. It passes slot clicks from its PnlInventoryList to the
 * local player, keeps a pooled button over each item lying on the floor, and shows approve and
 * cancel buttons around a building placed through an ItemNewBuildingHelper. GUIEventManager events
 * deliver slot changes, floor item adds and removes, and helper adds and removes. Most handlers
 * drop events while the panel is hidden. Each frame UpdateObject projects floor items and the
 * helper's building to screen space using the parent's scale, so Show must set m_Parent first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using FENNOVO;

namespace FENNOVO
{
    public class PnlInventory : MonoBehaviour, IUpdateble, ITutorialBlocker, IBufferable
    {
        public PnlInventoryList m_PnlInventoryList;
        public CooldownButton m_Button;
        public RectTransform m_RTransform;
        public IcoTextButton_New m_BtnApproveConstruct;
        public IcoTextButton_New m_BtnCancelConstruct;

        /// <summary>
        /// m_Started and m_Visible together gate UpdateObject through isUpdateAllowed; they are set
        /// by Start and by OnEnable/OnDisable.
        /// </summary>
        private bool m_Started = false;
        private bool m_Visible = false;
        /// <summary>
        /// Supplies the scale, width and height that turn camera screen points into this panel's
        /// anchored coordinates; assigned in Show.
        /// </summary>
        public ICanParentScale m_Parent = null;
        private ItemNewBuildingHelper m_Helper = null;
        /// <summary>
        /// Holds one pooled button per floor item, matched by item instance id; buttons go back to
        /// PrefabsBuffer on remove or in ClearFloorItems.
        /// </summary>
        private List<FloorItemButton> m_FloorItemButtons = new List<FloorItemButton>();
        /// <summary>
        /// Scratch vector shared by UpdateFloorButtons, UpdateConstructButtons and SetButtonPos;
        /// SetButtonPos reads the value UpdateConstructButtons has just written, so that call order
        /// matters.
        /// </summary>
        private Vector3 m_Position;
        private Vector3 m_Temp2;
        /// <summary>
        /// Starts true so the first Show gets past the early return in Hide; while it is true the
        /// GUI event handlers below ignore their events.
        /// </summary>
        private bool m_Hidden = true;

        private void Awake()
        {
            m_Button.m_OnBtnClickClbck += ButtonClick;

            m_PnlInventoryList.m_OnSlotClickClbck += SlotClick;

            m_BtnApproveConstruct.m_OnBtnClickClbck += ApproveConstruction;
            m_BtnCancelConstruct.m_OnBtnClickClbck += CancelConstruction;

            SubscribeToGUIEvents();
        }

        private void Start()
        {
            m_Started = true;
        }

        private void ButtonClick(ComplexButton cbtn)
        {
            // The toggle only runs if GUIManager grants the click; a hidden list is then shown and
            // a shown list hidden.
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    bool opened = m_PnlInventoryList.m_Hidden;
                    m_PnlInventoryList.Hide(!opened);
                }
            });
        }

        private void SubscribeToGUIEvents()
        {
            // Count changes and new items share one handler, because both only refresh a single
            // slot.
            GUIEventManager.m_SlotItemNumberChgClbck += AddItemToInvetory;
            GUIEventManager.m_SlotItemAddClbck += AddItemToInvetory;
            GUIEventManager.m_OnActivateItemWaitFinishClbck += ActivateItemWaitFinish;
            GUIEventManager.m_OnItemActivatedClbck += ItemActivated;

            GUIEventManager.m_OnFloorItemAddClbck += FloorItemAdd;
            GUIEventManager.m_OnFloorItemRemoveClbck += FloorItemRemove;

            GUIEventManager.m_OnInventItemHelperAddClbck += ItemHelperAdd;
            GUIEventManager.m_OnInventItemHelperRemoveClbck += ItemHelperRemove;
        }

        private void OnEnable()
        {
            m_Visible = true;
        }

        /// <summary>
        /// Linear search by m_ItemInstanceId that returns -1 when nothing matches, so button
        /// identity is the instance id rather than the object reference.
        /// </summary>
        private int GetFloorItemButtonIndex(ItemOnTheFloor item)
        {
            for (int i = 0;i < m_FloorItemButtons.Count;i++)
            {
                if (m_FloorItemButtons[i].m_FloorItem.m_ItemInstanceId == item.m_ItemInstanceId)
                {
                    return i;
                }
            }
            return -1;
        }

        private void FloorItemAdd(ItemOnTheFloor item)
        {
            int floorItemIndex = GetFloorItemButtonIndex(item);
            // A second add event for the same instance id is ignored, so each floor item gets at
            // most one button.
            if (floorItemIndex < 0)
            {
                GameObject btnObj = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.BtnFloorItem);
                FloorItemButton fItemButton = btnObj.GetComponent<FloorItemButton>();
                // Reset before GiveData, since the buffer may return a button that still holds a
                // previous item's state.
                fItemButton.ClearForBuffer();
                fItemButton.GiveData(item);
                // Passing false keeps the local layout values, so the anchoredPosition set in
                // UpdateFloorButtons is in this panel's space.
                fItemButton.m_RTransform.SetParent(m_RTransform, false);
                fItemButton.m_OnBtnDownClbck += FloorItemClick;

                m_FloorItemButtons.Add(fItemButton);
            }
        }

        private void FloorItemClick(ComplexButton cbtn)
        {
            FloorItemButton fBtn = cbtn as FloorItemButton;
            // Runs when the pick request completes; a failed request unblocks the button blocked
            // below so the player can try again.
            BaseRequest.EventCallback onResult = delegate (BaseRequest request)
            {
                if (request.m_Status == RequestStatus.Failed)
                {
                    fBtn.BlockForTutorial(false);
                }
            };

            InstanceErrors error = fBtn.m_FloorItem.TryToPickItem(GUIManager.m_MyGameManager.m_MyPlayer, onResult);
            if (error == InstanceErrors.InstOperSuccess)
            {
                // The button is blocked only when IsResponsibleForDecisions is false; it stays
                // blocked until the request fails or FloorItemRemove releases it.
                if (GUIManager.m_MyGameManager.IsResponsibleForDecisions() == false)
                {
                    fBtn.BlockForTutorial(true);
                }
            }
            else
            {
                // Any pick error is shown as a localized on-screen message.
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
            }
        }

        private void FloorItemRemove(ItemOnTheFloor item)
        {
            int floorItemIndex = GetFloorItemButtonIndex(item);
            if (floorItemIndex >= 0)
            {
                FloorItemButton fItemButton = m_FloorItemButtons[floorItemIndex];
                m_FloorItemButtons.RemoveAt(floorItemIndex);

                // Unblocked and cleared before going back to the buffer, so the next user of this
                // pooled button starts clean.
                fItemButton.BlockForTutorial(false);
                fItemButton.ClearForBuffer();
                PrefabsBuffer.LetPrefabGo(fItemButton.gameObject);
            }
        }

        private void SlotClick(int slotNumber)
        {
            // Two checks run in order: whether the player may activate items at all, then the slot
            // activation itself; the message shows whichever error failed first.
            InstanceErrors error = GUIManager.m_MyGameManager.m_MyPlayer.CanPlayerActivateItems();
            if (error == InstanceErrors.InstOperSuccess)
            {
                error = GUIManager.m_MyGameManager.m_MyPlayer.TryToActivateSlotItem(slotNumber);
                if (error == InstanceErrors.InstOperSuccess)
                {
                    // The whole list stays blocked until ActivateItemWaitFinish or
                    // ItemHelperRemove unblocks it.
                    if (GUIManager.m_MyGameManager.IsResponsibleForDecisions() == false)
                    {
                        m_PnlInventoryList.BlockForTutorial(true);
                    }
                    return;
                }
            }
            GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
        }

        private void ActivateItemWaitFinish()
        {
            // Ignored while hidden, like the other event handlers here, so a block set by
            // SlotClick is only lifted on a shown panel.
            if (m_Hidden == true)
            {
                return;
            }

            m_PnlInventoryList.BlockForTutorial(false);
        }

        private void ItemActivated(ItemNewSlot itemNewSlot, int slotIndex)
        {
            if (m_Hidden == true)
            {
                return;
            }
            // Refreshes one slot; PnlInventoryList ignores indices outside its button range.
            m_PnlInventoryList.UpdateInventoryItem(itemNewSlot, slotIndex);
        }
        private void AddItemToInvetory(ItemNewSlot itemNewSlot, int slotIndex)
        {
            if (m_Hidden == true)
            {
                return;
            }
            m_PnlInventoryList.UpdateInventoryItem(itemNewSlot, slotIndex);
        }

        private void ItemHelperAdd(ItemNewBuildingHelper helper)
        {
            if (m_Hidden == true)
            {
                return;
            }
            // Stores the helper so UpdateConstructButtons places the construction buttons around
            // its building each frame.
            ShowHelper(true, helper);
        }

        private void ItemHelperRemove()
        {
            if (m_Hidden == true)
            {
                return;
            }
            // Removing the helper also releases the list blocked by SlotClick.
            m_PnlInventoryList.BlockForTutorial(false);
            ShowHelper(false, null);
        }

        /// <summary>
        /// With show false, callers pass null, which clears m_Helper, and both buttons are
        /// unblocked so the next helper starts with usable buttons.
        /// </summary>
        private void ShowHelper(bool show, ItemNewBuildingHelper helper)
        {
            m_Helper = helper;

            if (show == false)
            {
                BlockConstructionButtons(false);
            }

            m_BtnApproveConstruct.Hide(!show);
            m_BtnCancelConstruct.Hide(!show);
        }

        private void BlockConstructionButtons(bool block)
        {
            m_BtnApproveConstruct.SwitchElement(block);
            m_BtnCancelConstruct.SwitchElement(block);
        }

        private void ApproveConstruction(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    // The buttons are blocked only after this permission check passes and a helper
                    // exists; they stay blocked until ShowHelper(false).
                    InstanceErrors error = GameManager.GetGameManager().m_MyPlayer.CanPlayerActivateItems();
                    if (error != InstanceErrors.InstOperSuccess)
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                    }
                    else if (m_Helper != null)
                    {
                        BlockConstructionButtons(true);
                        m_Helper.ApproveConstruction();
                    }
                }
            }, true);
        }

        private void CancelConstruction(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    // Cancel skips the permission check; it blocks both buttons and hands the
                    // cancel to the helper.
                    if (m_Helper != null)
                    {
                        BlockConstructionButtons(true);
                        m_Helper.CancelConstruction();
                    }
                }
            }, true);
        }

        public void Show(ICanParentScale parent)
        {
            // The parent is stored before showing because UpdateObject divides by its scale;
            // Hide(false) activates the object, whose OnEnable then allows updates.
            m_Parent = parent;
            Hide(false);
        }

        public void InitInventory(ItemNewSlot[] slots)
        {
            // A null array leaves the list untouched; otherwise InitList rebuilds the list and
            // shows it.
            if (slots == null)
            {
                return;
            }
            m_PnlInventoryList.InitList(slots);
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public virtual void UpdateObject(float time)
        {
            UpdateFloorButtons();
            UpdateConstructButtons();
        }

        private void UpdateFloorButtons()
        {
            for (int i = 0;i < m_FloorItemButtons.Count;i++)
            {
                // Every component of the screen point is divided by the parent scale; for example,
                // screen (800, 400) at scale 2 gives anchored (400, 200).
                m_Position = CameraTracker.m_Camera.WorldToScreenPoint(m_FloorItemButtons[i].m_FloorItem.m_Transform.localPosition);
                m_Position.x /= m_Parent.GetScale();
                m_Position.y /= m_Parent.GetScale();
                m_Position.z /= m_Parent.GetScale();

                m_FloorItemButtons[i].m_RTransform.anchoredPosition = m_Position;
            }
        }

        private void UpdateConstructButtons()
        {
            if (m_Helper != null && m_Helper.Building != null)
            {
                m_Position = CameraTracker.m_Camera.WorldToScreenPoint(m_Helper.Building.GetPosition());
                // Subtracting half the parent size measures the point from the parent's centre:
                // screen (960, 540), scale 2 and parent 960×540 give (480−480, 270−270) = (0, 0).
                m_Position.x = m_Position.x / m_Parent.GetScale() - m_Parent.GetWidth() / 2f;
                m_Position.y = m_Position.y / m_Parent.GetScale() - m_Parent.GetHeight() / 2f;

                SetButtonPos(m_BtnApproveConstruct, 0);
                SetButtonPos(m_BtnCancelConstruct, 1);
            }
        }

        private void SetButtonPos(ComplexButton cbtn, int index)
        {
            // Index 0 sits at π/2 − BTN_ANGLE/2, right of vertical, and index 1 at π/2 +
            // BTN_ANGLE/2, left of vertical, so both buttons are BTN_RADIUS from the building
            // point and mirror each other.
            float angle = Mathf.PI / 2f - GUICanvasWorldBuilding.BTN_ANGLE / 2f + index * GUICanvasWorldBuilding.BTN_ANGLE;
            m_Temp2.y = m_Position.y + Mathf.Sin(angle) * GUICanvasWorldBuilding.BTN_RADIUS;
            m_Temp2.x = m_Position.x + Mathf.Cos(angle) * GUICanvasWorldBuilding.BTN_RADIUS;
            cbtn.m_RTransform.anchoredPosition = m_Temp2;
        }

        public void ForceHide()
        {
            // ClearForBuffer must run before Hide(true); once m_Hidden is true its early return
            // would skip clearing the floor buttons.
            ClearForBuffer();
            Hide(true, false);
        }

        private void Hide(bool hide, bool animate = false)
        {
            // Repeating the current state does nothing. Hiding also hides the list and drops the
            // helper; showing only reactivates this object and leaves the list hidden.
            if (m_Hidden == hide)
            {
                return;
            }
            m_Hidden = hide;
            
            if (m_Hidden == true)
            {
                m_PnlInventoryList.Hide(true);

                ShowHelper(false, null);
            }
            
            gameObject.SetActive(!hide);
        }

        public void BlockForTutorial(bool off)
        {
        }

        public void ClearForBuffer()
        {
            // Floor buttons are cleared only while the panel is shown.
            if (m_Hidden == true)
            {
                return;
            }
            ClearFloorItems();
        }

        private void ClearFloorItems()
        {
            // Every button goes back to the buffer before the list is emptied.
            for (int i = 0;i < m_FloorItemButtons.Count;i++)
            {
                m_FloorItemButtons[i].ClearForBuffer();
                PrefabsBuffer.LetPrefabGo(m_FloorItemButtons[i].gameObject);
            }

            m_FloorItemButtons.Clear();
        }

        private void OnDisable()
        {
            m_Visible = false;
        }
    }
}
