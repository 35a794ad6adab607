/*
 * Adapts two-argument flag events to the completion check, ignoring the flag and checking only the
 * player.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaFlagProgress : AchievementPlayerArenaProgress
{
    public AchievementArenaFlagProgress( SimpleJSONExt.JSONClass json ) : base( json )
    {
    }

    protected void PlayerHasFlagProgress(PlayerInfo player, ArenaFlag flag)
    {
        CheckForCompilation(player);
    }
}
