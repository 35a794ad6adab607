/*
 * Boss building driven by a GolemAnimation child: resurrection, hits and destruction are forwarded
 * to it, and empty overrides turn off rotation and deactivation. InitObject also updates the wall
 * colour, and defers that update until the local player exists through an event handler that
 * unsubscribes itself.
 */
using UnityEngine;

public class Team_Boss : BuildingBase
{
	private GolemAnimation m_GolemAnimation;
	
	protected override void ApplyRotation()
	{
	}
	
	public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject(percentage, animate, synch);
		
		m_GolemAnimation.RessurectMob();
	}

	public void PlayHitAnimation() {
		m_GolemAnimation.PlayHitAnimation();
	} 
	
	protected override void DeactivateBuilding()
	{
	}
	
	protected override void ExplodeBuilding()
	{
		m_GolemAnimation.MobWasKilled();
	}

	private void MyPlayerWasInitialized(DorsaLor.Info.PlayerInfo player)
	{
		m_MyGameManager.m_EventManager.m_PlayerInit -= MyPlayerWasInitialized;
		
		ChangeColorForWall();
	}

	public override bool InitObject()
	{
		m_ShowName = false;
		if (!base.InitObject())
		{
			return false;
		}
		
		m_GolemAnimation = GetComponentInChildren<GolemAnimation>();

		if (m_MyGameManager.m_MyPlayer == null)
		{
			m_MyGameManager.m_EventManager.m_PlayerInit += MyPlayerWasInitialized;
		}
		else
		{
			ChangeColorForWall();
		}

		return true;
	}
}
