/*
 * A list entry for one planet battle in the battle history. SetInfo ignores anything that is not a
 * PlanetStory. When the story changes, it works out whether the local player attacked, then fills
 * the player rows, stars, headers, loot and duration. The time-ago label is rechecked on every
 * call. Clicks from the child rows go out through m_PlayerClckClbck and m_RevengeClckClbck, the
 * latter paired with the story id. Language changes are subscribed in Awake and released on
 * destroy or when the entry is cleared for the buffer.
 */
using static FENNOVO.BattleHistory;
using SimpleJSONExt;
using System;
using UnityEngine;
using UnityEngine.UI;
using static DorsaLor.Guild.GuildApi;

namespace FENNOVO
{
    public class PlanetHistoryInfo : MonoBehaviour, ILocalizable, IBufferable
    {
        public PlanetHisPlayerInfo[] m_Players = null;
        public PlanetHisPlayerInfo m_AttackedPlayer = null;
        public Text m_HdrWin = null;
        public Image[] m_Stars = null;
        public Text m_HdrLoot = null;
        public Text m_AqviumAmount = null;
        public Text m_CrownAmount = null;
        public Text m_Duration = null;
        public Text m_TimeAgo = null;
        /// <summary>
        /// Receives the clicked player's id and the current story's id.
        /// </summary>
        public UnityEngine.Events.UnityAction<string, string> m_RevengeClckClbck;

        BattleHistory.PlanetStory m_Story;
        public event PlanetHisPlayerInfo.PlayerClickAction m_PlayerClckClbck;

        /// <summary>
        /// Never changed in this class, so only m_Players[0] is ever shown, and the array needs at
        /// least one entry.
        /// </summary>
        int m_ShowPlayerIndex = 0;    // Индекс игрока который надо показать

        private void PlayerClick(RectTransform parent, string playerId, string guildId, GuildType guildType, string playerName)
        {
            if (m_PlayerClckClbck != null)
            {
                m_PlayerClckClbck(parent, playerId, guildId, guildType, playerName);
            }
        }
        private void RevengeClick(string playerId)
        {
            if(m_RevengeClckClbck != null)
            {
                m_RevengeClckClbck(playerId, m_Story.Id);
            }
        }

        private void Awake()
        {
            for (int i = 0; i < m_Players.Length; i++)
            {
                m_Players[i].m_OnPlayerClckClbck += PlayerClick;
                m_Players[i].m_OnRevengeClckClbck += RevengeClick;
            }

            // The defender row forwards player clicks only. Revenge comes only from m_Players.
            m_AttackedPlayer.m_OnPlayerClckClbck += PlayerClick;
            // Localizing right away fills the texts before any language change arrives.
            GUIManager.m_Instance.SubscribeToLocalChange(this);
            Localize();
        }

        public void Localize()
        {
            for (int i = 0; i < m_Players.Length; i++)
            {
                m_Players[i].Localize();
            }

            m_AttackedPlayer.Localize();
        }

        /// <summary>
        /// The last time-ago value, kept so the label is rewritten only when the value changes.
        /// </summary>
        int m_PrevTime = -1;

        public void SetInfo(Story story)
        {
            var planetStory = story as PlanetStory;
            if (planetStory == null)
            {
                return;
            }

            // Reference comparison: the full fill is skipped for the same story object. OnDisable
            // clears m_Story, so re-enabling always triggers a full refill.
            if (m_Story != planetStory)
            {
                m_Story = planetStory;

                bool iAttack = isMe(m_Story.m_Attacker["id"]);
                bool ihasBeenAttacked = isMe(m_Story.m_Defender["id"]);

                // When both ids match the local player, the entry is treated as a defense.
                bool iAmAttacker = iAttack && !ihasBeenAttacked;

                SetCompany(iAmAttacker);
                SetLoot(iAmAttacker);
                SetDuration();
            }

            SetTimeAgo();
        }

