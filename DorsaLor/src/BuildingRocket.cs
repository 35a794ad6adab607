/*
 * Mob house whose mobs are tagged Team2; finishing construction only defers to the base.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingRocket : BuildingMobHouse
{
    protected override void ConstructionFinished(bool updateDB)
    {
        base.ConstructionFinished(updateDB);
    }

    protected override BaseObject.MobTag GetMobTag()
    {
        return BaseObject.MobTag.Team2;
    }
}
