/*
 * Blood Boil: a mass debuff that hits enemies only and raises the damage they take by the
 * configured fraction. It costs life-steal charges. The charge check runs before the base area
 * checks, and the price is deducted only after the base server creation succeeds.
 */
using UnityEngine;
using SimpleJSONExt;
using ErrorType = BaseObject.ErrorType;

public class SpellBloodBoil : SpellMassBuff, ISpellWithPrice
{
    float m_DamageIncrease;
    int m_Price;
    ISpellForPrice m_PriceSpell;

    public SpellBloodBoil(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        // A fraction, for example 0.2 for a 20% increase, as the localization rounding shows.
        m_DamageIncrease = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
        m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
    }

    public override int GetTargetFlag()
    {
        return SpellCastArea.SpellCastArea_OnlyEnemies;
    }

    protected override BuffBase MakeEnemyBuff()
    {
        return new DebuffBloodBoil(m_Duration, m_DamageIncrease);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        // Charges are taken only on the success path, so a rejected server creation costs nothing.
        m_PriceSpell.TakePrice(m_Price);

        return true;
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // Checked first, so an empty charge pool stops the cast before any target search in the
        // base class.
        if(m_PriceSpell.GetChargesCount() < m_Price)
        {
            vectorsWereChanged = false;

            return ErrorType.NotEnoughCharges;
        }

        return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_Duration.ToString());
        // The fraction is shown as a whole percent: 0.175 becomes Mathf.RoundToInt(17.5), which is
        // 18 because ties round to the even number.
        loc = loc.Replace("[effectvalue]", Mathf.RoundToInt(m_DamageIncrease * 100).ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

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
