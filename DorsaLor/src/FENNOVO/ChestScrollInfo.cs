/*
 * Fills a chest-reward card for a spell scroll with icon, "xN" count, localized name, level and a
 * progress bar that counts up from the total before this drop to the total after it. The hero's
 * scroll record comes from the owned character if there is one, otherwise from a per-hero scroll
 * table. When the bar finishes counting, ShowBottomText reveals the "new spell" or "upgrade
 * available" label chosen during setup. The level prefix and label texts come from Localize, so it
 * needs to have run before setup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    [RequireComponent(typeof(AudioSource))]
    public class ChestScrollInfo : MonoBehaviour, ILocalizable
    {
        public Text         m_SpellName;
        public Text         m_LevelText;
        public Image        m_SpellImage;
        public Text         m_CountText;
        public Text         m_BottomText;
        public AudioClip    m_UpgradeSound;

        public ProgressInfo m_ProgressInfo;

        private string c_Level;
        private string m_NewSpell;
        private string m_Upgrade;
        private bool m_IsNeedToShowBottomText = false;
        private bool m_IsBottomTextUpgrade = false;
        private AudioSource m_Source;

        void Awake()
        {
            m_Source = GetComponent<AudioSource>();
        }

        void Start()
        {

        }

        public void SetupChestScrollInfo(ChestScroll chestScroll)
        {
            // The talent is read as a TalentNewSpell; its icon, hero type, id, rarity and spell
            // type drive the rest of the setup.
            TalentNewSpell talentNewSpell = chestScroll.GetTalent() as TalentNewSpell;

            m_SpellImage.sprite = GUIPool.m_Instance.GetElemImage(talentNewSpell.TalentIco);
            m_CountText.text = "x" + chestScroll.GetCount();

            DorsaLor.Info.Scroll scroll = null;
            
            CommonParameters.UpgradeScrollInfo upgradeScroll = null;
            DorsaLor.Info.ScrollsInfo scrollsInfo = null;
            DorsaLor.Info.CharacterInfo characterInfo =
                 GUIManager.m_MyGameManager.m_LandLord.GetCharacter(talentNewSpell.m_HeroType);

            if (characterInfo != null)
                scrollsInfo = characterInfo.GetPublicInfo().GetScrollsInfo();
            else
                scrollsInfo = GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo(talentNewSpell.m_HeroType);

            if (scrollsInfo != null)
            {
                scroll = scrollsInfo.GetScroll(talentNewSpell.m_TalentIntIdStr);
                if (scroll != null)
                {
                    BuildingType buildingType = BuildingManager.GetBuildingType(talentNewSpell.m_HeroType);
                    var hbi = BuildingsInfo.GetInfoMaxLevel(buildingType);
                    // The level cap depends on the talent's rarity and on the max level of the
                    // building tied to the hero's type.
                    int maxLevelTalent = CommonParameters.GetScrollsInfo().GetBuildingTalentLevelsInfo().GetMaxTalentLevel(talentNewSpell.m_Rarity, hbi.m_Level);

                    if (scroll.GetLevel() < maxLevelTalent)
                        upgradeScroll = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(talentNewSpell.m_Rarity, scroll.GetLevel());

                    m_IsBottomTextUpgrade = false;
                    if (scroll.GetLevel() < maxLevelTalent)
                    {
                        // The bar starts at the total before this chest (current total minus the
                        // amount just dropped) and counts up to the current total against the next
                        // level's requirement; e.g. 3 dropped onto a total of 10 with 12 needed
                        // animates from 7 to 10 out of 12.
                        m_ProgressInfo.SetProgress(scroll.GetCount() - chestScroll.GetCount(), scroll.GetCount(), upgradeScroll.GetScrolls());
                        // When every owned scroll came from this chest and the spell is at level
                        // 1, it is treated as newly acquired.
                        if (chestScroll.GetCount() == scroll.GetCount() && scroll.GetLevel() == 1)
                        {
                            m_IsNeedToShowBottomText = true;

                            m_BottomText.text = m_NewSpell;
                            m_BottomText.color = GUIColors.NEW_SPELL;
                        } else if (scroll.GetCount() > upgradeScroll.GetScrolls())
                        {
                            // Reached only when the total strictly exceeds the next level's
                            // requirement; a total exactly equal to it falls through to the
                            // no-label branch.
                            m_IsNeedToShowBottomText = true;

                            m_BottomText.text = m_Upgrade;
                            m_IsBottomTextUpgrade = true;
                            m_BottomText.color = GUIColors.SPELL_UPGRADE_AVAILABLE;
                        } else
                        {
                            m_IsNeedToShowBottomText = false;
                        }

                    }
                    else
                    {
                        // At the level cap the bar is shown full and no label appears.
                        m_ProgressInfo.SetMaxProgress();
                        m_IsNeedToShowBottomText = false;
                    }

                    m_LevelText.text = StringBuffer.GetConcatString(c_Level, scroll.GetLevel());
                }
            }

            m_SpellName.text = LocalizationManager.GetSpellLocalization(talentNewSpell.m_SpellType);

            // The label appears only once the bar reports it has finished counting; this
            // subscription is added on every setup call and is not removed here.
            m_ProgressInfo.OnEndCountingUpAction += ShowBottomText;

            SetBottomText(false);
        }

        #region ILocalizable

        public void Localize()
        {
            c_Level = LocalizationManager.GetLocalization("win_lvl");
            m_Upgrade = LocalizationManager.GetLocalization("win_rsc_ua");
            m_NewSpell = LocalizationManager.GetLocalization("win_rsc_n");
        }

        #endregion

        private void SetBottomText(bool state)
        {
            m_BottomText.gameObject.SetActive(state);
        }

        private void ShowBottomText()
        {
            if (m_IsBottomTextUpgrade)
                m_Source.PlayOneShot(m_UpgradeSound);
            SetBottomText(m_IsNeedToShowBottomText);
        }

    }
}
