/*
 * Lists the chat rooms that the player's status allows and switches to a room after confirmation.
 * Awake filters the room list once. SmartScroll then sizes itself from the list, fills each reused
 * element by index through OnElementChangeClbck and lets OnSetupSubscriptionClbck hook each
 * element's select event. Choosing a room other than the current one opens a confirmation, whose
 * action changes the chat and closes this window.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DorsaLor.Scripts;
using DorsaLor.Network.Chat;
using DorsaLor.Info;

namespace FENNOVO
{
    public class GUICanvasChatRoomSelect : GUICanvasDialogBox
    {
        public CommonButton m_BtnEscape;
        public SmartScroll m_Scroll;

        public Text m_Header;
        /// <summary>
        /// scroll's initial offset
        /// </summary>
        private float m_ScrollOffset;
        /// <summary>
        /// Rooms open to the player, indexed the same way as the scroll elements.
        /// </summary>
        private List<CommonParameters.ChatRoomInfo> m_ChatRooms;


        #region Scene Handling

        public override void ScaleChange()
        {
            base.ScaleChange();

            // Re-initialises the scroll for the new scale and rebuilds its elements only while the
            // window is active; otherwise OnEnable rebuilds them.
            m_Scroll.TryInit(this, m_ScrollOffset, 0);

            if(gameObject.activeSelf)
            {
                SetupScroll();
            }
        }

        #endregion


        #region GUICanvasWindow Primary Handling

        protected override void Awake()
        {
            m_WType = WindowType.ChatRoomSelect;
            base.Awake();

            m_Scroll.m_OnInitClbck += ScrollStart;
            m_Scroll.m_OnElementChangeClbck += OnElementChangeClbck;
            m_Scroll.m_OnSetupSubscriptionClbck += OnSetupSubscriptionClbck;
            m_BtnEscape.onClick.AddListener(OnBtnExit);



            m_ChatRooms = CommonParameters.GetChatInfo().GetRooms();
            PlayerPrivileges.Status playerStatus = GameManager.GetGameManager(). GetPlayerInfo().GetPlayerPrivileges().GetStatus();

            // Iterating backwards lets RemoveAt drop a room without skipping the next one. A room
            // stays when its MinStatus is at most the player's status; the filter uses the status
            // at Awake time only.
            for(int i = m_ChatRooms.Count - 1; i >= 0; i--)
            {
                if(m_ChatRooms[i].MinStatus > playerStatus)
                {
                    m_ChatRooms.RemoveAt(i);
                }
            }
        }



        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_cr_h");
        }


        protected override void OnEnable()
        {
            SetupScroll();
        }


        #endregion


        #region Scroll handling

        /// <summary>
        /// Callback invoked after scroll initialization.
        /// </summary>
        private void ScrollStart()
        {
            m_Scroll.TryInit(this, m_ScrollOffset, 0);

            SetupScroll();
        }



        /// <summary>
        ///  Sets up the scroll with the available chat rooms.
        /// </summary>
        private void SetupScroll()
        {
            // Creates one element per filtered room.
            m_Scroll.Setup(m_ChatRooms.Count, PrefabUnsorted.ChatRoomSelectInfo, false);

        }


        
        /// <summary>
        /// changes elements' appearance
        /// </summary>
        /// <param name="gameObject">prefab with ScrollElement from m_Scroll</param>
        /// <param name="index">index of element's data</param>
        private void OnElementChangeClbck(GameObject gameObject, int index)
        {
            ChatRoomSelectButton selectRoom = gameObject.GetComponent<ChatRoomSelectButton>();

            // Ignores an index past the end of the filtered list and any element without the
            // button component.
            if(selectRoom != null && m_ChatRooms.Count > index)
            {
                selectRoom.ChatRoom = m_ChatRooms[index];
            }
        }

        /// <summary>
        /// setup different callbacks of ScrollElement
        /// </summary>
        /// <param name="gameObject">prefab with ScrollElement from m_Scroll</param>
        private void OnSetupSubscriptionClbck(GameObject gameObject)
        {
            ChatRoomSelectButton selectRoom = gameObject.GetComponent<ChatRoomSelectButton>();

            if(selectRoom == null)
            {
                return;
            }

            // Runs when an element is set up, so every element's button reports to OnRoomSelect.
            selectRoom.m_OnRoomSelect += OnRoomSelect;
        }


        #endregion


        #region Handling

        ///<summary>
        ///choose new chat room
        ///</summary>
        /// <param name="chatRoomSelectButton">room selection button. Saves info about the chatRoom</param>     
        private void OnRoomSelect(ChatRoomSelectButton chatRoomSelectButton)
        {
            // Rooms are compared by name with the saved chat name, so choosing the current room
            // does nothing.
            if(chatRoomSelectButton.ChatRoom.GetName() == PlayerPrefsHelper.GetChatName())
            {
                return;
            }

            // The switch and the close are wrapped in this action, which the confirmation window
            // runs.
            UnityAction act = new UnityAction(() =>
                {
                    Chat.GetInstance().ChangeChat(chatRoomSelectButton.ChatRoom.GetName());
                    CloseAndOpenPrev();
                });
            
            // The room's displayed language name is passed for the confirmation text.
            GUIManager.m_Instance.OpenChangeChatRoom(act, chatRoomSelectButton.m_LanguageName.text);
        }

        protected override void OnBtnExit()
        {         
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
                {
                    if(allow)
                    {
                        CloseAndOpenPrev();
                    }

                }, true);
        }

        #endregion
    }
}
