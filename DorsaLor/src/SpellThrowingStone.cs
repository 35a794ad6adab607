/*
 * Fire ball variant that flies the ThrowingStone ball for both sides and spawns the mob melee
 * effect, in the caster's spell skin, as its explosion.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellThrowingStone : SpellFireBall
{
    public SpellThrowingStone(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {

    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ThrowingStone, PrefabSpellsCommon.ThrowingStone);
    }

    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.MobMeleeEffect, m_Parent.GetSkinForSpells());
    }
}
