/*
 * Two UI pieces. PlayerEmojiInfo is one row showing a player's hero icon, a friend or enemy
 * highlight, an emoji and a badge, stacked vertically by its number, with a disappear time that
 * the caller reads. Hiding the row returns its badge to PrefabsBuffer. PortalRoomInfo is a button
 * that, after Init, passes its ScenePortal to click listeners and shows the portal's localized
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class PlayerEmojiInfo : MonoBehaviour
    {
        public RectTransform m_RTransform = null;
        public Image m_PlayerIcon = null;
        public Image m_Highlight = null;
        public RectTransform m_RTrsEmojiContent;
        public GameObject m_GrBubble;
        public GameObject m_GrChar;
        public RectTransform m_BadgePlace;

        [System.NonSerialized]
        public float m_TimeToDisAppear;
        byte m_CurrEmoji;
        GameObject m_Emoji;
        PlayerBadgeInfo m_BadgeInfo;

        /// <summary>
        /// Row height in UI units: row n sits at y = -68 * n.
        /// </summary>
        const float c_Step = 68f;
        static Vector2 m_VTemp;

        public void ShowInfo(GamePlayer player, byte emoji, float timeToDisappear, int number, float dy)
        {
            bool isFriend = GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, player.mobTag);
            HeroType hType = player.m_HeroType;
            Vector2 pos = m_RTransform.anchoredPosition;
            // For example, number 2 with dy 10 gives -136 + 10 = -126, while row 0 ignores dy and
            // stays at 0.
            pos.y = -c_Step * number;
            if (number > 0)
                pos.y += dy;
            m_RTransform.anchoredPosition = pos;
            m_PlayerIcon.sprite = GUIPool.m_Instance.GetFHeroIconImage(hType);
            m_Highlight.color = isFriend ? GUIColors.friendColor : GUIColors.enemyColor;
            // The emoji object is rebuilt only when the id changes. m_CurrEmoji starts at 0, so a
            // first call with emoji 0 loads nothing.
            if (m_CurrEmoji != emoji)
            {
                m_CurrEmoji = emoji;
                if (m_Emoji != null)
                {
                    Destroy(m_Emoji);
                    m_Emoji = null;
                }
                // If no prefab loads, the row shows no emoji, even though m_CurrEmoji already
                // holds the new id.
                GameObject src = PrefabManager.LoadEmojiIconPrefab(emoji) as GameObject;
                if (src != null)
                {
                    GameObject newGO = Instantiate<GameObject>(src);
                    m_Emoji = newGO;
                    newGO.transform.SetParent(m_RTrsEmojiContent, false);
                }
            }
            m_TimeToDisAppear = timeToDisappear;
            SetBadge(player);
            Hide(false);
        }

        public void SetPosition(float delta)
        {
            // m_VTemp is a static scratch vector shared by every row, and only y is replaced.
            m_VTemp = m_RTransform.anchoredPosition;
            m_VTemp.y = delta;
            m_RTransform.anchoredPosition = m_VTemp;
        }

        public void Hide(bool hide)
        {
            if(hide)
            {
                HideBadge();
            }
            gameObject.SetActive(!hide);
        }

        public void SetBadge(GamePlayer gamePlayer)
        {
            int badgeType = gamePlayer.GetPlayerInfo().GetBadgesInfo().GetActive();
            // The badge object is fetched once and reused. After HideBadge returns it, the next
            // SetBadge fetches a new one.
            if(m_BadgeInfo == null)
            {
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badgeType);
            }
            if(m_BadgeInfo != null)
            {
                m_BadgeInfo.SetBadgeFromInt(badgeType);
            }
        }

        public void HideBadge()
        {
            if(m_BadgeInfo == null)
            {
                return;
            }
            PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject);
            m_BadgeInfo = null;
        }
    }
}

[RequireComponent(typeof(Button))]
public class PortalRoomInfo : MonoBehaviour
{
    public Text m_RoomName;

    event GUIEventManager.GUIEventWithScnPortalPrm m_OnRoomClickClbck;
    Button m_Button;
    ScenePortal m_Portal;

    public void AddRoomClickListener(GUIEventManager.GUIEventWithScnPortalPrm ev)
    {
        m_OnRoomClickClbck += ev;
    }

    void OnRoomClick()
    {
        if (m_OnRoomClickClbck != null)
        {
            m_OnRoomClickClbck(m_Portal);
        }
    }

    /// <summary>
    /// Clicks are reported only after Init, and each extra call adds another listener.
    /// </summary>
    public void Init()
    {
        m_Button = GetComponent<Button>();
        m_Button.onClick.AddListener(OnRoomClick);
    }

    /// <summary>
    /// The portal must be non-null, because SetName reads m_LocName immediately.
    /// </summary>
    public void SetPortal(ScenePortal portal)
    {
        m_Portal = portal;
        SetName();
    }

    void SetName()
    {
        m_RoomName.text = m_Portal.m_LocName;
    }
}
