/*
 * Keeps a station status and countdown, configured from the arena info for the current level.
 * While Waiting it counts m_Time down, and on the deciding instance it calls
 * PrepareAllCartsToLaunch once the count reaches zero. A Launch message calls the same method on
 * receivers. PutObjectOnWaiting starts a countdown; the base launch only sets Moving, and
 * subclasses may override it. Status and timer round-trip through a "Station" JSON object.
 */
using UnityEngine;
using System.Collections.Generic;

public class StationCenterLogic : ArenaObject
{
	/// <summary>
	/// These states are also used by RoadMovingObject for each cart.
	/// </summary>
	public enum TrainStatus
	{
		Waiting,
		Moving,
		Arrived,
		Returning,
		Nothing
	}

	protected TrainStatus m_Status;
	
	public float c_InitialDelay;
	public float c_Delay;
	public float c_TrainVelocity;

	protected float c_WaitingTime;
	protected float m_Time;

	protected List<List<int>> m_TrainsPaths = new List<List<int>>();

	public override void PrepareToWork()
	{
		base.PrepareToWork();

		SimpleJSONExt.JSONClass info = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName()).AsObject;
		c_InitialDelay = info["first"].AsFloat;
		c_Delay = info["delay"].AsFloat;
		c_WaitingTime = info["time"].AsFloat;
		c_TrainVelocity = info["velocity"].AsFloat;
		// Starting in Moving means the countdown runs only after PutObjectOnWaiting.
		m_Status = TrainStatus.Moving;
	}

	public override SimpleJSONExt.JSONClass Serialize(bool save_netid)
	{
		SimpleJSONExt.JSONClass json = base.Serialize(save_netid);

		SimpleJSONExt.JSONClass stationJson = new SimpleJSONExt.JSONClass();
		json["Station"] = stationJson;

		stationJson["status"].AsInt = (int)m_Status;

		stationJson["time"].AsFloat = m_Time;

		return json;
	}

	public override void Deserialize(SimpleJSONExt.JSONNode json, bool load_netid)
	{
		base.Deserialize(json, load_netid);

		// Expects the "Station" object that Serialize writes.
		SimpleJSONExt.JSONClass stationJson = json["Station"].AsObject;

		m_Status = (TrainStatus)stationJson["status"].AsInt;

		m_Time = stationJson["time"].AsFloat;
	}

	public override void UpdateArenaObject(float deltaTime)
	{
		base.UpdateArenaObject(deltaTime);

		switch (m_Status)
		{
			case TrainStatus.Waiting:
			{
				m_Time -= deltaTime;
				// On instances that don't decide, the timer keeps going negative and status stays
				// Waiting until a Launch message arrives.
				if (m_Time <= 0)
				{
					if (m_MyGameManager.IsResponsibleForDecisions())
					{
						PrepareAllCartsToLaunch();
					}
				}
			}break;
		}
	}

	protected virtual void PrepareAllCartsToLaunch()
	{
		m_Status = TrainStatus.Moving;
	}

	public override void ResetObject()
	{
		base.ResetObject();

		m_Status = TrainStatus.Moving;
	}

	public void PutObjectOnWaiting(float time)
	{
		m_Status = TrainStatus.Waiting;
		m_Time = time;
	}

	public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
	{
		object[] messages = base.MessageWasReceived(cmdId, info);
		switch((UnnyMessages)cmdId)
		{
			case UnnyMessages.Launch:
			{
				PrepareAllCartsToLaunch();
			}break;
		}
		return messages;
	}
}
