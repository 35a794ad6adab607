/*
 * A capturable control point. OnTriggerStay counts living players per team inside the sphere
 * trigger, and Update clears those counts every frame. UpdateArenaObject copies the player lists
 * and, on the deciding instance, turns the per-team counts into capture progress. Ownership passes
 * to another team when the holder's progress is pushed below zero. Capture is declared when
 * progress reaches c_MaxNeutralValue, and progress is capped at c_MaxCapturedValue. Changes go out
 * as tenths in a byte along with the team, at most every 0.1 s, and receivers apply them through
 * SUPDP, which also updates the light, sounds and the linked angel.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerritoryFlag : ArenaObject
{
	[System.NonSerialized]
	public byte	m_Index;
	private const float c_CapturingSpeedPerPerson = 1f;
	private const float c_MessageInterval = 0.1f;
	private float m_currMessageInterval;
	private SphereCollider m_SphereTriggerCollider;

	/// <summary>
	/// Progress in tenths, set only by SUPDP. Serialize writes this value, not the live float.
	/// </summary>
	private byte m_oldProgress;

	protected bool m_Captured;
	protected float _Progress;
	protected BaseObject.MobTag	_CurrentTeam;

	/// <summary>
	/// c_MaxNeutralValue is the progress needed to capture and c_MaxCapturedValue the cap. Both
	/// default to 5 and can be replaced from "c_point".
	/// </summary>
	public short c_MaxNeutralValue = 5;
	public short c_MaxCapturedValue = 5;

	/// <summary>
	/// Indexed by MobTag. Each entry is the number of living players of that team the trigger saw
	/// since the last clear.
	/// </summary>
	private float[] m_ProgressPerTick;
	private List<GamePlayer>[] m_PlayersByTeams;
	[System.NonSerialized]
	public List<GamePlayer>[] m_LastPlayersByTeams;

	public float m_Progress
	{
		get
		{
			return _Progress;
		}
		set
		{
			if (_Progress != value)
			{
				_Progress = value;
				if (!m_Captured)
				{
					// The 0.01 tolerance lets progress 4.995 against a threshold of 5 count as
					// captured. m_Captured returns to false only on a team change or ResetObject.
					m_Captured = (_Progress >= c_MaxNeutralValue - 0.01f);
					if (m_Captured)
					{
						PointWasCaptured();
					}
				}

				if (m_ProgressWasChanged != null)
				{
					m_ProgressWasChanged();
				}
			}
		}
	}

	public void ApplyParameters(SimpleJSONExt.JSONClass json)
	{
		if (json.ContainsKey("c_point"))
		{
			string	pos = json["c_point"];
			// Expects "neutral,captured", for example "5,8". A part that fails to parse sets its
			// value to 0.
			string[] d_string = pos.Split(new char[] { ',' });
			if (d_string.Length == 2)
			{
				short.TryParse(d_string[0], out c_MaxNeutralValue);
				short.TryParse(d_string[1], out c_MaxCapturedValue);
			}
			else
			{
				Debug.LogError("Wrong parameters for Control Point " + pos);
			}
		}
		else
		{
			Debug.LogError("No control points in json" + json.ToString());
		}
	}

	protected virtual void PointWasCaptured()
	{
		// Uses the snapshot, so it credits players who were present at the last update.
		foreach (var player in m_LastPlayersByTeams[(int)_CurrentTeam])
		{
			EventManager.OnArenaTerritoryWasCaptured(player.GetPlayerInfo(), this);
		}
	}

	public override void PrepareToWork()
	{
		base.PrepareToWork();
	}

	public Vector3 GetCapturingPointCenter()
	{
		// The collider centre is rotated by the flag's local rotation and added to its local
		// position, giving the centre in the parent's space.
		return m_Transform.localPosition + m_Transform.localRotation*m_SphereTriggerCollider.center; 
	}

	public float GetCapturingPointRadius()
	{
		return m_SphereTriggerCollider.radius;
	}

	public BaseObject.MobTag m_CurrentTeam
	{
		get
		{
			return _CurrentTeam;
		}
		private set
		{
			if (_CurrentTeam != value)
			{
				_CurrentTeam = value;
				// A team change clears capture, so the new team has to fill progress up to
				// c_MaxNeutralValue again.
				m_Captured = false;
				OwnerWasChanged();
			}
		}
	}

	public event EventMethod m_ProgressWasChanged;
	public event EventMethod m_OwnerWasChanged;

	public RessurectionAngel m_Angel;

	public string m_DisplayedName;

	protected virtual void OwnerWasChanged()
	{
		if (m_OwnerWasChanged != null)
		{
			m_OwnerWasChanged();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_SphereTriggerCollider = GetComponent<SphereCollider>();
		// Arrays are sized by MobTag.MaxValue and indexed by (int)mobTag.
		m_ProgressPerTick = new float[(int)BaseObject.MobTag.MaxValue];
		m_PlayersByTeams = new List<GamePlayer>[(int)BaseObject.MobTag.MaxValue];
		m_LastPlayersByTeams = new List<GamePlayer>[(int)BaseObject.MobTag.MaxValue];
		for (int i = 0; i < m_PlayersByTeams.Length; i++)
		{
			m_PlayersByTeams[i] = new List<GamePlayer>();
			m_LastPlayersByTeams[i] = new List<GamePlayer>();
		}
	}

	public override SimpleJSONExt.JSONClass Serialize(bool save_netid)
	{
		SimpleJSONExt.JSONClass json = base.Serialize(save_netid);		
		json["prog"].AsInt =  m_oldProgress;
		json["team"].AsInt = (int)_CurrentTeam;
		return json;
	}

	public override void Deserialize(SimpleJSONExt.JSONNode json, bool load_netid)
	{
		base.Deserialize(json, load_netid);
		SUPDP((byte)json["prog"].AsInt, (byte)json["team"].AsInt);
	}

	public override void UpdateArenaObject(float deltaTime)
	{
		base.UpdateArenaObject(deltaTime);

		if (m_MyGameManager.m_ArenaManager.m_GameOver)
		{
			return;
		}
		if(m_MyGameManager.m_Paused)
		{
			return;
		}

		if (m_MyGameManager.m_PausedMobs)
		{
			return;
		}
		//Update lists
		for (int i = 0; i < m_PlayersByTeams.Length; i++)
		{
			// The snapshot is copied before the deciding check, so every instance has
			// m_LastPlayersByTeams.
			m_LastPlayersByTeams[i].Clear();
			foreach (var player in m_PlayersByTeams[i])
			{
				m_LastPlayersByTeams[i].Add(player);
			}
		}

		if (!m_MyGameManager.IsResponsibleForDecisions())
		{
			return; //not server
		}

		short c_enemyCount = 0, c_ourCount = 0;
		float enemyProgress = 0, ourProgress = 0;

		// Tags below Team1 are skipped. A team takes part when at least one of its players was
		// counted.
		for (short i = (short)BaseObject.MobTag.Team1; i < m_ProgressPerTick.Length; i++)
		{
			if (m_ProgressPerTick[i] > 0.5f)
				if (i == (short)_CurrentTeam)
                {
					c_ourCount++;
					ourProgress += m_ProgressPerTick[i];
				} else
                {
					c_enemyCount++;
					enemyProgress += m_ProgressPerTick[i];
                }
		}

		var currProgress = m_Progress;

		// Example: 2 holders against 1 attacker with deltaTime 0.1 give +0.1. Equal strength adds
		// zero.
		if (ourProgress >= enemyProgress)
		{	// if our stronger or qt
			currProgress += (ourProgress - enemyProgress) * c_CapturingSpeedPerPerson * deltaTime;
		} else
        {	// if enemy stronger
			// Example: progress 0.3 with 3 attackers against 1 holder and deltaTime 0.1 gives 0.3
			// − 0.2 = 0.1, so the holder keeps the point.
			var tempProgress = currProgress - (enemyProgress - ourProgress) * c_CapturingSpeedPerPerson * deltaTime;
			if (tempProgress >= 0)
			{
				currProgress = tempProgress;
			}
			else
			{
				// Once the holder's progress would drop below zero, it is used up: each attacking
				// team's count is lowered by needRemove, the holder's is zeroed, and the remaining
				// counts decide the new owner.
				var needRemove = currProgress / c_CapturingSpeedPerPerson * deltaTime / c_enemyCount + m_ProgressPerTick[(int)_CurrentTeam];

				for (short i = (short)BaseObject.MobTag.Team1; i < m_ProgressPerTick.Length; i++)
				{
					if (m_ProgressPerTick[i] > 0.5f)
					{
						if (i != (short)_CurrentTeam)
						{
							m_ProgressPerTick[i] -= needRemove;
						}
						else
						{
							m_ProgressPerTick[i] = 0f;
						}
					}
				}

				float c_totalProgress = 0, c_strongestProgress = 0;
				short c_strongestTeam = 0;
				for (short i = (short)BaseObject.MobTag.Team1; i < m_ProgressPerTick.Length; i++)
				{
					if (m_ProgressPerTick[i] > 0)
					{
						if (c_strongestProgress < m_ProgressPerTick[i])
						{
							c_strongestProgress = m_ProgressPerTick[i];
							c_strongestTeam = i;
						}
						c_totalProgress += m_ProgressPerTick[i];
					}
				}
				// A team takes over only with strictly more than half of what remains, that is,
				// more than all others together. Example: counts 3 and 1 give progress (6 −
				// 4)*deltaTime. A tie leaves no owner and zero progress.
				if (c_strongestProgress > (c_totalProgress / 2))
				{
					m_CurrentTeam = (BaseObject.MobTag)c_strongestTeam;

					currProgress = (2 * c_strongestProgress - c_totalProgress) * c_CapturingSpeedPerPerson * deltaTime;

				} else
                {
					currProgress = 0;
					m_CurrentTeam = BaseObject.MobTag.None;
                }
			}
		}

		// Assigning through the property fires the capture check and the progress-changed event.
		m_Progress = Mathf.Clamp(currProgress, 0, c_MaxCapturedValue);

		if (m_currMessageInterval >= c_MessageInterval)
		{
			// Rounded to tenths, so 3.47 becomes 35. The byte holds values up to 25.5.
			byte newProgress = (byte)(m_Progress * 10 + 0.5f);
			if (m_oldProgress != newProgress)
			{
				// The interval resets only when a message is sent, so the first change after a
				// quiet period goes out at once.
				m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerUpdatePointProgress, newProgress, (byte)_CurrentTeam);
				UpdateArenaLight();
				SetAngel(); 
				m_currMessageInterval = 0f; 
			}
		}

		m_currMessageInterval += deltaTime;
	}

	void Update()
	{
		// OnTriggerStay refills these counts with the players currently inside.
		for (short i = 0; i < m_ProgressPerTick.Length; i++)
		{
			m_ProgressPerTick[i] = 0;
			m_PlayersByTeams[i].Clear();
		}
	}
	
	void OnTriggerStay(Collider collision)
	{
		GamePlayer player = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
		if (player != null)
		{
			if (!player.IsDead())
			{
				// Dead players are not counted.
				m_PlayersByTeams[(int)player.mobTag].Add(player);
				m_ProgressPerTick[(int)player.mobTag] += 1f;
			}
		}
	}
	protected virtual void UpdateArenaLight()
	{
		if (m_Captured)
		{
			// The sound plays only when the point becomes captured, friendly or enemy according to
			// the local player's team, and not at all without a local player.
			if (!m_LightBurning)
			{
				m_LightBurning = true;
				if (GameManager.GetGameManager().m_MyPlayer != null)
				{
					if (GameManager.GetGameManager().m_MyPlayer.mobTag == _CurrentTeam)
					{
						PlanetAmbientSounds.PlayTerritoryCaptured();
					}
					else
					{
						PlanetAmbientSounds.PlayTerritoryCapturedByEnemies();
					}
				}
			}
		}
		else if (m_LightBurning)
		{
			m_LightBurning = false;
		}
    }

    private void SetAngel()
    {
        if (m_Angel == null)
        {
            return;
        }

        // The angel's team changes only while the point is captured; losing capture leaves it with
        // its last team.
        if (isCaptured()) //normal
        {
            m_Angel.m_TeamNumber = _CurrentTeam;
        }
    }

	private bool m_LightBurning;

	public bool isCaptured()
	{
		return (_CurrentTeam != BaseObject.MobTag.None) && (m_Captured == true);
	}
		
	public void SUPDP(byte newProgress, byte team)
	{
		m_oldProgress = newProgress;
		// The team is set first, because a team change clears m_Captured before the new progress
		// can capture again through the setter.
		m_CurrentTeam = (BaseObject.MobTag)team;
		// Example: a received 35 becomes 3.5.
		m_Progress = newProgress/10f;

		UpdateArenaLight();
		SetAngel();
	}

	public override SimpleJSONExt.JSONClass SaveForSceneLoader()
	{
		SimpleJSONExt.JSONClass node = base.SaveForSceneLoader();
		node["name"] = m_DisplayedName;

		if (m_Angel != null)
		{
			// The angel is referenced by its transform's instance id and looked up again through
			// loader.GetGameObjectById on load.
			node["angel"].AsInt = m_Angel.transform.GetInstanceID();
		}

		return node;
	}

	public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader(json, loader);
		m_DisplayedName = json["name"];
		if (json.ContainsKey("angel"))
		{
			var go = loader.GetGameObjectById(json["angel"].AsInt);
			if (go != null)
			{
				m_Angel = go.GetComponent<RessurectionAngel>();
			}
		}
	}

	public override void ResetObject()
	{
		base.ResetObject();
		m_Captured = false;
		// The backing fields are written directly, so no owner, progress or capture callbacks
		// fire.
		_CurrentTeam = BaseObject.MobTag.None;
		m_oldProgress = 0;
		_Progress = 0;
		m_currMessageInterval = 0;
		for (int i = 0; i < m_ProgressPerTick.Length; i++)
		{
			m_ProgressPerTick[i] = 0;
		}
		UpdateArenaLight();
	}

	public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
	{
		object[] messages = base.MessageWasReceived(cmdId, info);
		switch((UnnyMessages)cmdId)
		{
			case UnnyMessages.ServerUpdatePointProgress:
			{
				// Expects exactly two byte values: progress in tenths and the team.
				if ((info.m_DataSize == 2) && (messages[0] is byte) && (messages[1] is byte))
				{
					SUPDP((byte)messages[0], (byte)messages[1]);
				}
				else
				{
					Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
				}
			}break;
		}
		return messages;
	}
}
