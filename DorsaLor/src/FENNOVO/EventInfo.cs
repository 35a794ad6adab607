/*
 * Kill-feed style row for arena events. A kill shows the killer's and victim's icons with both
 * players' badges, while flag capture, take, return and drop show one hero icon and a matching
 * marker. Show resets every marker, stacks the row by its index, colors it friend or enemy,
 * activates it and records an expiry three seconds ahead in m_Time; each event method then enables
 * only its own marker. Badge views are fetched from the prefab pool on first use and given back
 * when the row is disabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class EventInfo : MonoBehaviour
    {
        public Image m_Bg1;
        public Image m_Bg2;
        public Image m_Hero1;
        public GameObject m_Hero2GO;
        public Image m_Hero2;
        public Image m_Kill;
        public Text m_Capture;
        public Image m_Flag;
        public Image m_FlagEnemy;
        public Image m_Took;
        public Image m_Drop;
        public Image m_Return;
        public RectTransform m_BadgePlaceFirst;
        public RectTransform m_BadgePlaceSecond;

        /// <summary>
        /// Vertical distance between stacked rows, in anchored-position units.
        /// </summary>
        private const int c_Step = 72;
        /// <summary>
        /// Seconds added to the current real time to set m_Time.
        /// </summary>
        private const float c_Time = 3;

        private PlayerBadgeInfo m_BadgeInfoFirst;
        private PlayerBadgeInfo m_BadgeInfoSecond;

        private RectTransform m_rTransform;
        public float m_Time;

        public RectTransform m_RectTransform
        {
            get
            {
                if (m_rTransform == null)
                {
                    m_rTransform = transform as RectTransform;
                }

                return m_rTransform;
            }
        }

        public void GamePlayerKilledGamePlayer(GamePlayer killer, GamePlayer victim, bool friend, int number, float y)
        {
            Show(friend, number, y, false);

            m_Hero1.sprite = GUIPool.m_Instance.GetFHeroIconImage(killer.m_HeroType);
            m_Hero2.sprite = GUIPool.m_Instance.GetFHeroIconImage(victim.m_HeroType);
            SetupBadges(killer, victim);
        }

        public void PlayerCapturedTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag, bool friend, int number, float y)
        {
            Show(friend, number, y);

            // The hero icon comes from the first entry of the player's character collection; LINQ
            // First throws if the player has no characters.
            m_Hero1.sprite = GUIPool.m_Instance.GetFHeroIconImage(player.GetCharacters().First().Value.GetPublicInfo().HeroType);
            m_Capture.enabled = true;
            SetupBadges(player);
        }

        public void PlayerTookTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag, bool friend, int number, float y)
        {
            Show(friend, number, y);

            m_Hero1.sprite = GUIPool.m_Instance.GetFHeroIconImage(player.GetCharacters().First().Value.GetPublicInfo().HeroType);
            m_Took.enabled = true;
            SetupBadges(player);
        }

        public void PlayerReturnTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag, bool friend, int number, float y)
        {
            Show(friend, number, y);

            m_Hero1.sprite = GUIPool.m_Instance.GetFHeroIconImage(player.GetCharacters().First().Value.GetPublicInfo().HeroType);
            // Return reverses Show's flag choice: here the friendly flag appears for a friendly
            // event, the opposite of what Show sets for capture, take and drop.
            m_Flag.enabled = friend;
            m_FlagEnemy.enabled = !friend;
            m_Return.color = friend ? GUIColors.flagGreenColor : GUIColors.enemyColor;
            m_Return.enabled = true;
            SetupBadges(player);
        }

        public void PlayerDropTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag, bool friend, int number, float y)
        {
            Show(friend, number, y);

            m_Hero1.sprite = GUIPool.m_Instance.GetFHeroIconImage(player.GetCharacters().First().Value.GetPublicInfo().HeroType);
            m_Drop.enabled = true;
            // Drop tints are the reverse of return's: a friendly drop gets the enemy color.
            m_Drop.color = friend ? GUIColors.enemyColor : GUIColors.flagGreenColor;
            SetupBadges(player);
        }

        private void Show(bool friend, int number, float y, bool flag = true)
        {
            var a = m_RectTransform.anchoredPosition;
            // Each index moves the row c_Step lower, and every row after the first is shifted by
            // y; e.g. number 2 with y 10 gives -144 + 10 = -134, while number 0 always sits at 0.
            a.y = -c_Step * number;
            if (number > 0)
            {
                a.y += y;
            }

            m_RectTransform.anchoredPosition = a;
            m_Time = Time.realtimeSinceStartup + c_Time;

            m_Bg1.color = friend ? GUIColors.friendColor : GUIColors.enemyColor;

            gameObject.SetActive(true);

            // Flag events hide the victim half and the kill icon; kill events show them and give
            // the second background the color opposite to the first.
            if (flag)
            {
                m_Flag.enabled = !friend;
                m_FlagEnemy.enabled = friend;
                m_Hero2GO.SetActive(false);
                m_Kill.enabled = false;
            }
            else
            {
                m_Kill.enabled = true;
                m_Hero2GO.SetActive(true);
                m_Bg2.color = !friend ? GUIColors.friendColor : GUIColors.enemyColor;

                m_Flag.enabled = false;
                m_FlagEnemy.enabled = false;
            }

            m_Capture.enabled = false;
            m_Took.enabled = false;
            m_Drop.enabled = false;
            m_Return.enabled = false;
        }

        private void SetupBadges(GamePlayer killer, GamePlayer victim)
        {
            SetupBadges(killer.GetPlayerInfo(), victim.GetPlayerInfo());
        }

        private void SetupBadges(DorsaLor.Info.PlayerInfo playerFirst, DorsaLor.Info.PlayerInfo playerSecond = null)
        {
            int badgeIndex = playerFirst.GetBadgesInfo().GetActive();
            // The badge view is created once and then reused across events; if creation returns
            // null, the row shows no badge.
            if (m_BadgeInfoFirst == null)
            {
                m_BadgeInfoFirst = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlaceFirst, badgeIndex);
            }
            if (m_BadgeInfoFirst != null)
                m_BadgeInfoFirst.SetBadgeFromInt(badgeIndex);

            // Flag events pass no second player, so the second badge is left untouched.
            if (playerSecond != null)
            {
                badgeIndex = playerSecond.GetBadgesInfo().GetActive();
                if (m_BadgeInfoSecond == null)
                {
                    m_BadgeInfoSecond = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlaceSecond, badgeIndex);
                }
                if (m_BadgeInfoSecond != null)
                    m_BadgeInfoSecond.SetBadgeFromInt(badgeIndex);
            }
        }

        /// <summary>
        /// Returning the badges to the pool and nulling the references makes the next event fetch
        /// fresh ones, so a pooled row never keeps badges across reuse.
        /// </summary>
        private void OnDisable()
        {
            if (m_BadgeInfoFirst != null)
            {
                PrefabsBuffer.LetPrefabGo(m_BadgeInfoFirst.gameObject);
                m_BadgeInfoFirst = null;
            }

            if (m_BadgeInfoSecond != null)
            {
                PrefabsBuffer.LetPrefabGo(m_BadgeInfoSecond.gameObject);
                m_BadgeInfoSecond = null;
            }
        }
    }
}
