namespace FENNOVO
{
    /// <summary>
    /// The chat (forum) window. Other screens read its message kinds and its guild texts: a chat
    /// line colours itself by ChatMessageType, and the action panel shows m_GuildOnPlanet when a
    /// guild action is tried away from the player's own planet.
    /// </summary>
    public class GUICanvasForum : GUICanvasWindow
    {
        public enum ChatMessageType
        {
            Regular,
            JoinGuild,
            LeaveGuild
        }

        /// <summary>
        /// Guild actions work only on the player's own planet.
        /// </summary>
        public static string m_GuildOnPlanet
        {
            get { return LocalizationManager.GetLocalization("win_cht_op"); }
        }

        /// <summary>
        /// Format with the name of the player who joined ({0}).
        /// </summary>
        public static string m_JoinedGuild
        {
            get { return LocalizationManager.GetLocalization("win_cht_jg"); }
        }

        /// <summary>
        /// Format with the name of the player who left ({0}).
        /// </summary>
        public static string m_LeftGuild
        {
            get { return LocalizationManager.GetLocalization("win_cht_lg"); }
        }

        /// <summary>
        /// Format with the kicking player ({0}) and the kicked one ({1}).
        /// </summary>
        public static string m_Kicked
        {
            get { return LocalizationManager.GetLocalization("win_cht_k"); }
        }

        protected override void Awake()
        {
            m_WType = WindowType.Forum;
            base.Awake();
        }
    }
}
