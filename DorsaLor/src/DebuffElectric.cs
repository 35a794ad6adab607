/*
 * Declares interfaces through which a buff reacts to arriving wet, frost or sand debuffs, and
 * defines an electric debuff that stacks on enemies and reacts to all three. When the stacks reach
 * the maximum on the deciding side, the debuff ends and deals m_DamageForFullStacks at once with a
 * spark effect. An arriving wet or frost debuff discharges it with damage, while sand simply ends
 * it. ApplyDebuffEffect lets buffs already on the target that implement IInterfereElectric veto
 * it, and the debuff is never applied to friends.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IInterfereWet
{
    BuffInterfereResult BuffInterfere(bool friend, DebuffWet debuff);
}

public interface IInterfereFrost
{
    BuffInterfereResult BuffInterfere(bool friend, DebuffFrost debuff);
}

public interface IInterfereSand
{
    BuffInterfereResult BuffInterfere(bool friend, DebuffSand debuff);
}

public class DebuffElectric : DebuffBase, IInterfereWet, IInterfereFrost, IInterfereSand
{
    private ushort m_DamageForFullStacks;
    private GameObject m_Obj;

    public DebuffElectric(float duration, int damage, int damage2, int stacks)
    {
        m_Damage = damage;
        // Cast to ushort, so a full-stack damage above 65535 wraps.
        m_DamageForFullStacks = (ushort)damage2;
        SetDuration(duration);
        m_MaxStacksCount = (short)stacks;
        m_IcoType = PrefabUnsorted.IcoElectricBall;
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        m_Obj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricEffect, m_Parent.GetSkinForSpells());
        var trans = m_Obj.transform;
        // The effect is parented to the target and centred on it, so it follows the target.
        trans.parent = m_Target.m_Transform;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();
        // m_Obj is cleared after release, so a second detach does nothing.
        if (m_Obj != null)
        {
            PrefabsBuffer.LetPrefabGo(m_Obj);
            m_Obj = null;
        }
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // This flag adds the one-off water spark effect before the base applies the effect.
        if ((flag & (byte)Flags.JustStartAttachAnimation) != 0)
        {
            var anim2 = GetInstantiatedPrefab(PrefabSpellsCommon.ElectricWaterEffect);
            var trans2 = anim2.transform;
            trans2.parent = target.m_Transform;
            trans2.localPosition = Vector3.zero;
            trans2.localRotation = Quaternion.identity;
        }
        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        base.UpdateBuffIfNecessary(spell);

        // Only the deciding side ends a full stack: it stops the debuff and deals
        // m_DamageForFullStacks, passed as the server damage, with the spark effect.
        if (GetGameManager().IsResponsibleForDecisions() && m_StacksCount >= m_MaxStacksCount)
        {
            StopBuff();
            ApplyEffectOnTargetEnemy(m_Target, (byte)(Flags.JustStartAttachAnimation | Flags.JustDamage), m_DamageForFullStacks);
        }
    }

    public void MakeDamageToTarget(BaseObject target)
    {
        var anim2 = GetInstantiatedPrefab(PrefabSpellsCommon.ElectricWaterEffect);
        var trans2 = anim2.transform;
        trans2.parent = target.m_Transform;
        trans2.localPosition = Vector3.zero;
        trans2.localRotation = Quaternion.identity;
        ApplyEffectOnTargetEnemy(target, (byte)Flags.JustDamage);
    }

    public BuffInterfereResult BuffInterfere(bool friend, DebuffWet debuff)
    {
        // An arriving wet or frost debuff discharges this one, dealing damage with the effect,
        // then ends it. It returns DontApply, the kind of result that ApplyDebuffEffect's own loop
        // treats as a veto.
        MakeDamageToTarget(m_Target);
        StopBuff();
        return BuffInterfereResult.DontApply;
    }

    public BuffInterfereResult BuffInterfere(bool friend, DebuffFrost debuff)
    {
        MakeDamageToTarget(m_Target);
        StopBuff();
        return BuffInterfereResult.DontApply;
    }

    public BuffInterfereResult BuffInterfere(bool friend, DebuffSand debuff)
    {
        // Sand ends the debuff without dealing damage.
        StopBuff();
        return BuffInterfereResult.DontApply;
    }

    public override BuffBase ApplyDebuffEffect(BaseObject target)
    {
        List<BuffBase> buffs = target.GetMobBuffs();
        int count = buffs.Count;

        bool friend = GetGameManager().IsMyFriend(m_Parent, target);
        bool apply = true;

        // Asks each existing buff that implements IInterfereElectric. The first answer other than
        // Apply stops the loop, so later buffs are not asked.
        for (int i = 0; i < count; ++i)
        {
            IInterfereElectric interfereElectric = buffs[i] as IInterfereElectric;
            if (interfereElectric != null && interfereElectric.BuffInterfere(friend, this) != BuffInterfereResult.Apply)
            {
                apply = false;
                break;
            }
        }

        // Friends never receive the debuff, even when nothing vetoed it; the interfering buffs
        // have still been asked by then and may already have reacted.
        return friend || !apply ? null : base.ApplyDebuffEffect(target);
    }
}
