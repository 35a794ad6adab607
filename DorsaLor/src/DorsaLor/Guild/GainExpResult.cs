/*
 * Carries a guild rank together with base and bonus experience and their history counterparts as
 * one plain value.
 */
namespace DorsaLor.Guild
{
    public struct GainExpResult
    {
        public int Exp;
        public int BExp;
        public int HistoryExp;
        public int HistoryBExp;
        public CommonParameters.GuildsInfo.GuildRankInfo.Rank Rank;

        public GainExpResult(int exp, int bexp, int hexp, int hbexp, CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
        {
            Exp = exp;
            BExp = bexp;
            HistoryExp = hexp;
            HistoryBExp = hbexp;
            Rank = rank;
        }

        /// <summary>
        /// Zeroes every experience count so the result carries only the rank.
        /// </summary>
        public GainExpResult(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
        {
            Exp = 0;
            BExp = 0;
            HistoryExp = 0;
            HistoryBExp = 0;
            Rank = rank;
        }
    }
}
