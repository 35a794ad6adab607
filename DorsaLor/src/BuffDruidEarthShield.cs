/*
 * Damage-reduction buff that shows a pooled nature-shield effect. Attaching fetches the shield,
 * makes it follow the target and stretches the particle lifetime to the buff's full duration.
 * Detaching hands the shield back to the pool.
 */
using UnityEngine;

public class BuffDruidEarthShield : BuffDecDamage
{
    PrefabBufferAdvanced.PrefabInfoShields m_GameObj;

    public BuffDruidEarthShield(float duration, float damageDecrease) : base(duration, damageDecrease)
    {
    }
    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        m_GameObj =
            PrefabBufferAdvanced.GetInstantiatedShield(PrefabSpellsCommon.Druid_NatureShield, m_Parent.GetSkinForSpells(), this);
        
        m_GameObj.m_Follower.SetParent(m_Target.m_Transform);
        
        m_GameObj.m_Particles.ChangeLifeTime(GetFullDuration());
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();
        // The null check followed by the reset means a second detach returns nothing to the pool.
        if (m_GameObj != null)
        {
            PrefabsBuffer.LetPrefabGo(m_GameObj.m_GameObject, null, false);
            m_GameObj = null;
        }
    }
}
