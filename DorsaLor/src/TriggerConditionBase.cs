/*
 * Holds a trigger's state. Whenever the state changes, every effect whose required state matches
 * is applied to its listed target objects. On the server, ActivateTrigger applies the change
 * locally through SStates and broadcasts it as a ServerStates RPC. Clients apply it when that
 * message arrives, and Deserialize restores it from a snapshot. A change reaches an object through
 * its TriggerEffectBase or, failing that, its ObjectsAnimationBase. A repeatable trigger in the
 * Active state returns to None after m_RepeatPeriod, so the same activation can fire again.
 */
using System.Collections;
using UnityEngine;
using static UnnyNet;
using SimpleJSONExt;

public class TriggerConditionBase : ArenaObject
{
    [System.Serializable]
    public struct ChangeStates
    {
        public GameObject m_GameObject;
        public ObjectState m_NewState;
        public float m_Delay;
    }

    [System.Serializable]
    public struct EffectType
    {
        /// <summary>
        /// Change list applied when the trigger enters m_RequiredState.
        /// </summary>
        public ChangeStates[] m_ChangeStates;
        public ObjectState m_RequiredState;
    }

    public bool m_Repeatable = false;
    public float m_RepeatPeriod = 0;
    public int m_Priority = 0;
    public bool m_Synchronizable = true;
    /// <summary>
    /// Countdown that SStates resets to m_RepeatPeriod on every state change.
    /// </summary>
    private float m_TimeToRepeat;

    protected ObjectState m_State = ObjectState.None;

    public EffectType[] m_Effects;

    public override void ResetObject()
    {
        base.ResetObject();
        m_State = ObjectState.None;
        m_Priority = 0;
    }

    public override JSONClass SaveForSceneLoader()
    {
        var ret = base.SaveForSceneLoader();
        ret["repeat"].AsBool = m_Repeatable;
        ret["synch"].AsBool = m_Synchronizable;
        ret["period"].AsFloat = m_RepeatPeriod;
        ret["priority"].AsInt = m_Priority;
        ret["class"] = GetType().ToString();

        if (m_Effects != null && m_Effects.Length > 0)
        {
            for (var i = 0; i < m_Effects.Length; ++i)
            {
                // Layout: effect[i].state holds the required state name, and effect[i].change[j]
                // holds the new state name, the target id and the delay.
                ret["effect"][i]["state"] = m_Effects[i].m_RequiredState.ToString();
                if (m_Effects[i].m_ChangeStates != null && m_Effects[i].m_ChangeStates.Length > 0)
                {
                    for (var j = 0; j < m_Effects[i].m_ChangeStates.Length; ++j)
                    {
                        ret["effect"][i]["change"][j]["state"] = m_Effects[i].m_ChangeStates[j].m_NewState.ToString();
                        // The id is the target transform's instance ID, which loading resolves
                        // again through GetGameObjectById.
                        ret["effect"][i]["change"][j]["id"].AsInt = m_Effects[i].m_ChangeStates[j].m_GameObject.transform.GetInstanceID();
                        ret["effect"][i]["change"][j]["delay"].AsFloat = m_Effects[i].m_ChangeStates[j].m_Delay;
                    }
                }
                else
                {
                    Debug.Log("Error in Effects of " + name);
                }
            }
        }

        return ret;
    }

