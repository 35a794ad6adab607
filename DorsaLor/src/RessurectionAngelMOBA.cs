/*
 * Gives each player a personal respawn timer in place of the base class's periodic sweep. It
 * subscribes to player deaths on init and records each dead player of its team with a resurrection
 * time based on that player's buff count. It then moves the body to the angel's position. On the
 * deciding instance, Update revives each player once that time has passed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ressurects player after some time
/// </summary>
public class RessurectionAngelMOBA : RessurectionAngel
{
	struct DeadInfo
	{
		public GamePlayer m_Player;
		public float m_TimeOfDeath;
		public float m_TimeOfRessurection;
	}

	List<DeadInfo> m_DeadInfo = new List<DeadInfo>();
	 
	public override void InitWithGameManager(GameManager gm)
	{
		base.InitWithGameManager(gm);
		m_MyGameManager.m_EventManager.m_PlayerDied += PlayerDied;
	}

	/// <summary>
	/// Unsubscribing keeps the event manager from calling into a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		m_MyGameManager.m_EventManager.m_PlayerDied -= PlayerDied;
	}

	public void PlayerDied(GamePlayer player)
	{
		DeadInfo info = new DeadInfo();
		if (player.mobTag == m_TeamNumber)
		{
			info.m_Player = player;
			// Uses local realtimeSinceStartup rather than the base class's server time, so the
			// moment is measured per instance.
			info.m_TimeOfDeath = Time.realtimeSinceStartup;
			info.m_TimeOfRessurection = info.m_TimeOfDeath + CommonParameters.GetRessurectionTime(m_MyGameManager.m_ZeroPlayer.GetMOBABuffCount(player));

			m_DeadInfo.Add(info);
			player.PlayerWasMoved(m_Transform.position - m_MyGameManager.m_Transform.position);
		}
	}

	public override float GetTimeLeft(BaseObject mob)
	{
		for (int i = 0; i < m_DeadInfo.Count; i++)
		{
			if (m_DeadInfo[i].m_Player == mob)
			{
				return m_DeadInfo[i].m_TimeOfRessurection - Time.realtimeSinceStartup;
			}
		}
		// 999 stands for a player who is not in the dead list.
		return 999;
	}

	protected override void Update()
	{
		if (!m_MyGameManager.IsResponsibleForDecisions())
		{
			return;
		}

		float currentTime = Time.realtimeSinceStartup;
		for (int i = 0; i < m_DeadInfo.Count; i++)
		{
			if (currentTime >= m_DeadInfo[i].m_TimeOfRessurection)
			{
				m_DeadInfo[i].m_Player.RessurectObject(100);
				m_DeadInfo.RemoveAt(i);
				// Stepping back after RemoveAt makes sure the element that shifted into index i is
				// still checked.
				i--;
			}
		}
	}
}
