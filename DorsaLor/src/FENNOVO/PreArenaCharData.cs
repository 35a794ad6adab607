/*
 * Drives one party slot on the pre-arena screen. A CharState value decides which invite button,
 * loader, info panel and status label are visible, and the public Set* methods move the slot
 * between states and fill its info panel. Pointer listeners added in Init let the user spin the
 * attached hero model by dragging, and it eases back on release. A tap opens a timed kick or leave
 * button. UpdateObject advances both timers each frame, and GUIEventManager arena events refresh
 * the label.
 */
using SimpleJSONExt;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DorsaLor.Info;
using DorsaLor.Network;

namespace FENNOVO
{
    public class PreArenaCharData :  MonoBehaviour, IUpdateble, IPreArenaCharacterSlot
    {
        
        //
        // Members
        //

        #region PreArenaGUI_Handler

        public PreArenaPlInfo m_Info;
        /// <summary>
        /// Shown only while the kick timer runs (see SwitchKick). Init sets its text to leave for
        /// slot 0 and kick for the others.
        /// </summary>
        public TextButton     m_BtnRemove;
        public CommonButton   m_BtnInvite;

        /// <summary>
        /// Spinner shown while the slot waits for an invite confirmation or for the member's full
        /// data.
        /// </summary>
        public GameObject            m_Loader;
        /// <summary>
        /// Receives the click, drag and pointer up/down listeners added in Init. BlockClicks
        /// deactivates its object, so the None and CanInvite states ignore taps and drags on the
        /// model area.
        /// </summary>
        public EventTrigger          m_EventTrigger;
        public GameObject            m_BgLabel;
        public Text                  m_Label;
        public RectTransform         m_RTransform;

        /// <summary>
        /// Room type of the party member in this slot. UpdateLabel shows it and compares it with
        /// the local player's own room.
        /// </summary>
        Room.RoomType m_PartyMemberRoom = Room.RoomType.None;

        private CharState _CState;

        /// <summary>
        /// Every assignment goes through this setter. The setter reapplies the visibility of every
        /// UI piece for the new state, and it does so only when the value changes or
        /// m_ForceAfterRemove is set. On a real change, the nested SwitchKick(false) sets the flag
        /// and reassigns the same state, so the case body runs once more without the SwitchKick
        /// call before the flag is cleared.
        /// </summary>
        public CharState m_CState
        {
            get
            {
                return _CState;
            }
            private set
            {
                if (_CState != value ||
                    m_ForceAfterRemove)
                {
                    _CState = value;

                    // The two accepted states leave m_Online, m_InQueue and the label alone,
                    // because their setters call SetOnlineAndQueue and SetLabel right after
                    // assigning the state.
                    switch (_CState) 
                    {
                        case CharState.None:
                            ShowInfo(false);
                            HideInvite(true, m_BlockInput);
                            SetOnlineAndQueue(false, false);
                            ShowLabel(false);
                            ShowLoader(false);
                            BlockClicks(true);
                            if(!m_ForceAfterRemove)
                                SwitchKick(false);
                            RemoveModel();
                            break;

                        case CharState.CanInvite:
                            ShowInfo(false);
                            HideInvite(false, m_BlockInput);
                            SetOnlineAndQueue(false, false);
                            ShowLabel(false);
                            ShowLoader(false);
                            BlockClicks(true);
                            if (!m_ForceAfterRemove)
                                SwitchKick(false);
                            RemoveModel();
                            break;

                        case CharState.ConfirmWait:
                            ShowInfo(false);
                            HideInvite(true, m_BlockInput);
                            SetOnlineAndQueue(false, false);
                            ShowLabel(false);
                            ShowLoader(true);
                            BlockClicks(false);
                            if (!m_ForceAfterRemove)
                                SwitchKick(false);
                            RemoveModel();
                            break;

                        case CharState.AcceptedWait:
                            ShowInfo(false);
                            HideInvite(true, m_BlockInput);
                            ShowLoader(true);
                            BlockClicks(false);
                            if (!m_ForceAfterRemove)
                                SwitchKick(false);
                            RemoveModel();
                            break;

                        // The only state that shows the info panel and keeps the hero model. Every
                        // other state detaches the model through RemoveModel.
                        case CharState.AcceptedFull:
                            ShowInfo(true);
                            HideInvite(true, m_BlockInput);
                            ShowLoader(false);
                            BlockClicks(false);
                            if (!m_ForceAfterRemove)
                                SwitchKick(false);
                            break;
                    }

                    // Cleared after each run, so one forced reapply never carries over to the next
                    // assignment.
                    m_ForceAfterRemove = false;
                }
            }
        }

