/*
 * Adds a target count: an entry is complete once it passes the hero check from AchievementBase and
 * the progress from a subclass's GetProgress reaches m_Count.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementProgressBase : AchievementBase
{
    public int m_Count;

    public AchievementProgressBase( SimpleJSONExt.JSONClass json ) : base( json )
    {
        m_Count = json["count"].AsInt;       
    }

    public virtual int GetProgress(PlayerInfo player)
    {
        return 0;
    }

    public override bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer)
    {
        // With count 10, progress 9 is incomplete and 10 completes; the base GetProgress always
        // returns 0.
        return base.IsAchievementComplete(info, gamePlayer) && GetProgress(info) >= m_Count;
    }

    protected void PlayerHasProgress( PlayerInfo player)
    {
        CheckForCompilation( player );
    }

    public override string InsertParametersInLocalization(string loc)
    {
        string val = base.InsertParametersInLocalization(loc);
        // For example, count 5 turns "[count] wins" into "<color=#ffff00>5</color> wins".
        return val.Replace("[count]", "<color=#ffff00>" + m_Count.ToString() + "</color>");
    }

}
