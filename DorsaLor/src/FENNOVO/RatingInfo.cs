/*
 * Fills one rating-table row, for either a player or a guild, from a JSON object. SetPlayer and
 * SetPVE must run first: they switch which panels are visible, and they decide which fields
 * ParseJson reads and which rating text it writes. ParseJson then fills the name, ids, guild icon,
 * position and rating. A click on the row's Button is passed by the listener that Awake adds to
 * every handler given to AddInfoClickListener, with the row itself as the argument.
 */
using UnityEngine;
using UnityEngine.UI;
using static DorsaLor.Guild.GuildApi;

namespace FENNOVO
{
    /// <summary>
    /// Awake fetches this Button with GetComponent and subscribes to it at once, so the attribute
    /// guarantees that the lookup finds one.
    /// </summary>
    [RequireComponent(typeof(Button))]
	public class RatingInfo : MonoBehaviour, IParseJson
	{
		public Text m_Number;
		public GameObject m_Player;
		public Text m_PlayerName;
		public Image m_PlayerGuildIcon;
		public Text m_PlayerGuildName;
		public GameObject m_Guild;
		public Image m_GuildIcon;
		public Text m_GuildName;
		public Text m_GuildMates;
		public GameObject m_PVE;
		public GameObject m_PVP;
		public Button m_BtnRaitingPVE;
		public Button m_BtnRaitingPVP;
		public Text m_RaitingPVE;
		public Text m_RaitingPVP;

        [System.NonSerialized]
        public RectTransform m_RTransform;

        private Button m_BtnRatingInfo;

        [System.NonSerialized]
		public bool m_isPlayer;
		/// <summary>
		/// This field is private and not serialized, so it starts false. Until SetPVE(true) is
		/// called, ParseJson writes the rating into the PVP text.
		/// </summary>
		bool m_isPVE;
		[System.NonSerialized]
		public string m_PlayerId;
		[System.NonSerialized]
		public string m_PlayerGuildId;
		[System.NonSerialized]
		public GuildType m_PlayerGuildType;

		[System.NonSerialized]
		public string m_GuildId;
		[System.NonSerialized]
		public GuildType m_GuildType;

        public delegate void RatingInfoEvent(RatingInfo info);
        /// <summary>
        /// Handlers can only be added, through AddInfoClickListener. This class never removes any.
        /// </summary>
        private event RatingInfoEvent m_OnInfoBtnClick;

        /// <summary>
        /// Listeners accumulate; adding the same handler twice makes it run twice per click.
        /// </summary>
        public void AddInfoClickListener(RatingInfoEvent ev)
        {
            m_OnInfoBtnClick += ev;
        }

        public void OnInfoClick()
        {
            if (m_OnInfoBtnClick != null)
                m_OnInfoBtnClick(this);
        }

        protected Image m_Background;

        private void Awake()
        {
            // No Image is required here; without one, m_Background stays null.
            m_Background = gameObject.GetComponent<Image>();

            m_BtnRatingInfo = gameObject.GetComponent<Button>();
            m_BtnRatingInfo.onClick.AddListener(OnInfoClick);

            // The as-cast leaves m_RTransform null if the object has a plain Transform instead of
            // a RectTransform.
            m_RTransform = transform as RectTransform;
        }
		
		/// <summary>
		/// Call SetPlayer and SetPVE before parsing. They decide which JSON fields are read and
		/// which rating text is written.
		/// </summary>
		public void ParseJson (SimpleJSONExt.JSONClass json)
		{
			if(m_isPlayer)
			{
				m_PlayerName.text = json["name"];
				m_PlayerId = json["id"];

				// A missing or zero guildId means no guild. Name and icon are hidden and the
				// stored id is cleared, so a reused row keeps no old guild.
				if(!json.ContainsKey("guildId") || json["guildId"].AsInt == 0)
				{
					m_PlayerGuildName.enabled = false;
					m_PlayerGuildIcon.enabled = false;
					m_PlayerGuildId = string.Empty;
				}
				else
				{
					m_PlayerGuildName.enabled = true;
					m_PlayerGuildIcon.enabled = true;
					
					m_PlayerGuildName.text = json["guildName"];
					m_PlayerGuildId = json["guildId"];
					// The guild type is read from the same "type" key that guild rows use.
					m_PlayerGuildType = (GuildType)json["type"].AsInt;

					// The icon is looked up by the guild id string, the same way as for guild rows
					// further down.
					m_PlayerGuildIcon.sprite = GUIManager.GetGuildIcon(m_PlayerGuildId).sprite;
				}
			}
			else
			{
				m_GuildName.text = json["guildName"];
				m_GuildId = json["id"];
				m_GuildType = (GuildType)json["type"].AsInt;

				m_GuildIcon.sprite = GUIManager.GetGuildIcon(m_GuildId).sprite;
				// Member count is shown over 20, e.g. "14/20".
				m_GuildMates.text = json["count"] + "/20";
			}

			// This call must follow the id assignments above, because SetNumber compares
			// m_PlayerId or m_GuildId with the local player's own ids.
			SetNumber(json["pos"].AsInt);
			if(m_isPVE)
			{
				m_RaitingPVE.text = json["rating"];
			}
			else
			{
				m_RaitingPVP.text = json["rating"];
			}
		}

		public void ParseJson (SimpleJSONExt.JSONArray json)
		{
		}
		
		public void SetPlayer(bool isPlayer)
		{
			m_isPlayer = isPlayer;
			// Exactly one of the player and guild panels is active at a time. SetPVE applies the
			// same rule to the PVE and PVP panels.
			m_Player.SetActive(m_isPlayer);
			m_Guild.SetActive(!m_isPlayer);
		}

		public void SetPVE(bool isPVE)
		{
			m_isPVE = isPVE;
			m_PVE.SetActive(m_isPVE);
			m_PVP.SetActive(!m_isPVE);
		}

		public void SetNumber(int number)
		{
			m_Number.text = number.ToString();
			
			if(m_isPlayer)
			{
				if(string.Equals(GUIManager.m_MyGameManager.m_LandLord.PlayerId, m_PlayerId)) return;
			}
			else
			{
                // The local player may have no guild, so Guild is checked for null before
                // GetGuildId is called.
                if (GUIManager.m_MyGameManager.m_LandLord.Guild != null)
                {
                    if (string.Equals(GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId(), m_GuildId)) return;
                }
			}
		}

        public void OnInfoBtnClick()
        {            
            if (m_OnInfoBtnClick != null)
                m_OnInfoBtnClick(this);
        }
	}
}
