/*
 * The base UI slot for one team member in a pre-arena party. A small state machine decides which
 * of the portrait, ready mark, offline mark and loader are shown: EMPTY for an invitable slot,
 * WAIT or ACCEPTED_WAIT for the loader, and ACCEPTED_FULL once member data is known. The public
 * Set methods turn different data sources into either a plain state switch or a call to
 * OnAccepted. OnAccepted stores every member field, switches to ACCEPTED_FULL, refreshes icons and
 * sets the badge. Subclasses react through empty virtual hooks and raise m_OnSelect through
 * Select.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;

namespace FENNOVO
{
    public class TeamInviteSlotBase : MonoBehaviour, IPreArenaCharacterSlot
    {
        //region INSPECTOR FIELDS

        public ComplexButton m_InviteButton;
        public GameObject m_Loader;
        public GameObject m_Ready;
        public GameObject m_Offline;
        public Image m_Portrait;
        public bool m_PlayerSide;
        public RectTransform m_BadgePlace;

        //endregion

        //region PROTECTED FIELDS

        protected string m_PlayerId;
        protected string m_PlayerName;
        protected string m_PlayerGuildName;
        protected string m_GuildId;
        protected HeroType m_HeroType;
        /// <summary>
        /// Starting at NONE means the first switch to any real state runs its branch rather than
        /// being skipped as a repeat.
        /// </summary>
        protected State m_State = State.NONE;
        protected bool m_Online;
        protected bool m_InQueue;
        protected bool m_Intractable;
        protected PlayerBadgeInfo m_BadgeInfo;

        /// <summary>
        /// Listeners receive this slot's RectTransform and the slot itself; nothing is raised when
        /// none are attached.
        /// </summary>
        public Action<RectTransform, IPreArenaCharacterSlot> m_OnSelect;

        //endregion
        //region PROPERTIES

        public bool Intractable
        {
            get { return m_Intractable; }
            // The setter runs the hook on every assignment, even when the value does not change.
            set
            {
                m_Intractable = value;
                OnChangeIntractivity(value);
            }
        }

        //endregion
        //region NONINHERITED METHODS

        public bool IsAccepted()
        {
            return m_State == State.ACCEPTED_FULL;
        }

        public bool IsPlayerTeam()
        {
            return m_PlayerSide;
        }

        public string GetPlayerId()
        {
            return m_PlayerId;
        }

        public void SetConfirmWait(string playerId)
        {
            // The id is set before the switch so the loader state already knows which player it
            // waits for.
            m_PlayerId = playerId;
            SwitchState(State.WAIT);
        }

        public void SetAcceptedWait(PartyMember member)
        {
            // A null member leaves the slot unchanged.
            if (member == null)
            {
                return;
            }
            m_PlayerId = member.GetPlayerId();
            SwitchState(State.ACCEPTED_WAIT);
        }

        public void SetCanInvite()
        {
            SwitchState(State.EMPTY);
        }

        public void SetAcceptedFull(PartyMember member, bool inQueue)
        {
            // Guild id and name go through as null when the member has no guild, which a subclass
            // can use to choose a name-only layout.
            PartyMember.PartyMemberGuildInfo guildInfo = member.HasGuild() ? member.GetGuildInfo() : null;
            OnAccepted(member.GetPlayerId(), member.GetPlayerName(), guildInfo != null ? guildInfo.GetId() : null,
                guildInfo != null ? guildInfo.GetName() : null,
                member.GetHeroType(), member.IsOnline(), inQueue, member.GetBadgeInfo().ToInt());
        }

        public void SetPlayer(PlayerInfo playerInfo, HeroType heroType, Room.RoomType roomType, System.Collections.Generic.List<ScrollTalent> talents, string activeSkin, bool inQueue)
        {
           // This source always passes online as true and ignores the room type, talents and skin.
           OnAccepted(playerInfo.PlayerId, playerInfo.m_PlayerName, 
               playerInfo.Guild != null ? playerInfo.Guild.GetGuildId() : null,
               playerInfo.Guild != null ? playerInfo.Guild.GetGuildName() : null, 
               heroType, true, inQueue, playerInfo.GetBadgesInfo().GetActive());
        }

        public void SetAccepted(string playerId, TeamMemberData data)
        {
            OnAccepted(playerId, data.m_PlayerName, data.m_GuildId, data.m_GuildName, data.m_HeroType,
                data.m_Online, data.m_InQueue, data.m_Badge);
        }

        public void SetAcceptedExplicit(string playerId, string playerName,  HeroType heroType, Room.RoomType roomType, SimpleJSONExt.JSONArray spells,
            string activeSkin, bool online, bool inQueue, int badge)
        {
            // Guild fields are passed as null here, so this path never shows guild data.
            OnAccepted(playerId, playerName, null, null, heroType, online, inQueue, badge);
        }

        public virtual void SwitchElement(bool off, bool force = false)
        {
        }

        public void SetBadge(int badge)
        {
            if (m_BadgePlace == null)
            {
                return;
            }
            // A badge widget is created only when none is held or the badge place has no children;
            // otherwise the existing one is reused.
            if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
            {
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badge);
            }

            if (m_BadgeInfo != null)
                m_BadgeInfo.SetBadgeFromInt(badge);
        }

        protected virtual void OnAccepted(string playerId, string playerName, string guildId, string guildName, HeroType heroType,
            bool online, bool inQueue, int badge)
        {
            // Every field is stored before SwitchState and UpdateIcons, because both read
            // m_InQueue, m_Online and m_HeroType.
            m_PlayerId = playerId;
            m_PlayerName = playerName;
            m_HeroType = heroType;
            m_Online = online;
            m_GuildId = guildId;
            m_PlayerGuildName = guildName;
            m_InQueue = inQueue;
            m_Online = online;
            SwitchState(State.ACCEPTED_FULL);
            // UpdateIcons runs even when the state was already ACCEPTED_FULL and SwitchState
            // returned early, so a repeated accept still refreshes the visuals.
            UpdateIcons();
            SetBadge(badge);
        }

        //endregion

        //region METHODS

        private void SwitchState(State nextState)
        {
            // Re-entering the current state does nothing, so its hook is not fired twice.
            if (nextState == m_State)
            {
                return;
            }

            switch (nextState)
            {
                case State.EMPTY:
                    // Clearing the id matters because TeamInviteSlotFull uses an empty id to
                    // decide between selecting and showing actions.
                    m_PlayerId = null;
                    m_Portrait.gameObject.SetActive(false);
                    m_Ready.SetActive(false);
                    m_Offline.SetActive(false);
                    m_Loader.SetActive(false);
                    OnClear();
                    break;
                case State.ACCEPTED_FULL:
                    //Пи-по-тому как при переходе на инвайт слот пишутся данные медленнее...
                    if (GUIPool.m_Instance != null)
                    {
                        m_Portrait.gameObject.SetActive(true);
                    }
                    m_Ready.SetActive(m_InQueue);
                    m_Offline.SetActive(!m_Online);
                    m_Loader.SetActive(false);
                    OnInvited();
                    break;
                case State.WAIT:
                    m_Loader.SetActive(true);
                    m_Ready.SetActive(false);
                    m_Offline.SetActive(false);
                    m_Portrait.gameObject.SetActive(false);
                    OnWait();
                    break;
                // ACCEPTED_WAIT looks the same as WAIT; only the stored state differs, which
                // affects later repeat checks and IsAccepted.
                case State.ACCEPTED_WAIT:
                    m_Loader.SetActive(true);
                    m_Ready.SetActive(false);
                    m_Offline.SetActive(false);
                    m_Portrait.gameObject.SetActive(false);
                    OnWait();
                    break;
            }

            // The new state is recorded only after the visuals and hooks have run.
            m_State = nextState;
        }

        private void UpdateIcons()
        {         
            m_Portrait.gameObject.SetActive(true);
            // Unlike the ACCEPTED_FULL branch, this reads GUIPool.m_Instance without a null check.
            m_Portrait.sprite = GUIPool.m_Instance.GetFHeroIconImage(m_HeroType);
            m_Offline.SetActive(!m_Online);
            m_Ready.SetActive(m_InQueue);

            OnUpdated();
        }

        protected void Select()
        {
            if (m_OnSelect != null)
            {
                // The slot passes its own RectTransform so listeners can position things relative
                // to it.
                m_OnSelect(GetComponent<RectTransform>(), this);
            }
        }

        protected virtual void OnChangeIntractivity(bool value)
        {
            // The flag is inverted when passed to SwitchButton: Intractable true passes off as
            // false, and false passes off as true.
            m_InviteButton.SwitchButton(!value, false);
        }
        
        protected virtual void OnClear()
        {
        }

        protected virtual void OnWait()
        {
        }

        protected virtual void OnInvited()
        {
        }

        protected virtual void OnUpdated()
        {
        }

        protected enum State
        {
            NONE,
            EMPTY,
            WAIT,
            ACCEPTED_WAIT,
            ACCEPTED_FULL
        }

        //endregion

    }
}
