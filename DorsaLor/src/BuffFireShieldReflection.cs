/*
 * Shield buff that scales incoming damage down by m_DamageDecrease and can reflect a share of each
 * hit back to the attacker. On a GamePlayer target it also adds flat armor and resistance while it
 * is active, and RemoveBuff takes the same amounts away again. It shows a fire-shield visual that
 * follows the target, with particles and a sound timed to the full duration. An enemy wet debuff
 * shortens it by 2 seconds instead of being applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffFireShieldReflection : BuffDecDamage, IInterfereWet
{
    public int m_AdditionalArmor;
    public int m_AdditionalResistance;

    private float m_ReflectValue;

    private PrefabBufferAdvanced.PrefabInfoShieldsFire m_GameObj;

    public BuffFireShieldReflection(float duration, float damageDecrease)
        : base(duration, damageDecrease)
    {
        SetDuration(duration);
        m_DamageDecrease = damageDecrease;
    }

    public void SetReflectDamage (float value)
    {
        m_ReflectValue = value;
    }
    
    //
    // overrides
    //
    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        GamePlayer player = m_Target as GamePlayer;
        if (player != null)
        {
            if (m_AdditionalArmor != 0)
            {
                player.AddBuffCharacteristic(CharacteristicType.Armor, m_AdditionalArmor);
            }

            if (m_AdditionalResistance != 0)
            {
                player.AddBuffCharacteristic(CharacteristicType.Resistance, m_AdditionalResistance);
            }
        }
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        GamePlayer player = m_Target as GamePlayer;
        if (player != null)
        {
            if (m_AdditionalArmor != 0)
            {
                // Subtracts the same field values that AddBuff added, so these fields must not
                // change while the buff is on or the characteristics drift.
                player.AddBuffCharacteristic(CharacteristicType.Armor, -m_AdditionalArmor);
            }

            if (m_AdditionalResistance != 0)
            {
                player.AddBuffCharacteristic(CharacteristicType.Resistance, -m_AdditionalResistance);
            }
        }
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        if (m_ReflectValue > 0)
        {
            // Damage that is already reflected is not reflected again, so two shields cannot
            // bounce one hit between them.
            if(!ElementBase.IsDamageReflected(flag))
            {
                // The reflected amount is the fraction times the incoming damage before reduction,
                // e.g. 0.25 of 100 sends 25 back to the spell's parent.
                ApplyEffectOnTarget(spell.m_Parent, (int)ElementBase.Flag.REFLECTED, (ushort)(m_ReflectValue * damageValue));
            }
        }

        // Example: 100 damage with a 0.3 decrease gives 100 × 0.7 + 0.2 = 70.2, stored as 70.
        damageValue = (int)(damageValue * (1.0f - m_DamageDecrease) + 0.20f); //!!! The correction to compensate rounding will work if damage is already less than max
        return (byte)ElementBase.Flag.NONE;
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        m_GameObj = PrefabBufferAdvanced.GetInstantiatedShieldFire(PrefabSpellsCommon.FireShield,
            m_Parent.GetSkinForSpells(), this);
        m_GameObj.m_Follower.SetParent(m_Target.m_Transform);
        m_GameObj.m_Particles.ChangeLifeTime(GetFullDuration());
        // The sound is scheduled half a second before the full duration ends.
        m_GameObj.m_Sounds.PlayWithDelay(GetFullDuration() - 0.5f);
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();
        if (m_GameObj != null)
        {
            m_Target.RemoveAttachedObject(m_GameObj.m_GameObject);

            m_GameObj = null;
        }
    }

    public BuffInterfereResult BuffInterfere(bool friend, DebuffWet debuff)
    {
        if (!friend)
        {
            // A hostile wet debuff costs the shield 2 seconds and is not applied; a friendly one
            // is left to the normal path.
            DecreaseDuration(2.0f);
            return BuffInterfereResult.DontApply;
        }
        return BuffInterfereResult.None;
    }
}
