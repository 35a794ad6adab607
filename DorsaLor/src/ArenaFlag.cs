/*
 * A capture-the-flag flag with three states: OnBase, Taken and Dropped. Trigger contacts in
 * CheckGameObject pick an action. TakeFlag, ReturnFlag, DropFlag and CaptureFlag each apply the
 * change locally through STF, SRF, SDF or SCF, then send a sequenced RPC. Other peers run the same
 * S-method from MessageWasReceived, so every copy goes through identical steps. While carried, the
 * flag hangs from a pooled helper that follows the player. On the decision-making peer, entering
 * Dropped starts a timer that returns the flag. Immunity windows block pickups just after a reset.
 * The static DoIHaveFlag tracks whether the local character carries a flag, for the GUI.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;

using DorsaLor.Mobs.Welrora;
using DorsaLor.Info;

public class ArenaFlag : ArenaObject, ILocalPosition
{
	public const float FlagReturnTime = 10f;

	public enum FlagState
	{
		OnBase,
		Taken,
		Dropped
	}

	public enum FlagDropReason
	{
		None,
		ClientDecided,
		Towers,
		PlayerGotKilled
	}


    /// <summary>
    /// The same 10 seconds drives the auto-return after a drop and the hidden period in
    /// ReturnTurtle.
    /// </summary>
    const float m_MaxDropedTime = 10f;

    /// <summary>
    /// This is the flag's home parent, captured in PrepareToWork. Code elsewhere treats a parent
    /// that is not this transform as "away from base".
    /// </summary>
    Transform m_BaseObject;

    FlagState _FlagState = FlagState.OnBase;
    public FlagState m_FlagState
    {
        get {return _FlagState;}
        // The setter acts only on a real change, so setting Dropped twice does not restart the
        // timer. On the deciding peer, Taken to Dropped starts the 10-second return, and any other
        // new state, such as a pickup at 4 seconds, stops it.
        set
        {
            if (_FlagState != value)
            {
                _FlagState = value;

                if (m_MyGameManager != null && m_MyGameManager.IsResponsibleForDecisions())
                {
                    if (_FlagState == FlagState.Dropped)
                        m_DropCoroutine = StartCoroutine(WaitDropTimeToReturnTheFlag());
                    else if (m_DropCoroutine != null)
                    {
                        StopCoroutine(m_DropCoroutine);
                        m_DropCoroutine = null;
                    }
                }
            }
        }
    }

    public BaseObject.MobTag m_FlagTag;

    float m_ImmuneTime = 0f;

    BuffBase m_ActiveDebuff = null;

    GameObject m_FollowHelper = null;

    Coroutine m_DropCoroutine = null;

    GameObject m_FlagObject = null;

    #region ArenaObject
    public override JSONClass Serialize(bool save_netid)
    {
        JSONClass objJSON = base.Serialize(save_netid);

        // Position is packed into Vector3Short, so each axis is cast to short and fractional parts
        // are lost.
        Vector3Short pos = new Vector3Short(GetLocalPosition());
        objJSON["tag"].AsInt = (int)m_FlagTag;
        objJSON["state"].AsInt = (int)m_FlagState;
        objJSON["x"].AsInt = (int)pos.x;
        objJSON["y"].AsInt = (int)pos.y;
        objJSON["z"].AsInt = (int)pos.z;

        // The carrier id is written only when the flag is away from its base. A missing follower
        // is sent as 0.
        if (m_FlagState == FlagState.Taken && m_Transform.parent != m_BaseObject)
        {
            GamePlayer player = m_FollowingPlayer;
            objJSON["player_id"].AsInt = player != null ? player.m_InstanceId : 0;
        }

        return objJSON;
    }

    public Transform GetBasePosition()
    {
        return m_BaseObject;
    }

    public override void Deserialize(JSONNode json, bool load_netid)
    {
        base.Deserialize(json, load_netid);

        m_FlagTag = (BaseObject.MobTag) json["tag"].AsInt;
        // This assignment goes through the property, so on the deciding peer a Dropped state
        // starts the return timer here too.
        m_FlagState = (FlagState) json["state"].AsInt;
        Vector3Short pos;
        pos.x = (short)json["x"].AsInt;
        pos.y = (short)json["y"].AsInt;
        pos.z = (short)json["z"].AsInt;

        if (m_FlagState == FlagState.Taken)
        {
            ushort playerId = (ushort)json["player_id"].AsInt;

            // If the carrier is not known on this peer, the flag is parked at the saved position
            // under the game manager's transform instead of following.
            GamePlayer player = m_MyGameManager.GetMobById(playerId) as GamePlayer;
            if (player != null)
            {
                m_ActiveDebuff = m_MyGameManager.m_ZeroPlayer.GetFlagDebuffFromObject(player);
                FollowPlayer(player);
                m_MyGameManager.m_EventManager.OnArenaFlagWasTaken(player.GetPlayerInfo(), this);
            }
            else
            {
                m_Transform.parent = m_MyGameManager.m_Transform;
                m_Transform.localPosition = pos.GetFloatVector();
            }
        }
        else if (m_FlagState == FlagState.OnBase)
        {
            // A flag that is on its base is fully reset, which also starts the 1-second immunity.
            ResetObject();
            m_MyGameManager.m_EventManager.OnArenaFlagWasReturned(this);
        }
        else
        {
            m_Transform.parent = m_MyGameManager.m_Transform;
            m_Transform.localPosition = pos.GetFloatVector();
            m_MyGameManager.m_EventManager.OnArenaFlagWasReturned(this);
        }
    }
    #endregion

    public GamePlayer m_FollowingPlayer { get; private set; }

    void StopFollowing()
    {
        if (m_FollowHelper != null)
        {
            // The helper goes back to the prefab pool rather than being destroyed. FollowPlayer
            // takes a new one on the next pickup.
            PrefabsBuffer.LetPrefabGo(m_FollowHelper);
            m_FollowHelper = null;
        }

        m_FollowingPlayer = null;
    }

    static Vector3 FlagTranslateOnChar = new Vector3 (0, 1, -0.4f);

    void FollowPlayer(GamePlayer player)
    {
        m_FollowingPlayer = player;

        if (m_FollowHelper == null)
            m_FollowHelper = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.FlagFollowHelper);
        
        Transform helperTransform = m_FollowHelper.transform;
        LocalTransformFollowerWithRotation followScript = m_FollowHelper.GetComponent<LocalTransformFollowerWithRotation>();

        followScript.SetParent(player.m_Transform);
        m_Transform.parent = helperTransform;
        m_Transform.localPosition = FlagTranslateOnChar;
        m_Transform.localRotation = Quaternion.Euler(0, 45, 0);

    }

    public override void PrepareToWork()
    {
        base.PrepareToWork();
        // This must run before ResetObject. Otherwise m_BaseObject is still unset and the reset
        // detaches the flag instead of parenting it to its base.
        m_BaseObject = transform.parent;
    }

    public override void ResetObject()
    {
        base.ResetObject();

        // The flag is reparented before StopFollowing, so it is never left under a helper that is
        // going back to the pool.
        m_Transform.parent = m_BaseObject;
        StopFollowing();
        // Setting OnBase through the property stops any pending drop timer.
        m_FlagState = FlagState.OnBase;
        m_Transform.localPosition = Vector3.up;
        m_Transform.localRotation = Quaternion.identity;

        // For one second after the reset, IsImmuned blocks new pickups and captures.
        m_ImmuneTime = UnnyNet.m_LastRealtime + 1f;

    }

    void FlagCarrierWasKiled(BaseObject player)
    {
        // This is subscribed in TakeFlag, so a carrier's death drops the flag where the carrier
        // died.
        DropFlag(player as GamePlayer, player.GetLocalPosition(), FlagDropReason.PlayerGotKilled);
    }

    public static void MyCharTookTheFlag()
    {
        DoIHaveFlag = true;
        GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_a_flag_deliver"), FENNOVO.GUICanvasMessage.Kind.Normal);
        GameManager gameManager = GameManager.GetGameManager();
        // A route guide starts from the local player to their own team's victory point.
        FENNOVO.GUIManager.m_Instance.StartWayTutorial(gameManager.m_MyPlayer, (gameManager.m_BuildingManager as BuildingManagerArena).GetVictoryTransform(gameManager.m_MyPlayer.mobTag));
    }

    public static void MyCharDroppedTheFlag()
    {
        DoIHaveFlag = false;
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    static bool m_DoIHaveFlag = false;

    public static bool DoIHaveFlag
    {
        get {
            return m_DoIHaveFlag;
        }
        private set {
            // The GUI event fires only when the value actually changes.
            if (m_DoIHaveFlag != value)
            {
                m_DoIHaveFlag = value;
                GUIEventManager.OnArenaFlagAction();
            }
        }
    }

    IEnumerator WaitDropTimeToReturnTheFlag()
    {
        yield return new WaitForSeconds(m_MaxDropedTime);
        // The return has no player, so it goes out as id 0 and shows the "flag returned" message.
        ReturnFlag(null);
    }

    #region Sync messages
    public void STF(ushort playerId)
    {
        GamePlayer player = m_MyGameManager.GetMobById(playerId) as GamePlayer;
        // An unknown id resolves to null, and STF then does nothing.
        STF(player);
    }

    void STF(GamePlayer player)
    {
        if (player != null)
        {
            m_FlagState = FlagState.Taken;
            FollowPlayer(player);
            m_ActiveDebuff = m_MyGameManager.m_ZeroPlayer.ApplyFlagDebuff(player);
            m_MyGameManager.m_EventManager.OnArenaFlagWasTaken(player.GetPlayerInfo(), this);

            if (m_MyGameManager.m_MyPlayer != null)
            {
                // If the local player's team owns this flag, the enemies' sound plays. Otherwise
                // the local team's pickup sound plays.
                if (m_MyGameManager.m_MyPlayer.mobTag == m_FlagTag)
                {
                    PlanetAmbientSounds.PlayFlagWasTakenByEnemies();
                }
                else
                {
                    PlanetAmbientSounds.PlayFlagWasTaken();
                }
            }
        }
    }
		
    public void SRF(ushort playerId)
    {
        ResetObject();

        // An id of 0 means the drop timer returned the flag. A non-zero id means a teammate
        // touched it.
        if (playerId != 0)
        {
            GamePlayer player = m_MyGameManager.GetMobById(playerId) as GamePlayer;
            m_MyGameManager.m_EventManager.OnArenaFlagWasReturned(player.GetPlayerInfo(), this);
        }
        else
        {
            m_MyGameManager.m_EventManager.OnArenaFlagWasReturned(null, this);
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_a_flag_return"), FENNOVO.GUICanvasMessage.Kind.Normal);
        }
    }
		
    public void SDF(ushort playerId, Vector3 pos, FlagDropReason reason)
    {
        m_FlagState = FlagState.Dropped;

        // Carrier cleanup runs only if the flag is away from its base. A flag still on its base
        // just changes state.
        if (m_Transform.parent != m_BaseObject)
        {
            GamePlayer player = m_FollowingPlayer;

            if (player != null)
            {
                player.RemoveBuff(m_ActiveDebuff);
                m_ActiveDebuff = null;

                PlayerInfo playerInfo = player.GetPlayerInfo();

                // A killer is reported only when the carrier is dead and the last killer is a
                // player.
                if (player.IsDead())
                {
                    GamePlayer killer = player.m_LastKiller as GamePlayer;
                    if (killer != null)
                        m_MyGameManager.m_EventManager.OnArenaFlagCarrierWasKilled(killer.GetPlayerInfo(), this);
                }
                m_MyGameManager.m_EventManager.OnArenaFlagFlagWasDropped(playerInfo, this);

                if (player == m_MyGameManager.m_MyPlayer)
                {
                    MyCharDroppedTheFlag();
                    if (reason == FlagDropReason.Towers)
                        GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_a_flag_tower"), FENNOVO.GUICanvasMessage.Kind.Warning);
                }
            }

            // The flag is placed under the game manager's transform at the drop position, and only
            // then is the follow helper released.
            m_Transform.parent = m_MyGameManager.m_Transform;
            m_Transform.localPosition = pos;
            StopFollowing();
        }

        // The component is re-enabled at the end of every drop.
        enabled = true;
    }

    public void SCF()
    {
        if (m_Transform.parent != m_BaseObject)
        {
            // The carrier must be read before ResetObject, because the reset calls StopFollowing,
            // which clears m_FollowingPlayer.
            GamePlayer player = m_FollowingPlayer;
            ResetObject();

            if (player != null)
            {
                player.RemoveBuff(m_ActiveDebuff);
                m_ActiveDebuff = null;
                m_MyGameManager.m_ArenaManager.FlagWasCaptured(player);
                m_MyGameManager.m_EventManager.OnArenaFlagWasCaptured(player.GetPlayerInfo(), this);
            }
        }
        else
        {
            ResetObject();
        }

        // No capture sound plays once the arena game is over.
        if (m_MyGameManager.m_MyPlayer != null && !m_MyGameManager.m_ArenaManager.m_GameOver)
        {
            if (m_MyGameManager.m_MyPlayer.mobTag == m_FlagTag)
            {
                PlanetAmbientSounds.PlayFlagCapturedByEnemies();
            }
            else
            {
                PlanetAmbientSounds.PlayFlagCaptured();
            }
        }

    }
    #endregion

    void TakeFlag(GamePlayer player)
    {
        // The death handler is attached before STF, so a death after pickup always drops the flag.
        // DropFlag and CaptureFlag detach it.
        player.m_MobWasKilled += FlagCarrierWasKiled;
        STF(player);

        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerTakeFlag, player.m_InstanceId);
    }

    void ReturnFlag(GamePlayer player)
    {
        // An id of 0 stands for "no player". SRF and its receivers read it that way.
        ushort id = 0;

        if (player != null)
            id = player.m_InstanceId;

        SRF(id);

        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerReturnFlag, id);
    }

    void DropFlag(GamePlayer player, Vector3 pos, FlagDropReason dropReason)
    {
        player.m_MobWasKilled -= FlagCarrierWasKiled;
        SDF(player.m_InstanceId, pos, dropReason);

        // Position travels as a Vector3Short, and receivers convert it back to floats.
        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerDropFlag, player.m_InstanceId, new Vector3Short(pos), (byte)dropReason);
    }

    /// <summary>
    /// The parameter is the flag sitting on its base that was touched. It is this carried flag that
    /// gets reset and scored.
    /// </summary>
    void CaptureFlag(ArenaFlag flag)
    {
        if (m_Transform.parent != m_BaseObject)
        {
            GamePlayer player = m_FollowingPlayer;
            // The handler is detached here because SCF clears the carrier through ResetObject.
            if (player != null)
                player.m_MobWasKilled -= FlagCarrierWasKiled;
        }
        SCF();

        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerCaptureFlag); 
    }

    void OnEnable()
    {
        if (!PrefabsBuffer.IsLoadingNow())
        {
            // Model creation is skipped while the prefab buffer is loading.
            StartCoroutine(WaitForPlayerToInitFlag());
        }
    }

    IEnumerator WaitForPlayerToInitFlag()
    {
        // The manager and a local player or spectator are awaited frame by frame, because the
        // model colour depends on the local side.
        while (m_MyGameManager == null)
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

        while (m_MyGameManager.m_MyPlayer == null && m_MyGameManager.m_Spectator == null)
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

        // A flag friendly to the local player gets the blue model, and any other flag gets the red
        // one.
        if (m_MyGameManager.IsMyFriend(m_MyGameManager.m_MyPlayer, m_FlagTag))
            m_FlagObject = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.Flag_Blue);
        else
            m_FlagObject = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.Flag_Red);

        Transform trm = m_FlagObject.transform;
        trm.parent = m_Transform;
        trm.localPosition = Vector3.zero;
    }

    public override void UpdateArenaObject(float deltaTime)
    {
        base.UpdateArenaObject(deltaTime);
        // The model hidden by ReturnTurtle reappears once the immunity runs out.
        if (m_FlagObject != null && !m_FlagObject.activeSelf && !IsImmuned())
            m_FlagObject.SetActive(true);
    }

    public void ReturnTurtle()
    {
        if (m_FlagObject != null)
            m_FlagObject.SetActive(false);

        // The model stays hidden and pickups stay blocked for 11 seconds: the 10-second drop time
        // plus one.
        m_ImmuneTime = UnnyNet.m_LastRealtime + m_MaxDropedTime + 1f;
    }

    public bool IsImmuned()
    {
        return UnnyNet.m_LastRealtime < m_ImmuneTime;
    }

    void CheckGameObject(Collider obj)
    {
        if (IsImmuned())
            return;

        // When the flag is not carried, an enemy of its team takes it. A teammate returns it only
        // if it is dropped, and a teammate touching it at base does nothing.
        if (m_FlagState != FlagState.Taken)
        {
            GamePlayer gamePlayer = CollidersLayerHelper.GetBaseObject(obj) as GamePlayer;
            if (gamePlayer != null && !gamePlayer.IsDead())
            {
                if (m_MyGameManager.IsMyEnemy(m_FlagTag, gamePlayer.mobTag))
                {
                    TakeFlag(gamePlayer);
                }
                else if (m_FlagState == FlagState.Dropped)
                {
                    ReturnFlag(gamePlayer);
                }
            }
        }
        else
        {
            // When the flag is carried, touching an ArenaFlag that is on its base and not immune
            // captures this flag.
            ArenaFlag flag = obj.GetComponent<ArenaFlag>();
            if (flag != null && !flag.IsImmuned() && flag.m_FlagState == FlagState.OnBase)
            {
                CaptureFlag(flag);
            }
        }


    }

    void OnTriggerStay(Collider collision)
    {
        CheckGameObject(collision);
    }

    void OnTriggerEnter(Collider collision)
    {
        CheckGameObject(collision);
    }

    public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {
        object[] ret = base.MessageWasReceived(cmdId, info);
        UnnyMessages cmdEnum = (UnnyMessages)cmdId;
        switch (cmdEnum)
		{
            case UnnyMessages.ServerTakeFlag:
                // Each message is accepted only with the expected argument count and types.
                // Anything else is logged and ignored.
                if (info.m_DataSize == 1 && ret[0] is ushort)
                    STF((ushort)ret[0]);
                else
                    Debug.LogError("Wrong parameters in " + cmdEnum);
                break;
            case UnnyMessages.ServerDropFlag:
                if (info.m_DataSize == 3 && ret[0] is ushort && ret[1] is Vector3Short && ret[2] is byte)
                    SDF((ushort)ret[0], ((Vector3Short)ret[1]).GetFloatVector(), (FlagDropReason)((byte)ret[2]));
                else
                    Debug.LogError("Wrong parameters in " + cmdEnum);
                break;
            case UnnyMessages.ServerReturnFlag:
                if (info.m_DataSize == 1 && ret[0] is ushort)
                    SRF((ushort)ret[0]);
                else
                    Debug.LogError("Wrong parameters in " + cmdEnum);
                break;
            case UnnyMessages.ServerCaptureFlag:
                // The capture message carries no arguments, so it is not checked.
                SCF();
                break;
        }
        return ret;
    }
}
