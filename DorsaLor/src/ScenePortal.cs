/*
 * Marks a portal as active once a player character enters its trigger, and shows portal GUI for
 * the character this client owns. On the server, entry calls SetState(Active), which turns the
 * glow blue, shows the Animation child and sends ServerSetState to all connections. Clients
 * receive that message in MessageWasReceived and run the same SetState path through SSetState.
 * Enter and exit raise GUIEventManager portal events only for the owned character. The state is
 * saved as its enum name, and the location name travels through the scene loader.
 */
using UnityEngine;
using static UnnyNet;
using SimpleJSONExt;

public class ScenePortal : ArenaObject
{
    public string m_LocName = "EmptyName";

    private GlowAndParticlesAnimation m_Glow;
    private GameObject m_Animation;
    private ObjectState m_State;

    private bool m_DisplayGUI;
    /// <summary>
    /// Remembers the owned character from the last enter, so exit can match its collider.
    /// </summary>
    private GamePlayer m_MyPlayerCollider;

    public bool IsActive()
    {
        return m_State == ObjectState.Active;
    }

    public override void ResetObject()
    {
        base.ResetObject();
        m_State = ObjectState.None;
    }

    protected override void Awake()
    {
        base.Awake();
        // The glow starts neutral; SetState switches it to blue on activation.
        m_Glow = m_Transform.GetComponentInChildren<GlowAndParticlesAnimation>();
        if (m_Glow != null)
        {
            m_Glow.ChangeColor(PrefabManager.NeutralColor);
        }

        Transform animation = m_Transform.Find("Animation");
        if (animation != null)
        {
            m_Animation = animation.gameObject;
        }
    }

    private void OnTriggerEnter(Collider collision)
    {
        GamePlayer player = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
        if (player != null)
        {
            if (GameManager.IsServer())
            {
                SetState(ObjectState.Active);
            }

            if (player.IsCharacterMine())
            {
                m_DisplayGUI = true;
                m_MyPlayerCollider = player;
                GUIEventManager.OnScenePortalEnter(this);
            }
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        // m_DisplayGUI is checked first, so m_MyPlayerCollider has been set by an earlier enter
        // before it is dereferenced.
        if (m_DisplayGUI && m_MyPlayerCollider.GetComponent<Collider>() == collision)
        {
            m_DisplayGUI = false;
            GUIEventManager.OnScenePortalExit(this);
        }
    }



    protected void SSetState(byte state)
    {
        SetState((ObjectState)state);
    }

    protected void SetState(ObjectState newState)
    {
        // Effects run only on a change into Active; any other new state just updates m_State
        // below.
        if (newState != m_State)
        {
            if (newState == ObjectState.Active)
            {   
                if (m_Glow != null)
                {
                    m_Glow.ChangeColor(PrefabManager.BlueColor);
                }
                if (m_Animation != null)
                {
                    m_Animation.SetActive(true);
                }

                m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerSetState,
                new object[]
                {
                    (byte)newState
                });
            }
        }

        m_State = newState;
    }

    /********** SAVING *********/

    public override JSONClass Serialize(bool save_netid)
    {
        JSONClass json = base.Serialize(save_netid);

        json["state"] = m_State.ToString();

        return json;
    }

    public override void Deserialize(JSONNode json, bool load_netid)
    {
        base.Deserialize(json, load_netid);
        // A missing or unknown state name parses to default(ObjectState); loading sets the field
        // directly without touching the glow or the animation.
        m_State = EnumHelper.ParseEnum<ObjectState>(json["state"]);
    }

    public bool IsPortalActive()
    {
        return m_State == ObjectState.Active;
    }

    public override JSONClass SaveForSceneLoader()
    {
        JSONClass json = base.SaveForSceneLoader();

        json["name"] = m_LocName;

        return json;
    }

    public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);
        // Reads back the name written by SaveForSceneLoader.
        m_LocName = json["name"];
    }

    /***********************************/
    /**** RPC FUNCTIONS  START *********/

    public override object[] MessageWasReceived(byte cmdId, MessageInfo info)
    {
        object[] ret = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.ServerSetState:
                {
                    // The message must carry exactly one byte, the ObjectState value sent by
                    // SetState; anything else is logged and ignored.
                    if ((info.m_DataSize == 1) &&
                   (ret[0] is byte))
                    {
                        SSetState((byte)ret[0]);
                    }
                    else
                    {
                        Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                    }
                    break;
                }
            default:
                break;
        }
        return ret;
    }

    /**** RPC FUNCTIONS  FINISH **********/
    /************************************/
}
