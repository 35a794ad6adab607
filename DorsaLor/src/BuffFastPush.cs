/*
 * A fast-movement buff, shown with an icon, that plays the owner's animation at speed 2.5 and,
 * when removed, stuns its target if the target is an enemy of the owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffFastPush : BuffFastMovement
{
    private DebuffStun m_Stun;

    public BuffFastPush(float duration, DebuffStun stun) : base(duration)
    {
        m_ShowIcon = true;
        m_Stun = stun;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        // The stun records this push as its source spell.
        m_Stun.m_ParentSpell = this;
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        // The stun is added before the base removal runs.
        if (GetGameManager().IsMyEnemy(m_Parent, m_Target))
            m_Target.AddBuff(m_Stun);
        base.RemoveBuff(buffList);
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        GameMobBase gameMob = m_Parent as GameMobBase;
        if (gameMob != null)
            gameMob.m_MobAnimation.SetSpeedValue(2.5f);
    }
}
