/*
 * Moves a capturable cart along a fixed hex path and reports its arrival to the start station.
 * InitCart builds a RoadMovingObject from the station's velocity, and each UpdateArenaObject call
 * advances it unless it is locked. The wheel animation and rolling sound are switched on when the
 * moving status starts and off when it stops. Network messages launch the cart, snap its position
 * or mark it arrived. The movement state is saved under a "Train" key beside the base flag data,
 * and InitCart must run before any method that uses m_RoadMoving.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;

public class Train_Cart : TerritoryFlag
{
    private const float InitialPosition = 0.5f;
    private RoadMovingObject m_RoadMoving;
    private Animator m_Animator;
    /// <summary>
    /// Last wheel speed sent to the animator, 0 or 1. It is compared before each change so SetFloat
    /// and the audio calls happen only on transitions.
    /// </summary>
    private int m_LastSpeed;
    private Tran_Cart_Animation m_CartAnimation;
    private AudioSource m_AudioSource;
    private Train_StationStart m_StationStart;

    protected override void Awake()
    {
        base.Awake();
        m_CartAnimation = GetComponent<Tran_Cart_Animation>();
        m_AudioSource = GetComponent<AudioSource>();
        // Sound stays off until the cart is first seen moving.
        m_AudioSource.Stop();
    }

    public override void LockStatusWasChanged(bool locked)
    {
        base.LockStatusWasChanged(locked);
        m_CartAnimation.LockStatusChanged(locked);
    }

    void OnEnable()
    {
        // Re-enabled carts start locked; the null check covers OnEnable running before InitCart
        // has created the movement object.
        if (m_RoadMoving != null) m_RoadMoving.m_Locked = true;
    }

	public StationCenterLogic.TrainStatus GetStatus()
	{
		return m_RoadMoving.m_Status;	
	}

	public void InitCart(List<int> path, HexGridSphereWithSkirts hexGrid, Train_StationStart station)
	{
        m_StationStart = station;
        // The station's velocity is divided by m_Sphere_r * 2 * m_PlanetRadius to get the speed
        // RoadMovingObject takes; e.g. velocity 2 with m_Sphere_r 0.5 and radius 10 gives 2 / 10 =
        // 0.2.
        m_RoadMoving = new RoadMovingObject(this, path, hexGrid, m_StationStart.c_TrainVelocity / (hexGrid.m_Sphere_r * 2f * hexGrid.m_PlanetRadius), InitialPosition);
		c_MaxNeutralValue = 0;
		m_Animator = GetComponentInChildren<Animator>();
	}

    public override JSONClass Serialize(bool save_netid)
    {
        JSONClass rawarraynode = base.Serialize(save_netid);
        JSONClass train = new JSONClass();
        rawarraynode["Train"] = train;
        // Movement state is nested in its own child node so Deserialize can read it back from the
        // same key.
        m_RoadMoving.Serialize(train);
        return rawarraynode;
    }

    public override void Deserialize(JSONNode json, bool load_netid)
    {
        base.Deserialize(json, load_netid);
        JSONClass train = json["Train"].AsObject;
        m_RoadMoving.Deserialize(train);
    }

	public override void ResetObject()
	{
		base.ResetObject();
		m_RoadMoving.ResetState(999f, true);
	}

	public void PrepareToLaunch(float delay)
	{
		m_RoadMoving.ResetState(delay, false);
	}

	public override void ObjectArrived()
	{
		base.ObjectArrived();
		m_StationStart.TrainArrived(this);
	}

	void StopWheels()
	{
		if(m_LastSpeed == 1)
		{
			m_LastSpeed = 0;
			m_Animator.SetFloat(MobAnimation.Animation_Speed, m_LastSpeed);
			m_AudioSource.Stop();
		}
	}

	public override void UpdateArenaObject(float deltaTime)
    {
		// A locked cart neither moves nor runs the base flag update; only its wheels are stopped.
		if (m_RoadMoving.m_Locked)
		{
			StopWheels();
			return;
		}
		base.UpdateArenaObject(deltaTime);
		m_RoadMoving.Update(deltaTime);
		// m_LastSpeed turns this into an edge trigger: animation and sound start once on the 0 to
		// 1 change, and StopWheels undoes them once on the 1 to 0 change.
		if(m_RoadMoving.m_Status == StationCenterLogic.TrainStatus.Moving)
        {
           //ok , its moving
           if(m_LastSpeed == 0)
           {
		       m_LastSpeed = 1;
				m_Animator.SetFloat(MobAnimation.Animation_Speed, m_LastSpeed);
				m_AudioSource.Play();
           }
           //else, no need to update it
        }else
        {
			StopWheels();
        }

    }

    public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {
        object[] pars = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.Launch:
                m_RoadMoving.LaunchCart();
                break;
			case UnnyMessages.SyncIntPosition:
				// Position sync expects exactly one byte parameter; anything else is logged and
				// ignored.
				if (info.m_DataSize == 1 && pars[0] is byte)
				{
					m_RoadMoving.SynchPosition((byte)pars[0]);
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
        return pars;
    }
}
