/*
 * A stun debuff that also spawns the electric spear stun effect on its target, using the caster's
 * spell skin.
 */
using UnityEngine;

public class DebuffElectricStun : DebuffStun
{
    public DebuffElectricStun(float duration) : base(duration)
    {
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricSpearStun, m_Target.m_Transform, m_Parent.GetSkinForSpells());
    }
}
