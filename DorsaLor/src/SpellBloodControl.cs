/*
 * Blood Control: stuns one enemy mob and, for as long as the cast lasts, drains its health into
 * the caster every period. The instantiation check finds the target and writes its id into the
 * second point. The first server creation decodes that id, stuns the target and pays the price.
 * UpdateSpell then ticks damage on the deciding side, and a second server creation clears the
 * target. The stun debuff and the charge source are both built in ApplyParentChange.
 */
using UnityEngine;
using SimpleJSONExt;
using ErrorType = BaseObject.ErrorType;

public class SpellBloodControl : SpellArea, ISpellWithPrice
{
    float m_Period;

    /// <summary>
    /// Countdown to the next drain tick; starts at half a period.
    /// </summary>
    float m_TimeToNextDamage;

    DebuffStunWaterSphere m_Stun;
    BuffBase m_ActiveStun;

    GameMobBase m_Target;

    int m_Price;
    ISpellForPrice m_PriceSpell;

    public SpellBloodControl(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;

        // The spell lasts for the execution delay, so the damage is split across
        // c_SpellExecutionDelay / m_Period ticks.
        UpdateFullDamageForPeriodicSpells(c_SpellExecutionDelay, m_Period);

        m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        if(m_PriceSpell.GetChargesCount() < m_Price)
        {
            vectorsWereChanged = false;
            return ErrorType.NotEnoughCharges;
        }

        // On success the second point is replaced by the target, which is why vectorsWereChanged
        // is set only when the result is None.
        var result = GetClosestTarget(ref SecondPoint, 5, m_Radius);

        vectorsWereChanged = result == ErrorType.None;

        return result;
    }

    public override void StopSpell()
    {
        base.StopSpell();

        // The stun is ended early only if it is still running, so a stop after it expires does
        // nothing to it.
        if(m_ActiveStun != null && m_ActiveStun.isActive())
            m_ActiveStun.StopBuff();

        m_Target = null;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {      
        int healValue = damageFromServer;
        // The heal always goes to the caster, whichever target is passed in, and uses the drained
        // amount that arrives as damageFromServer.
        m_Parent.AddHitPoints(this, ref flag, ref healValue, true);

        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        if (GetGameManager().IsResponsibleForDecisions() && m_ExecutionDelayInfo.m_Casting && m_Target != null)
        {
            m_TimeToNextDamage -= deltaTime;

            if(m_TimeToNextDamage <= 0)
            {
                // The period is added rather than assigned, so time that overshoots zero carries
                // into the next tick. With a period of 1 s, ticks fall at 0.5 s, 1.5 s, 2.5 s and
                // so on.
                m_TimeToNextDamage += m_Period;
                // The damage dealt to the target becomes the heal passed to the caster in the next
                // line.
                var damageStolen = (ushort)ApplyEffectOnTarget(m_Target);
                ApplyEffectOnTarget(m_Parent, damageFromServer: damageStolen);                
            }
        }
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        // A call with no current target starts the spell, and a call while a target is held ends
        // it by clearing the target.
        if (m_Target == null)
        {
            var targetId = GetIdFromVector(secondPoint);
            // The second point carries an encoded object id, not a position; if the id is not a
            // mob the spell runs without a target and no stun is applied.
            m_Target = GetGameManager().GetObjectById(targetId) as GameMobBase;

            if (m_Target != null)
                m_ActiveStun = m_Target.AddBuff(m_Stun);
            else
                m_ActiveStun = null;

            m_TimeToNextDamage = m_Period / 2;

            // The price is taken even when no target was resolved.
            m_PriceSpell.TakePrice(m_Price);

            // With a target, the base receives the target's current position instead of the
            // encoded id.
            return base.CreateSpellFromServer(creationTime, firstPoint, m_Target == null ? secondPoint : m_Target.GetLocalPosition());
        }

        m_Target = null;

        return true;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", c_SpellExecutionDelay.ToString());
        return base.InsertParamsInLocalization(loc, player);       
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // Rebuilt on each parent change so the stun lasts exactly the spell's execution delay and
        // reports this spell as its source.
        m_Stun = new DebuffBloodControl(c_SpellExecutionDelay);
        m_Stun.m_ParentSpell = this;

        m_PriceSpell = m_Parent.GetSpellByType(SpellType.BloodLifeSteal) as ISpellForPrice;

        if (m_PriceSpell == null)
            Debug.LogError("No m_PriceSpell for " + this.GetType());
    }

    public int GetPriceValue()
    {
        return m_Price;
    }

    public ISpellForPrice GetSpellTypeForPrice()
    {
        return m_PriceSpell;
    }

    public SpellPriceType GetPriceType()
    {
        return SpellPriceType.BloodCharge;
    }
}
