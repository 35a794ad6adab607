/*
 * Reuses the spear charge behaviour with a blood-gun prefab, blue for a friendly parent and red
 * otherwise, and aims each beam from the parent's position.
 */
using UnityEngine;

public class BloodVampireAnimation : ElectricSpearAnimation
{

    protected override GameObject GetChargePrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(GameManager.GetGameManager().IsMyFriend(m_Parent) ? PrefabSpellsCommon.Lamia_BloodGun_Blue : PrefabSpellsCommon.Lamia_BloodGun_Red, m_Parent.GetSkinForSpells());
    }

    protected override Vector3 GetCenterPos()
    {
        return m_Parent.GetLocalPosition();
    }
}
