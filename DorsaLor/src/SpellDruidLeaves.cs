/*
 * Druid area that puts a cast-speed slowdown on enemies and a BuffDecDamage on friends while they
 * stand in a leaf sphere area placed at the second point. Area duration and tick period come from
 * "duration" and "period", while both buffs last "time" seconds. ApplyParentChange sets the price
 * source and builds the two buff instances that every target shares, so it must run before any
 * target is hit or any cast is checked. On a server-confirmed cast the area is created first and
 * the leaf price is charged afterwards.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidLeaves : SpellArea, IDurationSpell, ISpellWithPrice
{
	private float m_Duration;

	private float m_Period;

	private float m_SlowdownValue;

	private float m_DecDamageValue;

	/// <summary>
	/// Lifetime of each buff, read from "time"; separate from the area's m_Duration.
	/// </summary>
	private float m_BuffDuration;

	private DebuffSlowdownCastSpeed m_Slowdown;

	private BuffDecDamage m_DecDamage;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidLeaves(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		m_BuffDuration = ElementBase.GetValueForKey("time", json, baseJson).AsFloat;
		m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
		// "effectvalue2" feeds the slowdown and "effectvalue" the damage decrease;
		// InsertParamsInLocalization uses the same mapping.
		m_SlowdownValue = ElementBase.GetValueForKey("effectvalue2", json, baseJson).AsFloat;
		m_DecDamageValue = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
	}

	public override SpellClass CheckSpellClass()
	{
		// Flags combined because the spell affects both sides.
		return SpellClass.Buff | SpellClass.Debuff;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// The same m_Slowdown instance is handed to every enemy; it is null until
		// ApplyParentChange has run.
		target.AddBuff(m_Slowdown);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// Friends get the shared m_DecDamage instance before the base effect runs.
		target.AddBuff(m_DecDamage);
		return base.ApplyEffectOnTargetFriend(target, flag, damageFromServer);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// Here the area is built before the price is taken, unlike the glade, which charges first.
		CreateLeaves(creationTime, secondPoint);
		m_PriceSpell.TakePrice(m_Price);
		return true;
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedSphereColliderArea(type, m_Parent.GetSkinForSpells(), this);
	}

	private void CreateLeaves(ushort creationTime, Vector3 touchPoint)
	{
		Vector3 normal = -GetPhysicsManager().GetGravityForPosition(touchPoint);
		GameManager gameManager = GetGameManager();
		PrefabBufferAdvanced.PrefabInfoAreaSphereCollider prefabInfoAreaSphereCollider = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.Druid_FlyingLeaves, PrefabSpellsCommon.Druid_FlyingLeaves) as PrefabBufferAdvanced.PrefabInfoAreaSphereCollider;
		Transform transform = prefabInfoAreaSphereCollider.m_Transform;
		transform.SetParent(gameManager.m_Spells);
		transform.localPosition = touchPoint;
		transform.up = normal;
		// Only the deciding instance resizes the collider to m_Radius.
		if (gameManager.IsResponsibleForDecisions())
		{
			prefabInfoAreaSphereCollider.m_Collider.radius = m_Radius;
		}
		// The ring is drawn on every instance, with no friend check.
		MakeEnemyRing(m_Duration, m_Radius, gameManager.m_Spells, touchPoint);
		gameManager.PrepareTriggerAreaFullMethod(creationTime, prefabInfoAreaSphereCollider, this, m_Duration, m_Period, false, true);
	}

	public void AddDuration(float duration)
	{
		// Extends the area only; the buffs keep m_BuffDuration.
		m_Duration += duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	protected override PrefabSpellsCommon GetRingPrefabName()
	{
		// Reuses the glade's ring prefab.
		return PrefabSpellsCommon.Druid_GladeOfFlowers_Ring;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_Duration.ToString());
		// Both effect values pass through RoundFloatPercentage before insertion.
		loc = loc.Replace("[effectvalue]", ElementBase.RoundFloatPercentage(m_DecDamageValue).ToString());
		loc = loc.Replace("[effectvalue2]", ElementBase.RoundFloatPercentage(m_SlowdownValue).ToString());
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
		// Buffs are rebuilt on every parent change and linked back to this spell.
		m_Slowdown = new DebuffSlowdownCastSpeed(m_BuffDuration, m_SlowdownValue);
		m_Slowdown.m_ParentSpell = this;
		m_DecDamage = new BuffDecDamage(m_BuffDuration, m_DecDamageValue);
		m_DecDamage.m_ParentSpell = this;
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
