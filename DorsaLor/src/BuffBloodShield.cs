/*
 * Records every damage value passing through the buff into m_Damage without changing the value
 * itself. When the buff is removed, the decision side heals the target by that total times the
 * damage percentage. While active, it shows a shield prefab that follows the target and returns
 * the prefab to the pool on detach.
 */
using UnityEngine;

public class BuffBloodShield : BuffBase
{
    private float m_DamagePercentage;
    private PrefabBufferAdvanced.PrefabInfoShields m_Obj;

    public BuffBloodShield(float duration, float damagePerc)
    {
        SetDuration(duration);
        m_DamagePercentage = damagePerc;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // Passes the server-supplied amount to AddHitPoints by reference, then syncs it using the
        // original damageFromServer.
        int val = damageFromServer;
        target.AddHitPoints(this, ref flag, ref val);
        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        m_Damage += damageValue;
        return 0;
    }

    public override void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        if (GetGameManager().IsResponsibleForDecisions())
        {
            // Example: 200 recorded damage at 0.5 heals 100. The product is cast to ushort, so
            // totals above 65535 wrap.
            ApplyEffectOnTargetFriend(m_Target, 0, (ushort)(m_Damage*m_DamagePercentage));         
        }
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        m_Obj = PrefabBufferAdvanced.GetInstantiatedShield(PrefabSpellsCommon.Lamia_BloodShield, m_Parent.GetSkinForSpells(), this);
        m_Obj.m_Follower.SetParent(m_Target.m_Transform);
        m_Obj.m_Particles.ChangeLifeTime(GetFullDuration());
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();

        if (m_Obj != null)
        {
            PrefabsBuffer.LetPrefabGo(m_Obj.m_GameObject);
            m_Obj = null;
        }
    }
}
