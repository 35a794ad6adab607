/*
 * Adapts territory-capture events to the completion check; the territory flag argument is ignored
 * and only the player matters.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaTerritoryProgress : AchievementPlayerArenaProgress
{
    public AchievementArenaTerritoryProgress( SimpleJSONExt.JSONClass json ) : base( json )
    {
    }

    protected void PlayerHasTerritoryProgress(PlayerInfo player, TerritoryFlag flag)
    {
        CheckForCompilation( player );
    }
}
