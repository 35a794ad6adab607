/*
 * Earth version of the trampoline spell. It builds its two cast points either from a gesture or,
 * for a mob, from its target. When the server confirms, it places the push effect at the first
 * point, facing the second. Cooldown cuts arrive through AddDecreaseCooldownEffect.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellEarthPush : SpellTrampoline, IDecCooldownSpell
{
    public SpellEarthPush(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_DamageType = DamageType.Physic;
    }

    /// <summary>
    /// Calls the base with sendCustomRequest set to false. If that succeeds, it sends its own
    /// request with two points taken from GetTwoPointsOnSurface2.
    /// </summary>
    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        if (!base.CreateSpell(gesture, false))
        {
            return false;
        }

        Vector3 firstPointOnSurface, secondPointOnSurface;
        GetTwoPointsOnSurface2(gesture, out firstPointOnSurface, out secondPointOnSurface);
        m_Parent.SendSpellRequest(this, firstPointOnSurface, secondPointOnSurface);
        return true;
    }

    public override void CastSpell(BaseObject target, DorsaLor.Mobs.Welrora.Sensor.Intellect intellect)
    {
        // Duller intellects choose from indexes 0 and 1, the others from 0 to 2; any other
        // intellect keeps 0. Index 0 aims at a random shoot point near the predicted position, 1
        // at the current position, and 2 at the predicted position.
        int dangerIndex = 0;
        Vector3 tPos = GetPredictedPosition(target);
        Vector3 ppos = m_Parent.GetLocalPosition();
        switch (intellect)
        {
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Imbecile:
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Lardhead:
                dangerIndex = Random.Range(0, 2);
                break;
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Stupid:
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Smart:
            case DorsaLor.Mobs.Welrora.Sensor.Intellect.Genius:
                dangerIndex = Random.Range(0, 3);
                break;
            default:
                break;
        }

        Vector3 pos = target.GetLocalPosition();
        switch (dangerIndex)
        {
            case 0:
                pos = GetRandomShootPoint(tPos, target);
                break;
            case 1:
                pos = target.GetLocalPosition();
                break;
            case 2:
                pos = tPos;
                break;
            default:
                break;
        }
        // The second point lies 30% of the spell distance from the aimed point toward the caster.
        // A distance of 10 puts it 3 units toward the caster.
        m_Parent.SendSpellRequest(this, pos, pos + (ppos - pos).normalized * GetDistance() * 0.3f);
    }

    public void AddDecreaseCooldownEffect(float value)
    {
        // Each call shrinks the current cooldown by a fraction, so calls compound: 10 s with 0.2
        // becomes 8 s, then 6.4 s.
        c_CooldownSpell -= c_CooldownSpell * value;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }
        GameObject _effectPrefab = GetAppropriatePrefab(PrefabSpellsCommon.EarthPush, PrefabSpellsCommon.EarthPushEnemy);

        Transform _effect = _effectPrefab.transform;
        _effect.localPosition = firstPoint;

        Vector3 normal = -GetGameManager().m_PhysicsManager.GetGravityForPosition(firstPoint);
        // The push faces the second point projected onto the ground plane, with the surface normal
        // as up.
        _effect.LookAt(firstPoint + PhysicsManager.GetLookVectorProjection(secondPoint - firstPoint, normal), normal);
        return true;
    }
}
