/*
 * Base class for traps driven by a fixed-step update that can be paused, with server messages that
 * restart or retime the trap. FixedUpdate2 counts down any pause and calls UpdateTrap only once no
 * pause is left. Subclasses override UpdateTrap and TrapWasSynchronized, while InitObject and
 * DeactivateObject switch m_Active on and off.
 */
using UnityEngine;
using static UnnyNet;

public class DungeonTrap : DefenseBuilding
{
    protected bool m_Active = false;
    protected float m_PauseTime = 0;
    protected float m_Time = 0;

    protected void SyncActivateTrap()
    {
        TrapWasSynchronized();
    }

    protected void SAT()
    {
        TrapWasSynchronized();
    }

    public override void DeactivateObject()
    {
        m_Active = false;
        base.DeactivateObject();
    }

    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;
        m_Active = true;

        return true;
    }

    public void PauseTrap(float time)
    {
        m_PauseTime = time;
    }

    protected virtual void SyncTime(int time)
    {
        // Time arrives in hundredths of a second, so 150 becomes 1.5.
        m_Time = time * 0.01f;
    }

    public override bool CanBeDamaged()
    {
        return false;
    }

    protected virtual void TrapWasSynchronized()
    {

    }

    protected virtual void UpdateTrap(float deltaTime)
    {

    }

    protected override void FixedUpdate2(float deltaTime)
    {
        base.FixedUpdate2(deltaTime);
        // While paused the trap does not advance, and the pause shrinks by each step's delta.
        if(m_PauseTime > 0)
        {
            m_PauseTime -= deltaTime;
            return;
        }

        UpdateTrap(deltaTime);
    }

    public override void ApplyMessage(byte cmdId, MessageInfo info, object[] arg)
    {
        base.ApplyMessage(cmdId, info, arg);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.ServerSyncActiveTrap:
                SAT();
                break;
            case UnnyMessages.ServerPauseTrap:
                // Expects exactly one int argument. Anything else is reported as a wrong
                // parameter.
                if (info.m_DataSize == 1 && arg[0] is int)
                    SyncTime((int)arg[0]);
                else
                    WrongParameterError(this, cmdId.ToString());
                break;
        }
    }
}
