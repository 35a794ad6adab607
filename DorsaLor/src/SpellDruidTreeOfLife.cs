/*
 * Druid spell that puts BuffTreeOfLife on the caster and also opens a ring-shaped heal area at
 * secondPoint. The base handles the buff, which ApplyParentChange rebuilds from m_Duration and the
 * damage decrease. CreateSpellFromServer places the ring, scales it by m_Radius and registers it
 * as a trigger area ticking every m_Period for m_Duration, with friends inside healed by
 * ApplyEffectOnTargetFriend. The leaf price is checked first and charged after the area is set up.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidTreeOfLife : SpellApplyBuffOnParent, ISpellWithPrice
{
	private float m_DamageDecrease;

	private float m_Radius;

	private float m_Period;

	private int m_HealVal;

	private int m_FullHeal;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidTreeOfLife(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_DamageDecrease = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
		m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
		m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
		m_HealVal = ElementBase.GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
		// m_Duration comes from the base; e.g. duration 8, hitpoints 4, period 2 gives 16 total
		// heal.
		m_FullHeal = ElementBase.RoundFloat(m_Duration * (float)m_HealVal / m_Period);
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// A nonzero server amount wins over m_HealVal, and the amount as changed by AddHitPoints
		// is what gets synced.
		int num = ((damageFromServer > 0) ? damageFromServer : m_HealVal);
		target.AddHitPoints(this, ref flag, ref num);
		return SyncEffectOnTargetFriend(target, flag, (ushort)num);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		GameManager gameManager = GetGameManager();
		PrefabBufferAdvanced.PrefabInfoAreaSpell appropriatePrefabInfoArea = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.Druid_TreeOfLife_Ring, PrefabSpellsCommon.Druid_TreeOfLife_Ring);
		Transform transform = appropriatePrefabInfoArea.m_Transform;
		transform.SetParent(gameManager.m_Spells);
		transform.localPosition = secondPoint;
		// Up is set against local gravity so the ring lies on the surface.
		transform.up = -gameManager.m_PhysicsManager.GetGravityForPosition(secondPoint);
		// The size is set through uniform scale, not a collider radius.
		appropriatePrefabInfoArea.m_Transform.localScale = Vector3.one * m_Radius;
		gameManager.PrepareTriggerAreaFullMethod(creationTime, appropriatePrefabInfoArea, this, m_Duration, m_Period, false, true);
		m_PriceSpell.TakePrice(m_Price);
		return true;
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

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// Base placeholders are filled first, then the damage decrease as a percentage and the
		// total heal.
		loc = base.InsertParamsInLocalization(loc, player);
		loc = loc.Replace("[effectvalue]", ElementBase.RoundFloatPercentage(m_DamageDecrease).ToString());
		loc = loc.Replace("[hitpoints]", m_FullHeal.ToString());
		return loc;
	}

	public override float GetHitpointForUI()
	{
		return m_FullHeal;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_PriceSpell = m_Parent.GetSpellByType(SpellType.DruidAttack) as ISpellForPrice;
		if (m_PriceSpell == null)
		{
			Debug.LogError("No m_PriceSpell for " + GetType());
		}
		// m_Buff is replaced on every parent change and linked back to this spell.
		m_Buff = new BuffTreeOfLife(m_Duration, m_DamageDecrease);
		m_Buff.m_ParentSpell = this;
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
