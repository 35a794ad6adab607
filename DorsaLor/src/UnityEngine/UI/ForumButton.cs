using FENNOVO;
using System.Collections.Generic;
using DorsaLor.Network.Chat;
using ChatMessage = DorsaLor.Network.Chat.ChatMessage;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Forum entry button. It shows a capped count of unread chat messages and opens the forum
    /// window from whichever window is current.
    /// </summary>
    public class ForumButton : ComCtrButton
    {
        public GameObject m_GrMessage;
        public MessageBlink m_MessageBlink;
        public Graphic m_MessageCenter;

        private ICanParentScale m_Parent;
        private Vector2 m_RTrsAnchPos;

        #region Overrides

        protected override void Awake()
        {
            base.Awake();
            // The button survives scene loads (see below), so it keeps receiving these chat events
            // between scenes.
            GUIEventManager.m_OnChatHisNewMessagesClbck += NewMessages;
            GUIEventManager.m_OnChatHistoryClearAfterRoomJoinClbck += HistoryClearAfterRoomJoin;
            GUIEventManager.m_OnChatHistoryClearAfterPlayerChange += HistoryClearAfterPlayerChange;

            m_MessageBlink.Init();
            DontDestroyOnLoad(gameObject);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Recount on every enable, because CalcMessages ignores updates while the object is
            // inactive.
            CalcMessages();
        }

        protected override void DoLogicAfterClick()
        {
            base.DoLogicAfterClick();

            // The forum opens only if ButtonClick allows it. Explore opens it on top, PreArena
            // uses FakeHideAndOpen, and any other window hides itself first.
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    GUICanvasWindow currW = GUIManager.m_Instance.GetCurrWindow();
                    if (currW != null)
                    {
                        if (currW.m_WType == GUICanvasWindow.WindowType.Explore) {
                            GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.Forum, true);
                        }
                        else if (currW.m_WType == GUICanvasWindow.WindowType.PreArena){
                            currW.FakeHideAndOpen(GUICanvasWindow.WindowType.Forum, true);
                        }
                        else {
                            currW.HideAndOpen(GUICanvasWindow.WindowType.Forum, true);
                        }

                        m_MessageBlink.LeaveAMessage();
                    }
                }
            }, true);
        }

        #endregion

        #region Functions

        private void NewMessages(ChatRoom room, List<ChatMessage> newMessages, bool old)
        {
            // Only World rooms feed the blink and the counter. Other rooms return before the
            // recount.
            if (room == null || room.GetChatType() != ChatRoom.ChatType.World) { return; }
            GUICanvasWindow window = GUIManager.m_Instance.GetWindowByType(GUICanvasWindow.WindowType.Forum);
            // With the forum visible, new messages get LeaveAMessage at once. Otherwise it runs
            // only when they are old messages.
            if (window != null && (!window.Hidden)) {
                if (room.GetChatType() == ChatRoom.ChatType.World) {
                    m_MessageBlink.AddMessages(newMessages);
                    m_MessageBlink.LeaveAMessage();
                }
            }
            else if(room.GetChatType() == ChatRoom.ChatType.World)
            {
                m_MessageBlink.AddMessages(newMessages);
                if (old) { m_MessageBlink.LeaveAMessage(); }
            }
            
            CalcMessages();
        }

        private void CalcMessages()
        {
            // Counting is skipped while inactive. OnEnable recounts.
            if (!gameObject.activeSelf) {
                return;
            }
            int nm = 0;
            // Sums the chat types whose numeric values run from World up to 2.
            for (int i = (int)ChatRoom.ChatType.World; i < 3; i++)
            {
				nm += ChatHistory_New.GetInstance().GetNewMessageCount((ChatRoom.ChatType) i, ChatMessage.MessageType.REGULAR);
            }

            // Capped at 50, and SetCounter shows "N" above 20. For example, 35 shows "N" and 12
            // shows "12".
            nm = Mathf.Min(nm, 50);
            SetCounter(nm);
        }

        public override void SetCounter(int amount)
        {
            // m_Ctr caches the shown value, so the UI is touched only when the count changes.
            if (m_Ctr != amount)
            {
                m_BgCounter.SetActive(amount > 0);
                m_Counter.text = amount>20? "N":amount.ToString();
                m_Ctr = amount;
            }
        }

        private void HistoryClearAfterPlayerChange(string playerId)
        {
            ClearCounterAndMessBlink();
        }

        private void HistoryClearAfterRoomJoin(ChatRoom.ChatType ctype)
        {
            if (ctype != ChatRoom.ChatType.World) { return; }
            ClearCounterAndMessBlink();
        }

        private void ClearCounterAndMessBlink()
        {
            Clear();
            m_MessageBlink.Clear();
        }
        public void SetParent(ICanParentScale parent)
        {
            // Window types not listed, and Explore during a planet attack, leave m_GrMessage as it
            // was. The button is unhidden in every case.
            switch (parent.GetWinType()) {
                case GUICanvasWindow.WindowType.Explore:
                    if (!GUIManager.m_MyGameManager.IsPlanetAttack()) {
                        if (!GUIManager.m_MyGameManager.IsArena()) {
                            m_GrMessage.SetActive(true);
                        }
                        else {
                            m_GrMessage.SetActive(false);
                        }
                    }
                    break;
                case GUICanvasWindow.WindowType.PreArena:
                    m_GrMessage.SetActive(false);
                    break;
                case GUICanvasWindow.WindowType.Planet:
                    m_GrMessage.SetActive(true);
                    break;
            }

            Hide(false);
        }
        
        public override void UpdateObject(float time)
        {
            base.UpdateObject(time);
            if (m_MessageBlink.isUpdateAllowed()) { m_MessageBlink.UpdateObject(time); }
        }

        public override bool SwitchButton(bool off, bool force = false)
        {
            if (!base.SwitchButton(off, force)) { return false; }

            m_MessageCenter.raycastTarget = !off;
            // A tutorial block keeps the message area unclickable even when the button is switched
            // on.
            if (m_BlockForTutorial) { m_MessageCenter.raycastTarget = !m_BlockForTutorial; }

            return true;
        }

        public override void BlockForTutorial(bool off)
        {
            base.BlockForTutorial(off);
            m_MessageCenter.raycastTarget = !off;

            // A lock keeps the message area unclickable even after the tutorial block is lifted.
            if (m_Locked) { m_MessageCenter.raycastTarget = !m_Locked; }
        }

        #endregion
    }
}
