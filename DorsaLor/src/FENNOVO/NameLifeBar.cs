/*
 * Name label on a life bar, with the active badge added for players. Setup fills the label from
 * the object's name. The label is hidden for the name "NoName" and for mobs that are not players.
 * ClearForBuffer returns the badge instance to the prefab buffer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class NameLifeBar : BaseLifeBar 
    {
        [Header("Badge")]
        public Text m_Label;

        [Header("Badge")]
        public RectTransform m_BadgePlace;
        PlayerBadgeInfo m_BadgeInfo;

        void Awake() { }

        public override void Setup(BaseObject obj)
        {
            base.Setup(obj);
            SetName(obj);
        }

        void SetName(BaseObject bobj)
        {
            if (bobj == null) return;

            if (string.Equals("NoName", bobj.GetName()))
            {
                m_Label.gameObject.SetActive(false);
                // Returns before the text is set, so the hidden label keeps its previous text.
                return;
            }

            GamePlayer pl = bobj as GamePlayer;
            GameMobBase mob = bobj as GameMobBase;

            if (pl != null)
            {
                m_Label.gameObject.SetActive(true);
                SetBadge(pl);
            }
            else
                m_Label.gameObject.SetActive(mob == null);

            m_Label.text = bobj.GetName();
        }

        public void SetBadge(GamePlayer gamePlayer)
        {
            if (m_BadgePlace == null) return;

            int badge = gamePlayer.GetPlayerInfo().GetBadgesInfo().GetActive();

            // A new badge is created when none is stored or m_BadgePlace has no children;
            // otherwise the existing badge is just updated to the active one.
            if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badge);

            if (m_BadgeInfo != null)
                m_BadgeInfo.SetBadgeFromInt(badge);
        }

        public void HideBadge()
        {
            if (m_BadgeInfo == null || m_BadgePlace == null) return;

            // Returning the badge to the buffer and clearing the reference makes the next SetBadge
            // create a new one.
            PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject);
            m_BadgeInfo = null;
        }

        public override void ClearForBuffer()
        {
            HideBadge();
        }
    }
}
