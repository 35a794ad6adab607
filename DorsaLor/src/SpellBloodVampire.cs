/*
 * Area spell that attaches a vampire ring to the caster and pins up to m_Count enemies caught when
 * the ring is created. Every m_Period until the ring's lifetime ends, it damages each pinned
 * target, and each enemy hit feeds its damage back to the caster. Casting costs m_Price blood
 * charges taken from the caster's life-steal spell. Targets leave through an additional-spell
 * round trip: the deciding side stores the instance id in m_StopId and sends a request, validation
 * encodes that id into the first point, and CreateSpellAdditionalFromServer decodes it and drops
 * the target.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSONExt;

public class SpellBloodVampire : SpellArea, ISpellWithPrice
{
    private float m_Duration;
    private float m_Period;
    private int m_Count;

    private List<BaseObject> m_MobsWithSpear = new List<BaseObject>();
	private ElectricSpearAnimation m_Animation;
    
    private float m_DisappearTime;
    private float m_NextHitTime;
    
    private GameObject m_VampireEffect;
    private ushort m_StopId;

    private int m_Price;
    private ISpellForPrice m_PriceSpell;

    public SpellBloodVampire(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        // The ring's lifetime is the spell's execution delay, and the periodic full-damage figure
        // is derived from it and the period.
        m_Duration = c_SpellExecutionDelay;
        m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;

        UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);

        m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;

        m_Count = ElementBase.GetValueForKey("count", json, baseJson).AsInt;
    }

    #region Init
    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        if (!base.CreateSpell(gesture, false))
            return false;

        // The cast point is the gesture midpoint projected onto the surface. Base CreateSpell is
        // called with sendCustomRequest false, so this method sends the only request.
        Vector3 FirstPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetMiddlePoint());

        SendSpellRequest(FirstPoint);    //  Request
        return true;
    }
    #endregion

    #region Validation
    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // Checked before the base validation: too few charges rejects the cast with
        // vectorsWereChanged false.
        if (m_PriceSpell.GetChargesCount() < m_Price)
        {
            vectorsWereChanged = false;
            return BaseObject.ErrorType.NotEnoughCharges;
        }

        return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
    }
    #endregion

    #region Creation
    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        // The ring is built and the price taken on the branch where the base call returns false; a
        // true result does nothing more here.
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            m_Animation = null;
            CreateElectricRing(creationTime, firstPoint);
            m_PriceSpell.TakePrice(m_Price);

            return false;
        }

        return true;
    }

    protected override PrefabsBuffer.PrefabInfo GetPrefabInfo(PrefabSpellsCommon type)
    {
        return PrefabBufferAdvanced.GetInstantiatedSpellColliderTrigger(type, m_Parent.GetSkinForSpells(), this);
    }
    #endregion

	#region Base 
	public override void ApplySpecialEffectOnTarget(BaseObject target)
	{
		// Caps pinned targets at m_Count, and later targets get no special effect. For example,
		// with a count of 3 the fourth enemy in the area is ignored.
		if (m_MobsWithSpear.Count >= m_Count)
			return;

		base.ApplySpecialEffectOnTarget(target);

		m_MobsWithSpear.Add(target);

		if (m_Animation != null)
			m_Animation.AddTargetToAttack(target);
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// The friend branch heals the caster, not the target, by exactly the server-supplied
		// amount, which is 0 if none was sent.
		int k = damageFromServer;
		m_Parent.AddHitPoints(this, ref flag, ref k, true);

		return SyncEffectOnTargetFriend(target, flag, damageFromServer);
	}

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        int k = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);

        // Synchronize the HP of Blood and Caster
        if (GetGameManager().IsResponsibleForDecisions())
            ApplyEffectOnTarget(m_Parent, 0, (ushort)k);
        
        return k;
    }

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);

		// Ticks only while casting and until m_DisappearTime; outside that window, a leftover ring
		// effect is stopped.
		if (m_ExecutionDelayInfo.m_Casting && m_DisappearTime >= UnnyNet.m_LastRealtime)
		{
			if (UnnyNet.m_LastRealtime >= m_NextHitTime)
			{
				// Advancing from the previous hit time rather than from now keeps ticks on a fixed
				// grid. After a stall, each frame fires at most one tick until the schedule
				// catches up.
				m_NextHitTime += m_Period;

				for (int i = m_MobsWithSpear.Count - 1; i >= 0; i--)
				{
					if (GetGameManager().IsResponsibleForDecisions())
					{
						ApplyEffectOnTarget(m_MobsWithSpear[i]);
						// Dead targets are only reported here; they leave the list when the
						// additional spell comes back.
						if (m_MobsWithSpear[i].IsDead())
							SendRemoveTarget(m_MobsWithSpear[i]);
					}
				}

				// An empty list ends the spell early, but this is checked only on a tick.
				if (m_MobsWithSpear.Count == 0)
				{
					StopSpell();
				}
			}
		}
		else if (m_VampireEffect != null)
		{
            StopSpell();
		}
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		// Without a pending target id there is nothing to remove.
		if (m_StopId == 0)
			return BaseObject.ErrorType.NoActiveItem;

		// The id travels encoded in the first point, replacing the caster position sent by
		// SendRemoveTarget.
		FirstPoint = GetVectorFromId(m_StopId);

		return BaseObject.ErrorType.None;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		bool legal = base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint);

		if (!legal)
			return false;

		// Removes the first pinned target with the decoded instance id. An unknown id removes
		// nothing but still clears m_StopId.
		ushort id = GetIdFromVector(firstPoint);

		for (int i = 0; i < m_MobsWithSpear.Count; i++)
		{
			if (m_MobsWithSpear[i].m_InstanceId == id)
			{
				RemoveTarget(m_MobsWithSpear[i]);
				break;
			}
		}

		m_StopId = 0;

		return true;
	}



	private void SendRemoveTarget(BaseObject baseObj)
	{
		m_StopId = baseObj.m_InstanceId;
		m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition());
	}

	private void RemoveTarget(BaseObject baseObj)
	{	
		m_MobsWithSpear.Remove(baseObj);
		m_Animation.RemoveTargetFromAttack(baseObj);
	}

	/// <summary>
	/// Finish callback of the ring's trigger, set only on the deciding side. A pinned object is
	/// released through the removal request, while spell, earth and untyped colliders are ignored.
	/// </summary>
	private void StunObj(GameObject obj)
	{
		switch (CollidersLayerHelper.GetObjectType(obj))
		{
			case CollidersLayerHelper.ObjectType.Spell:
			case CollidersLayerHelper.ObjectType.Earth:
			case CollidersLayerHelper.ObjectType.None:
				return;
		}

		BaseObject baseObj = CollidersLayerHelper.GetBaseObject(obj);

		if (baseObj != null && m_MobsWithSpear.Contains(baseObj))
			SendRemoveTarget(baseObj);
	}

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // Fills the description placeholders with the ring lifetime and the target cap.
        loc = loc.Replace("[duration]", m_Duration.ToString());
        loc = loc.Replace("[count]", m_Count.ToString());

        return base.InsertParamsInLocalization(loc, player);
    }
	#endregion

    #region Stop spell
    public override void StopSpell()
    {
        if (m_VampireEffect != null)
        {
			// When the caster is a mob, its animation is taken as BloodAnimation to end the
			// vampire pose.
			GameMobBase _Parent = m_Parent as GameMobBase;
			if (_Parent != null)
			{
				BloodAnimation anim = _Parent.m_MobAnimation as BloodAnimation;
				anim.StopVampire();
			}

			if (m_Animation != null)
			{
				m_Animation.LetAllPrefabsGo();
			}
			// The list is emptied and the ring returned only if one exists; base.StopSpell runs in
			// every case.
			m_MobsWithSpear.Clear();

			PrefabsBuffer.LetPrefabGo(m_VampireEffect);
			m_VampireEffect = null;
        }

        base.StopSpell();
    }
    #endregion

    #region Props
    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // Charges come from the caster's life-steal spell; if none is found, the error is only
        // logged.
        m_PriceSpell = m_Parent.GetSpellByType(SpellType.BloodLifeSteal) as ISpellForPrice;

        if (m_PriceSpell == null)
            Debug.LogError("No m_PriceSpell for " + GetType());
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
    #endregion
    #region Ring

    private void CreateElectricRing(ushort creationTime, Vector3 position)
    {
        GameManager Manager = GetGameManager();

        Vector3 gravityNormalized = GetPhysicsManager().GetGravityForPosition(position);
        // The ring faces the caster's forward, projected onto the plane normal to the local up
        // direction (the inverse of gravity).
        Vector3 lookVector = PhysicsManager.GetLookVectorProjection(m_Parent.m_Transform.forward, -gravityNormalized);

        Quaternion rotation = new Quaternion();
        rotation.SetLookRotation(lookVector, -gravityNormalized);

        var effectInfo = GetAppropriatePrefabInfo(PrefabSpellsCommon.BloodVampire, PrefabSpellsCommon.BloodVampireEnemy) as PrefabBufferAdvanced.PrefabInfoAreaSpellColliderTrigger;
        Transform pt = effectInfo.m_Transform;
        // Attached at the caster's origin, so the ring moves with the caster.
        pt.parent = m_Parent.m_Transform;
        pt.localRotation = Quaternion.identity;
        pt.localPosition = Vector3.zero;

        m_VampireEffect = effectInfo.m_GameObject;
        m_Animation = effectInfo.m_GameObject.GetComponent<ElectricSpearAnimation>();
        m_Animation.PrepareAnimation(m_Parent, m_Radius);
        // The trigger collider uses the spell radius, so the finish callback works on the same
        // circle the animation was prepared with.
        effectInfo.m_SphereCollider.radius = m_Radius;
        m_DisappearTime = UnnyNet.m_LastRealtime + m_Duration;
        // The first damage tick comes one period after creation, and the ring ends m_Duration
        // after it.
        m_NextHitTime = UnnyNet.m_LastRealtime + m_Period;
        TriggerCallback triggerCallback = effectInfo.m_TriggerCallback;

		if (Manager.IsResponsibleForDecisions())
		{
			triggerCallback.m_ColliderEventFinishCallBack = StunObj;
		}
		else
		{
			triggerCallback.m_ColliderEventFinishCallBack = null;
		}

        // Stun creeps
        if (GetGameManager().IsResponsibleForDecisions())
            SpellCastArea.CastSpellAreaAtPointOnlyMobs_SpecialEffect(this, position, m_Radius - 0.7f);

        PrefabWasInstantiatedForSpell(effectInfo.m_GameObject);

        // After m_Duration the trigger callback calls StopSpell, which releases the ring even
        // without a tick.
        triggerCallback.StartDestroyCalculation(m_Duration, Manager, StopSpell);
    }

    #endregion
}
