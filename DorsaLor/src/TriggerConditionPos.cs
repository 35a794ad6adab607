/*
 * Activates the trigger when a GamePlayer enters its collider. For repeatable triggers it
 * activates again every m_PerPersonPeriod while that player stays inside. Each entering player is
 * tracked in m_MobsInArea with its own countdown and removed on exit. ActivateTrigger ignores a
 * repeat until the base class has returned the state to None.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;

public class TriggerConditionPos : TriggerConditionBase
{
    public float m_PerPersonPeriod = 2;
    private class MobsInArea
    {
        public BaseObject obj;
        public float m_NextTimeToDamage = 0;
    }
    private List<MobsInArea> m_MobsInArea = new List<MobsInArea>();

    void OnTriggerStay(Collider collision)
    {
        // The cast keeps only players. Any other object yields null and is ignored.
        GameMobBase mob = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
        if (mob != null)
        {
            for (var i = 0; i < m_MobsInArea.Count; ++i)
            {
                var obj = m_MobsInArea[i];
                if (obj.obj == mob)
                {
                    // Trigger-stay callbacks run on the physics step, so the fixed delta is
                    // subtracted.
                    obj.m_NextTimeToDamage -= Time.fixedDeltaTime;
                    if (obj.m_NextTimeToDamage <= 0)
                    {
                        // Adding the period instead of resetting to it keeps the spacing even:
                        // with a period of 2, an overshoot of 0.01 leaves 1.99.
                        obj.m_NextTimeToDamage += m_PerPersonPeriod;
                        ActivateTrigger(ObjectState.Active, obj.obj);
                    }
                    break;
                }
            }
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        GameMobBase mob = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
        
        if (mob != null)
        {
            ActivateTrigger(ObjectState.Active, mob);
            // Only repeatable triggers track occupants, so a non-repeatable trigger fires once on
            // entry.
            if (m_Repeatable)
            {
                var t = new MobsInArea();
                t.obj = mob;
                t.m_NextTimeToDamage = m_PerPersonPeriod;
                m_MobsInArea.Add(t);
            }
        }
    }

    void OnTriggerExit(Collider collision)
    {
        GameMobBase mob = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
        // Removes every entry for that player, including duplicates left by repeated entries.
        if (mob != null)
            m_MobsInArea.RemoveAll(x => x.obj == mob);
    }

    public override JSONClass SaveForSceneLoader()
    {
        var ret = base.SaveForSceneLoader();
        ret["pers_period"].AsFloat = m_PerPersonPeriod;
        return ret;
    }

    public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);
        m_PerPersonPeriod = json["pers_period"].AsFloat;
    }
}
