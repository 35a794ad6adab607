namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// Sent to the guild room by a player who has just joined the guild.
    /// </summary>
    public class JoinGuildChatMessage : SystemChatMessage
    {
    }
}
