/*
 * A full-size invite slot that adds the player name, guild name and logo, and a coloured
 * background to the base slot. Clicks are ignored unless Intractable is set. On a non-empty slot
 * with a player id, a click opens the action panel for that player, and on a slot without an id it
 * raises selection. The base OnUpdated hook redraws the name and colour after each accept, and
 * OnClear hides the info group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public sealed class TeamInviteSlotFull : TeamInviteSlotBase
	{
		//region INSPECTOR FIELDS

        public GameObject m_PlayerInfo;
        public GameObject m_PlayerNameGroup;
        public GameObject m_PlayerNameWithGuildGroup;

        [Header("Data")]
        public Image m_Background;
        public Text m_PlayerNameSingle;
        public Text m_PlayerNameInGuild;
        public Text m_GuildName;

        public Image m_GuildLogo;
	    
        //endregion
        //region EVENT HANDLERS
       
		private void Awake()
		{
			m_InviteButton.m_OnBtnClickClbck += OnClick;
		}

	    public override void SwitchElement(bool off, bool force = false)
	    {
	        // This passes off and force straight to the button, unlike the base
	        // OnChangeIntractivity, which inverts its value.
	        m_InviteButton.SwitchButton(off, force);
	    }

        private void OnClick(ComplexButton arg0)
		{
		    if (!m_Intractable)
		    {
		        return;
		    }
            
            // The waiting states also hold a player id, so clicking a slot with a pending invite
            // opens the actions too.
            if (m_State != State.EMPTY && !string.IsNullOrEmpty(m_PlayerId))
            {
                GUIManager.m_Instance.ActionPanel.ShowActions(GetComponent<RectTransform>(), PnlActions.BubbleType.Everywhere, m_PlayerId, null, DorsaLor.Guild.GuildApi.GuildType.PUBLIC, m_PlayerName, true, false);
            }
            else if (string.IsNullOrEmpty(m_PlayerId))
            {
                Select();
            }
		}		

	    //endregion

	    //region INHERITED METHODS
      
	    protected override void OnClear()
	    {
            m_PlayerInfo.SetActive(false);
	    }
	    
	    //endregion
        //region METHODS

	    private void UpdatePlayerName()
	    {
            m_PlayerInfo.SetActive(true);
            // The guild layout needs both the guild id and the guild name; if either is missing,
            // the name-only group is shown.
            if(!string.IsNullOrEmpty(m_GuildId) && !string.IsNullOrEmpty(m_PlayerGuildName))
            {
                m_PlayerNameGroup.SetActive(false);
                m_PlayerNameWithGuildGroup.SetActive(true);
                m_PlayerNameInGuild.text = m_PlayerName;
                m_GuildName.text = m_PlayerGuildName;
                m_GuildLogo.sprite = GUIManager.GetGuildIcon(m_GuildId).sprite;
            }
            else
            {
                m_PlayerNameGroup.SetActive(true);
                m_PlayerNameWithGuildGroup.SetActive(false);
                m_PlayerNameSingle.text = m_PlayerName;
            }

	    }

        protected override void OnUpdated()
        {
            UpdatePlayerName();
            UpdateColor();
        }

        private void UpdateColor()
        {
            // The local player is always green; others are blue on the player's side and red on
            // the other side.
            if(string.CompareOrdinal(GameManager.GetGameManager().m_MyPlayerId, m_PlayerId) == 0)
            {
                m_Background.color = GUIColors.GREEN_COLOR;
            }
            else
            {
                m_Background.color = m_PlayerSide ? GUIColors.BLUE_COLOR : GUIColors.RED_COLOR;
            }
        }

	    //endregion
	}
}
