/*
 * Turns a captured territory flag into a spawner that creates mobs for the owning team at
 * intervals and tells listeners and other connections about it. PrepareToWork reads the cooldown
 * and charge count for the current level from the arena info. On the deciding instance only,
 * UpdateArenaObject adds up time while the point is captured and calls CreateMob each time the
 * cooldown passes. CreateMob spawns a centre mob plus a formation that depends on capture
 * progress, then sends MobWasCreated, which receivers handle through MessageWasReceived to play
 * the preparation animation.
 */
using UnityEngine;

public class MobsRespawnBase : TerritoryFlag
{
	public delegate void MobCreatedAction(GameMobBase mob);

	protected MobType m_MobType;
	
	public float c_RespawnCooldown = 5;
	/// <summary>
	/// Overwritten from "charges" in PrepareToWork. Only a value above 1 enables extra mobs, and
	/// its half sets the number of rows in the five-point formation.
	/// </summary>
	private int c_MobsCount = 3;
	/// <summary>
	/// Side-mob offset. In the five-point case its x is mirrored for the second column, and both
	/// offsets double for each further row.
	/// </summary>
	private Vector3 c_MobOffset = new Vector3(-2.0f, 0, -1.0f);
	private float m_CurrentTime;

	private const float PointsCount = 5f;

	private bool m_Tutorial;

	private GoblinBaseAnimation m_BaseAnimation;
	public event MobCreatedAction m_MobCreatedAction;

	public override void PrepareToWork()
	{
		base.PrepareToWork();

		var arenaInfo = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName());
		c_RespawnCooldown = arenaInfo["cd"].AsFloat;
		c_MobsCount = arenaInfo["charges"].AsInt;
		// Starting at the full cooldown makes an update that already finds the point captured
		// spawn at once. Any uncaptured update on the deciding side resets it to zero.
		m_CurrentTime = c_RespawnCooldown;

		// The component is fetched only once, and its preparation speed is tied to the cooldown at
		// that moment; later calls only stop the animation.
		if(m_BaseAnimation == null)
		{
			m_BaseAnimation = GetComponent<GoblinBaseAnimation>();
			m_BaseAnimation.SetMobPreparationAnimationSpeed(c_RespawnCooldown);
		}
		m_BaseAnimation.StopAnimation();
	}

	protected virtual Vector3 GetRespawnPoint()
	{
		// The point lies PointsCount units along x, negative for Team1 and positive otherwise.
		// Example: a base at (10,0,0) on Team1 gives (5,0,0).
		return m_Transform.localPosition + Vector3.right*(PointsCount*(m_CurrentTeam == BaseObject.MobTag.Team1 ? -1 : 1));
	}

	public override void PrepareForTutorial()
	{
		base.PrepareForTutorial();
		m_Tutorial = true;
	}


	public override void StopTutorial()
	{
		base.StopTutorial();
		m_Tutorial = false;
	}

	protected virtual void CreateMob()
	{
		// Example: progress 4 of max 5 gives 0.8*5 = 4.0, times 1.01 is 4.04, which truncates to
		// 4. A tutorial always yields 5.
		int mobCount = (int)((m_Tutorial ? PointsCount : (m_Progress / c_MaxCapturedValue) * PointsCount) * 1.01f); //1.01 - for round error 4.99999 -> 4.0f

		GameMobBase mob = null;
		string skin = m_MyGameManager.m_ArenaManager.GetArenaSkinForMobs(m_CurrentTeam);

		// The centre mob is always spawned. The variable ends up holding the last mob spawned, and
		// that mob is what MobWasCreated passes on.
		mob = m_MyGameManager.m_NetworkInstantiate.InstantiateMob(GetRespawnPoint(), m_CurrentTeam, m_MobType, 1, skin, Quaternion.identity);

		if (c_MobsCount > 1)
		{
			// A mobCount of 0 to 2 adds nothing, 3 or 4 adds one mob at c_MobOffset, and 5 adds
			// mirrored pairs.
			switch (mobCount)
			{
				case 3:
				case 4:
					{
						var offset = c_MobOffset;

						mob = m_MyGameManager.m_NetworkInstantiate.InstantiateMob(GetRespawnPoint() + offset, m_CurrentTeam, m_MobType, 1, skin, Quaternion.identity);
						mob.GetComponent<MOBA_Goblin>().m_MobWalkingOffset = offset;
					}
					break;
				case 5:
					{
						var offset = c_MobOffset;
						var offset2 = c_MobOffset;
						offset2.x = -offset2.x;

						// With c_MobsCount 3 the loop runs once (3/2 = 1), adding (-2,0,-1) and
						// (2,0,-1). With 5 it runs twice, and the second row sits at (-4,0,-2) and
						// (4,0,-2).
						for (int i = 0; i < c_MobsCount/2; i++)
						{
							mob = m_MyGameManager.m_NetworkInstantiate.InstantiateMob(GetRespawnPoint() + offset, m_CurrentTeam, m_MobType, 1, skin, Quaternion.identity);
							mob.GetComponent<MOBA_Goblin>().m_MobWalkingOffset = offset;

							mob = m_MyGameManager.m_NetworkInstantiate.InstantiateMob(GetRespawnPoint() + offset2, m_CurrentTeam, m_MobType, 1, skin, Quaternion.identity);
							mob.GetComponent<MOBA_Goblin>().m_MobWalkingOffset = offset2;

							offset *= 2;
							offset2 *= 2;
						}
					}
					break;
			}
		}

		// Receivers do not know the instance, so they run MobWasCreated with null.
		m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.MobWasCreated);

		MobWasCreated(mob);
	}



	private void MobWasCreated(GameMobBase mob)
	{
		StartPreparationAnimation();

		if(m_MobCreatedAction != null)
		{
			m_MobCreatedAction(mob);
		}
	}

	protected override void PointWasCaptured()
	{
		base.PointWasCaptured();

		m_BaseAnimation.StartAnimation();
	}

	private void StartPreparationAnimation()
	{
		m_BaseAnimation.PlayMobPreparationAnimation();
	}

	public override void UpdateArenaObject(float deltaTime)
	{
		base.UpdateArenaObject(deltaTime);

		// Only the deciding instance counts time and spawns. Other instances learn of spawns
		// through the MobWasCreated message.
		if (!m_MyGameManager.IsResponsibleForDecisions())
		{
			return;
		}

		if (m_Captured)
		{
			m_CurrentTime += Time.deltaTime;
			if (m_CurrentTime >= c_RespawnCooldown)
			{
				CreateMob();
				m_CurrentTime = 0;
			}
		}
		else
		{
			// Losing capture restarts the cooldown from zero.
			m_CurrentTime = 0;
		}
	}

	public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
	{
		object[] messages = base.MessageWasReceived(cmdId, info);
		switch ((UnnyMessages)cmdId)
		{
			case UnnyMessages.MobWasCreated:
				{
					MobWasCreated(null);
				}
				break;
		}
		return messages;
	}
}