        private void HideInvite(bool hide, bool blockInput)
        {
            if (m_BtnInvite != null)
            {
                m_BtnInvite.Hide(hide);
                // The button's interactable state follows the m_BlockInput field, so BlockInput's
                // current setting survives every state change.
                m_BtnInvite.SwitchButton(m_BlockInput, true);
            }
        }

        private void BlockClicks(bool block)
        {
            if (m_EventTrigger != null)
            {
                m_EventTrigger.gameObject.SetActive(!block);
            }
        }

        private void ShowLoader(bool show)
        {
            if (m_Loader != null)
            {
                m_Loader.SetActive(show);
            }
        }

        private void ShowLabel(bool show)
        {
            if (m_BgLabel != null)
            {
                m_BgLabel.SetActive(show);
            }
        }

        private void ShowInfo(bool show)
        {
            if (m_Info != null)
            {
                // PreArenaPlInfo.Switch takes an "off" flag, so the value is inverted here.
                m_Info.Switch(!show);
            }
        }
       
        #endregion

        #region OtherStuff

        /// <summary>
        /// Raised with the invite button's RectTransform, so the listener can place its UI next to
        /// this slot.
        /// </summary>
        public UnityAction<RectTransform, PreArenaCharData> m_OnInviteClickClbck;
        public UnityAction<PreArenaCharData> m_OnRemoveClickClbck;

        /// <summary>
        /// Set on pointer down and cleared by any drag, so TriggerClick acts only on a tap that did
        /// not rotate the model.
        /// </summary>
        bool m_isClick = false;

        private bool m_BlockInput = false;

        //
        // Network Message Stuff
        //



        private bool m_Online = false;
        private bool m_InQueue = false;
        /// <summary>
        /// Passed on to the info panel, which divides screen coordinates by this parent's scale.
        /// </summary>
        private ICanParentScale m_Parent;

        /// <summary>
        /// Null while the slot is empty or only offers an invite.
        /// </summary>
        [NonSerialized]
        public string m_PlayerId;
        [NonSerialized]
        public int  m_Index;

        #region RemoveLogic

        /// <summary>
        /// Seconds the kick button stays visible after a tap. It counts down in UpdateRemove.
        /// </summary>
        private float c_TimToRemove = 3.0f;
        private bool m_ShowRemove = false;
        private float m_CurrRemTime;

        /// <summary>
        /// Makes the m_CState setter reapply the current state once, and makes it skip its own
        /// SwitchKick call to avoid endless recursion.
        /// </summary>
        private bool m_ForceAfterRemove = false;

        #endregion

        #region 3DModel
    
        /// <summary>
        /// Seconds the model takes to ease back to its rest rotation after a drag ends.
        /// </summary>
        private float   c_TimeToQuatLerp = 0.6f;
        private float   m_CurrQuatLerpTime;
        private bool    m_LerpQuat = false;
        /// <summary>
        /// Rotation captured when the ease starts. UpdateRotation blends from it toward identity.
        /// </summary>
        private Quaternion m_LastRotation;

        [NonSerialized]
        public GameObject m_Model;

        private Transform m_ModelTransform;

        [NonSerialized]
        public PlayerAnimation m_Animation;

        private bool m_isShowBattleAnim = false;
        private bool m_isShowDancingAnim = false;

