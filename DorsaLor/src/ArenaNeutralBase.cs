/*
 * Territory flag that drives an ArenaBaseController made of tower groups with force fields. It
 * starts with the controller tagged Team3. Only the side responsible for decisions gives the
 * controller callbacks to broadcast force-field changes and heal towers. Each update forwards the
 * current owner to the controller, and once Team1 or Team2 has progress of at least c_TowerValue,
 * repair is enabled and the controller is retagged to that team. Force-field changes travel by RPC
 * and are applied on every receiver through MessageWasReceived.
 */
using SimpleJSONExt;
using UnityEngine;
using static UnnyNet;

public class ArenaNeutralBase : TerritoryFlag
{
    /// <summary>
    /// Compared against m_Progress in UpdateArenaLight, in the same units as that value.
    /// </summary>
    private const float c_TowerValue = 2.5f;
    public ArenaBaseController m_Controller;

    /// <summary>
    /// Adds MaxHitPoints / RepairTime to each damaged tower, rounded and capped at the maximum.
    /// Example: max 1000 and RepairTime 20 add 50 per call. Null and full towers are skipped, so an
    /// HP update is sent only for a tower that changed.
    /// </summary>
    private void HealTower(byte groupNum)
    {
        for (int i = 0; i < m_Controller.m_Groups[groupNum].m_Towers.Length; i++)
        {
            ArenaBaseTower tower = m_Controller.m_Groups[groupNum].m_Towers[i];

            if (tower != null && tower.HitPoints != tower.MaxHitPoints)
            {
                tower.HitPoints = Mathf.Min(tower.MaxHitPoints, (int)(tower.HitPoints + tower.MaxHitPoints * 1f / m_Controller.RepairTime + 0.5f));
                tower.SendSetHPCommand();
            }
        }
    }

    /// <summary>
    /// Applies the force-field state locally and is called only from the RPC handler below.
    /// </summary>
    protected void SFS(byte groupNum, bool active)
    {
        m_Controller.m_Groups[groupNum].m_ForceField.SetActive(active);
    }

    /// <summary>
    /// Broadcasts the group index and state to every connection, including this one, as
    /// ServerUpdateForceField.
    /// </summary>
    public void UpdateFields(byte groupNum, bool active)
    {
        m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerUpdateForceField, groupNum, active);
    }

    public override void PrepareToWork()
    {
        base.PrepareToWork();

        // Only the decision side gets these callbacks, so broadcasting and healing happen in one
        // place; other sides receive nulls.
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_Controller.ApplyMobTag(BaseObject.MobTag.Team3, UpdateFields, HealTower);
        }
        else
        {
            m_Controller.ApplyMobTag(BaseObject.MobTag.Team3, null, null);
        }

        // Repair stays disabled until UpdateArenaLight sees a capture.
        m_Controller.m_CanRepair = false;
    }

    public override void UpdateArenaObject(float deltaTime)
    {
        base.UpdateArenaObject(deltaTime);

        m_Controller.FixedUpdateObject(Time.deltaTime, _CurrentTeam, m_MyGameManager.IsResponsibleForDecisions());
    }

    protected override void UpdateArenaLight()
    {
        base.UpdateArenaLight();
        
        // Recomputed on every light update, so losing progress or ownership turns repair off
        // again.
        m_Controller.m_CanRepair = m_Progress >= c_TowerValue && 
            (_CurrentTeam == BaseObject.MobTag.Team1 || _CurrentTeam == BaseObject.MobTag.Team2);

        if (m_Controller.m_CanRepair == true)
        {
            // The first tower of group 0 shows which tag the controller currently carries, so
            // retagging happens once per change of owner.
            if (m_Controller.m_Groups[0].m_Towers[0].mobTag != _CurrentTeam && _CurrentTeam != BaseObject.MobTag.Monster)
            {
                m_Controller.ApplyMobTag(_CurrentTeam, null, null);
            }
        }
    }

    /// <summary>
    /// The controller writes its state into the same JSON object as the base flag.
    /// </summary>
    public override JSONClass SaveForSceneLoader()
    {
        JSONClass json = base.SaveForSceneLoader();
        m_Controller.SaveToSceneLoader(json);
        return json;
    }

    public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);
        // Loading always creates a new controller, replacing any controller assigned before.
        m_Controller = new ArenaBaseController();
        m_Controller.LoadFromSceneLoader(json, loader);
    }

    public override object[] MessageWasReceived(byte cmdId, MessageInfo info)
    {
        var res = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.ServerUpdateForceField:
                // Checks both the count and the types before casting, so a malformed message is
                // logged instead of throwing.
                if (info.m_DataSize == 2 &&
                    (res[0] is byte && res[1] is bool))
                {
                    SFS((byte)res[0], (bool)res[1]);
                }
                else
                {
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                }
                break;
        }

        return res;
    }
}
