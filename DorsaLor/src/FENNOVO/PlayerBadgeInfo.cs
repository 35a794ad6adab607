/*
 * Shows a player's badge sprite, colour and border from a packed integer held in a BadgeData.
 * Values arrive through SetBadgeFromInt or the BadgeData setter, which both unpack into the
 * BadgeData created in Awake and then redraw. GetAndSetupPlayerBadgeInfo takes an instance from
 * the pool, fits it to a parent and applies a value.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;
using DorsaLor.Utilities;

namespace FENNOVO
{
    public class PlayerBadgeInfo : BadgeInfo
    {
        public Image m_BadgeFrame;
        private BadgeData m_BadgeData;
        private bool m_IsInit;
        private Vector2 m_BadgeBorderPos;

        public RectTransform RectTransform { get; private set; }

        public BadgeData BadgeData
        {
            set
            {
                // Unpacks the value's packed int into the BadgeData made in Awake, so Awake must
                // have run first.
                m_BadgeData.SetFromInt(value.ToInt());
                SetupBadge();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            RectTransform = GetComponent<RectTransform>();
            m_BadgeData = new BadgeData(0);
        }

        private void SetupBadge()
        {
            m_Id = m_BadgeData.BadgeId;
            m_Image.sprite = BadgesDataBase.Instance.GetBadgeSprite(m_Id);
            m_Image.color = m_BadgeData.Color;
            if (!m_IsInit)
            {
                m_BadgeBorderPos = m_BadgeFrame.rectTransform.localPosition;
                m_IsInit = true;
            }
            m_BadgeFrame.sprite = BadgesDataBase.Instance.GetBadgeBorderSprite(m_BadgeData.BorderId);
        }

        public static PlayerBadgeInfo GetAndSetupPlayerBadgeInfo(RectTransform parent, int badge)
        {
            PlayerBadgeInfo badgeInfo = PrefabBufferAdvanced.GetInstantiatedPrefab<PlayerBadgeInfo>(PrfUIUnsortBuffered.PlayerBadgeInfo);
            if (badgeInfo != null)
            {
                badgeInfo.RectTransform.SetParentAndReset(parent);
                // Zero offsets make the rect fill the area of its anchors inside the parent.
                badgeInfo.RectTransform.offsetMax = Vector2.zero;
                badgeInfo.RectTransform.offsetMin = Vector2.zero;
                if (!badgeInfo.gameObject.activeSelf)
                    badgeInfo.gameObject.SetActive(true);
                badgeInfo.SetBadgeFromInt(badge);
            }
            else
            {
                // The pool returned nothing, and the caller receives null.
                Debug.LogError("NO BADGE WAS RETURNED! Was it during the loading?");
            }
            return badgeInfo;
        }

        public void SetBadgeFromInt(int badge)
        {
            m_BadgeData.SetFromInt(badge);
            SetupBadge();
        }
    }
}
