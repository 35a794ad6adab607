/*
 * A neutral MOBA boss that starts on Team3 and changes sides each time it respawns. Its stats come
 * from the arena's "moba_boss" string. It revives m_RessurectionTime seconds after death. On the
 * first respawn it joins the team that last damaged it, and after that it alternates between Team1
 * and Team2, with HP and damage growing each time. Its killer's team gets a MOBA buff.
 */
using UnityEngine;
using System.Globalization;


public class MOBA_Monster: MOBA_WalkingMob
{
	/// <summary>
	/// Seconds that must pass after death before ApplyDeadLogic revives it.
	/// </summary>
	public int m_RessurectionTime = 5;

	/// <summary>
	/// Overwritten on every hit; only read when leaving Team3.
	/// </summary>
	private MobTag m_LastDamageFrom;
	private float m_LastDeathTime = 0;
	private SpellMOBAMonster m_Spell;

	public int m_BaseDamage = 100;
	/// <summary>
	/// Applied on each respawn after the first one.
	/// </summary>
	public float m_RebordDamageIncrease = 1.1f;
	public float m_RebordHPIncrease = 1.1f;
	public float m_AttackCooldown = 3.0f;


	//*****************************************************************

	private void ApplyParameters(string json)
	{
		// Expects at least six comma-separated fields: damage, damage growth, HP growth, cooldown,
		// start HP, respawn seconds. A field that fails to parse becomes 0, and float parsing
		// uses the invariant culture.
		string[] data = json.Split(',');
		int.TryParse(data[0], out m_BaseDamage);
		float.TryParse(data[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m_RebordDamageIncrease);
		float.TryParse(data[2], NumberStyles.Float, CultureInfo.InvariantCulture, out m_RebordHPIncrease);
		float.TryParse(data[3], NumberStyles.Float, CultureInfo.InvariantCulture, out m_AttackCooldown);
		int.TryParse(data[4], out m_StartHitpoint);
		int.TryParse(data[5], out m_RessurectionTime);
	}

	//--------------------------------------------------------------------------------------------

	public override float GetCurrentVelocity()
	{
		// Always moves at the normal speed.
		return m_NormalMovementVelocity;
	}

	//--------------------------------------------------------------------------------------------

	protected override void OnDamage(ElementBase spell, int damage, byte flag)
	{
		base.OnDamage(spell, damage, flag);
		m_LastDamageFrom = spell.m_Parent.mobTag;
	}

	//--------------------------------------------------------------------------------------------

	protected override void Start()
	{
		// The model has to be the first child, and it is assigned before base.Start runs.
		m_RealGameObject = m_Transform.GetChild(0).gameObject;
		base.Start();
	}

	public override bool IsAlwaysVisible()
	{
		return true;
	}

	//--------------------------------------------------------------------------------------------

	protected override void ApplyDeadLogic(float deltaTime)
	{
		// Example: with a respawn time of 5 and a death at 100, it revives at full health once the
		// clock reaches 105.
		if (UnnyNet.m_LastRealtime - m_LastDeathTime >= m_RessurectionTime)
		{
			RessurectObject(100, true);
		}
	}

	//--------------------------------------------------------------------------------------------

	protected override void ApplyAttackBehaviour()
	{
		base.ApplyAttackBehaviour();

		if (m_TargetAttack.IsDead())
		{
			m_Goal = Goal.None;
		}
		else
		{
			// The spell's target is updated every tick, before the range check.
			m_Spell.m_Target = m_TargetAttack;
			Vector3 distance = m_TargetWalking - GetLocalPosition();
			float dist = distance.magnitude;

			if (dist > m_CapCollider.radius + m_TargetAttack.m_CapsuleCollider.radius + AttackDistance)
			{
				m_MoveVector = (distance / dist) * GetCurrentVelocity();
			}
			else
			{
				m_MoveVector = Vector3.zero;
				if (m_Spell.IsSpellReady())
					SendSpellRequest(m_Spell, GetLocalPosition(), m_TargetAttack.GetLocalPosition());
			}
		}
	}

	//--------------------------------------------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();
	}

	//--------------------------------------------------------------------------------------------

