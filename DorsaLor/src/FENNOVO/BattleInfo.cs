/*
 * Renders one entry of the battle history list from a BattleHistory.Story: either a planet attack
 * (PVE) or an arena match (PVP). SetBattleInfo rebuilds the fields only when a different story
 * object is passed, then always refreshes the "time ago" label, so calling it again with the same
 * story keeps the time current. For planet entries it works out from the attacker and defender
 * records which side is the local player, then shows the opponent's name, guild and rating. For
 * arena entries it decides win or loss and shows the local player's hero, kills, deaths and
 * rating. Listeners added through AddInfoClickListener receive clicks only for planet entries.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class BattleInfo : MonoBehaviour, IParseJson
    {
        /// <summary>
        /// A planet battle counts as won only with exactly this many stars.
        /// </summary>
        const int c_WinStars = 3;
        /// <summary>
        /// Holds the minute bucket last written to the time label; -1 forces the next SetTime to
        /// write.
        /// </summary>
        int m_LastTime = -1;

        public GameObject m_PVE;
        public GameObject m_PVP;

        public Image m_ArenaVictory;
        public Image m_ArenaLose;
        public Text m_ArenaResult;
        public Image m_ArenaIcon;
        public Text m_ArenaName;
        public Text m_ArenaDescr;
        public Image m_ArenaHeroIcon;
        public Text m_ArenaReward;
        public Text m_Souls;
        public Text m_PVPChange;
        public Text m_HonorPoints;
        public Text m_LblScrores;
        public Text m_Scores;
        public Text m_Deaths;
        public Text m_Kills;
        public Text m_PVPTotal;
        public Text m_ArenaTime;

        public Image m_PlanetVictory;
        public Image m_PlanetLose;
        public Text m_PlanetResult;
        public Image[] m_Stars;
        public Text m_Percentage;
        public Image m_PlanetHeroIcon;
        public Text m_HeroLevel;
        public Text m_PlayerName;
        public Image m_GuildIcon;
        public Text m_GuildName;
        public Text m_LblReward;
        public Text m_Magic;
        public Text m_PVEChange;
        public Text m_PVETotal;
        public Text m_PlanetTime;
        [NonSerialized]
        public RectTransform m_RTransform;
        Button m_BtnBattleInfo;
        Image m_Background;
        bool m_isPVE;
        BattleHistory.Story m_Story;
        [NonSerialized]
        public string m_PlayerId;
        [NonSerialized]
        public string m_GuildId;

        private event BattleInfoEvent m_OnInfoBtnClick;
        public void AddInfoClickListener(BattleInfoEvent ev)
        {
            m_OnInfoBtnClick += ev;
        }
        public void OnInfoClick()
        {
            // Arena entries ignore clicks entirely.
            if (!m_isPVE) return;

            if (m_OnInfoBtnClick != null)
            {
                m_OnInfoBtnClick(this);
            }
        }

        /// <summary>
        /// Requires an Image and a Button on the same GameObject, and wires that button to
        /// OnInfoClick.
        /// </summary>
        void Awake()
        {
            m_RTransform = transform as RectTransform;
            m_Background = gameObject.GetComponent<Image>();
            m_BtnBattleInfo = gameObject.GetComponent<Button>();
            m_BtnBattleInfo.onClick.AddListener(OnInfoClick);
        }

        public void SetPVE(bool isPVE)
        {
            m_isPVE = isPVE;
            m_PVE.SetActive(m_isPVE);
            m_PVP.SetActive(!m_isPVE);
        }
        public void SetBattleInfo(BattleHistory.Story story, int index, bool pve)
        {
            if (story == null)
            {
                return;
            }

            // This is a reference comparison: passing the same story again skips every field
            // update, and only the time below is refreshed.
            if (m_Story != story)
            {
                m_Story = story;

                // Forces SetTime to rewrite the label for the new story.
                m_LastTime = -1;

                SetPVE(pve);

                if (pve)
                {
                    BattleHistory.PlanetStory pstory = m_Story as BattleHistory.PlanetStory;
                    m_Percentage.text = pstory.m_Percentage.ToString();
                    m_Scores.gameObject.SetActive(true);

                    // The first m_Stars images, as many as the story's star count, keep their
                    // normal material and the rest turn grayscale. With 2 stars and three images,
                    // indices 0 and 1 stay coloured and index 2 is gray.
                    for (int i = 0; i < m_Stars.Length; ++i)
                    {
                        if (i < pstory.m_Stars)
                        {
                            m_Stars[i].material = null;
                        }
                        else
                        {
                            m_Stars[i].material = PrefabManager.GetGrayscaleMat();
                        }
                    }

                    m_Magic.text = pstory.m_Magic.ToString();
                    bool isWin = (pstory.m_Stars == c_WinStars);

                    // When the local player attacked, the row describes the defender, and victory
                    // shows only when all stars were won.
                    if (string.Equals((string)pstory.m_Attacker["id"], GUIManager.m_MyGameManager.m_LandLord.PlayerId))
                    {
                        m_PlayerId = (string)pstory.m_Defender["id"];

                        m_PlanetVictory.gameObject.SetActive(isWin);
                        m_PlanetLose.gameObject.SetActive(!isWin);
                        m_PlanetResult.color = isWin ? GUIColors.YELLOW_COLOR : GUIColors.RED_COLOR;
                        m_PlayerName.text = (string)pstory.m_Defender["name"];

                        if (pstory.m_Defender.ContainsKey("guild"))
                        {
                            m_GuildIcon.gameObject.SetActive(true);
                            m_GuildName.gameObject.SetActive(true);
                            m_GuildIcon.sprite = GUIManager.GetGuildIcon((string)pstory.m_Defender["guild"]["id"]).sprite;
                            m_GuildName.text = (string)pstory.m_Defender["guild"]["name"];
                            m_GuildId = (string)pstory.m_Defender["guild"]["id"];
                        }
                        else
                        {
                            m_GuildIcon.gameObject.SetActive(false);
                            m_GuildName.gameObject.SetActive(false);
                            m_GuildId = string.Empty;
                        }
                        // The opponent's total is their World_Rating R value truncated to int,
                        // while the change shown is the local player's own DWorld_Rating string.
                        int world_point = (int)pstory.m_Defender["World_Rating"]["R"].AsFloat;

                        m_PVETotal.text = world_point.ToString();
                        m_PVEChange.text = ((string)pstory.m_Attacker["DWorld_Rating"]);
                        m_Background.color = GUIColors.DEFAULT;
                    }
                    else if (string.Equals((string)pstory.m_Defender["id"], GUIManager.m_MyGameManager.m_LandLord.PlayerId))
                    {
                        m_PlayerId = (string)pstory.m_Attacker["id"];

                        m_PlanetVictory.gameObject.SetActive(!isWin);
                        m_PlanetLose.gameObject.SetActive(isWin);
                        m_PlanetResult.color = !isWin ? GUIColors.YELLOW_COLOR : GUIColors.RED_COLOR;
                        m_PlayerName.text = (string)pstory.m_Attacker["name"];

                        if (pstory.m_Attacker.ContainsKey("guild"))
                        {
                            m_GuildIcon.gameObject.SetActive(true);
                            m_GuildName.gameObject.SetActive(true);
                            m_GuildIcon.sprite = GUIManager.GetGuildIcon((string)pstory.m_Attacker["guild"]["id"]).sprite;
                            m_GuildName.text = (string)pstory.m_Attacker["guild"]["name"];
                            m_GuildId = (string)pstory.m_Attacker["guild"]["id"];
                        }
                        else
                        {
                            m_GuildIcon.gameObject.SetActive(false);
                            m_GuildName.gameObject.SetActive(false);
                            m_GuildId = string.Empty;
                        }
                        int world_point = (int)pstory.m_Attacker["World_Rating"]["R"].AsFloat;

                        m_PVETotal.text = world_point.ToString();
                        m_PVEChange.text = ((string)pstory.m_Defender["DWorld_Rating"]);
                        m_Background.color = GUIColors.PINK_COLOR;
                    }
                }
                else
                {
                    BattleHistory.ArenaStory astory = m_Story as BattleHistory.ArenaStory;

                    bool isWin = false;

                    // Deathmatch has no team score, so placement decides the result. mypos counts
                    // the other players across all teams whose kills are at least the local
                    // player's, skipping the local character's own key, and fewer than 3 counts as
                    // a win. With 5 own kills and rivals at 7, 5 and 3, mypos is 2 and the match
                    // is a win.
                    if (string.Equals(astory.m_ArenaName, "Arena_Deathmatch"))
                    {
                        m_Scores.gameObject.SetActive(false);

                        int mypos = 0;
                        int mykills = astory.m_MyPlayer["kills"].AsInt;
                        for (int t = 0; t < astory.m_Teams.Count; ++t)
                        {
                            foreach (var player in astory.m_Teams[t].AsObject)
                            {
                                if (string.Equals(player.Key, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId))
                                {
                                    continue;
                                }

                                int kills = player.Value["kills"].AsInt;
                                if (kills >= mykills)
                                {
                                    mypos++;
                                }
                            }
                        }

                        isWin = (mypos < 3);
                    }
                    else
                    {
                        m_Scores.gameObject.SetActive(true);

                        // m_Winner minus one is compared with the zero-based team index, so
                        // m_Winner 2 with m_MyTeamNum 1 is a win.
                        isWin = (astory.m_Winner - 1) == astory.m_MyTeamNum;
                    }

                    m_ArenaLose.gameObject.SetActive(!isWin);
                    m_ArenaVictory.gameObject.SetActive(isWin);
                    m_ArenaResult.color = GUIColors.DRED_COLOR;

                    HeroType heroType = EnumHelper.ParseEnum<HeroType>((string)astory.m_MyPlayer["herotype"]);

                    m_ArenaHeroIcon.sprite = GUIPool.m_Instance.GetHeroFaceIcon(heroType);

                    m_PVPChange.text = (astory.m_MyPlayer["DPVP_Rating"].ToString());
                    m_PVPTotal.text = (astory.m_MyPlayer["PVP_Rating"]["R"].ToString());

                    m_Kills.text = (astory.m_MyPlayer["kills"].ToString());
                    m_Deaths.text = (astory.m_MyPlayer["deaths"].ToString());
                    // The opponent's score comes from the first slot that is not the local team's.
                    // With scores [4, 2] and m_MyTeamNum 1, opTeam is 0 and the text reads "2 -
                    // 4".
                    int opTeam = 0;
                    for (int i = 0; i < astory.m_Scores.Length; ++i)
                    {
                        if (i != astory.m_MyTeamNum)
                        {
                            opTeam = i;
                            break;
                        }
                    }
                    m_Scores.text = astory.m_Scores[astory.m_MyTeamNum] + " - " + astory.m_Scores[opTeam];
                    
                    m_Background.color = GUIColors.DEFAULT;
                }
            }

            SetTime(pve);
        }

        void SetTime(bool planet)
        {
            // The gap between server time and the story's time is passed through
            // ConvertTimeToSingleForm, and results up to 59 leave the label empty.
            int elapsed = SunnyFunctions.ConvertTimeToSingleForm((int)(ServerTime.GetServerTime() - m_Story.m_Time));
            if (elapsed <= 59)
            {
                if (m_LastTime != 0)
                {
                    m_LastTime = 0;

                    if (planet)
                    {
                        m_PlanetTime.text = string.Empty;
                    }
                    else
                    {
                        m_ArenaTime.text = string.Empty;
                    }
                }
            }
            else
            {
                // The label is rewritten only when elapsed / 60 changes. For example, 130 and 170
                // both give 2, so the second call does not touch the text.
                int newValue = elapsed / 60;
                if (m_LastTime != newValue)
                {
                    m_LastTime = newValue;

                    string text = LocalizationManager.GetTimeLocalization(elapsed) + " " + LocalizationManager.c_Ago;
                    if (planet)
                    {
                        m_PlanetTime.text = text;
                    }
                    else
                    {
                        m_ArenaTime.text = text;
                    }
                }
            }
        }
        public void ParseJson(SimpleJSONExt.JSONClass json)
        {
        }
        public void ParseJson(SimpleJSONExt.JSONArray json)
        {

        }

        /// <summary>
        /// Click listeners receive the clicked row so they can read m_PlayerId and m_GuildId.
        /// </summary>
        public delegate void BattleInfoEvent(BattleInfo info);
    }
}
