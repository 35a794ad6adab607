/*
 * Shows a resurrect button over each friendly downed teammate and lets the local player cast
 * resurrection on them. Handlers are subscribed in Awake, but each returns early while hidden, so
 * events arriving then are dropped. A pre-kill event creates a buffered button for a friend, while
 * resurrect and full-death events return it to the prefab buffer. Close and not-close events
 * maintain a list of dead teammates that decides each button's SwitchElement argument. Each update
 * removes buttons whose normalised time is below zero and places the rest at their player's scaled
 * screen position. The local player's resurrection buff start and end hide and show the button
 * container.
 */
using UnityEngine;
using System.Collections.Generic;
using FENNOVO;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    // Popup that lets to resurrect teammates when they are down
    public class PnlResurrection : MonoBehaviour, IUpdateble, ITutorialBlocker, IBufferable
    {
        ////////////////////////////////////////
        //////// PUBLIC PROPERTIES /////////////
        ////////////////////////////////////////
        public RectTransform m_RTransform;
        /// <summary>
        /// Container of all resurrect buttons, toggled as a whole by ShowResurrectParent.
        /// </summary>
        public RectTransform m_RTrsResButtons;

        ////////////////////////////////////////
        //////// PRIVATE PROPERTIES ////////////
        ////////////////////////////////////////
        private bool m_Started;
        /// <summary>
        /// True between OnEnable and OnDisable; together with m_Started it gates updates.
        /// </summary>
        private bool m_Visible;
        /// <summary>
        /// Starts true, so every event handler ignores input until Show is called.
        /// </summary>
        private bool m_Hidden = true;
        public ICanParentScale m_Parent;
        private Vector3 m_Position;
        /// <summary>
        /// Dead teammates reported close; a button whose player is listed gets
        /// SwitchElement(false), others get true.
        /// </summary>
        private List<GamePlayer> m_DeadTeammates = new List<GamePlayer>();
        private List<PlayerResurrectButton> m_ResurrectButtons = new List<PlayerResurrectButton>();

        ////////////////////////////////////////
        //////// INITIALIZATION ////////////////
        ////////////////////////////////////////
        void Awake()
        {
            // Subscribing in Awake keeps handlers attached while the object is inactive; the
            // m_Hidden checks do the filtering.
            SubscribeToGUIEvents();
        }

        private void Start()
        {
            m_Started = true;
        }

        void SubscribeToGUIEvents()
        {
            GUIEventManager.m_OnAddDeadTeammateCloseClbck += AddDeadTeammate;
            GUIEventManager.m_OnRemoveDeadTeammateCloseClbck += RemoveDeadTeammate;
            GUIEventManager.m_OnTeammateFullyKilledClbck += TeammateFullyKilled;
            GUIEventManager.m_OnObjRessurectClbck += TeammateResurrect;
            GUIEventManager.m_OnObjKilledClbck += TeammatePreKilled;
            GUIEventManager.m_OnBuffResurrectStartClbck += HideResurrect;
            GUIEventManager.m_OnBuffResurrectEndClbck += ShowResurrect;
        }

        void OnEnable()
        {
            m_Visible = true;
        }

        bool IsMyPlayer(GamePlayer player)
        {
            return player == GameManager.GetGameManager().m_MyPlayer;
        }

        bool isMyFriend(GamePlayer player)
        {
            GameManager gameMgr = GameManager.GetGameManager();
            return gameMgr.IsMyFriend(gameMgr.m_MyPlayer, player);
        }

        bool isDeathMateCloseEnough(GamePlayer player)
        {
            if (player == null)
                return false;

            // Closeness here means only membership in m_DeadTeammates, which the add and remove
            // events maintain.
            return m_DeadTeammates.Contains(player);
        }

        void AddDeadTeammate(GamePlayer player)
        {
            if (m_Hidden)
                return;

            // add a dying teammate
            if(!m_DeadTeammates.Contains(player))
            {
                // Duplicate add events are ignored, and the list changes before the refresh so the
                // button reads the new membership.
                m_DeadTeammates.Add(player);
                UpdateResurrectButtonBlock(player);
            }
        }

        void RemoveDeadTeammate(GamePlayer player)
        {
            if (m_Hidden)
                return;

            // remove a dying teammate
            if (m_DeadTeammates.Contains(player))
            {
                // The button is refreshed after removal, so it now receives SwitchElement(true).
                m_DeadTeammates.Remove(player);
                UpdateResurrectButtonBlock(player);
            }
        }

        void UpdateResurrectButtonBlock(GamePlayer player)
        {
            PlayerResurrectButton resPlayerButton = GetResurrectButton(player);
            if (resPlayerButton != null)
            {
                bool deathMateIsClose = isDeathMateCloseEnough(player);
                // Worked case: a listed player gives SwitchElement(false, true); an unlisted one
                // gives SwitchElement(true, true).
                resPlayerButton.SwitchElement(!deathMateIsClose, true);
            }
        }

        void TeammatePreKilled(BaseObject obj, bool delayedKill)
        {
            if (m_Hidden)
                return;

            // add to the resurrect button
            GamePlayer player = obj as GamePlayer;
            // Non-player objects cast to null and are dropped by the null checks in both calls.
            AddResurrectButton(player);
            UpdateResurrectButtonBlock(player);
        }

        void TeammateResurrect(BaseObject obj)
        {
            if (m_Hidden)
                return;

            // remove this teammate
            GamePlayer player = obj as GamePlayer;
            RemoveResurrectButton(player);
        }

        void TeammateFullyKilled(GamePlayer player)
        {
            if (m_Hidden)
                return;

            RemoveResurrectButton(player);
        }

        PlayerResurrectButton GetResurrectButton(GamePlayer player)
        {
            // The local player never owns a button.
            if (player == null || IsMyPlayer(player))
                return null;

            for(int i = 0; i < m_ResurrectButtons.Count; ++i)
            {
                if(m_ResurrectButtons[i].GetPlayerToResurrect() == player)
                {
                    return m_ResurrectButtons[i];
                }
            }

            return null;
        }

        void AddResurrectButton(GamePlayer player)
        {
            // Only friends other than the local player get a button.
            if (player == null || IsMyPlayer(player) || !isMyFriend(player))
                return;

            GameObject btnGO = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.BtnPlayerResurrect);

            PlayerResurrectButton playerResButton = btnGO.GetComponent<PlayerResurrectButton>();
            // Resets a buffered instance that may still hold data from a previous use.
            playerResButton.ClearForBuffer();

            SpellResurrection resSpell = GUIManager.m_MyGameManager.m_MyPlayer.GetResurrection();
            float durTimeResurrect = resSpell.GetDurationForUI();

            float durTimeDying = GUIManager.m_MyGameManager.m_ArenaManager.m_FullDeathTime;
            // Data order is player, resurrection duration for the UI, then the arena's full death
            // time.
            playerResButton.GiveData(new object[] { player, durTimeResurrect, durTimeDying});

            // Passing false keeps local values, so the anchoredPosition set each update is
            // relative to the container.
            playerResButton.m_RTransform.SetParent(m_RTrsResButtons, false);
            playerResButton.m_OnBtnClickClbck += ResurrectButtonClick;

            m_ResurrectButtons.Add(playerResButton);
        }

        void ResurrectButtonClick(ComplexButton cbtn)
        {
            // The spell is cast at the downed player's position only when ButtonClick reports
            // allow, a target and spell exist, and the local player is neither dead nor fully
            // dead.
            GUIManager.m_Instance.ButtonClick(delegate (bool allow) {
                if (allow)
                {
                    PlayerResurrectButton resButton = cbtn as PlayerResurrectButton;
                    GamePlayer myPlayer = GUIManager.m_MyGameManager.m_MyPlayer;

                    GamePlayer player = resButton.GetPlayerToResurrect();
                    SpellResurrection spellResurrection = myPlayer.GetResurrection();
                    if (player != null && spellResurrection != null)
                    {
                        if (!myPlayer.IsDead() && !myPlayer.IsDeadFully())
                        {
                            spellResurrection.CreateSpell(player.GetLocalPosition(), true);
                        }
                    }
                }
            }, false);
        }

        void RemoveResurrectButton(GamePlayer player)
        {
            // Same filters as adding, so players who never got a button are skipped early.
            if (player == null || IsMyPlayer(player) || !isMyFriend(player))
                return;

            PlayerResurrectButton resPlayerButton = GetResurrectButton(player);
            RemoveResurrectButton(resPlayerButton);
        }

        void RemoveResurrectButton(PlayerResurrectButton button)
        {
            // The Contains check makes a second removal of the same button a no-op.
            if (button == null || !m_ResurrectButtons.Contains(button))
                return;

            // from here go to the buffer system
            button.SwitchElement(false, true);
            // After leaving the list, the object is handed back to the shared prefab buffer for
            // reuse.
            button.ClearForBuffer();
            m_ResurrectButtons.Remove(button);
            PrefabsBuffer.LetPrefabGo(button.gameObject);
        }

        void ShowResurrect(BaseObject obj)
        {
            if (m_Hidden)
                return;

            // Buff events for other objects leave the container as it is.
            GamePlayer player = obj as GamePlayer;
            if (player == null || !IsMyPlayer(player))
                return;

            ShowResurrectParent(true);
        }

        void HideResurrect(BaseObject obj)
        {
            if (m_Hidden)
                return;

            GamePlayer player = obj as GamePlayer;
            if (player == null || !IsMyPlayer(player))
                return;

            ShowResurrectParent(false);
        }

        void ShowResurrectParent(bool show)
        {
            m_RTrsResButtons.gameObject.SetActive(show);
        }

        public void Show(ICanParentScale parent)
        {
            m_Parent = parent;
            Hide(false);
            // The container is made active on every Show, whatever state buff events left it in.
            ShowResurrectParent(true);
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        public virtual bool isUpdateAllowed()
        {
            // Updates stop before Start has run and while the object is disabled.
            return isInitialized() && m_Visible;
        }

        public virtual void UpdateObject(float time)
        {
            UpdateResurrectButtons(time);
        }

        void UpdateResurrectButtons(float time)
        {
            // Iterates backwards because RemoveResurrectButton shrinks the list mid-loop; a
            // forward loop would skip the entry after each removal.
            for(int i = m_ResurrectButtons.Count - 1; i >= 0; --i)
            {
                if(m_ResurrectButtons[i].GetNormTimeLeft() < 0f)
                {
                    RemoveResurrectButton(m_ResurrectButtons[i]);
                    continue;
                }

                // Screen pixels are divided by the parent scale to get canvas units; a screen
                // point of (800, 400) at scale 2 becomes (400, 200).
                m_Position = CameraTracker.m_Camera.WorldToScreenPoint(m_ResurrectButtons[i].GetPlayerToResurrect().m_Transform.localPosition);
                m_Position.x /= m_Parent.GetScale();
                m_Position.y /= m_Parent.GetScale();
                m_Position.z /= m_Parent.GetScale();
                m_ResurrectButtons[i].m_RTransform.anchoredPosition = m_Position;

                m_ResurrectButtons[i].UpdateObject(time);
            }
        }

        public void ForceHide()
        {
            // Runs before Hide because ClearForBuffer does nothing once hidden.
            ClearForBuffer();
            // Reactivates the container so it starts visible on the next Show.
            ShowResurrectParent(true);
            Hide(true);
        }

        void Hide(bool hide, bool animate = false)
        {
            // Repeated calls with the same state do nothing.
            if (m_Hidden == hide)
                return;

            m_Hidden = hide;

            gameObject.SetActive(!hide);
        }

        public void BlockForTutorial(bool off)
        {

        }

        public void ClearForBuffer()
        {
            // While hidden, existing buttons are kept.
            if (m_Hidden)
                return;

            ClearResurrectButtons();
        }

        void ClearResurrectButtons()
        {
            for(int i = m_ResurrectButtons.Count - 1; i >= 0; --i)
            {
                RemoveResurrectButton(m_ResurrectButtons[i]);
            }
            m_ResurrectButtons.Clear();
        }

        void OnDisable()
        {
            // Stops UpdateObject from being allowed until the panel is enabled again.
            m_Visible = false;
        }
    }
}
