/*
 * Druid debuff cast from the caster's position: a forward area from firstPoint toward secondPoint
 * with radius m_Radius applies a fresh DebuffPollen, lasting m_Duration, to targets chosen by flag
 * 2. Only the instance responsible for decisions runs the area cast; every instance spawns the
 * pollen effect. The leaf price is checked before the base checks and charged from the parent's
 * DruidAttack spell after a server-confirmed cast.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidPollen : SpellMassBuff, ISpellWithPrice
{
	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidPollen(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
	}

	protected override BuffBase MakeEnemyBuff()
	{
		// A new debuff object is made on each call, so targets do not share one instance.
		return new DebuffPollen(m_Duration);
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Debuff;
	}

	public override int GetTargetFlag()
	{
		// Passed to CastSpellForward as the target selector.
		return 2;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		if (m_PriceSpell.GetChargesCount() < m_Price)
		{
			vectorsWereChanged = false;
			return BaseObject.ErrorType.NotEnoughCharges;
		}
		return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
	}

	protected override void CastSpellPreparations(Vector3 firstPoint, Vector3 secondPoint)
	{
		// The effect spawns at the parent's position with its future spell orientation; the cast
		// to GameMobBase is dereferenced directly.
		GetAppropriatePrefab(PrefabSpellsCommon.Druid_Pollen, PrefabSpellsCommon.Druid_Pollen, m_Parent.GetLocalPosition(), (m_Parent as GameMobBase).GetFutureOrientationForSpell());
		if (GetGameManager().IsResponsibleForDecisions())
		{
			// The forward direction is the vector from firstPoint to secondPoint.
			SpellCastArea.CastSpellForward(this, firstPoint, m_Radius, secondPoint - firstPoint, GetTargetFlag());
		}
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_Duration.ToString());
		return loc;
	}

	/// <summary>
	/// Empty on purpose so no warning circle is drawn for this cast.
	/// </summary>
	protected override void MakeWarningCircle(Vector3 firstPoint, Vector3 secondPoint)
	{
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		m_PriceSpell.TakePrice(m_Price);
		return true;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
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