        /// <summary>
        /// Opening shows the kick button and hides the info panel for c_TimToRemove seconds, and
        /// only if IsAllowedToKick agrees. If kicking is not allowed, m_ShowRemove still ends up
        /// true while the timer is zero, so the next UpdateRemove closes it again. Closing hides
        /// the button and forces the setter to rerun the current state, which brings back whatever
        /// info panel visibility that state needs.
        /// </summary>
        private void SwitchKick(bool on)
        {
            m_ShowRemove = on;

            if (m_ShowRemove && IsAllowedToKick())
            {
                m_CurrRemTime = c_TimToRemove;
                m_Info.Switch(true);
                m_BtnRemove.gameObject.SetActive(true);
            }
            else
            {
                m_CurrRemTime = 0;

                m_BtnRemove.gameObject.SetActive(false);

                m_ForceAfterRemove = true;
                m_CState = m_CState;
            }
        }

        /// <summary>
        /// A player may always act on the slot that holds their own id, which shows as a leave
        /// button. In a custom match party, only the party creator may kick others. In any other
        /// party type, kicking is allowed.
        /// </summary>
        private bool IsAllowedToKick()
        {
            if (m_PlayerId == GameManager.GetGameManager().m_LandLord.PlayerId) 
            {
                return true;
            }
            else 
            {
                PartyInfo p = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
                if (p != null && p.GetPartyType() == PartyInfo.PartyType.CustomMatch)
                {
                    return GameManager.GetGameManager().m_MyPlayerId == p.GetCreator();
                }
                else
                {
                    return true;
                }
            }
            
        }

        #endregion

        #endregion
        private bool m_Hidden = true;

        private void SetPartyMemberRoom(Room.RoomType rType) 
        {
            m_PartyMemberRoom = rType;
           
        }


        public bool IsPlayerTeam()
        {
            return true;
        }

        public bool IsAccepted()
        {
            return m_CState == CharState.AcceptedFull;
        }

        public string GetPlayerId()
        {
            return m_PlayerId;
        }

        private void OnInviteClick(ComplexButton cbtn)
        {
            if (m_OnInviteClickClbck != null)
            {
                m_OnInviteClickClbck(cbtn.m_RTransform, this);
            }
        }

        private void OnRemoveClick()
        {
            if (m_OnRemoveClickClbck != null)
            {
                m_OnRemoveClickClbck(this);
            }
        }

        //
        // LifecycleHandlers
        //

        private void Awake()
        {
            // These events only refresh the status label. OnDestroy removes the same five
            // handlers.
            GUIEventManager.m_OnArenaRequestClbck           += ArenaRequested;
            GUIEventManager.m_OnArenaCancelClbck            += ArenaCanceled;
            GUIEventManager.m_OnArenaConfirmFailed          += ArenaConfirmFail;
            GUIEventManager.m_OnArenaSceneIsReadyClbck      += ArenaIsReady;
            GUIEventManager.m_OnArenaSceneCreateFailClbck   += ArenaCreateFail;
        }

        /// <summary>
        /// Must be called once before the slot reacts to input, because the button and pointer
        /// listeners are only added here. The index also decides whether the remove button reads as
        /// leave (index 0) or kick.
        /// </summary>
        public void Init(ICanParentScale parent, int index)
        {
            m_Parent = parent;
            m_Index = index;

            if (m_BtnInvite != null)
            {
                m_BtnInvite.m_OnBtnClickClbck += OnInviteClick;
            }

            if (m_BtnRemove != null)
            {
                m_BtnRemove.SetText(index == 0 ? GUICanvasPreArena.c_Leave : GUICanvasPreArena.c_Kick);
                m_BtnRemove.m_OnBtnClickClbck += Remove;
            }
            
            if(m_EventTrigger != null)
            {
                EventTrigger.Entry ClickEntry = new EventTrigger.Entry();
                ClickEntry.eventID = EventTriggerType.PointerClick;
                ClickEntry.callback.AddListener(TriggerClick);
                m_EventTrigger.triggers.Add(ClickEntry);

                EventTrigger.Entry DragEntry = new EventTrigger.Entry();
                DragEntry.eventID = EventTriggerType.Drag;
                DragEntry.callback.AddListener(TriggerDrag);
                m_EventTrigger.triggers.Add(DragEntry);

                EventTrigger.Entry PointerDownEntry = new EventTrigger.Entry();
                PointerDownEntry.eventID = EventTriggerType.PointerDown;
                PointerDownEntry.callback.AddListener(TriggerDown);
                m_EventTrigger.triggers.Add(PointerDownEntry);

                EventTrigger.Entry PointerUpEntry = new EventTrigger.Entry();
                PointerUpEntry.eventID = EventTriggerType.PointerUp;
                PointerUpEntry.callback.AddListener(TriggerUp);
                m_EventTrigger.triggers.Add(PointerUpEntry);
            }
           
        }
        
