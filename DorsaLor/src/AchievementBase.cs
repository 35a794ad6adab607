/*
 * Leaf achievement that asks the player's achievement store to complete it once it counts as
 * complete for the current game player.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementBase : AchievementGroup
{
    public AchievementBase( SimpleJSONExt.JSONClass json ) : base( json )
    {
       
    }

    public override bool IsItGroup()
    {
        return false;
    }

    //реакция на прогресс
    public bool CheckForCompilation( PlayerInfo info )
    {
        // Only the local player's own achievements are reported; other players, or a player
        // without an achievement store, get false.
        if (info.IsPlayerMine() 
            && info.PlayerAchievements != null
            && IsAchievementComplete( info, info.GetCurrentGamePlayer() ) )
        {
            info.PlayerAchievements.AskForAchievementComplete(m_AchId);
            return true;
        }

        return false;
    }

    public override bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer)
    {
        // Hero achievements need a current game player of the matching hero type; common ones pass
        // here and leave the rest to subclasses.
        if( m_Group != Group.Common )
        {
            return gamePlayer != null && gamePlayer.m_HeroType == m_HeroType;
        }

        return true;
    }
}
