/*
 * A mass buff that lowers damage taken, paid for with charges from the caster's druid attack
 * spell. ApplyParentChange looks up that spell. Instantiation is refused while its charges fall
 * short of the price. The price is taken only after the base creates the spell from the server.
 */
using UnityEngine;

public class SpellDruidEarthShield : SpellMassBuff, ISpellWithPrice
{
	private float m_DamageDecrease;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidEarthShield(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_DamageDecrease = GetValueForKey("effectvalue", json, baseJson).AsFloat;
		m_Price = GetValueForKey("price", json, baseJson).AsInt;
	}

	protected override BuffBase MakeFriendBuff()
	{
		return new BuffDruidEarthShield(m_Duration, m_DamageDecrease);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		loc = loc.Replace("[effectvalue]", RoundFloatPercentage(m_DamageDecrease).ToString());
		return loc.Replace("[duration]", m_Duration.ToString());
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		// With a price of 2 and 1 charge, this returns NotEnoughCharges before any base check.
		if (m_PriceSpell.GetChargesCount() < m_Price)
		{
			vectorsWereChanged = false;
			return BaseObject.ErrorType.NotEnoughCharges;
		}
		return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// Charges are taken only after the base creation succeeds, so a failed creation costs
		// nothing.
		m_PriceSpell.TakePrice(m_Price);
		return true;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// The charge source is looked up again whenever the parent changes.
		m_PriceSpell = m_Parent.GetSpellByType(SpellType.DruidAttack) as ISpellForPrice;
		if (m_PriceSpell == null)
		{
			Debug.LogError("No m_PriceSpell for " + GetType());
		}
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
		return SpellPriceType.Leaf;
	}
}
