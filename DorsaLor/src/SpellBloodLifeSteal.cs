/*
 * Blood Life Steal: a focused projectile spell that also stores the blood charges the other blood
 * spells pay with. On the deciding side, the server creation damages the target at once and
 * records the damage. The projectile then flies from the target back to the caster. On arrival it
 * either adds a charge or, when charges are full, heals the caster by a share of that damage and
 * sends the heal amount. Other clients mirror this: a non-zero amount means a heal at full
 * charges, and zero means one more charge. A BloodShieldCharges component on the caster shows the
 * count and is kept in step by the property setter.
 */
using UnityEngine;
using SimpleJSONExt;
using ErrorType = BaseObject.ErrorType;

public class SpellBloodLifeSteal : SpellBallBaseFocus, ISpellForPrice, IHideEffects
{
    int m_MaxStacksCount;

    int _ChargesCount;
    /// <summary>
    /// Every write goes through this setter. It clamps to 0..m_MaxStacksCount and refreshes the
    /// display only when the raw value differs, so TakePrice can never push the count below zero.
    /// </summary>
    int m_ChargesCount
    {
        get { return _ChargesCount; }
        set
        {
            if (_ChargesCount != value)
            {
                _ChargesCount = Mathf.Clamp(value, 0, m_MaxStacksCount);
                OnChargesCountChanged();
            }
        }
    }

    /// <summary>
    /// Object the cast must have a clear line to, set from outside through SetTargetForCheck.
    /// </summary>
    BaseObject m_TargetToCheck;

    float m_HealPercentage;

    /// <summary>
    /// True only while CreateSpellFromServer deals the direct hit, which lets that single hit
    /// through ApplyEffectOnTargetEnemy on the deciding side.
    /// </summary>
    bool m_StealingLife;
    /// <summary>
    /// Set only when the last target was a mob, so hits on other objects never add charges or heal.
    /// </summary>
    bool m_RecoverHP;
    /// <summary>
    /// Damage from the most recent direct hit, used as the base for the full-charge heal.
    /// </summary>
    int m_LastDamageValue;

    WaterShieldCharges m_Charges;

    public SpellBloodLifeSteal(int damage, float cooldown, float powerScale, float velocity, float size) : 
        base(damage, cooldown, powerScale, velocity, size)
    {
		m_PassThrough = true;
		m_IcoType = PrefabUnsorted.IcoBloodLifeSteal;
    }

    public SpellBloodLifeSteal(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_PassThrough = true;
        m_HealPercentage = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
        // Assignment runs right to left, so the maximum is set before the setter clamps the
        // starting count to it; the spell starts with full charges.
        m_ChargesCount = m_MaxStacksCount = ElementBase.GetValueForKey("count", json, baseJson).AsInt;
		m_IcoType = PrefabUnsorted.IcoBloodLifeSteal;
    }

    public int GetChargesCount()
    {
        return m_ChargesCount;
    }

    public void TakePrice(int price)
    {
        // Spending more than is held leaves 0, because the setter clamps.
        m_ChargesCount -= price;
    }

    public override void SetTargetForCheck(BaseObject target)
    {
        m_TargetToCheck = target;
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        vectorsWereChanged = false;

        // With no target to check, there is nothing to test and the cast is allowed.
        if (m_TargetToCheck == null)
            return ErrorType.None;


        var physManager = GetPhysicsManager();
        var point1 = physManager.GetPointOnSurface(FirstPoint);
        var point2 = physManager.GetPointOnSurface(SecondPoint);

        var castDirection = point2 - point1;
        var magnitude = castDirection.magnitude;

        RaycastHit hit;

        // The ray starts at the surface point shifted by the game manager's position and stops at
        // the distance between the two points. Any hit on the charge layers blocks the cast unless
        // the hit is the checked target itself, and that target counts only when it is a building.
        if (Physics.Raycast(point1 + GetGameManager().m_Transform.localPosition, castDirection, out hit, magnitude, 
            CollidersLayerHelper.GetChargeCollisionLayerMask(m_Parent.mobTag)))
        {
            var objectType = CollidersLayerHelper.GetObjectType(hit.collider.gameObject);

            if (objectType == CollidersLayerHelper.ObjectType.Building)
            {
                var baseObject = CollidersLayerHelper.GetBaseObject(hit.collider);

                if (baseObject == m_TargetToCheck)
                    return ErrorType.None;
            }

            return ErrorType.NoDirectSign;
        }

        return ErrorType.None;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        var iBall = base.LaunchBall(creationTime, playerPosition, touchPoint);

        // Only the deciding side arms the ball to damage the target while moving and to aim it
        // back at the caster.
        if (iBall != null && GetGameManager().IsResponsibleForDecisions())
        {
            iBall.m_TriggerBall.CanDamageMobInMovement(m_TargetToAttack);
            iBall.m_TriggerBall.m_TargetedFried = m_Parent;
        }

        return iBall;
    }

    public override bool CanAttackWithoutTarget()
    {
        return false;
    }

    protected override BaseObject GetDestinationTarget()
    {
        return m_Parent;
    }

