/*
 * Records the last guild rank the player viewed, sent under lr as the Rank enum member's name.
 */
using DorsaLor.Quests;
using static CommonParameters.GuildsInfo;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpdateLastViewedGuildRankRequest : PlanetBaseRequest
    {
        public UpdateLastViewedGuildRankRequest(GuildRankInfo.Rank rank, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["lr"] = rank.ToString();
        }
    }
}
