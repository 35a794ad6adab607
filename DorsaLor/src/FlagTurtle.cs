/*
 * Networked carrier that moves a flag along a hex-grid path through a RoadMovingObject and matches
 * its body animation to the movement status. InitTurtle must run before update or serialization,
 * and SetRealBody must supply the animator. Launch, position sync and arrival come in as RPCs. The
 * road state is saved under the "Train" key.
 */
using SimpleJSONExt;
using System.Collections.Generic;
using UnityEngine;
using static UnnyNet;

public class FlagTurtle : ArenaObject
{
    public RoadMovingObject m_RoadMoving;
    public ArenaFlag m_Flag;
    GameObject m_RealBody;

    const float TurtleDefaultVelocityKoef = 0.1f;
    const float TurtleDefaultReturnVelocityKoef = 1f;

    Animator m_Animator;

    /// <summary>
    /// Last animation state applied: 0 stopped, 1 moving, 2 returning. The Animator is written only
    /// when this state changes, so later velocity changes while moving are not reflected.
    /// </summary>
    int m_LastSpeed;

    /// <summary>
    /// Parents the body with zero local offset and rotation, then takes the first Animator found in
    /// its children.
    /// </summary>
    public void SetRealBody(GameObject obj)
    {
        m_RealBody = obj;
        Transform t = m_RealBody.transform;
        t.parent = m_Transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        m_Animator = m_RealBody.GetComponentInChildren<Animator>();
    }

    void StopAnimation()
    {
        if (m_LastSpeed != 0)
        {
            m_LastSpeed = 0;
            m_Animator.SetFloat(MobAnimation.Animation_Speed, 0f);
        }
    }

    /// <summary>
    /// Shows a notice when a different flag comes near while this turtle's own flag is not on its
    /// base.
    /// </summary>
    void ArenaObjectCameClose(ArenaObject obj)
    {
        ArenaFlag flag = obj as ArenaFlag;
        
        if (flag != null && flag != m_Flag && m_Flag.m_FlagState != ArenaFlag.FlagState.OnBase)
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_a_flag_noflag"), FENNOVO.GUICanvasMessage.Kind.Normal);
    }

    /// <summary>
    /// The old body is returned to the prefab buffer before the new one is attached.
    /// </summary>
    public void ChangeParent(GameObject obj)
    {
        PrefabsBuffer.LetPrefabGo(m_RealBody);
        SetRealBody(obj);
    }

    /// <summary>
    /// Needs a ColliderCallback component on this object to register the proximity handler.
    /// </summary>
    public void InitTurtle(List<int> path, HexGridSphereWithSkirts hexGrid, float velocity, ArenaFlag flag)
    {
        m_RoadMoving = new RoadMovingObject(this, path, hexGrid, velocity);
        m_Flag = flag;
        var cc = GetComponent<ColliderCallback>();
        cc.m_ColliderEventStartCallBackArenaObject = ArenaObjectCameClose;
    }

    public override JSONClass Serialize(bool save_netid)
    {
        JSONClass json = base.Serialize(save_netid);

        JSONClass trainJSON = new JSONClass();
        json["Train"] = trainJSON;
        m_RoadMoving.Serialize(trainJSON);

        return json;
    }

    public override void Deserialize(SimpleJSONExt.JSONNode json, bool load_netid)
    {
        base.Deserialize(json, load_netid);

        JSONClass trainJSON = json["Train"].AsObject;
        m_RoadMoving.Deserialize(trainJSON);
    }

    public override void UpdateArenaObject(float deltaTime)
    {
        base.UpdateArenaObject(deltaTime);
        m_RoadMoving.Update(deltaTime);
        
        switch (m_RoadMoving.m_Status)
        {
            case StationCenterLogic.TrainStatus.Moving:
                if (m_LastSpeed != 1)
                {
                    m_LastSpeed = 1;
                    // Animation speed is the road velocity divided by 0.1, so a velocity of 0.05
                    // plays at 0.5.
                    m_Animator.SetFloat(MobAnimation.Animation_Speed, m_RoadMoving.GetVelocity() / TurtleDefaultVelocityKoef);
                }
                break;

            case StationCenterLogic.TrainStatus.Returning:
                if (m_LastSpeed != 2)
                {
                    m_LastSpeed = 2;
                    m_Animator.SetFloat(MobAnimation.Animation_Speed, 3);
                }
                break;

            default:
                StopAnimation();
                break;
        }
    }

    /// <summary>
    /// Resets the road state with the given delay; the movement itself starts when the Launch
    /// message arrives.
    /// </summary>
    public void PrepareToLaunch(float delay)
    {
        m_RoadMoving.ResetState(delay, false);
    }

    public override object[] MessageWasReceived(byte cmdId, MessageInfo info)
    {
        var params_ = base.MessageWasReceived(cmdId, info);

        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.Launch:
                m_RoadMoving.LaunchCart();
                break;

            case UnnyMessages.SyncIntPosition:
                // Checks both the parameter count and the type before casting, and logs an error
                // otherwise.
                if (info.m_DataSize == 1 && params_[0] is byte)
                {
                    m_RoadMoving.SynchPosition((byte)params_[0]);
                }
                else
                {
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                }
                break;

            case UnnyMessages.Arrived:
                m_RoadMoving.TrainArrived();
                break;
        }
        return params_;
    }
}
