/*
 * Runs a periodic physical-damage area attached to the caster for a configured duration, while a
 * casting-silence buff sits on the caster. The constructor reads duration and period.
 * ApplyParentChange builds the buff, so it has to run before a cast, because CreateTriggerArea
 * adds that buff. A server-confirmed cast creates the area, and StopSpell can end both the area
 * and the buff early.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellBladeDance : SpellArea, IDurationSpell
{
    private float m_Duration;
    private float m_Period;

    private BuffCastingSilence m_Buff;
    private BuffBase m_CurrentBuff;

    private PrefabBufferAdvanced.PrefabInfoAreaSphereCollider m_SpellPrefab;

    public SpellBladeDance(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;

        UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);

        m_DamageType = DamageType.Physic;
    }

    protected override void ApplyParentChange()
    {
        m_Buff = new BuffCastingSilence(m_Duration);
        m_Buff.m_ParentSpell = this;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }

        CreateTriggerArea(creationTime, firstPoint);
        return true;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_Duration.ToString());
        loc = loc.Replace("[damage]", _FullDamage.ToString());
        return loc;
    }

    private void CreateTriggerArea(ushort creationTime, Vector3 position)
    {
        var manager = GetGameManager();

        // The friendly or enemy variant is chosen, and the result is cast to the sphere-collider
        // form because its collider radius is set below.
        m_SpellPrefab = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.BladeDance, PrefabSpellsCommon.BladeDanceEnemy)
            as PrefabBufferAdvanced.PrefabInfoAreaSphereCollider;

        var prefabTransform = m_SpellPrefab.m_Transform;

        // Parenting with an identity local transform makes the area sit on the caster and move
        // with it.
        prefabTransform.SetParent(m_Parent.m_Transform);
        prefabTransform.localPosition = Vector3.zero;
        prefabTransform.localRotation = Quaternion.identity;
        prefabTransform.localScale = Vector3.one;

        // Radius goes onto the collider rather than the transform, whose scale stays at one.
        m_SpellPrefab.m_Collider.radius = m_Radius;

        manager.PrepareTriggerAreaFullMethod(creationTime, m_SpellPrefab, this, m_Duration, m_Period, false, true);

        // AddBuff returns a buff instance, and that instance is kept because IsCasting and
        // StopSpell query and stop it rather than the template m_Buff.
        m_CurrentBuff = m_Parent.AddBuff(m_Buff);
    }

    protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
    {
        return PrefabBufferAdvanced.GetInstantiatedSphereColliderArea(type, m_Parent.GetSkinForSpells(), m_Parent);
    }

    public void AddDuration(float duration)
    {
        m_Duration += duration;
    }

    public float GetDuration()
    {
        return m_Duration;
    }

    public bool IsCasting()
    {
        // Casting lasts while the buff added on the last cast still has time left; before any cast
        // this is false.
        return m_CurrentBuff != null && m_CurrentBuff.GetDuration() > 0;
    }

    public override void StopSpell()
    {
        base.StopSpell();

        var manager = GetGameManager();
        // Only the deciding side removes the area; clearing the reference makes a repeated stop
        // skip the removal.
        if (manager.IsResponsibleForDecisions() && m_SpellPrefab != null)
        {
            manager.RemoveAreaTrigger(m_SpellPrefab.m_GameObject, SpellTrigger.DestroyType.Normal, 0);
            m_SpellPrefab = null;
        }

        // The buff is stopped only if it has time left, so a buff that already expired is not
        // stopped again.
        if (m_CurrentBuff != null && m_CurrentBuff.GetDuration() > 0f)
        {
            m_CurrentBuff.StopBuff();
        }
    }
}
