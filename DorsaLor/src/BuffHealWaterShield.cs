/*
 * Heal-damage buff that shows its remaining stacks as water-shield charges on a mob. On attach it
 * creates a child object with WaterShieldCharges, set up with the maximum stack count. After each
 * heal and refresh it updates the charge count, and it destroys the shield on detach.
 */
using UnityEngine;

public class BuffHealWaterShield : BuffHealDamage
{
    private WaterShieldCharges m_Charges;

    public BuffHealWaterShield(float duration, int damageDecrease, int healVal, float cooldown, short stackCount) : base(duration, damageDecrease, healVal, cooldown, stackCount)
    {
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag, ushort damageFromServer)
    {
        int healValue = base.ApplyEffectOnTargetFriend(target, flag, damageFromServer);

        if (m_Charges != null)
        {
            m_Charges.ChangeChargesCount(m_StacksCount);
        }

        SpellWaterBall.ApplyHealEffect(target, this);

        return healValue;
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        base.UpdateBuffIfNecessary(spell);

        if (m_Charges != null)
        {
            m_Charges.ChangeChargesCount(m_StacksCount);
        }
    }

    protected override void AttachAnimation()
    {
        // An earlier shield is destroyed first, so attaching again never leaves two shields on the
        // mob.
        if (m_Charges != null)
        {
            m_Charges.DestroyShield();
            m_Charges = null;
        }

        GameMobBase mbBase = m_Target as GameMobBase;
        if (mbBase != null)
        {
            GameObject obj = new GameObject("WaterShield");
            obj.transform.parent = m_Target.m_Transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;

            m_Charges = obj.AddComponent<WaterShieldCharges>();
            // Charges start at the maximum stack count; later counts come from m_StacksCount after
            // heals and refreshes.
            m_Charges.InitCharges(mbBase, m_Parent, (int)m_MaxStacksCount);
        }
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();

        if (m_Charges != null)
        {
            m_Charges.DestroyShield();
            m_Charges = null;
        }
    }
}
