/*
 * Heals two mobs joined by a link, each tick, until an enemy crosses the line between them.
 * Validation finds the closest mob within 5 units of each touch point, requires two distinct mobs
 * and enough leaf charges, then rewrites the points as instance ids and stores the raycast layer
 * mask. Each tick ApplyLogicOnTargets raycasts from the first target toward the second; an enemy
 * hit stops the link, otherwise both targets receive m_Heal. CreateWall adds a stream between the
 * targets and a circle on each, and StopLink releases the circles.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDruidLifeLink : SpellLink, ISpellWithPrice
{
	private int m_Heal;

	private int m_Layer;

	/// <summary>
	/// Total heal over the link's life, e.g. duration 10, hitpoints 5, period 1 gives 50;
	/// m_Duration and m_Period come from the base.
	/// </summary>
	private int m_FullHealVal;

	private GameObject m_TargetCircle_1;

	private GameObject m_TargetCircle_2;

	private int m_Price;

	private ISpellForPrice m_PriceSpell;

	public SpellDruidLifeLink(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Heal = ElementBase.GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
		m_FullHealVal = ElementBase.RoundFloat(m_Duration * (float)m_Heal / m_Period);
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 firstPoint, ref Vector3 secondPoint, out bool vectorsWereChanged)
	{
		vectorsWereChanged = false;
		// Both searches use a fixed 5-unit radius around their point.
		GameMobBase closestMobInRadius = SpellCastArea.GetClosestMobInRadius(m_Parent, firstPoint, 5f);
		GameMobBase closestMobInRadius2 = SpellCastArea.GetClosestMobInRadius(m_Parent, secondPoint, 5f);
		// Fails if either point has no mob or both points resolve to the same mob.
		if (closestMobInRadius == null || closestMobInRadius2 == null || closestMobInRadius == closestMobInRadius2)
		{
			return BaseObject.ErrorType.NoTargetFound;
		}
		if (m_PriceSpell.GetChargesCount() < m_Price)
		{
			vectorsWereChanged = false;
			return BaseObject.ErrorType.NotEnoughCharges;
		}
		// The points are swapped: firstPoint now carries the mob found near secondPoint and
		// secondPoint the mob near firstPoint.
		firstPoint = GetVectorFromId(closestMobInRadius2.m_InstanceId);
		secondPoint = GetVectorFromId(closestMobInRadius.m_InstanceId);
		// m_Layer is only assigned here, so the raycast in ApplyLogicOnTargets relies on
		// validation having run on this instance.
		m_Layer = CollidersLayerHelper.GetMobsLayerMask(2, m_Parent.mobTag, GetGameManager().IsOneTeamLayerMode());
		return BaseObject.ErrorType.None;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// No local fallback: the heal is exactly damageFromServer, and the original value is
		// synced even if AddHitPoints changed num.
		int num = damageFromServer;
		target.AddHitPoints(this, ref flag, ref num);
		return SyncEffectOnTargetFriend(target, flag, damageFromServer);
	}

	protected override void ApplyLogicOnTargets()
	{
		base.ApplyLogicOnTargets();
		// The ray starts one up vector above the first target and is as long as the gap to the
		// second, so only objects between the two are hit.
		Vector3 direction = m_Target2.GetLocalPosition() - m_Target1.GetLocalPosition();
		RaycastHit[] array = Physics.RaycastAll(m_Target1.m_Transform.position + m_Target1.m_Transform.up, direction, direction.magnitude, m_Layer);
		foreach (RaycastHit raycastHit in array)
		{
			BaseObject baseObject = CollidersLayerHelper.GetBaseObject(raycastHit.collider);
			// The first enemy hit stops the link and skips this tick's heal for both targets.
			if (GetGameManager().IsMyEnemy(m_Parent, baseObject))
			{
				SendStopLinkOnServer();
				return;
			}
		}
		// m_Heal is passed as the damageFromServer argument.
		ApplyEffectOnTarget(m_Target1, 0, (ushort)m_Heal);
		ApplyEffectOnTarget(m_Target2, 0, (ushort)m_Heal);
	}

	protected override void StopLink()
	{
		base.StopLink();
		// Both circles are created together in CreateWall, so checking the first is enough to
		// release both.
		if (m_TargetCircle_1 != null)
		{
			PrefabsBuffer.LetPrefabGo(m_TargetCircle_1);
			m_TargetCircle_1 = null;
			PrefabsBuffer.LetPrefabGo(m_TargetCircle_2);
			m_TargetCircle_2 = null;
		}
	}

	protected override void CreateWall(ushort creationTime, Vector3 point1, Vector3 point2)
	{
		base.CreateWall(creationTime, point1, point2);
		// Runs after the base wall is created, since it needs m_Target1 and m_Target2; the stream
		// is bound to both target transforms.
		m_LinkAnimation = GetAppropriatePrefab(PrefabSpellsCommon.Druid_LifeLinkStream, PrefabSpellsCommon.Druid_LifeLinkStream);
		ConnectionLineAnimation component = m_LinkAnimation.GetComponent<ConnectionLineAnimation>();
		component.Init(m_Target1.m_Transform, m_Target2.m_Transform);
		m_TargetCircle_1 = GetAppropriatePrefab(PrefabSpellsCommon.Druid_LifeLink, PrefabSpellsCommon.Druid_LifeLink);
		// Each circle follows its target's transform.
		LocalTransformFollowerUp component2 = m_TargetCircle_1.GetComponent<LocalTransformFollowerUp>();
		component2.SetParent(m_Target1.m_Transform);
		m_TargetCircle_2 = GetAppropriatePrefab(PrefabSpellsCommon.Druid_LifeLink, PrefabSpellsCommon.Druid_LifeLink);
		component2 = m_TargetCircle_2.GetComponent<LocalTransformFollowerUp>();
		component2.SetParent(m_Target2.m_Transform);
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
		loc = loc.Replace("[duration]", m_Duration.ToString());
		loc = loc.Replace("[hitpoints]", m_FullHealVal.ToString());
		return loc;
	}

	public override float GetHitpointForUI()
	{
		return m_FullHealVal;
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
