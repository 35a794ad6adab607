/*
 * Base for networked arena objects. On Awake it caches the transform and sets the collider layer.
 * It provides overridable lifecycle hooks for setup, arena start, tutorial, per-frame update and
 * scene save or load, each with an empty default. It also writes and reads the net id as JSON and
 * broadcasts Launch, SyncIntPosition and Arrived RPCs to all connections. m_MyGameManager must be
 * assigned before GetLocalPosition or any RPC helper is used.
 */
using SimpleJSONExt;
using UnityEngine;

public class ArenaObject : UnnyNetView
{
    public delegate void EventMethod();

    [System.NonSerialized]
    public GameManager m_MyGameManager;
    [System.NonSerialized]
    public Transform m_Transform;

    [System.NonSerialized]
    public int m_SceneUniqueId;

    /// <summary>
    /// Mark that this object is from ArenaManager. Is necessary for scene loading
    /// </summary>
    [System.NonSerialized]
    public int m_MyArenaIndex;

    /// <summary>
    /// Changed only through SetObjectActive; IsObjectActive reports this field, not the
    /// GameObject's own active state.
    /// </summary>
    protected bool m_IsActive = true;

    protected virtual void ApplyNormalLayer()
    {
        CollidersLayerHelper.SetArenaObjectLayerForObject(gameObject);
    }

    /// <summary>
    /// The transform is cached before ApplyNormalLayer, so overrides of that hook can already use
    /// m_Transform.
    /// </summary>
    protected virtual void Awake()
    {
        m_Transform = transform;
        ApplyNormalLayer();
    }

    /// <summary>
    /// Call after object added to GameManager.m_AllArenaObject and GameManager was initialized.
    /// </summary>
    public virtual void PrepareToWork()
    {
    }

    /// <summary>
    /// Call when arena started.
    /// </summary>
    public virtual void ArenaStarted()
    {
    }

    public virtual void PrepareForTutorial()
    {
    }

    public virtual void StopTutorial()
    {
    }

    public virtual JSONClass SaveForSceneLoader()
    {
        return new JSONClass();
    }

    public virtual void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
    }

    public virtual void UpdateArenaObject(float deltaTime)
    {
    }

    /// <summary>
    /// Offset from the game manager's position in world axes; it is not rotated into the manager's
    /// frame.
    /// </summary>
    public Vector3 GetLocalPosition()
    {
        return m_Transform.position - m_MyGameManager.m_Transform.position;
    }

    /// <summary>
    /// net_id is written only when it is non-zero and save_netid is set, so an unassigned id is
    /// left out.
    /// </summary>
    public virtual JSONClass Serialize(bool save_netid)
    {
        JSONClass json = new JSONClass();
        if (this.m_NetId != 0 && save_netid)
            json["net_id"].AsInt = this.m_NetId;
        return json;
    }

    public virtual void Deserialize(SimpleJSONExt.JSONNode json, bool load_netid)
    {
        if (load_netid)
        {
            // The stored int is narrowed to ushort and registered for the server player.
            int t = json["net_id"].AsInt;
            UnnyNet.AssignNetViewId(this, UnnyNet.m_ServerPlayer, (ushort)t);
        }
    }

    public bool IsObjectActive()
    {
        return m_IsActive;
    }

    /// <summary>
    /// Keeps the flag and the GameObject's activity in step.
    /// </summary>
    public void SetObjectActive(bool active)
    {
        m_IsActive = active;
        gameObject.SetActive(active);
    }

    public virtual void ResetObject()
    {
    }

    #region Net Methods

    /// <summary>
    /// Receivers such as FlagTurtle expect exactly one byte parameter.
    /// </summary>
    public void SyncIntPosition(byte pos)
    {
        m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.SyncIntPosition, pos);
    }

    public void LaunchObject()
    {
        m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.Launch);
    }

    public virtual void ObjectArrived()
    {
        m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.Arrived);
    }

    public virtual void LockStatusWasChanged(bool locked)
    {

    }

    public void SetLocalState(Vector3 pos, Quaternion rot)
    {
        m_Transform.localPosition = pos;
        m_Transform.localRotation = rot;
    }

    /// <summary>
    /// Sent as a byte command id, so the declaration order defines the numbers on the wire.
    /// Reordering or inserting members changes the ids for every peer.
    /// </summary>
    protected enum UnnyMessages
    {
        ServerSyncPosition,
        ServerSyncRotation,
        ServerSyncEverything,
        ServerSetState,
        ServerUpdateBuff,
        ServerActivateBuff,
        ServerUpdatePointProgress,
        ServerUpdateForceField,
        ServerTakeFlag,
        ServerDropFlag,
        ServerReturnFlag,
        ServerCaptureFlag,
        ServerWait,
        ServerOn,
        ServerOff,
        ServerStates,
        ClientPressTrigger,
        /// <summary>
        /// params: net_id, mob prefab UID, save data of mob (JSON)
        /// </summary>
        MobWasCreated,
        Launch,
        SyncIntPosition,
        Arrived,
        RocketLaunched
    }

    #endregion
}
