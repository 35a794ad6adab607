/*
 * Shows a player's leaderboard position in a circle and colours it. Each Setup*Top method builds a
 * lower-cased key from a stat path plus the attached toggle's index, arena name, hero type or
 * damage type. It reads that key from PersonalStat's position dictionary into Number, using 0 when
 * the key is absent, and SetupColors then scans every key of the same category for the lowest
 * position. The circle turns green when Number equals that lowest position and blue otherwise.
 * SetupTop instead shows the lowest position itself and is always green.
 */
using System;
using UnityEngine.UI;
using static CommonParameters;
using DorsaLor.Network.Statistics;

namespace FENNOVO {
    public class StatisticNumberCircleInfo : NumberCircleAbstractInfo {
        public Image m_Image;

        /// <summary>
        /// Fetched on first setup and cached; SetupArenaTop fetches an ArenaStatToggle,
        /// SetupHeroTop a CharToggle, and the other setups a ComplexToggle.
        /// </summary>
        private ComplexToggle m_Toggle;

        protected override void Awake() {
            base.Awake();
        }

        protected override void UpdateInfo() {
        }

        public void SetupDamadgeTop(string path, PersonalStat personalStat) {
            if (m_Toggle == null) {
                m_Toggle = GetComponent<ComplexToggle>();
            }
            string key;
            // Idx 1 to 3 select a damage-type suffix and any other index uses the bare path; for
            // example, path "dmg" with Idx 2 looks up "dmg_damagebuildings".
            switch (m_Toggle.Idx) {
                case 1:
                key = string.Concat(path, "_", StatisticsInfo.StatisticDamageType.DamagePlayers).ToLower();
                    break;
                case 2:
                key = string.Concat(path, "_", StatisticsInfo.StatisticDamageType.DamageBuildings).ToLower();
                    break;
                case 3:
                key =  string.Concat(path, "_", StatisticsInfo.StatisticDamageType.DamageMobs).ToLower();
                    break;
                default:
                    key = path.ToLower();
                    break;
            }
            Number = personalStat.GetMyPosInTops().ContainsKey(key) ? personalStat.GetMyPosInTops()[key] : 0;
            SetupColors(path, personalStat, StatisticsInfo.StatisticType.DamageType);
        }

        public void SetupPositionTop(string path, PersonalStat personalStat) {
            if (m_Toggle == null) {
                m_Toggle = GetComponent<ComplexToggle>();
            }
            // Idx counts from zero while position keys count from 1, so Idx 0 reads "path_1", in
            // line with the 1 to 3 range scanned by FindTopForPosition.
            string key = string.Concat(path, "_", m_Toggle.Idx + 1).ToLower();
            Number = personalStat.GetMyPosInTops().ContainsKey(key) ? personalStat.GetMyPosInTops()[key] : 0;
            SetupColors(path, personalStat, StatisticsInfo.StatisticType.Position);
        }

        public void SetupArenaTop(string path, PersonalStat personalStat) {
            if (m_Toggle == null) {
                m_Toggle = GetComponent<ArenaStatToggle>();
            }
            var toggle = m_Toggle as ArenaStatToggle;
            string key = string.Concat(path, "_", toggle.GetArenaName()).ToLower();
            Number = personalStat.GetMyPosInTops().ContainsKey(key) ? personalStat.GetMyPosInTops()[key] : 0;
            SetupColors(path, personalStat, StatisticsInfo.StatisticType.Arenas);
        }

        public void SetupHeroTop(string path, PersonalStat personalStat) {
            if (m_Toggle == null) {
                m_Toggle = GetComponent<CharToggle>();
            }
            string s;
            // Without a CharToggle, the bare path is used as the key.
            if (m_Toggle != null) {
                var toggle = m_Toggle as CharToggle;
                s = string.Concat(path, "_", StringBuffer.GetStringFromEnum(toggle.m_HType)).ToLower();
            } else {
                s = path;
            }
            Number = personalStat.GetMyPosInTops().ContainsKey(s) ? personalStat.GetMyPosInTops()[s] : 0;
            SetupColors(path, personalStat, StatisticsInfo.StatisticType.Heroes);
        }

