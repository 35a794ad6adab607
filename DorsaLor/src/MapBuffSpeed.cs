/*
 * A map pickup that takes its speed buff from the zero player before base setup, then reports each
 * pickup to EventManager.
 */
using UnityEngine;


public class MapBuffSpeed : MapBuff
{
    public MapBuffSpeed()
    {
    }

    public override void PrepareToWork()
    {
        m_Buff = m_MyGameManager.m_ZeroPlayer.GetMapBuffSpeed();
        base.PrepareToWork();
    }

    public override void Act2(GamePlayer player)
    {
        base.Act2(player);
        EventManager.OnArenaBuffSpeedTaken(player.GetPlayerInfo());
    }
}
