/*
 * Fast-movement buff that also sets the animation speed value to 2.5 when the carrier is a mob.
 */
using UnityEngine;

public class BuffMob_FastMove : BuffFastMovement
{
    public BuffMob_FastMove(float duration) : base(duration)
    {
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();

        var mob = m_Parent as GameMobBase;
        if (mob != null)
        {
            mob.m_MobAnimation.SetSpeedValue(2.5f);
        }
    }
}
