/*
 * Popup describing one achievement group, attached under a given parent and closed by clicking its
 * background. Both Show overloads do nothing if the group or its children are missing or the panel
 * is already open. Otherwise they attach, unhide, look up the parent achievement group, build an
 * AchievementGUIData and hand it to AchievementInfo. The overloads differ only in how they pick
 * the next-level group and the claim level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class AchievementPanel : AbstractPanel<AchievementPanel>
    {
        public Button m_Background;
        public RectTransform m_Content;
        public AchievementInfo m_AchievementInfo;

        protected override void Awake()
        {
            base.Awake();
            // Any click on the full-size background closes the popup.
            m_Background.onClick.AddListener(() => Hide(true));
        }

        public void Show(ICanParentScale attachedTo, AchievementGroup group)
        {            
            // The !Hidden check keeps a second Show from rebinding a popup that is already open.
            if (group == null || group.m_Children == null || !Hidden) return;
            SetParent(attachedTo);
            Hide(false);            
            AchievementGroup nextAchieve = null;
            int parentAchId = AchievementManager.GetParentAchievementGroup(group.m_AchId);
            AchievementGroup parentAchievementGroup = AchievementManager.GetAchieveByID(parentAchId);
            // nextAchieve is filled by reference but only the returned group is used afterwards.
            AchievementGroup nextLevelAchieve = GUICanvasAchievements.GetNextLevelAchieve(parentAchievementGroup, ref nextAchieve);
            var data = new GUICanvasAchievements.AchievementGUIData(group, nextLevelAchieve);
            data.m_MaxLevel = data.GetAchievementMaxLevel(parentAchievementGroup);
            // The claim level comes from the completion level of the parent group, and the
            // displayed level is then set to match it.
            data.m_ClaimLevel = data.GetCompleetLevel(parentAchievementGroup);
            data.m_Level = data.m_ClaimLevel;
            m_AchievementInfo.Setup(data);
        }

        public void Show(ICanParentScale attachedTo, int achId)
        {
            AchievementGroup achievement = AchievementManager.GetAchieveByID(achId);
            if (achievement == null || achievement.m_Children == null || !Hidden) return;
            SetParent(attachedTo);
            Hide(false);
            int parentAchId = AchievementManager.GetParentAchievementGroup(achievement.m_AchId);
            AchievementGroup parentAchievementGroup = AchievementManager.GetAchieveByID(parentAchId);
            // Here the same group serves as both the shown and the next-level achievement.
            var data = new GUICanvasAchievements.AchievementGUIData(achievement, achievement);
            data.m_MaxLevel = data.GetAchievementMaxLevel(parentAchievementGroup);
            // Counts levels from the top: with a max level of 5 and 3 stars, 5 - 3 + 1 = 3.
            data.m_ClaimLevel = data.m_MaxLevel - achievement.GetStarsCount() + 1;            
            data.m_Level = data.m_ClaimLevel;
            m_AchievementInfo.Setup(data);
        }

        /// <summary>
        /// Moves the content box to the target's world position, then clamps its vertical anchored
        /// position to keep it inside the parent's height.
        /// </summary>
        protected void SetPosition(RectTransform rtrs)
        {
            // Pivot x of 0 puts the content's left edge at the target; y follows the panel's own
            // pivot.
            m_Content.pivot = new Vector2(0, m_RTransform.pivot.y);
            m_Content.position = rtrs.position;
            Vector3 newPos = m_Content.anchoredPosition;
            // Half the scaled height. For height 200 at scale 1 this is 100, so in a parent 800
            // high, y is clamped to 100..700.
            float valuableY = m_Content.sizeDelta.y / 2 * m_Content.localScale.y;
            newPos.y = Mathf.Clamp(newPos.y, valuableY, Parent.GetHeight() - valuableY);
            m_Content.anchoredPosition = newPos;
        }
    }
}
