/*
 * Adds an optional arena to progress achievements. Subclasses pass the arena name to their
 * statistics lookups, and it switches the description to an arena-specific key and text.
 */
using DorsaLor.Info;

public class AchievementPlayerArenaProgress : AchievementProgressBase
{
    protected string m_ArenaName;

    public AchievementPlayerArenaProgress( SimpleJSONExt.JSONClass json ) : base( json )
    {
        if( json.ContainsKey("arena") )
        {
            m_ArenaName = json["arena"];
        }        
    }

    public override string InsertParametersInLocalization(string loc)
    {
        if(string.IsNullOrEmpty(m_ArenaName))
        {
            return base.InsertParametersInLocalization(loc);
        }
        else
        {
            // The base fills count placeholders first, then [arena] is replaced by the localized
            // arena name in yellow.
            return base.InsertParametersInLocalization(loc).Replace("[arena]", "<color=#ffff00>" + LocalizationManager.GetArenaLocalization(m_ArenaName) + "</color>");
        }        
    }

    public override string GetDescriptionLocalizationKey()
    {
        if(string.IsNullOrEmpty(m_ArenaName))
        {
            return base.GetDescriptionLocalizationKey();
        }
        else
        {
            // An arena-bound ArenaWin entry therefore uses the key ArenaWin_a.
            return base.GetDescriptionLocalizationKey() + "_a";
        }        
    }
}
