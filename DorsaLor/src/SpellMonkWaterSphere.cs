/*
 * A parabolic water-ball spell with a stun debuff. CastSpell picks an aim point according to the
 * caster's intellect level and sends it as a spell request. The prefab overrides supply the flying
 * ball and the burst on impact. ApplyParentChange builds the stun debuff from m_Duration.
 */
using UnityEngine;
using DorsaLor;
using SimpleJSONExt;

public class SpellMonkWaterSphere : SpellParabolicMoveWithDebuff
{
    public SpellMonkWaterSphere(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
    }

    /// <summary>
    /// Waits the shared execution delay plus this spell's attack time before the spell executes.
    /// </summary>
    protected override float GetDelay()
    {
        return c_SpellExecutionDelay + m_AttackTime;
    }

    public override void CastSpell(BaseObject target, DorsaLor.Mobs.Welrora.Sensor.Intellect intellect)
    {
        // Stays 0 if the intellect matches no case below, so unlisted levels aim at a random shoot
        // point.
        int type = 0;

        Vector3 predictedPosition = GetPredictedPosition(target);
        Vector3 curPosition = target.GetLocalPosition();
        Vector3 aiPosition = m_Parent.GetLocalPosition();

        switch (intellect)
        {
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Imbecile:
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Lardhead:
                // Unity's integer Random.Range excludes its upper bound, so the two lowest levels
                // pick 0 or 1 and never the predicted aim.
                type = UnityEngine.Random.Range(0, 2);
                break;

            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Stupid:
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Smart:
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Genius:
                // Higher levels pick 0, 1 or 2, so about a third of their casts lead the target
                // exactly.
                type = UnityEngine.Random.Range(0, 3);
                break;
        }

        Vector3 dir = Vector3.zero;

        switch (type)
        {
            case 0:
                dir = GetRandomShootPoint(predictedPosition, target) - aiPosition;
                break;

            case 1:
                dir = curPosition - aiPosition;
                break;

            case 2:
                dir = predictedPosition - aiPosition;
                break;
        }

        // The request is sent as two points: the caster's position as the start, and that position
        // plus the chosen offset as the end.
        m_Parent.SendSpellRequest(this, aiPosition, aiPosition + dir);
    }

    protected override PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.WaterSphereBall, m_Parent.GetSkinForSpells(), this);
    }

    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.WaterSphere, m_Parent.GetSkinForSpells());
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[duration]", m_Duration.ToString());

        return loc;
    }

    protected override void ApplyParentChange()
    {
        // A new debuff is built on each call, so the stun length is m_Duration as it stands at
        // that moment.
        m_Debuff = new DebuffStunWaterSphere(m_Duration);
        m_Debuff.m_ParentSpell = this;
    }
}