        public void SetupTop(StatisticsTypeInfo info, PersonalStat personalStat) {
            // int.MaxValue means no position found yet; the total entry under the bare path counts
            // only when info.IsTotal().
            int top = int.MaxValue;
            if (info.IsTotal() && personalStat.GetMyPosInTops().ContainsKey(info.GetPath())) {
                top = personalStat.GetMyPosInTops()[info.GetPath()];
            }
            switch (info.GetStatType()) {
                case StatisticsInfo.StatisticType.Heroes:
                    FindTopForHeroes(info.GetPath(), personalStat, ref top);
                    break;
                case StatisticsInfo.StatisticType.Arenas:
                    FindTopForArenas(info.GetPath(), personalStat, ref top);
                    break;
                case StatisticsInfo.StatisticType.DamageType:
                    FindTopForDamage(info.GetPath(), personalStat, ref top);
                    break;
                case StatisticsInfo.StatisticType.Position:
                    FindTopForPosition(info.GetPath(), personalStat, ref top);
                    break;
            }         
            // For example, keys path_1 = 7 and path_3 = 4 leave top at 4; if no key exists, top
            // stays int.MaxValue and the circle shows 0.
            Number = top == int.MaxValue ? 0 : top;
            m_Image.color = GUIColors.STATISTIC_GREEN;
        }

        /// <summary>
        /// Lowers top to the smallest position among the keys path_&lt;hero&gt; for the heroes
        /// GUIManager lists. Keys absent from the dictionary are skipped, and top is left unchanged
        /// if no value is smaller.
        /// </summary>
        private void FindTopForHeroes(string path, PersonalStat personalStat, ref int top) {
            string tempPath;
            var heroesList = GUIManager.m_Instance.GetSortedHeroesToShow();
            foreach (var item in heroesList) {
                tempPath = (path + "_" + StringBuffer.GetStringFromEnum(item)).ToLower();
                if (personalStat.GetMyPosInTops().ContainsKey(tempPath)
                    && top > personalStat.GetMyPosInTops()[tempPath]) {
                    top = personalStat.GetMyPosInTops()[tempPath];
                }
            }
        }

        /// <summary>
        /// Runs the same minimum search over path_&lt;arena name&gt; for each arena in ArenasInfo.
        /// </summary>
        private void FindTopForArenas(string path, PersonalStat personalStat, ref int top) {
            string tempPath;
            var arenasList = ArenasInfo.GetArenaList();
            foreach (var item in arenasList) {
                tempPath = (path + "_" + item.m_Name).ToLower();
                if (personalStat.GetMyPosInTops().ContainsKey(tempPath)
                    && top > personalStat.GetMyPosInTops()[tempPath]) {
                    top = personalStat.GetMyPosInTops()[tempPath];
                }
            }
        }

        private void FindTopForDamage(string path, PersonalStat personalStat, ref int top) {
            string tempPath;
            // Each enum value is concatenated by its name, and then the whole key is lower-cased.
            foreach (var item in Enum.GetValues(typeof(StatisticsInfo.StatisticDamageType))) {
                tempPath = (path + "_" + item).ToLower();
                if (personalStat.GetMyPosInTops().ContainsKey(tempPath) 
                    && top > personalStat.GetMyPosInTops()[tempPath]) {
                    top = personalStat.GetMyPosInTops()[tempPath];
                }
            }
        }

        private void FindTopForPosition(string path, PersonalStat personalStat, ref int top) {
            string tempPath;
            // Position keys run from path_1 to path_3.
            for (int i = 1; i < 4; i++) {
                tempPath = string.Concat(path, "_", i).ToLower();
                if (personalStat.GetMyPosInTops().ContainsKey(tempPath) 
                    && top > personalStat.GetMyPosInTops()[tempPath]) {
                    top = personalStat.GetMyPosInTops()[tempPath];
                }
            }
        }

        /// <summary>
        /// Recomputes the category minimum from scratch and ignores any total entry. For example,
        /// with path_1 = 7 and path_2 = 3, the toggle showing 3 turns green and the one showing 7
        /// turns blue. If the category has no keys at all, top stays int.MaxValue and the circle is
        /// blue.
        /// </summary>
        private void SetupColors(string path, PersonalStat personalStat, StatisticsInfo.StatisticType info) {
            int top = int.MaxValue;
            switch (info) {
                case StatisticsInfo.StatisticType.Heroes:
                    FindTopForHeroes(path, personalStat, ref top);
                    break;
                case StatisticsInfo.StatisticType.Arenas:
                    FindTopForArenas(path, personalStat, ref top);
                    break;
                case StatisticsInfo.StatisticType.DamageType:
                    FindTopForDamage(path, personalStat, ref top);
                    break;
                case StatisticsInfo.StatisticType.Position:
                    FindTopForPosition(path, personalStat, ref top);
                    break;
            }
            m_Image.color = top == Number ? GUIColors.STATISTIC_GREEN : GUIColors.STATISTIC_BLUE;
        }
    }
}
