/*
 * Druid projectile that roots enemies it hits, using one DebuffRoots built in the constructor from
 * "duration". ApplyParentChange only sets the price source and points the debuff back to this
 * spell. Trigger balls from this spell send position instead of direction. The leaf price is
 * checked before the base checks and charged after a server-confirmed cast.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidVine : SpellBallBase, ISpellWithPrice
{
	private DebuffRoots m_Root;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidVine(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		// Unlike the other druid spells, the debuff is made once here and never rebuilt.
		m_Root = new DebuffRoots(ElementBase.GetValueForKey("duration", json, baseJson).AsFloat);
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
	}

	protected override SpellTriggerBall CreateTriggerBall(PrefabBufferAdvanced.PrefabInfoBallObject obj)
	{
		SpellTriggerBall spellTriggerBall = base.CreateTriggerBall(obj);
		// Set on each ball created for this spell.
		spellTriggerBall.m_SendPositionInsteadOfDirection = true;
		return spellTriggerBall;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.Druid_Vine_Projectile, PrefabSpellsCommon.Druid_Vine_Projectile);
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// Every enemy hit receives the same m_Root instance.
		target.AddBuff(m_Root);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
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

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		m_PriceSpell.TakePrice(m_Price);
		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// [duration] is replaced before the base runs, so the base sees the text already filled
		// in.
		loc = loc.Replace("[duration]", m_Root.GetFullDuration().ToString());
		return base.InsertParamsInLocalization(loc, player);
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_PriceSpell = m_Parent.GetSpellByType(SpellType.DruidAttack) as ISpellForPrice;
		if (m_PriceSpell == null)
		{
			Debug.LogError("No m_PriceSpell for " + GetType());
		}
		// Only the back-reference is refreshed on a parent change.
		m_Root.m_ParentSpell = this;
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