        private void HideAllPlayersExcept(int indexToLeave)
        {
            for (int i = 0; i < m_Players.Length; i++)
            {
                m_Players[i].Hide(i != indexToLeave);
            }
        }

        private void SetCompany(bool iAmAttacker)
        {
            // After this, only the m_ShowPlayerIndex row is visible, even if the story is null.
            HideAllPlayersExcept(m_ShowPlayerIndex);

            if (m_Story == null)
                return;

            string id = null;
            string name = null;
            HeroType type = HeroType.Destruction;
            string guildId = null;
            string guildName = null;
            GuildType guildType = GuildType.PUBLIC;
            string revengeId = m_Story.m_RevengeId;
            string originalId = m_Story.m_OriginalId;

            // Атакующий
            id      = m_Story.m_Attacker["id"];
            name    = m_Story.m_Attacker["name"];
            type    = EnumHelper.ParseEnum<HeroType>(m_Story.m_Attacker["herotype"]);

            // Guild data is optional. Without a guild key, the id and name stay null and the type
            // stays PUBLIC, and a guild with no type also gives PUBLIC.
            if (m_Story.m_Attacker.ContainsKey("guild"))
            {
                guildId = m_Story.m_Attacker["guild"]["guildId"].Value;
                guildName = m_Story.m_Attacker["guild"]["name"].Value;

                var guildObj = m_Story.m_Attacker["guild"].AsObject;
                if (guildObj.ContainsKey("type"))
                {
                    guildType = (GuildType)guildObj["type"].AsInt;
                }
                else
                {
                    guildType = GuildType.PUBLIC;
                }
            }

            // As attacker, the main row shows the local player and m_AttackedPlayer shows the
            // defender. As defender, only the main row is shown, and it holds the attacker.
            if (iAmAttacker)
            {
                // Защищающийся
                string defenderId       = null;
                string defenderName     = null;
                HeroType defenderType   = HeroType.Destruction;
                string defenderGuildId  = null;
                string defenderGuildName = null;
                GuildType defenderGuildType = GuildType.PUBLIC;

                defenderId = m_Story.m_Defender["id"];
                defenderName = m_Story.m_Defender["name"];
                defenderType = EnumHelper.ParseEnum<HeroType>(m_Story.m_Defender["herotype"]);

                if (m_Story.m_Defender.ContainsKey("guild"))
                {
                    defenderGuildId = m_Story.m_Defender["guild"]["guildId"].Value;
                    defenderGuildName = m_Story.m_Defender["guild"]["name"].Value;

                    var guildObj = m_Story.m_Defender["guild"].AsObject;
                    if (guildObj.ContainsKey("type"))
                    {
                        defenderGuildType = (GuildType)guildObj["type"].AsInt;
                    }
                    else
                    {
                        defenderGuildType = GuildType.PUBLIC;
                    }
                }

                m_AttackedPlayer.Hide(false);
                m_AttackedPlayer.SetInfo(defenderId, defenderName, defenderGuildId, defenderGuildName, defenderGuildType, true, null, null, 0);
            }
            else
            {
                m_AttackedPlayer.Hide(true);
            }

            // Server time minus the battle time, reduced by ConvertTimeToSingleForm, goes to the
            // main row.
            int time = SunnyFunctions.ConvertTimeToSingleForm((int)(ServerTime.GetServerTime() - m_Story.m_Time));

            m_Players[m_ShowPlayerIndex].SetInfo(id, name, guildId, guildName, guildType, iAmAttacker, revengeId, originalId, time);
            m_Players[m_ShowPlayerIndex].SetHero(type);
        }

        private bool isMe(string playerId)
        {
            // string.Equals also treats two null ids as a match.
            return string.Equals(playerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId);
        }

