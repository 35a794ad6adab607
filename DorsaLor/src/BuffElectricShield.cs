/*
 * A passive buff that builds up to a fixed number of electric charges around its parent, adding
 * one per period, and spends them on enemies. UpdateBuff runs the charge timer and, where this
 * game manager makes decisions, a periodic search for a nearby target. ChangeDamageValue sends a
 * charge back at the mob behind a direct hit. AddShieldCharge and AttackTarget keep
 * m_CurrentChargesCount in step with the states of the ElectricShieldCharge components, and the
 * icon shows only while the count is above zero. AttachBuffPhysics must run before either of those
 * methods, since both index m_Charges.
 */
using SimpleJSONExt;
using UnityEngine;

public class BuffElectricShield : BuffBase
{
    private short m_MaxChargesCount;
    private short m_CurrentChargesCount;
    /// <summary>
    /// Seconds between added charges; the constructor always overwrites this default with its
    /// period argument.
    /// </summary>
    private float m_ChargesAddPeriod = 3.0f;
    private float m_LastAddTime;
    private ElectricShieldCharge[] m_Charges;
    private int m_DecreaseDamagePercentage;
    private float m_AttackRadius;
    private float m_AttackPeriod;
    private float m_NextAttackTime;

    public BuffElectricShield(int damage, float powerScale, short chargerCount, float period)
    {
        m_Damage = damage;
        m_PowerScale = powerScale;
        m_MaxChargesCount = chargerCount;
        c_CooldownSpell = 0;
        m_ChargesAddPeriod = period;
        m_Passive = true;
        m_ShowIcon = false;
    }

    public void AddShieldCharge()
    {
        // At the maximum nothing changes, so an extra call neither raises the count nor
        // reactivates a charge.
        if (m_CurrentChargesCount == m_MaxChargesCount)
            return;

        ++m_CurrentChargesCount;
        // The icon appears when the count goes from zero to one, and AttackTarget hides it again
        // when the count drops back to zero.
        if (m_CurrentChargesCount == 1)
            m_ShowIcon = true;

        // Inactive charges are preferred; only when none is idle is a charge in another state,
        // such as one still attacking, pulled back into rotation.
        for (int i = 0; i < m_Charges.Length; ++i)
        {
            if (m_Charges[i].m_State == ElectricShieldCharge.ElectricChargeState.Inactive)
            {
                m_Charges[i].SetChargeRotating();
                return;
            }
        }
        for (int i = 0; i < m_Charges.Length; ++i)
        {
            if (m_Charges[i].m_State != ElectricShieldCharge.ElectricChargeState.Rotating)
            {
                m_Charges[i].SetChargeRotating();
                return;
            }
        }
    }
    private float m_SearchDelay;

    public override void UpdateBuff(float deltaTime)
    {
        if (m_Parent.IsDead())
            return;

        // While the shield is full the timer stays at zero, so after a charge is spent the next
        // one takes a whole period to appear.
        if (m_MaxChargesCount > m_CurrentChargesCount)
        {
            // The period is subtracted rather than the timer being reset, so overshoot carries
            // over: with a 3 s period, 3.1 s accumulated adds a charge and leaves 0.1 s. At most
            // one charge is added per update.
            m_LastAddTime += deltaTime;
            if (m_LastAddTime >= m_ChargesAddPeriod)
            {
                m_LastAddTime -= m_ChargesAddPeriod;
                AddShieldCharge();
            }
        }
        else
            m_LastAddTime = 0;

        var gm = GetGameManager();
        // Automatic attacks run only where this game manager makes decisions, and the chosen
        // target is announced through SpellEventToTarget before a charge is sent at it.
        if (gm.IsResponsibleForDecisions() && m_AttackRadius > 1)
        {
            if (m_NextAttackTime > 0f)
                m_NextAttackTime -= deltaTime;
            else
            {
                // With no charges, or with no enemy found, the search waits one second before
                // trying again.
                if (m_CurrentChargesCount <= 0)
                    m_SearchDelay = 1f;
                else if (m_SearchDelay > 0)
                    m_SearchDelay -= deltaTime;
                else
                {
                    var mob = SpellCastArea.GetClosestEnemyMobInRadius(m_Parent, m_Parent.m_Transform.position, m_AttackRadius);
                    if (mob == null)
                        m_SearchDelay = 1f;
                    else
                    {
                        m_NextAttackTime = m_AttackPeriod;
                        m_Parent.SpellEventToTarget(this, mob.m_InstanceId);
                        AttackTarget(mob);
                    }
                }
            }
        }
    }

