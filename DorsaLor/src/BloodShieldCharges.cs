/*
 * Water-shield variant that uses the blood-charge prefab; each frame it only rotates, and on
 * teardown it destroys the charges before this component.
 */
using UnityEngine;


public class BloodShieldCharges : WaterShieldCharges
{
    protected override PrefabSpellsCommon GetPrefabName()
    {
        return PrefabSpellsCommon.BloodCharge;
    }

    public override void DestroyShield()
    {
        DestroyCharges();
        Destroy(this);
    }

    protected override void Update()
    {
        RotateShield();
    }
}
