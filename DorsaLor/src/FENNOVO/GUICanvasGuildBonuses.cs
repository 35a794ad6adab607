using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Guild info window in two modes chosen by SetData: the bonuses the guild gets at each level,
    /// or the member ranks with the experience each may give a day.
    /// </summary>
    public class GUICanvasGuildBonuses : GUICanvasFloat
    {
        public Text m_Info;
        public CommonButton m_BtnEscape;

        private bool m_ShowForGuild = true;

        protected override void Awake()
        {
            m_WType = WindowType.GuildBonuses;
            base.Awake();

            if (m_BtnEscape != null) m_BtnEscape.onClick.AddListener(OnBtnExit);
        }

        public void SetData(bool showForGuild)
        {
            m_ShowForGuild = showForGuild;
            FillInfo();
        }

        public override void Localize()
        {
            FillInfo();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            FillInfo();
        }

        /// <summary>
        /// Guild mode: one line a level and bonus ("2 Members limit: 5"). Rank mode: one line a
        /// rank with its daily experience cap.
        /// </summary>
        private void FillInfo()
        {
            if (m_Info == null || CommonParameters.GetGuildsInfo() == null) return;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (m_ShowForGuild)
            {
                List<CommonParameters.GuildsInfo.GuildBonusesInfo.GuildLevelBonusInfo> levels = CommonParameters.GetGuildsInfo().GetBonusesInfo().GetBonuses();
                for (int i = 0; i < levels.Count; i++)
                {
                    List<CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo> bonuses = levels[i].GetInfo();
                    for (int j = 0; j < bonuses.Count; j++)
                    {
                        sb.Append(levels[i].GetLevel()).Append(' ')
                          .Append(LocalizationManager.GetGuildBonusLocalization(bonuses[j].GetBonus()))
                          .Append(": ").Append(bonuses[j].GetValue()).Append('\n');
                    }
                }
            }
            else
            {
                List<CommonParameters.GuildsInfo.GuildRankInfo> ranks = CommonParameters.GetGuildsInfo().GetRanks();
                for (int i = 0; i < ranks.Count; i++)
                {
                    sb.Append(LocalizationManager.GetRankLocalization(ranks[i].GetRank()))
                      .Append(": ").Append(ranks[i].GetMaxExpGivePerDay()).Append('\n');
                }
            }
            m_Info.text = sb.ToString();
        }

        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }
    }
}