        private void SetLoot(bool iAmAttacker)
        {
            if (m_Story == null)
                return;

            SetStars(m_Story.m_Stars);
            // The win flag depends only on the star count and is seen from the attacker's side,
            // which is why SetHeaders swaps Victory and Defeat for the defender.
            bool winner = ArenaManager.PlanetWinner(m_Story.m_Stars); // Я победил

            SetHeaders(iAmAttacker, winner);
            SetMagic(iAmAttacker, winner, m_Story.m_Magic);
            SetCrowns(iAmAttacker, winner);
        }

        private void SetMagic(bool iAmAttacker, bool winner, int magic)
        {
            if (iAmAttacker)
            {
                // The attacker sees a gain and the defender a loss: 250 shows as "+250" or "-250",
                // and 0 shows with no sign.
                m_AqviumAmount.text = (magic != 0) ? "+" + magic : magic.ToString();
            }
            else
            {
                m_AqviumAmount.text = (magic != 0) ? "-" + magic : magic.ToString();
            }
           
        }

        private void SetHeaders(bool iAttack, bool win)
        {
            if (iAttack)
            {
                m_HdrWin.text = win ? GUICanvasBattleHistory.c_Victory : GUICanvasBattleHistory.c_Defeat;
                m_HdrLoot.text = GUICanvasBattleHistory.c_YourLootGot;
            }
            else
            {
                m_HdrWin.text = win ? GUICanvasBattleHistory.c_Defeat : GUICanvasBattleHistory.c_Victory;
                m_HdrLoot.text = GUICanvasBattleHistory.c_YouLootLost;
            }
        }

        private void SetStars(int count)
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                // The first count stars are enabled. Count 2 with three images lights two, and
                // counts above the array length light all of them.
                m_Stars[i].enabled = (i < count);
            }
        }
        
        private void SetCrowns(bool iAmAttacker, bool win)
        {
            int crowns = 0;
            if (iAmAttacker)
            {
                // Each side reads its own DWorld_Rating. Positive values get a plus, and negative
                // ones keep their own minus sign.
                crowns = m_Story.m_Attacker["DWorld_Rating"].AsInt;
            }
            else
            {
                crowns = m_Story.m_Defender["DWorld_Rating"].AsInt;
            }


            m_CrownAmount.text = (crowns > 0) ? "+" + crowns : crowns.ToString();
        }

        private void SetDuration()
        {
            if (m_Story == null)
                return;

            m_Duration.text = GUICanvasBattleHistory.c_Duration + ": " + LocalizationManager.GetTimeLocalization(m_Story.m_Duration);
        }

        private void SetTimeAgo()
        {
            // This runs on every SetInfo, and the label is rebuilt only when the reduced value
            // changes. m_Story is always set here, because SetInfo returns earlier for anything
            // else.
            int value = SunnyFunctions.ConvertTimeToSingleForm((int)(ServerTime.GetServerTime() - m_Story.m_Time));

            if (m_PrevTime != value)
            {
                m_PrevTime = value;
                m_TimeAgo.text = LocalizationManager.GetTimeLocalization(m_PrevTime) + " " + LocalizationManager.c_Ago;
            }
        }

        public void OnDestroy()
        {
            UnSubscribeFromLocal();
        }

        /// <summary>
        /// Drops the language subscription and clears both kinds of player rows before the entry
        /// goes back to the buffer.
        /// </summary>
        public void ClearForBuffer()
        {
            UnSubscribeFromLocal();
            ClearPlayersForBuffer();
        }

        void ClearPlayersForBuffer()
        {
            for (int i = 0; i < m_Players.Length; i++)
            {
                m_Players[i].ClearForBuffer();
            }

            m_AttackedPlayer.ClearForBuffer();
        }

        void UnSubscribeFromLocal()
        {
            // The null check lets this run when GUIManager.m_Instance is already null, for example
            // during destruction.
            if (GUIManager.m_Instance != null)
            {
                GUIManager.m_Instance.UnSubscribeFromLocalChange(this);
            }
        }

        void OnDisable()
        {
            m_Story = null;
        }
    }
}
