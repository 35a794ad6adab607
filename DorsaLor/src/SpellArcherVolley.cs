/*
 * Fires a parabolic volley whose shells deal impact damage where they land and leave a zone that
 * ticks area damage for a set duration. Casting sends a request from the caster's position to the
 * target's. The creation time from the server is stamped on each shell, and the explosion callback
 * spawns the zone with that time using the friendly or enemy prefab. On the decision side, enemy
 * damage is replaced by the impact or area value.
 */
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellArcherVolley : SpellParabolicBall
{
    private float m_Duration;
    private float m_Period;
    private int m_DamageFromArea;
    private bool m_SecondaryDamage;
    private ushort m_LastSpellCreationTime;

    public SpellArcherVolley(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;
        m_DamageFromArea = GetValueForKey("damage2", json, baseJson).AsInt;
    }

    public override void CastSpell(BaseObject target, Intellect intellect)
    {
        m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition());
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        if (GetGameManager().IsResponsibleForDecisions())
        {
            // The chosen value is cast to ushort, so damage above 65535 wraps.
            damageFromServer = (ushort) (m_SecondaryDamage ? m_DamageFromArea : m_Damage);
        }

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        m_LastSpellCreationTime = creationTime;
        return base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
    }

    protected override void ExplosionCallBack(ParabolicMover mover)
    {
        // The flag is false only while the base explosion runs, so the impact damage is primary
        // and the ticks of every zone, this one or an earlier one, deal area damage.
        m_SecondaryDamage = false;
        base.ExplosionCallBack(mover);
        m_SecondaryDamage = true;
        CreateCloud(mover.m_StartTime, mover.GetCastPoint());
    }

    private void CreateCloud(ushort creationTime, Vector3 touchPoint)
    {
        // The zone's up is opposite to gravity at the landing point, and it faces along the
        // caster's current forward.
        Vector3 up = -GetPhysicsManager().GetGravityForPosition(touchPoint);
        Quaternion qr = Quaternion.LookRotation(m_Parent.m_Transform.forward, up);

        PrefabBufferAdvanced.PrefabInfoAreaSpell info =  GetAppropriatePrefabInfoArea(PrefabSpellsCommon.ArcherVolleyZone, PrefabSpellsCommon.ArcherVolleyZoneEnemy, touchPoint, qr);
        GetGameManager().PrepareTriggerAreaFullMethod(creationTime, info, this, m_Duration, m_Period, false, true);
    }

    protected override PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        // Each shell keeps its own creation time for the zone it leaves.
        var info = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.ArcherVolleyBall, m_Parent.GetSkinForSpells(), this);
        info.m_Component.m_StartTime = m_LastSpellCreationTime;
        return info;
    }

    protected override float GetDelay()
    {
        // Delays the shell by the base execution delay plus the attack time.
        return c_SpellExecutionDelay + m_AttackTime;
    }

    protected override GameObject GetExplosionPrefab()
    {
        // Returns no explosion prefab; the visible result of a landing is the zone created in
        // ExplosionCallBack.
        return null;
    }

    protected override void CreateEffectAtCharacter()
    {
        PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent)) ? PrefabSpellsCommon.SpawnDecisionLeftArrow : PrefabSpellsCommon.SpawnDecisionRightArrow, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // The tooltip shows total area damage over the zone's life. For example, damage2 10,
        // duration 5 and period 0.5 give 10 ticks, shown as 100.
        int dam = (int) (m_DamageFromArea*(m_Duration/m_Period));
        loc = loc.Replace(BasePropertyStrings.DAMAGEPATT + "2]", dam.ToString());
        loc = loc.Replace(BasePropertyStrings.DURATIONPATTERN, m_Duration.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }
}
