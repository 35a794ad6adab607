/*
 * Tracks one remote connection: recent latency samples, a running round-trip time, pooled storage
 * for incoming messages and a batch of outgoing messages. An incoming message takes a MessageInfo
 * from a free pool through PrepareNewIncommingMessage and waits in a received list until
 * ApplyAllMessages hands it to UnnyNet. Afterwards the MessageInfo returns to the pool and its
 * unpacked data goes back to UnnyNetPacker. A block set by BlockAllMessagesBefore holds back
 * reliable messages until a chosen command for a chosen view arrives. Outgoing messages collect in
 * a fixed array through AddMessageToSend and go out in order on SendAllMessages.
 */
using UnityEngine;
using System.Collections.Generic;





public class UnnyNetPlayer
{

    public const short FramesToSync = 30;
    private const short LatenciesCount = 20;

    public int m_ConnectionId;
    public int m_HostId;

    public short m_FramesToSyncLeft;

    /// <summary>
    /// The newest latency is at index 0 and the oldest at 19, an order AddLatency keeps; until 20
    /// samples arrive, the zero-filled slots pull the averages down.
    /// </summary>
    private float[] m_Latencies = new float[LatenciesCount];

    /// <summary>
    /// Sum and count cover every RTT ever added, not a recent window.
    /// </summary>
    int m_RttSum;
    int m_RttCount;

    #region Messages

    /// <summary>
    /// The reliable pool holds 256 MessageInfo objects and the unreliable one 32; for each kind,
    /// the free and received lists always total that count, since objects only move between the
    /// two.
    /// </summary>
    const int MaxMessagesCount = 256;
    const int MaxMessagesCountUnrelieable = 32;
    /// <summary>
    /// Seconds a reliable message may stay unapplied before ApplyAllMessages drops it.
    /// </summary>
    const float MessagesLifeTime = 60f;

    /// <summary>
    /// Identifies the message that ends a block: the receiving view's net id plus the command byte.
    /// </summary>
    class BlockInfo
    {
        public ushort m_BlockReceiverNetId;
        public byte m_BlockMessage;
    }
    BlockInfo m_BlockInfo;

    List<UnnyNet.MessageInfo> m_BufferMessages = new List<UnnyNet.MessageInfo>(MaxMessagesCount);
    List<UnnyNet.MessageInfo> m_ReceivedMessages = new List<UnnyNet.MessageInfo>(MaxMessagesCount);

    List<UnnyNet.MessageInfo> m_BufferMessagesUnreliable = new List<UnnyNet.MessageInfo>(MaxMessagesCount);
    List<UnnyNet.MessageInfo> m_ReceivedMessagesUnreliable = new List<UnnyNet.MessageInfo>(MaxMessagesCount);
    #endregion

    /// <summary>
    /// Creates every pooled MessageInfo up front with this player as sender, so receiving allocates
    /// no new objects.
    /// </summary>
    public UnnyNetPlayer()
    {
        for (int i = 0; i < MaxMessagesCount; i++)
        {
            UnnyNet.MessageInfo info = new UnnyNet.MessageInfo();
            info.m_Sender = this;
            m_BufferMessages.Add((info));
        }
        for (int i = 0; i < MaxMessagesCountUnrelieable; i++)
        {
            UnnyNet.MessageInfo info = new UnnyNet.MessageInfo();
            info.m_Sender = this;
            m_BufferMessagesUnreliable.Add((info));
        }
        
    }

    public float GetAverageLatency()
    {
        float f = 0f;
        for (int i = 0; i < LatenciesCount; i++)
        {
            f += m_Latencies[i];
        }
        return f / LatenciesCount;
    }

    /// <summary>
    /// Averages the newest samples, three by default; for example samples 30, 40 and 50 give 120 /
    /// 3 = 40.
    /// </summary>
    public float GetLastLatency(int frames = 3)
    {
        float f = 0f;
        for (int i = 0; i < frames && i < LatenciesCount; i++)
        {
            f += m_Latencies[i];
        }
        return f / frames;
    }

    public void AddLatency(float latency)
    {
        // Moves each sample one slot older, dropping index 19, then stores the new one at index 0.
        for (short i = LatenciesCount - 1; i > 0; i--)
        {
            m_Latencies[i] = m_Latencies[i - 1];
        }
        m_Latencies[0] = latency;
    }

    /// <summary>
    /// Returns the running mean with integer division; for example 100 then 141 gives 241 / 2 =
    /// 120.
    /// </summary>
    public int AddRtt(int rtt)
    {
        m_RttSum += rtt;
        m_RttCount++;

        return GetAverageRtt();

    }

    int GetAverageRtt()
    {
        return (int)m_RttSum / m_RttCount;
    }


    #region Messages

