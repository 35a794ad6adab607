/*
 * Holds talent rows per hero, keyed by the string that StringBuffer gives for the hero type, and
 * set up in the constructor for hero types shown in the GUI.
 */
namespace FENNOVO
{
    using System;
    using System.Collections.Generic;
    using DorsaLor.Info;

    public class TalentGrid
    {

        private Dictionary<string, List<List<TalentBase>>> m_Grids;

        public TalentGrid()
        {
            m_Grids = new Dictionary<string, List<List<TalentBase>>>();
            // Casts indices 0 through 14 to HeroType. Types that PlayerInfo reports as hidden in
            // the GUI are skipped.
            int heroCount = 15;
            for (int index = 0; index < heroCount; index++)
            {
                HeroType ht = (HeroType)index;
                if (!PlayerInfo.isCharacterShowInGUI(ht))
                {
                    continue;
                }
                InitHeroTalents(ht);
            }
        }

        private void InitHeroTalents(HeroType ht)
        {
        }

        public List<List<TalentBase>> GetHeroRows(HeroType ht)
        {
            // Returns null when the enum yields an empty string or when no rows exist for that
            // key.
            string heroStr = StringBuffer.GetStringFromEnum(ht);
            if (!String.IsNullOrEmpty(heroStr) && m_Grids.ContainsKey(heroStr))
            {
                return m_Grids[heroStr];
            }
            return null;
        }

        public TalentBase GetFirstEnoughOrNotResourcesTalent(HeroType ht, bool giveEnough, bool ignoreGive = false)
        {
            return null;
        }

        private bool Enough(TalentBase talent, HeroType ht, int bldLvl)
        {
            return false;
        }
    }
}
