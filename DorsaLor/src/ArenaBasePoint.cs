/*
 * Arena base object that owns an ArenaBaseController and feeds it the default team tag every
 * update. In InitObject only the instance responsible for decisions hands the controller its field
 * and heal callbacks. That instance sends force field changes to all connections by RPC, and
 * receivers apply them in ApplyMessage. Its own health and the controller's groups are saved and
 * loaded alongside the base object data.
 */
using UnityEngine;
using SimpleJSONExt;

public class ArenaBasePoint : BaseObject {
    public override void KillObject(ushort killTime, bool dropItems)
    {
		base.KillObject(killTime, dropItems);

		// The arena manager is told only after the base kill logic has run.
		m_MyGameManager.m_ArenaManager.ArenaBaseWasDestroyed(this);
    }

    protected override void MobTagWasChanged()
    {
        base.MobTagWasChanged();
    }

    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        // Passes m_DefaultMobTag on every update, so online towers keep taking the base's tag.
        m_Controller.FixedUpdateObject(deltaTime, m_DefaultMobTag, m_MyGameManager.IsResponsibleForDecisions());
    }

    protected void ForceFieldState(byte groupNum, bool active)
    {
        m_Controller.m_Groups[groupNum].m_ForceField.SetActive(active);
    }

    //RPC
    void UpdateFields(byte groupNum, bool active)
    {
        // Sends the group index and the new state; ApplyMessage accepts exactly this byte and bool
        // pair.
        m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerUpdateForceField, new object[] { groupNum, active });
    }

    void HealTower(byte groupNum)
    {
        foreach (ArenaBaseTower t in m_Controller.m_Groups[groupNum].m_Towers)
        {
            if (t == null || t.HitPoints == t.MaxHitPoints)
                continue;

            // Heals one HealPeriod's share of a full bar, rounded to the nearest integer and
            // capped at max. With MaxHitPoints 200 and RepairTime 10 this adds 20, so 190 becomes
            // 200.
            t.HitPoints = Mathf.Min(t.MaxHitPoints, (int)(t.HitPoints + t.MaxHitPoints * ArenaBaseController.HealPeriod / m_Controller.RepairTime + 0.5f));

			t.SendSetHPCommand();
        }
    }

    public override bool InitObject()
    {
        if (!base.InitObject())
        {
            return false;
        }

        mobTag = m_DefaultMobTag;

        // Only the deciding side registers callbacks, so only it sends field RPCs and heals
        // towers.
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_Controller.ApplyMobTag(m_DefaultMobTag, UpdateFields, HealTower);
        }
        else
        {
            m_Controller.ApplyMobTag(m_DefaultMobTag, null, null);
        }

        ApplyDifficultyLevel();

        return true;
    }

    public int m_BaseHitPoints = 500;
    public int m_HitPointsPerLevel = 100;
    
    private void ApplyDifficultyLevel()
    {
        // Only m_BaseHitPoints is applied here.
        MaxHitPoints = m_BaseHitPoints;
    }

    // Saving/Loading
    public override SimpleJSONExt.JSONClass SaveToSceneLoader()
    {
        SimpleJSONExt.JSONClass json = base.SaveToSceneLoader();

        json["base_hp"].AsInt = m_BaseHitPoints;
        json["level_hp"].AsInt = m_HitPointsPerLevel;

        m_Controller.SaveToSceneLoader(json);

        return json;
    }

    public override void LoadFromSceneLoader(JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);

        m_BaseHitPoints = node["base_hp"].AsInt;
        m_HitPointsPerLevel = node["level_hp"].AsInt;

        // A fresh controller replaces any inspector-assigned one before the groups are read from
        // the node.
        m_Controller = new ArenaBaseController();

        m_Controller.LoadFromSceneLoader(node, loader);
    }

    public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
    {
        base.ApplyMessage(cmdId, info, arg);

		switch ((UnnyMessages)cmdId)
		{
			case UnnyMessages.ServerUpdateForceField:
                // The argument count and both types are checked before casting; anything else is
                // logged as an error.
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is bool)
                {
                    ForceFieldState((byte)arg[0], (bool)arg[1]);
                    break;
                }
                Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                break;
        }
    }

    public BaseObject.MobTag				m_DefaultMobTag;
    public ArenaBaseController              m_Controller;
}