    /// <summary>
    /// Takes the last free object, so RemoveAt shifts nothing, moves it to the received list and
    /// tags its channel; returns null when the pool is empty.
    /// </summary>
    UnnyNet.MessageInfo TryToFindAvailableMessage(List<UnnyNet.MessageInfo> buf, List<UnnyNet.MessageInfo> rec, UnnyNet.MessageType mesType)
    {
        if (buf.Count > 0)
        {
            UnnyNet.MessageInfo mesInfo = buf[buf.Count - 1];
            buf.RemoveAt(buf.Count - 1);
            rec.Add(mesInfo);

            mesInfo.m_ChannelId = mesType;

            return mesInfo;
        }
        return null;
    }

    public UnnyNet.MessageInfo PrepareNewIncommingMessage(UnnyNet.MessageType mesType)
    {
        // When the unreliable pool is empty, the oldest received unreliable message (index 0) is
        // recycled and the call retries; because pool and received list together hold 32 objects,
        // the retry finds one.
        if (mesType == UnnyNet.MessageType.Unreliable)
        {
            UnnyNet.MessageInfo info1 = TryToFindAvailableMessage(m_BufferMessagesUnreliable, m_ReceivedMessagesUnreliable, mesType);
            if (info1 == null)
            {
                ClearMessageUnreliableInfoAtIndex(0);
                return PrepareNewIncommingMessage(mesType);
            }
            return info1;
        }
        else
        {
            UnnyNet.MessageInfo info1 = TryToFindAvailableMessage(m_BufferMessages, m_ReceivedMessages, mesType);

            if (info1 != null)
            {
                // Each newly taken reliable message restarts its lifetime at 60 seconds.
                info1.m_LifeTime = MessagesLifeTime;
                return info1;
            }
                

            // With the reliable pool empty, a high-priority fragmented message evicts the first
            // received message of any other type and retries; if all 256 are high priority, or the
            // message has another type, it is dropped and null returned.
            if (mesType == UnnyNet.MessageType.ReliableFragmentedHighPriority)
            {
                for (int i = 0; i < m_ReceivedMessages.Count; i++)
                {
                    if (m_ReceivedMessages[i].m_ChannelId != UnnyNet.MessageType.ReliableFragmentedHighPriority)
                    {
                        ClearMessageInfoAtIndex(i);
                        return PrepareNewIncommingMessage(mesType);
                    }
                }
            }
            Debug.LogWarning("Drop message! ");
            return null;

        }

        
    }

    void ClearMessageUnreliableInfoAtIndex(int index)
    {

        UnnyNet.MessageInfo v = m_ReceivedMessagesUnreliable[index];
        // The unpacked data goes back to the packer and the reference is cleared before the object
        // can be reused.
        UnnyNetPacker.PutMessageBackToBuffer(v.m_UnpackedData, v.m_DataSize);
        v.m_UnpackedData = null;

        m_ReceivedMessagesUnreliable.RemoveAt(index);
        m_BufferMessagesUnreliable.Add(v);
    }

    void ClearMessageInfoAtIndex(int index)
    {
        UnnyNet.MessageInfo v = m_ReceivedMessages[index];
        UnnyNetPacker.PutMessageBackToBuffer(v.m_UnpackedData, v.m_DataSize);
        v.m_UnpackedData = null;

        m_ReceivedMessages.RemoveAt(index);
        m_BufferMessages.Add(v);
    }

    public void ClearAllMessages()
    {
        // Walks from the end so removing index i never shifts an entry still to be visited.
        for (int i = m_ReceivedMessages.Count - 1; i >= 0; i--)
        {
            ClearMessageInfoAtIndex(i);
        }
        for (int i = m_ReceivedMessagesUnreliable.Count - 1; i >= 0; i--)
        {
            ClearMessageUnreliableInfoAtIndex(i);
        }
    }


