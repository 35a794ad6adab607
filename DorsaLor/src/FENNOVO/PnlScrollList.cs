/*
 * Bubble listing mates as buttons for one character slot, resizing its button list to the mate
 * count on each Show. Surplus buttons leave the list immediately and are destroyed after the rest
 * are filled. Missing ones are instantiated from the mate button prefab under m_Content, and each
 * button gets one mate's id, name and guild fields. A click forwards the stored slot data and the
 * clicked button to the callback from the latest Show, and disabling drops that callback. The
 * bubble is placed at the slot's invite button.
 */
using UnityEngine;
using System.Collections.Generic;
using FENNOVO;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace FENNOVO
{
    [System.Obsolete]
    public class PnlScrollList : PnlBubble
    {
        ////////////////////////////////////////
        //////// PUBLIC PROPERTIES /////////////
        ////////////////////////////////////////
        public SmartScroll m_Scroll;
        
        /// <summary>
        /// Set per Show and cleared in OnDisable, so clicks after disabling do nothing.
        /// </summary>
        private UnityAction<PreArenaCharData, ComplexButton> m_OnBtnClickClbck;
        private List<ComplexButton> m_Buttons;

        private PreArenaCharData m_CharacterSlotData;

        void OnBtnClick(ComplexButton cBtn)
        {
            if(m_OnBtnClickClbck != null)
            {
                m_OnBtnClickClbck(m_CharacterSlotData, cBtn);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_Buttons = new List<ComplexButton>();
        }

        public void Show(PreArenaCharData characterSlotData, string header, List<Mate> mates, UnityAction<PreArenaCharData, ComplexButton> callback)
        {
            Hide(false);
            m_CharacterSlotData = characterSlotData;
            m_OnBtnClickClbck = callback;
            m_Header.text = header;
            
            GameObject mateButtonPrefab = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.BtnMateChat) as GameObject;

            // A null list destroys every button.
            if (mates == null)
            {
                for (int i = m_Buttons.Count - 1; i >= 0; --i)
                {
                    Destroy(m_Buttons[i].gameObject);
                }
                m_Buttons.Clear();
            }

            List<GameObject> forDestroy = null;
            if (mates != null)
            {
                if (m_Buttons.Count > mates.Count)
                {
                    forDestroy = new List<GameObject>();
                    // Example: 5 buttons and 3 mates remove indices 4 and 3, leaving 3 buttons.
                    for(int i = m_Buttons.Count -1; i >=0; --i)
                    {
                        if (i >= mates.Count)
                        {
                            forDestroy.Add(m_Buttons[i].gameObject);
                            m_Buttons.Remove(m_Buttons[i]);
                        }
                    }
                }

                if (m_Buttons.Count < mates.Count)
                {
                    for (int i = m_Buttons.Count; i < mates.Count; ++i)
                    {
                        GameObject instancePanel = Instantiate(mateButtonPrefab);
                        RectTransform rt = instancePanel.GetComponent<RectTransform>();
                        rt.SetParent(m_Content, false);
                        ComplexButton cb = instancePanel.GetComponent<ComplexButton>();
                        m_Buttons.Add(cb);
                        // Only new buttons are subscribed, so reused ones keep a single handler.
                        cb.m_OnBtnClickClbck += OnBtnClick;
                    }
                }

                for (int i = 0; i < mates.Count; ++i)
                {
                    // Button i always shows mate i, since the list now matches the mate count.
                    m_Buttons[i].GiveData(mates[i].m_Id, mates[i].m_Name, mates[i].m_GuildId, mates[i].m_GuildType);
                }
            }       
            
            if(forDestroy != null)
            {
                for (int i = 0; i < forDestroy.Count; ++i)
                {
                    // Surplus objects are destroyed only after the remaining buttons have their
                    // data.
                    Destroy(forDestroy[i]);
                }
                forDestroy.Clear();
            }

            // Requires a non-null slot whose invite button supplies the anchor.
            SetPosition(characterSlotData.m_BtnInvite.m_RTransform);
        }

        protected override void SetPosition(RectTransform rtrs)
        {
            m_RtrsToAttach = rtrs;
            // Moves the content to the target's world position with no clamping.
            m_Content.position = rtrs.position;
        }

        protected override void OnDisable()
        {
            m_OnBtnClickClbck = null;
        }
    }
}
