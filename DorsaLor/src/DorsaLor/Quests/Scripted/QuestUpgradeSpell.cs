/*
 * Prepares the spell upgrade step. Construction tops up the player's scrolls for one hard-coded
 * spell so that its next level can be bought, and activation creates an UpgradeSpellLogic object
 * bound to this quest.
 */
using UnityEngine;

using DorsaLor.Info;
using DorsaLor.Quests.Info;
using DorsaLor.Scripts;
using DorsaLor.AI;

namespace DorsaLor.Quests.Scripted
{
    public class QuestUpgradeSpell : QuestScripted
    {
        public QuestUpgradeSpell(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
            // Runs in the constructor, so scrolls are granted whenever the quest object is built,
            // whether or not ActivateScript is called later.
            TryGiveScrolls(playerInfo);
        }

        public override bool ActivateScript()
        {
            if (base.ActivateScript())
            {
                GameObject logicObject = new GameObject();
                UpgradeSpellLogic logic = logicObject.AddComponent<UpgradeSpellLogic>();
                logic.m_Quest = this;

                return true;
            }

            return false;
        }

        void TryGiveScrolls(PlayerInfo playerInfo)
        {
            int spellId = 78;
            int spellLevel = 2;
            HeroType character = HeroType.Destruction;

            // Scroll data comes from the hero's public info when the player owns that character,
            // and otherwise from the player's per-hero scroll info.
            CharacterInfo charInfo = playerInfo.GetCharacter(character);
            Scroll scr = null;
            ScrollsInfo info = null;
            if (charInfo != null)
            {
                info = charInfo.GetPublicInfo().GetScrollsInfo();
            }
            else
            {
                info = playerInfo.GetScrollInfo(character);
            }
            if(info != null)
                scr = info.GetScroll(spellId.ToString());

            // Nothing is given if the scroll is missing or already at level 2 or higher.
            if ((scr != null) && (scr.GetLevel() < spellLevel))
            {
                TalentBase talent = TalentsManager.GetTalentByShortId(spellId);
                if (talent != null)
                {
                    CommonParameters.UpgradeScrollInfo upgrade = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(talent.m_Rarity, scr.GetLevel());
                    if(upgrade != null)
                    {
                        // Only the shortfall is granted. If the next level needs 10 scrolls and 4
                        // are held, left is 6 and 6 are given; with 12 held, left is -2 and
                        // nothing is given.
                        int left = upgrade.GetScrolls() - scr.GetCount();
                        if(left > 0)
                            scr.GiveScrolls(left);
                    }
                }
            }
        }
    }
}
