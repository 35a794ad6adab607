namespace DorsaLor.Network.Redis
{
    /// <summary>
    /// The leaderboards the game server reads from Redis.
    /// </summary>
    public class RedisApi
    {
        /// <summary>
        /// Sent by number, in the order of the server's PVP and PVE keys.
        /// </summary>
        public enum RatingType
        {
            Pvp,
            Pve
        }
    }
}
