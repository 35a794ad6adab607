/*
 * Blood Bats: a blood-charge spell that sends a bats object at the enemy nearest the aimed point.
 * The cast is checked first: IsSpellInstantiationAppropriate needs enough charges on the
 * life-steal spell and an enemy near the second point, and it stores that enemy in m_Target. The
 * server then creates the object, and AddSpellObject hands m_Target to it. The charge source is
 * looked up in ApplyParentChange, so that call must run before any cast is checked.
 */
using UnityEngine;
using SimpleJSONExt;
using ErrorType = BaseObject.ErrorType;

public class SpellBloodBats : SpellWithObject, ISpellWithPrice
{
    public float m_Duration;
    public float m_Period;
    public float m_Velocity;
    public float m_Radius;

    /// <summary>
    /// Set during the instantiation check and read later by AddSpellObject, so the object always
    /// aims at the enemy chosen when the cast was validated.
    /// </summary>
    BaseObject m_Target;

    int m_Price;
    /// <summary>
    /// The caster's BloodLifeSteal spell, which holds the charges spent here; null if the caster
    /// has none.
    /// </summary>
    ISpellForPrice m_PriceSpell;

    public SpellBloodBats(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
        m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
        m_Velocity = ElementBase.GetValueForKey("velocity", json, baseJson).AsFloat;
        m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;

        m_Price = ElementBase.GetValueForKey("price", json, baseJson).AsInt;

        // Total damage is spread over duration / period ticks, for example 6 s every 0.5 s gives
        // 12 ticks.
        UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
    }

    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        // The base is told not to send its own request, because this spell sends one carrying the
        // surface point itself.
        if (!base.CreateSpell(gesture, false))
            return false;

        Vector3 firstPoint;

        // The return value is ignored, so the request goes out with whatever point the call wrote.
        GetOnePointOnSurface(gesture, out firstPoint);

        SendSpellRequest(firstPoint);

        return true;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[duration]", ((int)m_Duration).ToString());
        return loc;
    }

    protected override PrefabSpellsCommon GetRingPrefabName()
    {
        return PrefabSpellsCommon.Lamia_Ring;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        // When the base call returns false, a bats effect is spawned on the caster, the price is
        // deducted and false is returned. Only when it returns true is the spell object created.
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Lamia_Bats, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
            m_PriceSpell.TakePrice(m_Price);
            return false;
        }

        TryToCreateObject(firstPoint);

        return true;
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // The charge check comes before the target search. With a price of 2 and 1 charge, the
        // cast fails with NotEnoughCharges and m_Target keeps its old value.
        if (m_PriceSpell.GetChargesCount() < m_Price)
        {
            vectorsWereChanged = false;
            return ErrorType.NotEnoughCharges;
        }

        vectorsWereChanged = false;

        // Only enemies within 5 units of the second point count.
        m_Target = SpellCastArea.GetClosestEnemyInRadius(m_Parent, SecondPoint, 5);

        if (m_Target == null)
            return ErrorType.NoTargetFound;

        return ErrorType.None;
    }

    public override void AddSpellObject(BaseObject obj)
    {
        base.AddSpellObject(obj);

        var batsObj = obj as BloodBats;
        batsObj.Init(this, m_Target);

        // Only the opposing side gets a ring sized by m_Radius that follows the bats for the
        // spell's duration.
        if (GetGameManager().IsMyEnemy(m_Parent))
            MakeEnemyRing(m_Duration, m_Radius, batsObj.m_Transform);
    }

    public override GameObject GetObjectPrefab()
    {
        return GetAppropriatePrefab(PrefabSpellsCommon.BloodBats, PrefabSpellsCommon.BloodBats);
    }

    protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
    {
        return PrefabBufferAdvanced.GetInstantiatedIceStorm(type, m_Parent.GetSkinForSpells(), m_Parent);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // Every blood spell in these files takes its charges from the same BloodLifeSteal
        // instance.
        m_PriceSpell = m_Parent.GetSpellByType(SpellType.BloodLifeSteal) as ISpellForPrice;

        if (m_PriceSpell == null)
            Debug.LogError("No m_PriceSpell for " + this.GetType());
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
}
