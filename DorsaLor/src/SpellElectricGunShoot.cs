/*
 * Fires the projectile shot by electric guns. CastSpell sets a flag and then sends a spell request
 * with the gun and target positions. The instantiation check passes once while the flag is set and
 * clears it, and with the flag clear it returns NoActiveItem. The caster plays no attack
 * animation, and the hit and explosion effects use the caster's skin.
 */
using UnityEngine;

public class SpellElectricGunShoot : SpellBallBase
{
    bool m_FromServer;

    public SpellElectricGunShoot(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
    {
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ElectricGunShoot, PrefabSpellsCommon.ElectricGunShootEnemy);
    }

    public void CastSpell(Vector3 gunPos, Vector3 targetPos)
    {
        m_FromServer = true;
        m_Parent.SendSpellRequest(this, gunPos, targetPos);
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        vectorsWereChanged = false;
        if (!m_FromServer)
            return BaseObject.ErrorType.NoActiveItem;
        // Clearing the flag means one CastSpell lets exactly one check pass.
        m_FromServer = false;
        return BaseObject.ErrorType.None;
    }

    /// <summary>
    /// Left empty so a gun shot plays no attack animation on the caster.
    /// </summary>
    protected override void PlayAnimationForAttack(Vector3 lookAtPoint)
    {
    }

    protected override GameObject GetHitPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EG_Hit, m_Parent.GetSkinForSpells());
    }

    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EG_Explosion, m_Parent.GetSkinForSpells());
    }
}
