/*
 * Ties a scene object to a net id, its UnnyNet manager and an owning player. Outgoing calls go
 * into UnnyNet's queue through AddMessageToQueue, and PrepareMessageToSend turns a command and its
 * arguments into a byte payload with a three-byte header. Destruction is reported to UnnyNet.
 */
using UnityEngine;

public class UnnyNetView : MonoBehaviour
{
    public ushort m_NetId;
    public UnnyNet m_UnnyNet;

    #region Owner

    public UnnyNetPlayer m_Owner;
    
    #endregion

    #region Messages

    /// <summary>
    /// The default handler returns the message's unpacked data unchanged; subclasses may override
    /// it.
    /// </summary>
    public virtual object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {

        return info.m_UnpackedData;
    }

    public void SendMessageToServer(UnnyNet.MessageType messageType, byte cmdId, params object[] arg)
    {

        SendMessageRPC(messageType, UnnyNet.m_ServerPlayer, cmdId, arg);
    }
    
    public byte[] PrepareMessageToSend(byte cmdId, out int size, params object[] arg)
    {
        size = 0;
        if (m_UnnyNet.m_Disconnecting)
        {
            return null;
        }
        // Net id 0 is refused for ordinary views; only the UnnyNet instance, itself a view, may
        // send with it.
        if (m_NetId == 0 && !(this is UnnyNet))
        {
            Debug.LogError("Can't send message (NetId = 0)" + gameObject.name);
            return null;
        }

        
        byte[] msg = UnnyNetPacker.PackObject(out size, arg);

        // Header layout: net id low byte, net id high byte, then the command; for example net id
        // 258 (0x0102) gives 0x02, 0x01.
        msg[0] = (byte)m_NetId;
        msg[1] = (byte)(m_NetId >> 8);
        

        msg[2] = cmdId;
        return msg;
    }
    public bool SendMessageRPCWithSizeCheck(UnnyNet.MessageType messageType, UnnyNetPlayer player, byte cmdId, params object[] arg)
    {
        return m_UnnyNet.AddMessageToQueue(this, messageType, player, cmdId, false, arg);
    }

    public bool SendMessageRPC(UnnyNet.MessageType messageType, UnnyNetPlayer player, byte cmdId, params object[] arg)
    {
        return m_UnnyNet.AddMessageToQueue(this, messageType, player, cmdId, false, arg);
    }

    /// <summary>
    /// Queues exactly as SendMessageRPC does but passes true for the forced flag.
    /// </summary>
    public bool SendMessageRPCForced(UnnyNet.MessageType messageType, UnnyNetPlayer player, byte cmdId, params object[] arg)
    {
        return m_UnnyNet.AddMessageToQueue(this, messageType, player, cmdId, true, arg);
    }

    public void SendMessageRPC(UnnyNet.MessageType messageType, UnnyNetPlayer[] player, byte cmdId, params object[] arg)
    {
        // A null or empty player array sends nothing; otherwise the same arguments are queued once
        // per player and the individual results are ignored.
        if (player == null  || player.Length == 0)
            return;


        for (int i = 0; i < player.Length; i++)
        {
            m_UnnyNet.AddMessageToQueue(this, messageType, player[i], cmdId, false, arg);
        }

    }


    #endregion
    protected virtual void OnDestroy()
    {
        UnnyNet.UnnyNetViewWasDestroyed(this);
    }
}