    public void AttackTarget(GameMobBase mob)
    {
        // A rotating charge is spent first and lowers the count. If none is rotating, an already
        // attacking charge is redirected, and as a last resort charge 0 is; neither of these
        // changes the count.
        for (int i = 0; i < m_Charges.Length; ++i)
        {
            if (m_Charges[i].m_State == ElectricShieldCharge.ElectricChargeState.Rotating)
            {
                m_Charges[i].FollowTheTarger(mob);
                m_CurrentChargesCount--;
                if (m_CurrentChargesCount == 0)
                    m_ShowIcon = false;
                return;
            }
        }

        for (int i = 0; i < m_Charges.Length; ++i)
        {
            if (m_Charges[i].m_State == ElectricShieldCharge.ElectricChargeState.Attacking)
            {
                m_Charges[i].ChangePosition();
                m_Charges[i].FollowTheTarger(mob);
                return;
            }
        }

        m_Charges[0].ChangePosition();
        m_Charges[0].FollowTheTarger(mob);
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        if (m_DecreaseDamagePercentage != 0 && m_CurrentChargesCount != 0)
            damageValue = (int)(damageValue * (1.0f - m_DecreaseDamagePercentage * m_CurrentChargesCount * 0.01f) + 0.2f);

        // Only hits from spells that are not buffs provoke a counterattack, aimed at the mob that
        // owns the spell. The method returns 0 in every case.
        if (spell as BuffBase == null)
        {
            if (spell.m_Parent != null && m_CurrentChargesCount > 0)
            {
                GameMobBase target = spell.m_Parent as GameMobBase;
                if (target != null)
                {
                    m_Parent.SpellEventToTarget(this, target.m_InstanceId);
                    AttackTarget(target);
                }
            }
        }

        return 0;
    }

    protected override void AttachBuffPhysics()
    {
        // Makes one charge per maximum slot, parented under the spells container and inactive
        // until AddShieldCharge. Each gets a phase of i / max around the parent, so four charges
        // get 0, 0.25, 0.5 and 0.75.
        m_Charges = new ElectricShieldCharge[m_MaxChargesCount];
        for (int i = 0; i < m_MaxChargesCount; ++i)
        {
            GameObject g = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricShield, m_Parent.GetSkinForSpells());
            g.transform.parent = GetGameManager().m_Spells;
            ElectricShieldCharge charge = g.AddComponent<ElectricShieldCharge>();
            if (charge != null)
            {
                m_Charges[i] = charge;
                g.SetActive(false);
                charge.SetParent(this, (float)i / m_MaxChargesCount);
            }
        }
    }

    protected override void DetachBuffPhysics()
    {
        int chargesCount = m_Charges.Length;
        for (short i = 0; i < chargesCount; ++i)
        {
            // The pooled GameObject is handed back and only the added ElectricShieldCharge
            // component is destroyed, so the next AttachBuffPhysics adds a new component.
            PrefabsBuffer.LetPrefabGo(m_Charges[i].gameObject);
            MonoBehaviour.Destroy(m_Charges[i]);
        }
    }

    /// <summary>
    /// Runs the attack without announcing it again, unlike the paths in UpdateBuff and
    /// ChangeDamageValue.
    /// </summary>
    public override void SpellEventToTarget(GameMobBase mob)
    {
        AttackTarget(mob);
    }
}
