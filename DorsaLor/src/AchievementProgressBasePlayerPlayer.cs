/*
 * Handler for player-and-victim events; it ignores the victim and only checks the acting player.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementProgressBasePlayerPlayer : AchievementProgressBase
{
    public AchievementProgressBasePlayerPlayer( SimpleJSONExt.JSONClass json ) : base( json )
    {
    }

    protected void PlayerPlayerCallback(PlayerInfo player, GamePlayer victim)
    {
        CheckForCompilation( player );
    }
}
