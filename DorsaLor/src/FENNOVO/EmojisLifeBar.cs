/*
 * Shows an emoji icon above one player's bar for a few seconds after that player sends one. Setup
 * stores the bar's object as a GamePlayer and subscribes to the global emoji event.
 * PlayerSentEmoji drops events from other players and calls ShowEmoji, which builds a new icon
 * only when the emoji code changes and always restarts the countdown. UpdateObject counts the time
 * down, and HideEmoji then destroys the icon and resets the state. ClearForBuffer, also run from
 * OnDestroy, removes the subscription.
 */
using UnityEngine;

namespace FENNOVO
{
    public class EmojisLifeBar : BaseLifeBar 
    {
        [Header("Emojis")]
        public GameObject m_GrEmoji;
        public RectTransform m_RTrsEmojiContent;

        bool m_ShowEmoji;
        /// <summary>
        /// Seconds an emoji stays visible after each ShowEmoji call; sending the same emoji again
        /// restarts this window.
        /// </summary>
        const float c_ShowTime = 3f;
        float m_TimeLeft;

        /// <summary>
        /// Code of the emoji now shown; HideEmoji resets it to 0.
        /// </summary>
        byte m_CurrEmoji;
        GameObject m_Emoji;

        GamePlayer m_Player;

        void Awake() { }
        void PlayerSentEmoji(GamePlayer player, byte emoji)
        {
            if(player == null || player != m_Player) return;
            ShowEmoji(emoji);
        }

        public override void Setup(BaseObject obj)
        {
            base.Setup(obj);

            // If the object is not a GamePlayer, m_Player becomes null, and PlayerSentEmoji then
            // ignores every event.
            if (m_BaseObject != null)
                m_Player = BaseObject as GamePlayer;

            // Paired with the removal in ClearForBuffer.
            GUIEventManager.m_OnPlayerSendEmojiClbck += PlayerSentEmoji;
        }

        public void ShowEmoji(byte emoji)
        {
            // When the same emoji repeats, the existing icon instance is kept and only the timer
            // below is reset.
            if (m_CurrEmoji != emoji)
            {
                m_CurrEmoji = emoji;

                if (m_Emoji != null)
                {
                    Destroy(m_Emoji);
                    m_Emoji = null;
                }

                GameObject newEmoji = PrefabManager.LoadEmojiIconPrefab(emoji) as GameObject;
                if (newEmoji != null)
                {
                    m_Emoji = Instantiate(newEmoji);
                    // Passing false for worldPositionStays keeps the prefab's local layout under
                    // the content transform.
                    m_Emoji.transform.SetParent(m_RTrsEmojiContent, false);
                }
            }

            if (m_GrEmoji != null)
                m_GrEmoji.SetActive(true);
            m_ShowEmoji = true;
            m_TimeLeft = c_ShowTime;
        }

        public override void UpdateObject(float time)
        {
            if (m_ShowEmoji)
            {
                // Counting stops once the value is below zero. For example, with 0.5 s left and a
                // 0.7 s step, the value becomes -0.2 and the emoji hides in the same call.
                if (m_TimeLeft >= 0)
                    m_TimeLeft -= time;

                if (m_TimeLeft < 0)
                    HideEmoji();
            }
        }

        void HideEmoji()
        {
            if (m_Emoji != null)
            {
                Destroy(m_Emoji);
                m_Emoji = null;
            }

            if (m_GrEmoji != null)
                m_GrEmoji.SetActive(false);
            m_CurrEmoji = 0;
            m_ShowEmoji = false;
            m_TimeLeft = 0;
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);
            HideEmoji();
        }

        void OnDestroy()
        {
            ClearForBuffer();
        }

        public override void ClearForBuffer()
        {
            GUIEventManager.m_OnPlayerSendEmojiClbck -= PlayerSentEmoji;
        }
    }
}
