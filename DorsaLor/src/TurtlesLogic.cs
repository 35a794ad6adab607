/*
 * Applies the station-centre launch cycle to a list of turtles. Each launch call arms every turtle
 * with either the initial delay or c_Delay, and PrepareToWork gives each turtle the station
 * velocity. A captured arena flag pauses the station for 10 seconds and sends every turtle and its
 * flag back.
 */
using System.Collections.Generic;
using DorsaLor.Info;
using UnityEngine;

public class TurtlesLogic : StationCenterLogic
{
	List<FlagTurtle> m_Turtles = new List<FlagTurtle>();

	protected override void PrepareAllCartsToLaunch()
	{
		base.PrepareAllCartsToLaunch();
		for (int i = 0; i < m_Turtles.Count; i++)
		{
			m_Turtles[i].PrepareToLaunch(c_Delay);
		}
	}

	public override void ArenaStarted()
	{
		base.ArenaStarted();
		for (int i = 0; i < m_Turtles.Count; i++)
		{
			m_Turtles[i].PrepareToLaunch(c_InitialDelay);
		}
	}

	public override void PrepareToWork()
	{
		base.PrepareToWork();
		for (int i = 0; i < m_Turtles.Count; i++)
		{
			m_Turtles[i].m_RoadMoving.ChangeVelocity(c_TrainVelocity);
		}
	}

	public void InitTurtles()
	{
		// Call this before AddTurtle when rebuilding the list.
		m_Turtles.Clear();
	}

	public void AddTurtle(FlagTurtle fTurtle)
	{
		m_Turtles.Add(fTurtle);
	}

	public void OnArenaFlagWasCaptured(PlayerInfo player, ArenaFlag flag)
	{
		PutObjectOnWaiting(10f);
		for (int i = 0; i < m_Turtles.Count; i++)
		{
			m_Turtles[i].m_RoadMoving.ReturnCart();
			m_Turtles[i].m_Flag.ReturnTurtle();
		}
	}
}