        /// <summary>
        /// Set in Start, so isInitialized, and with it UpdateObject, stays off until Unity has
        /// started the component.
        /// </summary>
        private bool m_Started = false;

        private void Start()
        {
            m_Started = true;
        }

        private bool m_Visible = false;
        private void OnEnable()
        {
            m_Visible = true;
        }

        #region Remove

        /// <summary>
        /// GUIManager.ButtonClick decides whether the click goes ahead. Only when it reports allow
        /// does the slot raise the remove callback and close the kick button.
        /// </summary>
        private void Remove(ComplexButton btn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    OnRemoveClick();
                    SwitchKick(false);
                }

            }, false);
        }

        #endregion

        #region Rotation

        private void TriggerDown(BaseEventData data)
        {

            m_isClick = true;

        }

        /// <summary>
        /// Starts the ease back to the rest rotation on every pointer up over a model, whether or
        /// not a drag happened.
        /// </summary>
        private void TriggerUp(BaseEventData data)
        {
            if (m_Model != null)
            {
                
                SwitchQuatRotation(true);
            }
        }

        private void TriggerDrag(BaseEventData data)
        {


            m_isClick = false;

            if (m_Model != null)
            {
                PointerEventData pePD = data as PointerEventData;

                SwitchQuatRotation(false);
                // Turns the model around its up axis by 400 degrees for a drag across the full
                // screen width. For example, dragging 480 px to the right on a 1920 px wide screen
                // turns it by -100 degrees.
                m_ModelTransform.Rotate(-Vector3.up * pePD.delta.x / Screen.width * 400);
            }

        }

        /// <summary>
        /// A tap toggles the kick button. It only does so while the slot is visible, input is not
        /// blocked, no drag followed the pointer down, the chat is logged in, and the slot's player
        /// is a member of the local party.
        /// </summary>
        private void TriggerClick(BaseEventData data)
        {
            if (m_Hidden) {
                return;
            }


            if (!m_isClick || m_BlockInput)
                return;

            if (DorsaLor.Network.Chat.Chat.GetInstance() != null && DorsaLor.Network.Chat.Chat.GetInstance().IsLogin())
            {

                if (GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty(true))
                {
                    PartyMember m = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().GetMember(m_PlayerId);
                    if (m != null)
                    {
                        SwitchKick(!m_ShowRemove);
                    }
                }
            }

        }
        #endregion

        public bool isInitialized()
        {
            return m_Started;
        }

        /// <summary>
        /// m_Hidden starts true, so the slot is not updated until Hide(false) has been called.
        /// </summary>
        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible && !m_Hidden;
        }

        /// <summary>
        /// The time argument is unused. Both timers advance by Time.deltaTime.
        /// </summary>
        public void UpdateObject(float time)
        {
            UpdateRemove();
            UpdateRotation();
        }

        /// <summary>
        /// For example, with 3 seconds on the clock at 60 fps, the button closes after about 180
        /// frames, on the first update that finds the timer at or below zero.
        /// </summary>
        private void UpdateRemove()
        {
            if (m_ShowRemove)
            {
                if (m_CurrRemTime > 0)
                {
                    m_CurrRemTime -= Time.deltaTime;
                }
                else
                {
                    SwitchKick(false);
                }
            }
        }

        /// <summary>
        /// Blends with t = remaining time / 0.6, which falls from 1 to 0, so the model turns
        /// linearly from the release rotation back to identity. At 0.3 s remaining it is halfway.
        /// Quaternion.Lerp clamps t, so an overshoot below zero still lands on identity.
        /// </summary>
        private void UpdateRotation()
        {
            if (m_LerpQuat)
            {
                if (m_CurrQuatLerpTime > 0)
                {
                    m_CurrQuatLerpTime -= Time.deltaTime;
                    m_ModelTransform.localRotation = Quaternion.Lerp(Quaternion.identity, m_LastRotation, m_CurrQuatLerpTime / c_TimeToQuatLerp);
                }
                else
                {
                    SwitchQuatRotation(false);
                }
            }
        }


        /// <summary>
        /// Passing setInitRor also snaps the model to identity right away. Hide uses this so a
        /// hidden slot comes back unrotated.
        /// </summary>
        private void SwitchQuatRotation(bool on, bool setInitRor = false)
        {
            m_LerpQuat = on;
            m_CurrQuatLerpTime = on ? c_TimeToQuatLerp : 0;
            if (m_ModelTransform != null)
            {
                m_LastRotation = m_ModelTransform.localRotation;
                if (setInitRor)
                {
                    m_ModelTransform.localRotation = Quaternion.identity;
                    m_LastRotation = m_ModelTransform.localRotation;
                }
            }

        }

        #region Network Message Stuff

        

        /// <summary>
        /// Empties the slot. The state is assigned before the id is cleared, and none of the
        /// state's UI routine reads the id on this path.
        /// </summary>
        public void SwitchAllOff() {
            m_CState = CharState.None;
            m_PlayerId = null;
        }

        public void SetCanInvite() {
            m_CState = CharState.CanInvite;
            m_PlayerId = null;
        }
        
        public void SetConfirmWait(string playerId) {
            m_CState = CharState.ConfirmWait;
            m_PlayerId = playerId;
        }

        /// <summary>
        /// Only the two accepted states can show a label. Every other state hides it.
        /// </summary>
        private void SetLabel()
        {
            if(m_CState == CharState.AcceptedFull || m_CState == CharState.AcceptedWait)
            {
                UpdateLabel();
            }
            else
            {
                ShowLabel(false);
            }
        }

        /// <summary>
        /// The local player's own slot never gets a label. A member in the queue gets their room
        /// type when queueing is possible. While queueing is not possible, they get it only if
        /// their room differs from the local player's room. An online member outside the queue gets
        /// the wait-for-player text only while queueing is not possible. An offline member always
        /// gets the offline text.
        /// </summary>
        private void UpdateLabel()
        {
            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(m_PlayerId))
            {
                return;
            }

            if (m_BgLabel != null)
            {
                if (m_CState == CharState.AcceptedFull || m_CState == CharState.AcceptedWait)
                {
                    if (m_InQueue)
                    {
                        
                            if (GUIManager.m_MyGameManager.m_RequestManager.CanAddToQueue())
                            {
                                m_BgLabel.SetActive(true);
                                m_Label.text =LocalizationManager.GetRoomTypeLocalization(m_PartyMemberRoom);
                            }                       
#region WaitingLogic
                        else{
                            
                            Room.RoomType myRoomType=Room.RoomType.None;
                            PartyInfo myParty = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
                            if(myParty!=null)
                                myRoomType=myParty.GetMyPartyMemberRoomType();

                            if (m_PartyMemberRoom != myRoomType )
                            {
                                m_BgLabel.SetActive(true);
                                m_Label.text = LocalizationManager.GetRoomTypeLocalization(m_PartyMemberRoom);
                            }
                            else
                            {
                                m_BgLabel.SetActive(false);
                            }
                        }
#endregion
                        
                    }
                    else if (m_Online)
                    {
                        if (!GUIManager.m_MyGameManager.m_RequestManager.CanAddToQueue())
                        {
                            m_BgLabel.SetActive(true);
                            m_Label.text = GUICanvasPreArena.c_WaitForPlayer;
                        }
                        else
                        {
                            m_BgLabel.SetActive(false);                            
                        }
                    }
                    else
                    {
                        m_BgLabel.SetActive(true);
                        m_Label.text = GUICanvasPreArena.c_Offline;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the slot to the waiting state for an accepted member whose full data has not
        /// arrived yet. The info panel stays hidden, and a null member is ignored.
        /// </summary>
        public void SetAcceptedWait(PartyMember member)
        {
            if (member == null)
            {
                return;
            }

            bool inQueue = RequestManager.IsInQueue(member.GetQueueState());

            m_CState = CharState.AcceptedWait;
            m_PlayerId = member.GetPlayerId();

            SetPartyMemberRoom(member.GetRoomType());

            SetOnlineAndQueue(member.IsOnline(), inQueue);

            SetLabel();
        }

        private void SetOnlineAndQueue(bool online, bool inQueue)
        {
            m_Online = online;
            m_InQueue = inQueue;
        }

        /// <summary>
        /// Fills the slot from raw values instead of a PartyMember. The spells are given as a
        /// JSONArray of talent ids.
        /// </summary>
        public void SetAcceptedExplicit(string playerId, string playerName, HeroType heroType, Room.RoomType roomType, JSONArray spells, string activeSkin, bool online, bool inQueue, int badge)
        {
            m_CState = CharState.AcceptedFull;

            m_PlayerId = playerId;

            SetPartyMemberRoom(roomType);

            SetOnlineAndQueue(online, inQueue);
            SetLabel();
            m_Info.SetInfo(playerName, heroType, spells, activeSkin, badge);
        }

        /// <summary>
        /// Same as SetAcceptedExplicit, except that every value is read from the member and the
        /// queue flag is supplied by the caller. A null member is ignored.
        /// </summary>
        public void SetAcceptedFull(PartyMember member, bool inQueue)
        {
            if (member == null)
            {
                return;
            }

            m_CState = CharState.AcceptedFull;

            m_PlayerId = member.GetPlayerId();

            SetPartyMemberRoom(member.GetRoomType());

            SetOnlineAndQueue(member.IsOnline(), inQueue);
            SetLabel();
            m_Info.SetInfo(member.GetPlayerName(), member.GetHeroType(), member.GetSpells(),member.GetActiveSkin(), member.GetBadgeInfo().ToInt());

        }

        /// <summary>
        /// Used for a player described by PlayerInfo. That player is always treated as online.
        /// </summary>
        public void SetPlayer(PlayerInfo playerInfo, HeroType heroType, Room.RoomType roomType, List<ScrollTalent> talents, string activeSkin, bool inQueue)
        {
            m_CState = CharState.AcceptedFull;

            m_PlayerId = playerInfo.PlayerId;

            SetPartyMemberRoom(roomType);

            SetOnlineAndQueue(true, inQueue);
            SetLabel();
            m_Info.SetInfo(playerInfo.m_PlayerName, heroType, talents, activeSkin, playerInfo.GetBadgesInfo().GetActive());
        }

        private void ArenaRequested()
        {
            UpdateLabel();
        }

        private void ArenaCanceled()
        {
            UpdateLabel();
        }

        private void ArenaConfirmFail(bool excluded)
        {
            UpdateLabel();
        }        
        private void ArenaIsReady(JSONClass json)
        {
            UpdateLabel();
        }
        private void ArenaCreateFail(string reason)
        {
            UpdateLabel();
        }


        #endregion

        /// <summary>
        /// Remembers the hero model for rotation and animation. If the model carries
        /// AttachUIToObjects, the info panel is anchored above it. RemoveModel undoes all of this.
        /// </summary>
        public void SetModel(GameObject obj, PlayerAnimation animation)
        {
            m_Model = obj;
            m_ModelTransform = obj.transform;

            m_Animation = animation;
            SetInfoPosition(obj);
        }

        private void SetInfoPosition(GameObject gameObject)
        {
            
            AttachUIToObjects attach = gameObject.GetComponent<AttachUIToObjects>();
            if (attach == null)
            {
                return;
            }
            m_Info.SetInfoPosition(m_Parent, gameObject, attach);
        }

        /// <summary>
        /// Does nothing while the slot is inactive in the hierarchy, or when the requested state is
        /// already set. Any switch of the battle animation stops a running dance first.
        /// </summary>
        public void SwitchBattleAnimation(bool on)
        {
            if (!gameObject.activeInHierarchy) 
            {
                return;
            }

            if (m_Animation != null)
            {
                if (m_isShowBattleAnim == on) 
                {
                    return;
                }
                m_isShowBattleAnim = on;
                if (m_isShowDancingAnim)
                {
                    SwitchDancingAnimation(false);
                }
                
                if (on)
                {
                    m_Animation.PlayBattleAnimation();                   
                }
                else
                {                 
                    m_Animation.StopBattleAnimation();
                }
            }
        }

        public void SwitchDancingAnimation(bool on)
        {
            if (m_Animation != null) {
                if (m_isShowDancingAnim == on)
                {
                    return;
                }
                m_isShowDancingAnim = on;

                if (on)
                {
                    m_Animation.PlayDanceAnimation();
                }
                else
                {
                    m_Animation.StopDanceAnimation();
                }
            }
        }

        /// <summary>
        /// Clears the model references and animation flags. The info panel then drops its anchor
        /// and reports its new height to its coordinator.
        /// </summary>
        public void RemoveModel()
        {
            SwitchQuatRotation(false);

            m_Model = null;
            m_ModelTransform = null;

            m_Animation = null;


            m_isShowBattleAnim = false;
            m_isShowDancingAnim = false;

            m_Info.RemoveModel(m_Parent);
        }

        /// <summary>
        /// Blocking also closes any open kick button. The invite button is disabled, and
        /// TriggerClick ignores taps.
        /// </summary>
        public void BlockInput(bool block)
        {
            if (block)
            {
                SwitchKick(false);
            }

            m_BlockInput = block;

            if (m_BtnInvite != null)
            {
                m_BtnInvite.SwitchButton(m_BlockInput, true);
            }
        }

        public void HideNameAndSpellsGroup(bool hide)
        {
            m_Info.HideNameAndSpellsGroup(hide);
        }

        public void SetHeroType(HeroType ht)
        {
            m_Info.SetHeroType(ht);
        }
        /// <summary>
        /// Repeated calls with the same value are ignored. Because m_Hidden starts true, an early
        /// Hide(true) leaves the object as it is.
        /// </summary>
        public void Hide(bool hide)
        {
            if (m_Hidden == hide) {
                return;
            }

            m_Hidden = hide;
            
            if (hide) {
                SwitchQuatRotation(false, true);
            }
            
            gameObject.SetActive(!hide);
        }

        private void OnDisable()
        {
            m_Visible = false;
        }

        private void OnDestroy()
        {
            GUIEventManager.m_OnArenaRequestClbck           -= ArenaRequested;
            GUIEventManager.m_OnArenaCancelClbck            -= ArenaCanceled;
            GUIEventManager.m_OnArenaConfirmFailed          -= ArenaConfirmFail;
            GUIEventManager.m_OnArenaSceneIsReadyClbck      -= ArenaIsReady;
            GUIEventManager.m_OnArenaSceneCreateFailClbck   -= ArenaCreateFail;
        }

        /// <summary>
        /// Deactivates the model while the local view is a spectator, and reactivates it otherwise.
        /// </summary>
        public void Hack_UpdateVisibilityForSpectrator(bool spectrator)
        {
            if (m_Model != null)
            {
                m_Model.SetActive(!spectrator);
            }
        }

        /// <summary>
        /// The numeric values start at 0 for an empty slot and end at 4 for a fully loaded accepted
        /// member.
        /// </summary>
        public enum CharState
        {
            None = 0,
            CanInvite = 1,
            ConfirmWait = 2,
            AcceptedWait = 3,
            AcceptedFull = 4,
        }
    }
}
