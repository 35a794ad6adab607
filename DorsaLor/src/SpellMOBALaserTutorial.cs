/*
 * Makes the tower laser deal a fixed server damage value of 2 to human players, and leaves other
 * targets on the normal laser path.
 */
using UnityEngine;
using System;
using DorsaLor;

using Type = System.Int32;
using Types = System.Byte;

public class SpellMOBALaserTutorial : SpellMOBALaser
{
    public SpellMOBALaserTutorial(int baseDmg, int tickDmg, float period, int maxDmg) :
        base (baseDmg, tickDmg, period, maxDmg)
    {
    }

    override protected int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, UInt16 damageFromServer = 0)
    {
        // Bots are excluded by the second check. For a non-bot GamePlayer, the value 2 replaces
        // whatever damageFromServer was passed in.
        if (target is GamePlayer && !(target is GameAIBaseBot))
            return base.ApplyEffectOnTargetEnemy(target, flag, 2);
        
        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }
}
