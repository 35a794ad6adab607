/*
 * Handler for player-and-amount events; it ignores the amount and only runs a completion check.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementProgressBasePlayerInt : AchievementProgressBase
{
    public AchievementProgressBasePlayerInt( SimpleJSONExt.JSONClass json ) : base( json )
    {
    }

    protected void PlayerIntCallback(PlayerInfo player, int amount)
    {
        CheckForCompilation( player );
    }
}