	public override bool InitObject()
	{
		if (!base.InitObject())
			return false;

		// The parameters must be read before the spell is built, because the spell takes their
		// damage and cooldown.
		ApplyParameters((string)ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName())["moba_boss"]);
		mobTag = MobTag.Team3;
		MaxHitPoints = m_StartHitpoint;
		m_Spell = new SpellMOBAMonster(m_BaseDamage, m_AttackCooldown);
		m_Spell.m_Parent = this;
		m_AvailableSpells.Add(m_Spell);
		return true;
	}

	//--------------------------------------------------------------------------------------------

	public override void Deserialize(SimpleJSONExt.JSONNode json)
	{
		base.Deserialize(json);
		// Hitpoints from the JSON replace the value set in InitObject.
		MaxHitPoints = json["hitpoints"].AsInt;
	}

	//--------------------------------------------------------------------------------------------
	public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		// Growth is skipped while on Team3, so the first respawn keeps the base stats. Example:
		// 1000 HP at 1.1 becomes 1100, and 100 damage becomes 110, truncated.
		if (mobTag != MobTag.Team3)
		{
			MaxHitPoints = (int)(MaxHitPoints * m_RebordHPIncrease);
			m_Spell.m_Damage = (int)(m_Spell.m_Damage * m_RebordDamageIncrease);
		}

		// The new team is set before base.RessurectObject so the base logic sees it.
		switch (mobTag)
		{
			case MobTag.Team3:
				if (m_LastDamageFrom == MobTag.Team1)
				{
					mobTag = MobTag.Team1;
				}else
				{
					mobTag = MobTag.Team2;
				}
				break;
			case MobTag.Team1:
				mobTag = MobTag.Team2;
				break;
			case MobTag.Team2:
				mobTag = MobTag.Team1;
				break;
		}

		base.RessurectObject(percentage, animate, synch);

		if (m_RigidBody != null)
		{
			// Releases the FreezeAll set in KillObject while keeping rotation locked.
			m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
		}
		m_Goal = Goal.None;
	}
	//--------------------------------------------------------------------------------------------

	public override void KillObject(ushort killTime, bool dropItems)
	{
		base.KillObject(killTime, dropItems);
		// Death time is recorded for the respawn check in ApplyDeadLogic.
		m_LastDeathTime = Time.realtimeSinceStartup;

		if (m_RigidBody != null)
		{
			m_RigidBody.constraints = RigidbodyConstraints.FreezeAll;
		}

		if (m_LastKiller != null)
		{
			var players = m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
			for (int i = 0; i < players.Count; i++)
			{
				// Every connected player whose avatar shares the killer's team gets the buff.
				if (m_LastKiller.mobTag == players[i].avatar.mobTag)
					m_MyGameManager.m_ZeroPlayer.ApplyMOBABuff(players[i].avatar);
			}
		}
	}

	//*****************************************************************

	public override SimpleJSONExt.JSONClass SaveToSceneLoader()
	{
		var result = base.SaveToSceneLoader();

		result["hpbase"].AsInt = m_StartHitpoint;
		result["hp_pl"].AsFloat = m_RebordHPIncrease;
		result["damage"].AsInt = m_BaseDamage;
		result["addDamage"].AsFloat = m_RebordDamageIncrease;
		result["cd"].AsFloat = m_AttackCooldown;

		// Waypoints are saved as [x, y, z] arrays, and only when there are any.
		if (m_WayPoints.Length > 0)
		{
			var parsedPoints = new SimpleJSONExt.JSONArray();
			result["points"] = parsedPoints;
			for (var i = 0; i < m_WayPoints.Length; i++)
			{
				parsedPoints[i][0].AsFloat = m_WayPoints[i].x;
				parsedPoints[i][1].AsFloat = m_WayPoints[i].y;
				parsedPoints[i][2].AsFloat = m_WayPoints[i].z;
			}
		}

		return result;
	}

	//--------------------------------------------------------------------------------------------

	public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
	{
		base.LoadFromSceneLoader(node, loader);
		
		m_StartHitpoint = node["hpbase"].AsInt;
		m_RebordHPIncrease = node["hp_pl"].AsFloat;
		m_BaseDamage = node["damage"].AsInt;
		m_RebordDamageIncrease = node["addDamage"].AsFloat;
		m_AttackCooldown = node["cd"].AsFloat;

		// Without "points", the existing waypoints are kept.
		if (node.ContainsKey("points"))
		{
			var points = node["points"].AsArray;
			m_WayPoints = new Vector3[points.Count];
			for (var i = 0; i < points.Count; ++i)
			{
				m_WayPoints[i] = new Vector3(points[i][0].AsFloat, points[i][1].AsFloat, points[i][2].AsFloat);
			}
		}
	}

	//*****************************************************************
}