    public void ApplyAllMessages(UnnyNet unnyNet)
    {
        // Unreliable messages get one chance: each is applied in arrival order, then all are
        // recycled whatever ApplyMessageFromPlayer returned.
        if (m_ReceivedMessagesUnreliable.Count != 0)
        {
            for (int i = 0; i < m_ReceivedMessagesUnreliable.Count; i++)
            {
                unnyNet.ApplyMessageFromPlayer(m_ReceivedMessagesUnreliable[i]);
            }
            for (int i = m_ReceivedMessagesUnreliable.Count - 1; i >= 0; i--)
            {
                ClearMessageUnreliableInfoAtIndex((int)i);
            }
        }

        if (m_ReceivedMessages.Count != 0)
        {
            // While blocking, only two kinds of reliable message are applied: the unblocking one,
            // which is applied, cleared and ends the scan, and those for unnyNet's own net id,
            // cleared when they apply; i-- keeps the index on the entry that slid into the removed
            // slot.
            if (m_BlockInfo != null)
            {
                for (int i = 0; i < m_ReceivedMessages.Count; i++)
                {
                    UnnyNet.MessageInfo info = m_ReceivedMessages[i];
                    if (info.m_NetId == m_BlockInfo.m_BlockReceiverNetId && info.m_Command == m_BlockInfo.m_BlockMessage)
                    {
                        unnyNet.ApplyMessageFromPlayer(info);
                        Debug.Log(">Unblock All Messages! ");
                        m_BlockInfo = null;
                        ClearMessageInfoAtIndex(i);
                        break;
                    }
                    else
                    {
                        if (info.m_NetId == unnyNet.m_NetId)
                        {
                            if (unnyNet.ApplyMessageFromPlayer(info))
                            {
                                ClearMessageInfoAtIndex(i);
                                i--;
                            }
                        }
                    }
                }
                // Still blocked: the other messages stay queued and their lifetimes are not
                // reduced on this call.
                if (m_BlockInfo != null)
                    return;
            }
            // A message that fails to apply stays for a later call and loses the last frame's
            // delta time from its lifetime; at 0.02 s per call, 60 s expires after about 3000
            // failed calls.
            for (int i = 0; i < m_ReceivedMessages.Count; i++)
            {
                if (unnyNet.ApplyMessageFromPlayer(m_ReceivedMessages[i]))
                {
                    ClearMessageInfoAtIndex((int)i);
                    i--;

                }
                else
                {
                    m_ReceivedMessages[i].m_LifeTime -= UnnyNet.m_LastDeltaTime;
                    if (m_ReceivedMessages[i].m_LifeTime <= 0)
                    {
                        Debug.LogWarning("REMOVE mESSGAE m_LifeTime "+ m_ReceivedMessages[i].m_Command);
                        ClearMessageInfoAtIndex((int)i);
                        i--;
                    }
                }

            }
        }
    }

    public bool IsBlocking()
    {
        return !(m_BlockInfo == null);
    }

    /// <summary>
    /// Discard all messages with type to block - and them by themselves
    /// </summary>
    public void BlockAllMessagesBefore(UnnyNetView receiver, byte messageType)
    {
        // Replaces any earlier block; from the next ApplyAllMessages on, reliable messages wait
        // until one with this receiver's net id and this command arrives.
        Debug.Log("Block All Messages! " + messageType);
        m_BlockInfo = new BlockInfo();
        m_BlockInfo.m_BlockReceiverNetId = receiver.m_NetId;
        m_BlockInfo.m_BlockMessage = messageType;
    }

    #endregion

    #region ClientEndSending

    //Cache send buffer, to send all messages in one package
    const int MaxSendBuffer = 100;

    /// <summary>
    /// One queued send: target view, channel, command and arguments, packed only when
    /// SendAllMessages runs.
    /// </summary>
    public struct SendMessageInfo
    {
        public UnnyNetView m_View;
                
        public UnnyNet.MessageType m_ChannelId;
        public byte m_CmdId;
        public object[] m_Args;
    }

    private SendMessageInfo[] m_SendBuffer = new SendMessageInfo[MaxSendBuffer];
    private int m_CurrentSendBufferSize = 0;

    /// <summary>
    /// Fills the next array slot; reaching 100 entries flushes through the view's UnnyNet, so this
    /// method never writes past the array end.
    /// </summary>
    public void AddMessageToSend(UnnyNetView view, UnnyNet.MessageType messageType, byte cmdId, params object[] arg)
    {
        m_SendBuffer[m_CurrentSendBufferSize].m_View = view;
        m_SendBuffer[m_CurrentSendBufferSize].m_ChannelId = messageType;
        m_SendBuffer[m_CurrentSendBufferSize].m_CmdId = cmdId;
        m_SendBuffer[m_CurrentSendBufferSize].m_Args = arg;

        m_CurrentSendBufferSize++;

        if (m_CurrentSendBufferSize >= MaxSendBuffer)
        {
            SendAllMessages(view.m_UnnyNet);
        }
    }

    public void SendAllMessages(UnnyNet unnyNet)
    {
        if (m_CurrentSendBufferSize == 0)
            return;

        int size;
        int i = 0;
        for (; i < m_CurrentSendBufferSize; i++)
        {
            // Each entry is packed by its own view, so the net id and command bytes come from that
            // view.
            byte[] tempBuffer = m_SendBuffer[i].m_View.PrepareMessageToSend(m_SendBuffer[i].m_CmdId, out size, m_SendBuffer[i].m_Args);

            if (unnyNet.SendBytesMessageToPlayer(m_SendBuffer[i].m_ChannelId, this, tempBuffer, size, false) == false)
            {
                // At the first failed send, later entries drop their argument references and the
                // loop stops; entries from the failed one onward are not retried.
                for (int j = i+1; j < m_CurrentSendBufferSize; j++)
                {
                    m_SendBuffer[j].m_Args = null;
                }
                break; // i - is index, which wasn't sent
            }
            m_SendBuffer[i].m_Args = null;

        }

        // The buffer is emptied even after a failed send.
        m_CurrentSendBufferSize = 0;
    }

#endregion
}
