/*
 * Delayed area attack around the caster that costs blood charges. When the base creation call
 * returns false, a wave effect and a following emitter are attached to the caster if no effect is
 * held, and a warning is shown for the delay. When it returns true, the references are dropped,
 * the deciding side casts the area at the caster's current position and the price is taken.
 * StopSpell acts only while casting: it releases the effect and warning and stops the caster's
 * spell animation.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellBloodWave : SpellArea, IHealSpell, ISpellWithPrice
{
    int m_HealVal;
    BuffCastingStun m_Stun;

    GameObject m_Warning;

    int m_Price;
    ISpellForPrice m_PriceSpell;

    public SpellBloodWave(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_HealVal = ElementBase.GetValueForKey("hitpoints", json, baseJson).AsInt;
        m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
        // This spell's own delay replaces the execution delay; it is also the warning time and the
        // [duration] text.
        c_SpellExecutionDelay = ElementBase.GetValueForKey("delay", json, baseJson).AsFloat;

        m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;
    }

    #region Validation
    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // Too few charges from the life-steal spell reject the cast before the base validation,
        // with vectorsWereChanged false.
        if (m_PriceSpell.GetChargesCount() < m_Price)
        {
            vectorsWereChanged = false;
            return BaseObject.ErrorType.NotEnoughCharges;
        }

        return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
    }
    #endregion

    #region Casting
    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Attack;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
		bool res = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
		
		if (!res)
		{
	        // The effect is created only when none is held, so a repeated pending call makes only
	        // a new warning.
	        if (m_Effect == null)
	        {
	            m_Effect = GetAppropriatePrefab(PrefabSpellsCommon.Lamia_Wave);

	            Transform lampEt = m_Effect.transform;
	            lampEt.SetParent(m_Parent.m_Transform);
	            lampEt.localPosition = Vector3.zero;
	            lampEt.localRotation = Quaternion.identity;

	            // The emitter is not stored; only its follower is pointed at the caster.
	            GameObject emitter =  GetAppropriatePrefab(PrefabSpellsCommon.Lamia_WaveFollow);
	            LocalTransformFollower follower = emitter.GetComponent<LocalTransformFollower>();
	            follower.SetParent(m_Parent.m_Transform);
	        }

	        m_Warning = SpellsWarnings.MakeSpellWarning(this, firstPoint, m_Parent.m_Transform.up, c_SpellExecutionDelay, m_Parent, true);
	    }

        if (res)
        {
            GameManager Manager = GetGameManager();

            // On success the effect and warning references are forgotten, so StopSpell no longer
            // touches those objects.
            if (m_Effect != null)
                m_Effect = null;
            
            m_Warning = null;
            
            if (Manager.IsResponsibleForDecisions())
                SpellCastArea.CastSpellAreaAtPoint(this, m_Parent.GetLocalPosition());

            
            // Charges are taken only when the cast completes, not when the warning appears.
            m_PriceSpell.TakePrice(m_Price);
        }

        return res;
    }

    public bool IsCasting()
    {
        return m_ExecutionDelayInfo.m_Casting;
    }
    #endregion

    #region Stop spell
    public override void StopSpell()
    {
        // Outside casting, StopSpell does nothing at all.
        if (m_ExecutionDelayInfo.m_Casting)
        {
            m_ExecutionDelayInfo.m_Casting = false;

            if (m_Effect != null)
            {
                // Only an active effect is released; an inactive one is just forgotten.
                if (m_Effect.activeSelf)
                {
                    AreaSpellBaseClient effect = m_Effect.GetComponentInChildren<AreaSpellBaseClient>();

                    if (effect != null)
                    {
                        // Effects with an area client are ended through it; all others go straight
                        // back to the pool.
                        effect.PrepareToDestroy(SpellTrigger.DestroyType.Normal, 0);
                    }
                    else
                    {
                        PrefabsBuffer.LetPrefabGo(m_Effect);
                    }
                }

                m_Effect = null;
            }

            if (m_Warning != null)
            {
                if (m_Warning.activeSelf)
                {
                    PrefabsBuffer.LetPrefabGo(m_Warning);
                }

                m_Warning = null;
            }

            GameMobBase _Parent = m_Parent as GameMobBase;
            if (_Parent != null)
                _Parent.StopSpellAnimation(m_SpellType);
        }
    }
    #endregion

    #region Props
    /// <summary>
    /// Heal bonuses add up, and GetHitpointForUI shows the running total.
    /// </summary>
    public void AddHealVal(int healVal)
    {
        m_HealVal += healVal;
    }

    public int GetHealVal()
    {
        return m_HealVal;
    }

    public override float GetHitpointForUI()
    {
        return GetHealVal();
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", c_SpellExecutionDelay.ToString());
        
        return base.InsertParamsInLocalization(loc, player);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // A casting stun built with 1f and linked back to this spell is recreated on each parent
        // change.
        m_Stun = new BuffCastingStun(1f);
        m_Stun.m_ParentSpell = this;

        // If the caster has no life-steal spell, the missing price source is only logged.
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
}