    public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);
        m_Repeatable = json["repeat"].AsBool;
        m_Synchronizable = json["synch"].AsBool;
        m_RepeatPeriod = json["period"].AsFloat;
        m_Priority = json["priority"].AsInt;

        // Taken from the loader so that SStates can resolve targets by id.
        m_MyGameManager = loader.m_MyGameManager;
        var effect = json["effect"].AsArray;
        if (effect != null)
        {
            m_Effects = new EffectType[effect.Count];
            for (var i = 0; i < m_Effects.Length; ++i)
            {
                var changes = effect[i]["change"].AsArray;
                m_Effects[i].m_ChangeStates = new ChangeStates[changes.Count];

                // Enum values are parsed back from the names written when saving.
                m_Effects[i].m_RequiredState = EnumHelper.ParseEnum<ObjectState>((string)effect[i]["state"]);

                for (var j = 0; j < m_Effects[i].m_ChangeStates.Length; ++j)
                {
                    m_Effects[i].m_ChangeStates[j].m_NewState = EnumHelper.ParseEnum<ObjectState>((string)changes[j]["state"]);
                    m_Effects[i].m_ChangeStates[j].m_GameObject = loader.GetGameObjectById(changes[j]["id"].AsInt);
                    m_Effects[i].m_ChangeStates[j].m_Delay = changes[j]["delay"].AsFloat;
                    // A missing target is only logged, and SStates later skips it.
                    if (m_Effects[i].m_ChangeStates[j].m_GameObject == null)
                    {
                        Debug.LogError("Error in LoadFromSceneLoader - null obj : " + name + " i = " + j + " ;id = " +
                            changes[j]["id"].AsInt);
                    }
                }
            }
        }
    }

    public override JSONClass Serialize(bool save_netid)
    {
        var json = base.Serialize(save_netid);
        json["state"] = m_State.ToString();
        return json;
    }
    public override void Deserialize(JSONNode json, bool load_netid)
    {
        base.Deserialize(json, load_netid);
        // Clients always take the saved state, while the server does so only when m_Synchronizable
        // is set. Effects are then applied immediately with target id 0.
        if (!GameManager.IsServer() || m_Synchronizable)
        {
            m_State = EnumHelper.ParseEnum<ObjectState>((string)json["state"]);
            if (m_State != ObjectState.None)
                SStates((ushort)m_State, 0, true);
        }
    }

    public override void UpdateArenaObject(float deltaTime)
    {
        base.UpdateArenaObject(deltaTime);
        // Only Active repeats. After m_RepeatPeriod the state returns to None, so the next
        // ActivateTrigger with Active is no longer ignored as a duplicate.
        if (m_State == ObjectState.Active && m_Repeatable)
        {
            m_TimeToRepeat -= Time.deltaTime;
            if (m_TimeToRepeat <= 0)
            {
                m_State = ObjectState.None;
            }
        }
    }

    IEnumerator SetEffect(TriggerEffectBase effect, BaseObject target, ObjectState newState, float delay)
    {
        yield return new WaitForSeconds(delay);
        effect.SetState(target, newState, m_Priority, false);
    }

    IEnumerator SetAnimation(ObjectsAnimationBase anim, ObjectState newState, float delay)
    {
        yield return new WaitForSeconds(delay);
        anim.SetState(newState, m_Priority);
    }

    protected virtual void StateWasChanged()
    {

    }

    /// <summary>
    /// Central state switch used by the server, by received messages and by Deserialize. It sets
    /// the state and restarts the repeat countdown, then walks every effect. For each matching
    /// effect it resolves the target once and passes each change to the object's TriggerEffectBase
    /// or, if there is none, its ObjectsAnimationBase.
    /// </summary>
    protected void SStates(ushort state, ushort instanceId, bool loadedFromServer = false)
    {
        var newState = (ObjectState)state;
        m_State = newState;
        m_TimeToRepeat = m_RepeatPeriod;
        for (var i = 0; i < m_Effects.Length; ++i)
        {
            if (m_Effects[i].m_RequiredState != m_State)
                continue;

            var target = m_MyGameManager.GetObjectById(instanceId);
            for (var j = 0; j < m_Effects[i].m_ChangeStates.Length; ++j)
            {
                if (m_Effects[i].m_ChangeStates[j].m_GameObject == null)
                    continue;

                var e = m_Effects[i].m_ChangeStates[j].m_GameObject.GetComponentInChildren<TriggerEffectBase>();
                if (e != null)
                {
                    // Snapshot restores skip the delay so that loaded state appears at once. Live
                    // changes wait m_Delay.
                    if (loadedFromServer)
                    {
                        e.SetState(target, m_Effects[i].m_ChangeStates[j].m_NewState, m_Priority, loadedFromServer);
                    }
                    else
                    {
                        StartCoroutine(SetEffect(e, target, m_Effects[i].m_ChangeStates[j].m_NewState, m_Effects[i].m_ChangeStates[j].m_Delay));
                    }
                }
                else
                {
                    var pl = m_Effects[i].m_ChangeStates[j].m_GameObject.GetComponentInChildren<ObjectsAnimationBase>();
                    if (pl != null)
                    {
                        // Animation changes are always delayed, even when the state was loaded
                        // from the server.
                        StartCoroutine(SetAnimation(pl, m_Effects[i].m_ChangeStates[j].m_NewState, m_Effects[i].m_ChangeStates[j].m_Delay));
                    }
                    else
                    {
                        Debug.LogError("Effect wasn't found " + m_Effects[i].m_ChangeStates[j].m_GameObject.name);
                    }
                }
            }
        }
        // Subclass hook that runs after all effects are applied or scheduled.
        StateWasChanged();
    }

    protected void ActivateTrigger(ObjectState newState, BaseObject target)
    {
        // Setting the same state again does nothing, which also prevents a duplicate RPC.
        if (m_State == newState)
            return;

        // Only the server changes state. Elsewhere the call has no effect, and clients wait for
        // ServerStates.
        if (GameManager.IsServer())
        {
            // 0 is sent when there is no target.
            ushort instanceId = 0;
            if (target != null)
                instanceId = target.m_InstanceId;

            SStates((ushort)newState, instanceId);
            m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerStates, (ushort)newState, instanceId);
        }
    }

    public override object[] MessageWasReceived(byte cmdId, MessageInfo info)
    {
        var res = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.ServerStates:
                // Expects exactly two ushort values: the new state and the target instance id.
                if (info.m_DataSize == 2 && res[0] is ushort && res[1] is ushort)
                {
                    SStates((ushort)res[0], (ushort)res[1]);
                }
                else
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                break;
        }

        return res;
    }
}
