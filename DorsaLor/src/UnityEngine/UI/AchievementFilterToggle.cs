/*
 * Sets up one achievement filter toggle for a group, and for a hero where the group is a hero
 * group. SetGroup stores both values, picks the icon and subscribes OnSwitch, which passes group
 * and hero to m_SwitchFilterCallback when the toggle switches.
 */
using System.Collections.Generic;
using FENNOVO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI
{
  public class AchievementFilterToggle : CommonToggle
  {
    public Image m_Icon;
    public RectTransform m_IconRT;
    public GameObject m_Lock;

    const float PLANET_ICON_HACK_SHIFT = -5f;
    public UnityAction<AchievementGroup.Group, HeroType> m_SwitchFilterCallback;

    AchievementGroup.Group m_Group;
    HeroType m_HeroType;

    public void SetGroup(AchievementGroup.Group group, HeroType hero, Sprite overrideIcon)
    {
      m_Group = group;
      m_HeroType = hero;
      SetIconForGroup(m_Group, m_HeroType, overrideIcon);

      // The handler is added on each SetGroup call.
      m_OnToggleSwitchClbck += OnSwitch;
    }

    void OnSwitch(ComplexToggle arg0)
    {
      if (m_SwitchFilterCallback != null)
        m_SwitchFilterCallback(m_Group, m_HeroType);
    }

    void SetIconForGroup(AchievementGroup.Group group, HeroType hero, Sprite overrideIcon)
    {
      // Groups other than Common and Hero leave icon, lock and position untouched.
      switch (group) {
        case AchievementGroup.Group.Common:
          m_Icon.sprite = overrideIcon;
          m_Lock.SetActive(false);
          // Only the Common icon is shifted down by 5 units; the hero icon is reset to the origin.
          m_IconRT.anchoredPosition = new Vector2(0, PLANET_ICON_HACK_SHIFT);
          break;
        case AchievementGroup.Group.Hero:
          SetHero(hero);
          m_IconRT.anchoredPosition = Vector2.zero;
          break;
      }
    }

    void SetHero(HeroType hero)
    {
      GUIPool guiPool = GUIPool.m_Instance;
      m_Icon.sprite = guiPool.GetFHeroIconImage(hero);
      TryToUnlockHeroIcon(hero);
    }

    /// <summary>
    /// The lock is hidden if any of the player's characters has public info for this hero, and
    /// shown otherwise.
    /// </summary>
    void TryToUnlockHeroIcon(HeroType hero)
    {
      Dictionary<string, DorsaLor.Info.CharacterInfo> chars = GUIManager.m_MyGameManager.m_LandLord.GetCharacters();
      foreach (KeyValuePair<string, DorsaLor.Info.CharacterInfo> t in chars) {
        DorsaLor.Info.PublicInfo pbInfo = t.Value.GetPublicInfo();
        if (pbInfo != null && pbInfo.HeroType == hero) {
          m_Lock.SetActive(false);
          return;
        }
      }
        
      m_Lock.SetActive(true);
    }
  }
}
