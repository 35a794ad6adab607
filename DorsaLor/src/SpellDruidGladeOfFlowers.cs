/*
 * Druid healing area: reads duration, tick period, per-tick heal and leaf price from JSON, then on
 * a server-confirmed cast charges the price to the parent's DruidAttack spell and places a flower
 * sphere area at the second point. GameManager.PrepareTriggerAreaFullMethod gets the area with the
 * duration and period, and friends inside are healed through ApplyEffectOnTargetFriend.
 * ApplyParentChange must run before IsSpellInstantiationAppropriate or CreateSpellFromServer,
 * because both dereference m_PriceSpell, which only it assigns.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidGladeOfFlowers : SpellArea, IDurationSpell, ISpellWithPrice
{
	private float m_Duration;

	private float m_Period;

	private int m_HealVal;

	/// <summary>
	/// Total heal over the whole duration, used only for UI and localization text; computed once in
	/// the constructor, so AddDuration does not change it.
	/// </summary>
	private int m_FullHealVal;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidGladeOfFlowers(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
		m_HealVal = ElementBase.GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
		// Ticks times per-tick heal, e.g. duration 6, hitpoints 10, period 2 gives 6 * 10 / 2 =
		// 30.
		m_FullHealVal = ElementBase.RoundFloat(m_Duration * (float)m_HealVal / m_Period);
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Heal;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// A nonzero server amount wins, otherwise the local per-tick heal is used; AddHitPoints
		// may adjust num and flag through ref, and the adjusted amount is what gets synced,
		// truncated to ushort.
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
		// The price is charged only after the base accepted the cast; a false return skips both
		// the charge and the glade.
		m_PriceSpell.TakePrice(m_Price);
		CreateGlade(creationTime, secondPoint);
		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_Duration.ToString());
		loc = loc.Replace("[hitpoints]", m_FullHealVal.ToString());
		return loc;
	}

	public override float GetHitpointForUI()
	{
		return m_FullHealVal;
	}

	protected override PrefabSpellsCommon GetRingPrefabName()
	{
		return PrefabSpellsCommon.Druid_GladeOfFlowers_Ring;
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedSphereColliderArea(type, m_Parent.GetSkinForSpells(), this);
	}

	private void CreateGlade(ushort creationTime, Vector3 touchPoint)
	{
		// Up is set opposite to local gravity so the glade lies on the surface whatever the
		// gravity direction at that point.
		Vector3 normal = -GetPhysicsManager().GetGravityForPosition(touchPoint);
		GameManager gameManager = GetGameManager();
		PrefabBufferAdvanced.PrefabInfoAreaSphereCollider prefabInfoAreaSphereCollider = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.Druid_GladeOfFlowers_Flowers, PrefabSpellsCommon.Druid_GladeOfFlowers_Flowers) as PrefabBufferAdvanced.PrefabInfoAreaSphereCollider;
		Transform transform = prefabInfoAreaSphereCollider.m_Transform;
		transform.SetParent(gameManager.m_Spells);
		transform.localPosition = touchPoint;
		transform.up = normal;
		// Only the instance responsible for decisions resizes the collider to m_Radius; other
		// instances leave its radius as it was.
		if (gameManager.IsResponsibleForDecisions())
		{
			prefabInfoAreaSphereCollider.m_Collider.radius = m_Radius;
		}
		// The ring is drawn only when IsMyFriend reports the caster as a friend.
		if (gameManager.IsMyFriend(m_Parent))
		{
			MakeEnemyRing(m_Duration, m_Radius, gameManager.m_Spells, touchPoint);
		}
		gameManager.PrepareTriggerAreaFullMethod(creationTime, prefabInfoAreaSphereCollider, this, m_Duration, m_Period, false, true);
	}

	/// <summary>
	/// Affects glades created later and the [duration] text, but not m_FullHealVal.
	/// </summary>
	public void AddDuration(float duration)
	{
		m_Duration += duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		// Charges are checked before the base checks; the out flag must be assigned before
		// returning early.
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
		// The price comes out of the parent's DruidAttack spell; if that spell is missing or is
		// not an ISpellForPrice, an error is logged and the field stays null.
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
