/*
 * Keeps an arena object's transform in step over the network. On the server, every m_SynchPeriod
 * seconds of fixed updates it sends all connections its position, its forward direction, or both,
 * stamped with the server time. On other peers the same timer instead records the local transform
 * into a five-slot history. When a full sync arrives, that history is interpolated at the
 * message's time stamp, and the gap to the server position is stored in m_DeltaPosition.
 * MessageWasReceived checks each incoming message's argument count and types before dispatching
 * it.
 */
using UnityEngine;

public class SynchObject : ArenaObject
{
    public bool m_SynchPos = true;
    public bool m_SynchRot = true;
    public float m_SynchPeriod = 0.2f;

    private float m_Time;
    /// <summary>
    /// Slot 0 holds the newest sample; each period shifts older samples one slot down and drops the
    /// oldest.
    /// </summary>
    private GameMobBase.State[] m_BufferedState = new GameMobBase.State[5];
    private ushort m_LastReceivedTime;
    private Vector3 m_DeltaPosition;

    protected virtual void FixedUpdate()
    {
        m_Time += Time.fixedDeltaTime;
        if (m_Time >= m_SynchPeriod)
        {
            // Resetting to zero instead of subtracting the period drops any overshoot; with 0.02 s
            // steps and a 0.2 s period, a send happens about every tenth step.
            m_Time = 0f;
            if (GameManager.IsServer() && m_MyGameManager != null)
            {
                UnnyNetPlayer[] connections = m_MyGameManager.GetAllConnections();
                if (m_SynchPos && m_SynchRot)
                {
                    // Each forward component in -1..1 is scaled by 127 and truncated to an sbyte,
                    // so 0.5 travels as 63.
                    m_MyGameManager.SendRPCToPlayers(this, (byte) UnnyMessages.ServerSyncEverything, connections, (sbyte)(m_Transform.forward.x * 127), (sbyte)(m_Transform.forward.y * 127), (sbyte)(m_Transform.forward.z * 127), UnnyNet.m_ServerTime, new Vector3Short(m_Transform.localPosition));
                }
                else
                {
                    if (m_SynchPos)
                    {
                        m_MyGameManager.SendRPCToPlayers(this, (byte) UnnyMessages.ServerSyncPosition, connections, UnnyNet.m_ServerTime, new Vector3Short(m_Transform.localPosition));
                    }
                    else
                    {
                        if (m_SynchRot)
                        {
                            m_MyGameManager.SendRPCToPlayers(this, (byte) UnnyMessages.ServerSyncRotation, connections, (sbyte)(m_Transform.forward.x * 127), (sbyte)(m_Transform.forward.y * 127), (sbyte)(m_Transform.forward.z * 127), UnnyNet.m_ServerTime);
                        }
                    }
                }
            }
            else
            {
                for (int i = m_BufferedState.Length - 1; i > 0; i--)
                {
                    m_BufferedState[i] = m_BufferedState[i - 1];
                }

                m_BufferedState[0].pos = m_Transform.localPosition;
                m_BufferedState[0].rot = m_Transform.rotation;
                m_BufferedState[0].timeStamp = UnnyNet.m_ServerTime;
            }
        }
    }

    protected void ServerSyncEverything(sbyte forwardX, sbyte forwardY, sbyte forwardZ, ushort timeStamp, Vector3Short pos)
    {
        // Time stamps are ushort and wrap around. A stamp is dropped as old only if it is at most
        // m_LastReceivedTime and less than 32767 behind it. With last 65530, stamp 5 is 65525
        // behind and counts as newer, while stamp 65520 is dropped.
        if ((timeStamp <= m_LastReceivedTime && m_LastReceivedTime - timeStamp < 32767) == false)
        {
            ushort timeStampLocal = (ushort)timeStamp;
            for (int i = 1; i < m_BufferedState.Length; i++)
            {
                // Scans from slot 1 for the first sample at or before the stamp and pairs it with
                // the next newer slot; if no slot qualifies, m_DeltaPosition keeps its old value.
                if (timeStampLocal >= m_BufferedState[i].timeStamp)
                {
                    int dTime = m_BufferedState[i - 1].timeStamp - m_BufferedState[i].timeStamp;
                    if (dTime == 0)
                    {
                        // Equal stamps would divide by zero, so the span is forced to 1.
                        dTime = 1;
                    }

                    // Example: slot 1 at 100, slot 0 at 110 and stamp 104 give factors 0.4 and
                    // 0.6. The estimate is then 0.4 of the newer position plus 0.6 of the older
                    // one.
                    float interpFact = (float)(timeStampLocal - m_BufferedState[i].timeStamp) / (float)dTime;
                    float otherFactor = (float)(m_BufferedState[i - 1].timeStamp - timeStampLocal) / (float)dTime;
                    Vector3 interpPos = interpFact * m_BufferedState[i - 1].pos + otherFactor * m_BufferedState[i].pos;
                    m_DeltaPosition = pos.GetFloatVector() - interpPos;
                    Debug.LogError("m_DeltaPosition = " + m_DeltaPosition);
                    break;
                }
            }
        }
    }
    
    protected void ServerSyncRotation(sbyte forwardX, sbyte forwardY, sbyte forwardZ, ushort timeStamp)
    {
        if ((timeStamp <= m_LastReceivedTime && m_LastReceivedTime - timeStamp < 32767) == false)
        {
        }
    }

    protected void ServerSyncPosition(ushort timeStamp, Vector3Short pos)
    {
        if ((timeStamp <= m_LastReceivedTime && m_LastReceivedTime - timeStamp < 32767) == false)
        {
        }
    }

    public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {
        // The base class decodes the arguments; each case below casts them only after checking
        // their count and types, and logs an error otherwise.
        object[] objs = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages) cmdId)
        {
            case UnnyMessages.ServerSyncPosition:
            {
                if (info.m_DataSize == 2 && objs[0] is ushort && objs[1] is Vector3Short)
                {
                    ServerSyncPosition((ushort)objs[0], (Vector3Short)objs[1]);
                }
                else
                {
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                }
                break;
            }
            case UnnyMessages.ServerSyncRotation:
            {
                if (info.m_DataSize == 4 && objs[0] is sbyte && objs[1] is sbyte && objs[2] is sbyte && objs[3] is ushort)
                {
                    ServerSyncRotation((sbyte)objs[0], (sbyte)objs[1], (sbyte)objs[2], (ushort)objs[3]);
                }
                else
                {
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                }
                break;
            }
            case UnnyMessages.ServerSyncEverything:
            {
                if (info.m_DataSize == 5 && objs[0] is sbyte && objs[1] is sbyte && objs[2] is sbyte && objs[3] is ushort && objs[4] is Vector3Short)
                {
                    ServerSyncEverything((sbyte)objs[0], (sbyte)objs[1], (sbyte)objs[2], (ushort)objs[3], (Vector3Short)objs[4]);
                }
                else
                {
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                }
                break;
            }
        }
        // Returning the decoded arguments lets subclasses reuse them.
        return objs;
    }
}