    public override bool ReflectSpell(BaseObject mob, GameObject obj)
    {
        return false;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, BaseObject target)
    {
        m_TargetToAttack = target;

        if(m_TargetToAttack != null)
        {
            if(GetGameManager().IsResponsibleForDecisions())
            {
                // The flag is raised only around this call, so this direct hit is the only enemy
                // damage applied on the deciding side.
                m_StealingLife = true;

                m_LastDamageValue = ApplyEffectOnTarget(m_TargetToAttack);
                m_RecoverHP = target is GameMobBase;
                m_StealingLife = false;
            }

            return base.CreateSpellFromServer(creationTime, firstPoint, m_TargetToAttack);
        }

        return true;
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // On the deciding side, any enemy hit outside the direct hit, such as the ball touching
        // the target again, does nothing.
        if (GetGameManager().IsResponsibleForDecisions() && m_StealingLife == false)
            return 0;

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        if (GetGameManager().IsResponsibleForDecisions())
        {
            if (!m_RecoverHP)
                return 0;

            // At full charges the caster heals instead of gaining a charge; for example, 40 damage
            // at 0.25 gives (int)10.0, a heal of 10.
            if (m_ChargesCount >= m_MaxStacksCount)
            {
                var HP = (int)(m_LastDamageValue * m_HealPercentage);
                m_Parent.AddHitPoints(this, ref flag, ref HP, true);

                // A zero heal is not sent, so receivers can read zero as a charge gain.
                if(HP != 0)
                    SendSpellEffect(target, flag, (ushort)HP);

                return HP;
            }
            else
            {
                m_ChargesCount += 1;
                // Sent without an amount, which the receiving branch below treats as one charge
                // gained.
                SendSpellEffect(target, flag);

                return 0;
            }
        }
        else
        {
            int HP = damageFromServer;

            if (HP != 0)
            {
                m_Parent.AddHitPoints(this, ref flag, ref HP, true);
                m_ChargesCount = m_MaxStacksCount;
            }
            else if(m_ChargesCount < m_MaxStacksCount)
                m_ChargesCount += 1;

            return HP;
        }
    }

    protected override void ChangeLaunchPoint(ref Vector3 point)
    {
        // The projectile starts at the target it drained rather than at the caster.
        if(m_TargetToAttack != null)
            point = m_TargetToAttack.GetLocalPosition();
        else
            base.ChangeLaunchPoint(ref point);
    }

    protected override Vector3 GetDestinationPoint(BaseObject target)
    {
        return m_Parent.GetLocalPosition();
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.Lamia_LifeStealProjectile,
            PrefabSpellsCommon.Lamia_LifeStealProjectile);
    }

    public override JSONClass SerializeSpell()
    {
        var spellInfo = base.SerializeSpell();
        spellInfo["count"].AsInt = m_ChargesCount;
        return spellInfo;
    }

    public override void DeserializeSpell(JSONClass node)
    {
        base.DeserializeSpell(node);
        // Goes through the setter, so a saved count above the current maximum loads as the
        // maximum.
        m_ChargesCount = node["count"].AsInt;
    }

    protected override void ApplyAnimationOnTarget(BaseObject target, byte flag = 0)
    {
        var manager = GetGameManager();

        // No effect is spawned for targets outside the visible area.
        if (!manager.IsPointVisible(target.GetLocalPosition()))
            return;

        var ad = GetAppropriatePrefab(PrefabSpellsCommon.Lamia_LifeSteal, PrefabSpellsCommon.Lamia_LifeSteal);

        var tr = ad.transform;

        tr.parent = GetGameManager().m_Spells;

        // Placed 1.5 units along the target's up axis and turned to face the caster.
        tr.localPosition = target.GetLocalPosition() + target.m_Transform.up * 1.5f;
        tr.localRotation = Quaternion.LookRotation(m_Parent.GetLocalPosition() - tr.localPosition, target.m_Transform.up);
    }

    protected override GameObject GetExplosionPrefab()
    {
        return null;
    }

    protected override GameObject GetHitPrefab()
    {
        return null;
    }

    protected override GameObject GetExplosionDirectedPrefab()
    {
        return null;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // The component is added to the caster each time the parent changes. Until then m_Charges
        // is null, which is why the display update checks for null.
        m_Charges = m_Parent.gameObject.AddComponent<BloodShieldCharges>();
        // The display starts from the maximum count, which matches the full starting charges.
        m_Charges.InitCharges(m_Parent as GameMobBase, m_Parent, m_MaxStacksCount);
    }

    public override void ClearSpellVisualInfo()
    {
        base.ClearSpellVisualInfo();

        if (m_Charges != null)
        {
            m_Charges.DestroyShield();
            m_Charges = null;
        }
    }

    /// <summary>
    /// Left empty, so whatever the base reset does is not run for this spell.
    /// </summary>
    public override void ResetSpell()
    { }

    #region IHideEffects

    public void HideEffects()
    {
        if (m_Charges != null)
            m_Charges.HideCharges();
    }

    public void ShowEffects()
    {
        if (m_Charges != null)
            m_Charges.UnhideCharges();
    }

    #endregion

    void OnChargesCountChanged()
    {
        if (m_Charges != null)
            m_Charges.ChangeChargesCount(m_ChargesCount);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[effectvalue]", Mathf.RoundToInt(m_HealPercentage * 100).ToString());
        loc = loc.Replace("[count]", m_ChargesCount.ToString());

        return base.InsertParamsInLocalization(loc, player);
    }
}
