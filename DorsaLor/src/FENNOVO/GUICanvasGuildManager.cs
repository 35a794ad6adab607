namespace FENNOVO
{
    /// <summary>
    /// The guild manager window. Its pages (my guild, search, create) read the shared level and
    /// experience texts from here.
    /// </summary>
    public class GUICanvasGuildManager : GUICanvasWindow
    {
        public static string m_GuildLevel
        {
            get { return LocalizationManager.GetLocalization("win_lvl"); }
        }

        public static string m_Exp
        {
            get { return LocalizationManager.GetLocalization("win_exp"); }
        }

        public static string m_LvlMax
        {
            get { return LocalizationManager.GetLocalization("win_lvl_mx"); }
        }

        protected override void Awake()
        {
            m_WType = WindowType.GuildManager;
            base.Awake();
        }
    }
}
