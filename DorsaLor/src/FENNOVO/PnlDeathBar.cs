/*
 * Shows the local player's death panel. On enable it picks a common-death or revive layout from
 * the arena mode and caches death data. Once Start has run and while enabled, each UpdateObject
 * tick refreshes a whole-second countdown, or hides the panel if the player is alive. Text is
 * rewritten only when the integer second changes. Hide toggles the GameObject, which drives
 * OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class PnlDeathBar : MonoBehaviour, IUpdateble, ILocalizable
    {
        public Text m_SmashText;
        public Text m_ResText;
        public Text m_PenText;
        public Text m_DeathCountText;
        public Text m_DeathPenaltyText;
        public Text m_DeathTimeText;

        public GameObject m_GrCommonDeath;
        public GameObject m_GrReviveDeath;
        public Text m_HdrRevive;
        public Text m_ReviveTime;

        private bool m_Started;
        /// <summary>
        /// Starts true, so the first Show activates the object; Hide does nothing when the
        /// requested state already matches.
        /// </summary>
        private bool m_Hidden = true;
        private bool m_Visible;

        private float m_RessurectTime;

        private int m_DeathsCount;
        private int m_DeathsPenalty;
        /// <summary>
        /// Starts at -1 so the first non-negative whole second differs and gets written.
        /// </summary>
        private int m_PrevRessurectTime = -1;

        private GamePlayer m_Player;
        private float m_ReviveDuration;

        private int m_RessTime;
        private float m_DeathTimePeriod;
        private float m_RevTime;
        /// <summary>
        /// Starts at 0, so a revive countdown whose first reading is 0 seconds leaves the text
        /// unchanged.
        /// </summary>
        private int m_PrevRevive;
        private int m_CurrRevive;
        private void OnEnable()
        {
            m_Visible = true;
            SetDeathInfo();
        }

        void Start()
        {
            m_Started = true;            
        }

        public virtual void Localize()
        {
            m_SmashText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_DK_DEFAULT);
            m_ResText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_D_RES);
            m_PenText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_D_PEN);
            m_HdrRevive.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_D_REV);
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public virtual void UpdateObject(float time)
        {
            if (!isUpdateAllowed())
                return;

            UpdateGrave();
        }

        public void ForceHide()
        {
            Hide(true);
        }

        /// <summary>
        /// The hero type is ignored; showing only reactivates the object, and the resulting
        /// OnEnable rebuilds the layout.
        /// </summary>
        public void Show(HeroType htype)
        {
            Hide(false);
        }

        private void SetDeathInfo()
        {
            var arenaMode = GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode;
            // Only battle royale uses the revive layout; every other mode shows death count and
            // penalty.
            var isReviveStyle = arenaMode == ArenaMode.BattleRoyale;
            m_GrCommonDeath.SetActive(!isReviveStyle);
            m_GrReviveDeath.SetActive(isReviveStyle);

            if (!isReviveStyle)
            {
                ClearPlayer();
                SetDeathCount();
            }
            else
            {
                m_Player = GUIManager.m_MyGameManager.m_MyPlayer;
                var revive = GUIManager.m_MyGameManager.m_MyPlayer.GetResurrection();
                // This duration is later subtracted from the time left, so a missing resurrection
                // counts as zero.
                m_ReviveDuration = revive != null ? revive.GetDurationForUI() : 0f;
            }
        }

        private void ClearPlayer()
        {
            m_Player = null;
        }

        private void SetDeathCount()
        {
            // Without death info, the texts keep their previous values.
            if (!GUIManager.m_MyGameManager.GetDeathInfo(GUIManager.m_MyGameManager.m_MyPlayer, out m_RessurectTime, out m_DeathTimePeriod, out m_DeathsCount,out m_DeathsPenalty))
                return;

            m_DeathCountText.text = m_DeathsCount.ToString();
            // Example: 3 deaths with a penalty of 10 gives +30, formatted as time.
            m_DeathPenaltyText.text = "+" + LocalizationManager.GetTimeLocalization(m_DeathsCount * m_DeathsPenalty);
        }

        private void Hide(bool hide)
        {
            if (m_Hidden == hide)
                return;

            m_Hidden = hide;

            this.gameObject.SetActive(!hide);
        }

        private void UpdateGrave()
        {
            if (GUIManager.m_MyGameManager.m_MyPlayer.IsDead())
            {
                if(GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode != ArenaMode.BattleRoyale)
                {
                    UpdateResurrectTime();
                }
                else
                {
                    UpdateReviveTime();
                }
            }
            else
            {
                Hide(true);
            }
        }


        private void UpdateResurrectTime()
        {
            if (!GUIManager.m_MyGameManager.GetDeathInfo(GUIManager.m_MyGameManager.m_MyPlayer, out m_RessurectTime, out m_DeathTimePeriod, out m_DeathsCount, out m_DeathsPenalty))
                return;

            // Truncation means 4.9 seconds shows as 4.
            m_RessTime = (int)m_RessurectTime;
            if (m_PrevRessurectTime == m_RessTime)
                return;

            m_PrevRessurectTime = m_RessTime;
            m_DeathTimeText.text = LocalizationManager.GetTimeLocalization(m_PrevRessurectTime);
        }

        private void UpdateReviveTime()
        {
            if (m_Player == null)
                return;

            // Example: 12.7 seconds left minus a 2.5 second revive duration gives 10.2, shown as
            // 10.
            m_RevTime = m_Player.GetTimeToRessurectionLeft() - m_ReviveDuration;
            m_CurrRevive = (int)m_RevTime;

            // Counts below zero are not shown, so the last non-negative value stays on screen.
            if (m_PrevRevive == m_CurrRevive || m_CurrRevive < 0)
                return;

            m_PrevRevive = m_CurrRevive;
            m_ReviveTime.text = LocalizationManager.GetTimeLocalization(m_CurrRevive);
        }

        private void OnDisable()
        {
            m_Visible = false;
            // With the player cleared, revive updates stop until SetDeathInfo assigns it again on
            // the next enable.
            ClearPlayer();
        }
    }
}
