/*
 * Throws a stone on a parabola from above the caster to the touch point and applies an area effect
 * where it lands. A ParabolicMover carries the shell and calls ExplosionCallBack on landing.
 * There, the deciding side runs the area cast, and any side close enough to see the point spawns
 * the impact effect, aligned against local gravity.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellTreeStone : SpellArea
{
    private float m_AttackTime;
    private float m_GravityScale = 5.0f;

    public SpellTreeStone(JSONClass json, JSONClass baseJson):base(json, baseJson)
    {
        // The configured delay becomes the base execution delay; time is the shell's flight time.
        c_SpellExecutionDelay = GetValueForKey("delay", json, baseJson).AsFloat;
        m_AttackTime = GetValueForKey("time", json, baseJson).AsFloat;
    }

    protected PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.TreeStone, m_Parent.GetSkinForSpells(), this);
    }

    protected GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.MobMeleeEffect, m_Parent.GetSkinForSpells());
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        var isCreated = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);

        if (isCreated)
        {
            var gravity = -GetPhysicsManager().GetGravityForPosition(firstPoint);

            // The launch point is lifted 1.5 units against gravity, above the thrower.
            firstPoint = firstPoint + gravity * 1.5f;

            CreateShell(creationTime, firstPoint, secondPoint);
        }

        return isCreated;
    }

    public void CreateShell(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        var physicsManager = GetGameManager();
        // Gravity is sampled once, halfway along the throw, and used for the whole arc.
        var gravity = -GetPhysicsManager().GetGravityForPosition((touchPoint + playerPosition) / 2f);

        var prefab = GetPrefab();

        var shellTransform = prefab.m_Transform;
        shellTransform.SetParent(physicsManager.m_Spells);
        shellTransform.localPosition = playerPosition;

        var mover = prefab.m_Component;
        mover.Init(playerPosition, touchPoint, gravity, m_AttackTime, m_Parent, m_GravityScale);
        mover.m_ExplosionCallback = ExplosionCallBack;
    }

    private void ExplosionCallBack(ParabolicMover mover)
    {
        var gameManager = GetGameManager();
        var castPoint = mover.GetCastPoint();

        if (gameManager.IsResponsibleForDecisions())
        {
            // Only the deciding side applies the area cast, using a fixed radius of 3 rather than
            // a configured one.
            SpellCastArea.CastSpellAreaAtPoint(this, castPoint, 3);
        }

        // Sides too far from the landing point skip the visual effect entirely.
        if (gameManager.IsPointCloseToBeVisible(castPoint))
        {
            var gravity = -GetPhysicsManager().GetGravityForPosition(castPoint);

            var effect = GetExplosionPrefab();
            if (effect != null)
            {
                var effectTransform = effect.transform;
                effectTransform.parent = gameManager.m_Spells;
                effectTransform.localPosition = castPoint;
                // The effect's up axis points against local gravity at the landing point.
                effectTransform.up = gravity;
            }
        }
    }
}
