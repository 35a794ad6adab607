/*
 * Druid area that roots mobs around firstPoint: the configured damage is moved out of m_Damage
 * into a DebuffDruidRoots, so the base effect deals none directly and the debuff carries it.
 * ApplyParentChange sets the price source and builds the single debuff instance that every hit
 * target shares. On a server-confirmed cast the deciding instance applies the area, every instance
 * attaches the ring to the caster, and then the leaf price is charged.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidRoots : SpellArea, ISpellWithPrice
{
	private float m_DebuffDuration;

	private int m_DebuffDamage;

	private DebuffDruidRoots m_DebuffRoots;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidRoots(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_DebuffDuration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
		// Example: configured damage 20 gives m_DebuffDamage 20 and m_Damage 0, so only the debuff
		// applies damage.
		m_DebuffDamage = m_Damage;
		m_Damage = 0;
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Attack | SpellClass.Debuff;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// The same m_DebuffRoots instance goes to every enemy; it is null until ApplyParentChange
		// has run.
		target.AddBuff(m_DebuffRoots);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		GameManager gameManager = GetGameManager();
		if (gameManager.IsResponsibleForDecisions())
		{
			// Centered on firstPoint rather than secondPoint, and limited to mobs.
			SpellCastArea.CastSpellAreaAtPointOnlyMobs(this, firstPoint, m_Radius);
		}
		// The ring is parented to the caster's transform, so it moves with the caster.
		GetInstantiatedPrefab(PrefabSpellsCommon.Druid_Roots_Ring, m_Parent.m_Transform);
		m_PriceSpell.TakePrice(m_Price);
		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_DebuffDuration.ToString());
		// [damage] shows the debuff's damage, since m_Damage is zero.
		loc = loc.Replace("[damage]", m_DebuffDamage.ToString());
		return loc;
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

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_PriceSpell = m_Parent.GetSpellByType(SpellType.DruidAttack) as ISpellForPrice;
		if (m_PriceSpell == null)
		{
			Debug.LogError("No m_PriceSpell for " + GetType());
		}
		// The debuff is rebuilt on each parent change with the stored duration and damage.
		m_DebuffRoots = new DebuffDruidRoots(m_DebuffDuration, m_DebuffDamage);
		m_DebuffRoots.m_ParentSpell = this;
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

	public override bool CheckForDistanceBeforeSending()
	{
		return false;
	}
}
