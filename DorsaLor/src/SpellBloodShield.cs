/*
 * Blood Shield: a mass buff for allies that pays with the caster's blood life-steal charges. The
 * charge check runs before the base area checks, and the price is deducted only after the base
 * server creation succeeds. The charge source is looked up when the parent changes, so that lookup
 * must run before any cast is checked.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellBloodShield : SpellMassBuff, ISpellWithPrice
{
    float m_DamagePercentage;
    int m_Price;
    ISpellForPrice m_PriceSpell;

    public SpellBloodShield(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        // A fraction passed to the shield buff, for example 0.3 for 30%, as the localization
        // rounding shows.
        m_DamagePercentage = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
        m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
    }

    protected override BuffBase MakeFriendBuff()
    {
        return new BuffBloodShield(m_Duration, m_DamagePercentage);
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // With a price of 3 and 2 charges left, the cast fails here before any target search in
        // the base class.
        if(m_PriceSpell.GetChargesCount() < m_Price)
        {
            vectorsWereChanged = false;
            return BaseObject.ErrorType.NotEnoughCharges;
        }

        return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        // Deducted only on success, so a failed creation leaves the charges as they were.
        m_PriceSpell.TakePrice(m_Price);

        return true;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_Duration.ToString());
        // Shown as a whole percent: 0.3 times 100 rounds to 30.
        loc = loc.Replace("[effectvalue]", Mathf.RoundToInt(m_DamagePercentage * 100).ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // All blood spells here draw on this same BloodLifeSteal charge pool.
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
