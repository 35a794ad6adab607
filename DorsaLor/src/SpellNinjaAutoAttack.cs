/*
 * Adds ninja effects on top of the inherited melee attack. Both server-side creation overloads
 * spawn an attack sound under the caster's transform before handing off to the base creation. Each
 * enemy hit spawns a hit effect before the base enemy logic runs.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;
using UnityEngine.SceneManagement;
using FENNOVO;


public class SpellNinjaAutoAttack : SpellMeleeAttack
{
    public SpellNinjaAutoAttack(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) :
            base(json, baseJson)
    {
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, BaseObject target)
    {
        GetInstantiatedPrefab(PrefabSpellsCommon.NinjaAutoAttackSound, m_Parent.m_Transform);
        return base.CreateSpellFromServer(creationTime, firstPoint, target);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        GetInstantiatedPrefab(PrefabSpellsCommon.NinjaAutoAttackSound, m_Parent.m_Transform);
        return base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // The effect is placed 1.5 units along the target's own up axis from its local position
        // and takes the target's local rotation. The prefab is picked from the two given variants.
        GetAppropriatePrefab(PrefabSpellsCommon.NinjaHitEffect, PrefabSpellsCommon.NinjaHitEffectEnemy, target.GetLocalPosition() + target.m_Transform.up * 1.5f, target.m_Transform.localRotation );
        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }
}
