/*
 * Storage building with slot and weight settings whose team tag defaults to Team1.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingMobHouse : BuildingStorage
{
    public int m_SlotsCount;
    public int m_MaxWeight;
    public int[] m_Step;

    protected virtual BaseObject.MobTag GetMobTag()
    {
        return BaseObject.MobTag.Team1;
    }
}
