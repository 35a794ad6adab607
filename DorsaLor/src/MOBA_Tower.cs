/*
 * Runs a defensive tower that tracks enemies inside a trigger sphere and fires a laser debuff at
 * one target at a time. InitObject reads the damage, growth, radius, period and cap from the
 * arena's "moba_tower" entry, builds the laser, spawns the shield visuals and creates the trigger
 * child. The trigger's enter and exit callbacks fill two lists, one for players and one for other
 * objects. On the instance responsible for decisions, FixedUpdate2 drops the current attack once
 * its target is no longer valid and otherwise picks the closest visible target, with mobs ahead of
 * players. A player who damages a player of the tower's team can pull the tower onto themselves,
 * and the local client's zone colour follows who is in danger.
 */
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Info;

public class MOBA_Tower : MOBA_Building
{
	/// <summary>
	/// Laser used for attacks. It refers to either m_OriginalLaser or m_TutorialLaser, and
	/// RessurectObject restores the original.
	/// </summary>
	private SpellMOBALaser			m_MobaLaser;
	private SpellMOBALaser			m_OriginalLaser;
	private SpellMOBALaser			m_TutorialLaser;
	/// <summary>
	/// Debuff returned by the laser for the target being hit, or null when the tower is idle. Only
	/// one attack runs at a time.
	/// </summary>
	private BuffBase				m_CurrentAttack;
	private float					m_LastCheckTime;
	protected MobaTowerInfo			m_TowerInfo;

	/// <summary>
	/// These are defaults. ApplyParameters overwrites them from the arena's comma-separated tower
	/// entry before the laser and trigger are built.
	/// </summary>
	private int						m_BaseDamage = 50;
	private int						m_DamageIncreasePerTick = 20;
	private int						m_AttackRadius = 10;
	private float					m_AttackPeriod = .5f;
	private int						m_MaximumDamage = 100;

	/// <summary>
	/// When false, the tower neither picks targets nor reacts to player-on-player damage.
	/// </summary>
	public bool						m_Activated = true;

	/// <summary>
	/// Records the damage-event subscription so that OnDestroy removes the handler only if it was
	/// added.
	/// </summary>
	private bool					m_SubscribedForPlayer;

	private ShieldsAnimations		m_Shields;
	/// <summary>
	/// Explode debuff currently on the tower. While it is set, FixedUpdate2 refreshes the shield
	/// count from its stacks every tick.
	/// </summary>
	private BuffBase				m_ExplodeBuff;

	private GameObject				m_ColliderCheck;
	private GameObject				m_ColliderCheckFlag;

	/// <summary>
	/// Both lists are maintained by the trigger callbacks. GamePlayer instances go to
	/// m_PlayersNearby and every other object goes to m_MobsNearby.
	/// </summary>
	private List<BaseObject>		m_MobsNearby = new List<BaseObject> ();
	private List<BaseObject>		m_PlayersNearby = new List<BaseObject> ();

	/// <summary>
	/// Object reported through StartAttacking. It only affects the zone colour.
	/// </summary>
	private BaseObject				m_AttackingTarget;


	public bool						IsEnemyNear { get { return m_MobsNearby.Count != 0 || m_PlayersNearby.Count != 0; } }
	public int						GetAttackRadius()
	{
		return m_AttackRadius;
	}


	protected override void Awake()
	{
		base.Awake ();
		m_TowerInfo = GetComponentInChildren <MobaTowerInfo> ();
	}

	/// <summary>
	/// One-shot handler. It unsubscribes itself and then colours the wall, because the colour
	/// depends on the local player.
	/// </summary>
	private void MyPlayerWasInitialized(PlayerInfo player)
	{
		m_MyGameManager.m_EventManager.m_PlayerInit -= MyPlayerWasInitialized;
		ChangeColorForWall ();
	}

	/// <summary>
	/// The object is reactivated before DestroyTower, so the destruction runs on an active object.
	/// The last killer is then announced.
	/// </summary>
	protected override void ExplodeBuilding()
	{
		gameObject.SetActive (true);
		m_TowerInfo.DestroyTower ();

		Announcer.PlayerDestroyedTower (m_LastKiller);
	}

	public override void ChangeSkinInRealtime (string skin)
	{
		base.ChangeSkinInRealtime (skin);

		// The skin swap replaces the visual object, so the info component and the laser shoot
		// point are read again from the new one.
		m_TowerInfo = m_RealGameObject.GetComponent <MobaTowerInfo> ();
		if (m_MobaLaser != null)
			m_MobaLaser.m_ShootPoint = m_TowerInfo.m_ShootPoint.localPosition;
	}

	/// <summary>
	/// Expects at least five comma-separated fields in this order: base damage, increase per tick,
	/// radius, period, maximum damage, e.g. "50,20,10,0.5,100". A field that fails to parse sets
	/// its value to 0, and fewer than five fields throws. The period uses the invariant culture, so
	/// a dot decimal parses on any locale.
	/// </summary>
	protected void ApplyParameters(string json)
	{
		string[] parameters = json.Split (',');
		int.TryParse (parameters [0], out m_BaseDamage);
		int.TryParse (parameters [1], out m_DamageIncreasePerTick);
		int.TryParse (parameters [2], out m_AttackRadius);
		float.TryParse (parameters [3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out m_AttackPeriod);
		int.TryParse (parameters [4], out m_MaximumDamage);

		// Hit points come from the level table for this building type and level, and only when an
		// entry exists.
		BuildingsInfo.BuildingInfoCommon towerInfo = BuildingsInfo.GetInfoForLevel (m_BuildingType, m_Level);
		if (towerInfo != null)
			MaxHitPoints = towerInfo.m_HitPoints;
	}

	protected virtual void ApplyParameters()
	{
		// The type is set before the lookup so that the level table in the overload reads tower
		// data.
		m_BuildingType = BuildingType.MOBA_Tower;
		ApplyParameters ((string)ArenasInfo.GetArenaInfo (m_MyGameManager.GetLevelName ()) ["moba_tower"]);
	}

	/// <summary>
	/// Builds the tutorial laser once with the same stats and swaps it in. The original stays in
	/// m_OriginalLaser, so resurrection reverts to it.
	/// </summary>
	public void MakeTutorialLaser()
	{
		if (m_TutorialLaser == null)
		{
			m_TutorialLaser = new SpellMOBALaserTutorial (m_BaseDamage, m_DamageIncreasePerTick, m_AttackPeriod, m_MaximumDamage);
			m_TutorialLaser.m_Parent = this;
			m_TutorialLaser.m_ShootPoint = m_TowerInfo.m_ShootPoint.localPosition;
		}

		m_MobaLaser = m_TutorialLaser;
	}

	public override bool InitObject()
	{	
		m_ShowName = false;

		if (!base.InitObject())
			return false;

		// Must run before the laser is constructed, because the laser takes the damage values. It
		// must also run before MakeColliderChecker, which sizes the trigger from m_AttackRadius.
		ApplyParameters ();

		m_OriginalLaser = m_MobaLaser = new SpellMOBALaser (m_BaseDamage, m_DamageIncreasePerTick, m_AttackPeriod, m_MaximumDamage);
		m_MobaLaser.m_Parent = this;
		m_MobaLaser.m_ShootPoint = m_TowerInfo.m_ShootPoint.localPosition;

		// The wall colour needs the local player. If that player does not exist yet, colouring is
		// deferred to the PlayerInit event.
		if (m_MyGameManager.m_MyPlayer == null)
			m_MyGameManager.m_EventManager.m_PlayerInit += MyPlayerWasInitialized;
		else
			ChangeColorForWall ();

		GameObject shieldPref = PrefabManager.GetInstantiatedPrefab (PrefabArenaStuff.BuffBaseShield);
		m_Shields = shieldPref.GetComponent <ShieldsAnimations> ();
		m_Shields.SetPosition (GetLocalPosition (), m_Transform.localRotation);

		AddBuffAddListener (AddBuffCallback);
		AddBuffRemoveListener (RemoveBuffCallback);

		// Only the decision-making instance listens for player damage, which matches FixedUpdate2,
		// where targeting also runs only there.
		if (m_MyGameManager.IsResponsibleForDecisions() )
		{
			m_MyGameManager.m_EventManager.m_SomeoneDamagedPlayer += PlayerDamagedPlayer;
			m_SubscribedForPlayer = true;
		}

		MakeColliderChecker ();

		return true;
	}

	/// <summary>
	/// Buff ticks are ignored. When a player of the tower's team is hit, an attack already on a
	/// GamePlayer is kept. An attack on a mob, or no attack at all, is replaced if the attacker's
	/// squared distance is under the radius squared. For example, with radius 10 the limit is 100,
	/// so an attacker 9 units away (81) qualifies.
	/// </summary>
	private void PlayerDamagedPlayer(ElementBase spell, GamePlayer target)
	{
		if (spell is BuffBase)
			return;

		BaseObject spellOwner = spell.m_Parent;

		if (!m_Activated || IsDead () || spellOwner.IsDead ())
			return;

		if (target.mobTag == mobTag)
		{
			if (m_CurrentAttack == null || !(m_CurrentAttack.m_Target is GamePlayer))
			{
				float dist = (spellOwner.GetLocalPosition () - GetLocalPosition ()).sqrMagnitude;
				if (dist < m_AttackRadius * m_AttackRadius)
				{
					if (m_CurrentAttack != null)
					{
						m_CurrentAttack.StopBuff ();
						m_CurrentAttack = null;
					}
					AttackMob (spellOwner);
				}
			}
		}
	}

	private void AddBuffCallback(BuffBase buff)
	{
		if (buff is DebuffExplode)
		{
			// Shows the remaining stacks as shields. For example, 5 maximum with 2 stacks shows 3.
			m_Shields.ChangeShieldsCount (buff.m_MaxStacksCount - buff.m_StacksCount);
			m_ExplodeBuff = buff;
		}
	}

	private void RemoveBuffCallback(BuffBase buff)
	{
		if (buff is DebuffExplode)
		{
			// When the explode debuff ends, the shields return to full and the per-tick refresh
			// stops.
			m_Shields.ChangeShieldsCount (buff.m_MaxStacksCount);
			m_ExplodeBuff = null;
		}
	}

	protected override void OnDestroy()
	{
		// The listeners are removed only when shields exist, meaning InitObject got that far.
		if (m_SubscribedForPlayer)
		{
			m_MyGameManager.m_EventManager.m_SomeoneDamagedPlayer -= PlayerDamagedPlayer;
		}

		if (m_Shields != null)
		{
			PrefabsBuffer.LetPrefabGo (m_Shields.gameObject);
			m_Shields = null;

			RemoveBuffAddListener (AddBuffCallback);
			RemoveBuffRemoveListener (RemoveBuffCallback);
			m_ExplodeBuff = null;
		}

		base.OnDestroy ();
	}

	private void StopAttacking()
	{
		if (m_CurrentAttack != null)
		{
			m_CurrentAttack.StopBuff ();
			m_CurrentAttack = null;
		}
	}

	/// <summary>
	/// The empty override keeps the base class from changing the layer or collider.
	/// </summary>
	protected override void ChangeLayerAndCollider()
	{
	}

	public override void KillObject (ushort killTime, bool dropItems)
	{
		// Both lists are cleared before the base kill, and the laser is stopped after it. The
		// shields are hidden here and shown again on resurrection.
		m_MobsNearby.Clear ();
		m_PlayersNearby.Clear ();

		base.KillObject (killTime, dropItems);
		StopAttacking ();

		if (m_Shields != null)
			m_Shields.gameObject.SetActive (false);
	}


	private void AttackMob(BaseObject obj)
	{
		// Keeps the buff returned by the laser so the attack can be stopped later.
		m_CurrentAttack = m_MobaLaser.ApplyDebuffEffect (obj);

		CheckCircleColor ();
	}

	protected override void FixedUpdate2 (float deltaTime)
	{
		base.FixedUpdate2 (deltaTime);

		// Targeting runs only on the decision-making instance, and only while the tower is alive
		// and activated.
		if (m_MyGameManager.IsResponsibleForDecisions () && !IsDead () && m_Activated)
		{
			if (m_CurrentAttack != null && m_CurrentAttack.isActive ())
			{
				// Drops the attack when the target is in neither nearby list, or is dead, immune
				// or invisible. A later tick then searches for a new target.
				if ((!m_PlayersNearby.Contains (m_CurrentAttack.m_Target) && !m_MobsNearby.Contains (m_CurrentAttack.m_Target)) ||
					(m_CurrentAttack.m_Target.IsDead () || m_CurrentAttack.m_Target.IsImmune () || !m_CurrentAttack.m_Target.IsVisible ()))
				{
					m_CurrentAttack.StopBuff ();
					m_CurrentAttack = null;
				}
			}
			else
			{
				float time = UnnyNet.m_LastRealtime;
				// A new search happens only after more than m_AttackPeriod seconds of real time
				// since m_LastCheckTime.
				if (time - m_LastCheckTime > m_AttackPeriod)
				{
					BaseObject closestTarget = FindClosestTarget ();
					if (closestTarget != null)
						AttackMob (closestTarget);
				}
			}
		}

		// Runs outside the decision check, so the shield visuals track the stacks on every
		// instance.
		if (m_ExplodeBuff != null)
			m_Shields.ChangeShieldsCount (m_ExplodeBuff.m_MaxStacksCount - m_ExplodeBuff.m_StacksCount);
	}

	public override void RessurectObject (byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject (percentage, animate, synch);

		gameObject.SetActive (true);
		m_MobsNearby.Clear ();
		m_PlayersNearby.Clear ();

		// Reverts any tutorial laser to the original after resurrection.
		m_MobaLaser = m_OriginalLaser;

		if (m_Shields != null)
			m_Shields.gameObject.SetActive (true);
	}

	public void StartAttacking(BaseObject target)
	{
		m_AttackingTarget = target;
		CheckCircleColor ();
	}

	/// <summary>
	/// Clears the target only if it is the same object, so a stop from a different attacker leaves
	/// the current one in place.
	/// </summary>
	public void StopAttacking(BaseObject target)
	{
		if (m_AttackingTarget == target)
		{
			m_AttackingTarget = null;
			CheckCircleColor ();
		}
	}

	private void CheckCircleColor()
	{
		// Only applies to towers hostile to the local player. It passes true when the local player
		// is the reported attacker, and otherwise passes whether no mobs are nearby.
		if (m_MyGameManager.IsMyEnemy (m_MyGameManager.m_MyPlayer, this))
		{
			BuildingManagerArena buildManager = m_MyGameManager.m_BuildingManager as BuildingManagerArena;

			if (m_AttackingTarget == m_MyGameManager.m_MyPlayer)
				buildManager.ChangeZoneColor (this, true);
			else
				buildManager.ChangeZoneColor (this, m_MobsNearby.Count == 0);
		}
	}

	/// <summary>
	/// Picks the nearest visible mob by squared distance and considers players only when no visible
	/// mob exists. Returns null when nothing visible is nearby.
	/// </summary>
	public BaseObject FindClosestTarget()
	{
		float minDist = float.MaxValue;
		BaseObject newTarget = null;
		for (int i = 0; i < m_MobsNearby.Count; ++i)
		{
			if (!m_MobsNearby [i].IsVisible ())
				continue;

			float dist = (GetLocalPosition () - m_MobsNearby [i].GetLocalPosition ()).sqrMagnitude;
			if (dist < minDist)
			{
				minDist = dist;
				newTarget = m_MobsNearby [i];
			}
		}

		if (newTarget != null)
			return newTarget;

		for (int i = 0; i < m_PlayersNearby.Count; ++i)
		{
			if (!m_PlayersNearby [i].IsVisible ())
				continue;

			float dist = (GetLocalPosition () - m_PlayersNearby [i].GetLocalPosition ()).sqrMagnitude;
			if (dist < minDist)
			{
				minDist = dist;
				newTarget = m_PlayersNearby [i];
			}
		}

		return newTarget;
	}

	/// <summary>
	/// The trigger radius is the attack radius minus 0.7. For example, radius 10 gives 9.3, so
	/// objects register slightly inside range. The main trigger is created only once, and team
	/// collision for the tower's tag is configured on it at the end.
	/// </summary>
	public void MakeColliderChecker()
	{
		if (m_ColliderCheck == null)
		{
			m_ColliderCheck = new GameObject ();
			ColliderCallbackBasic call = m_ColliderCheck.AddComponent <ColliderCallbackBasic> ();
			call.m_ColliderEventStartCallBack = SomeoneCameClose;
			call.m_ColliderEventFinishCallBack = SomeoneWentFar;

			Transform tr = m_ColliderCheck.transform;
			tr.parent = m_Transform;
			tr.localPosition = Vector3.zero;

			SphereCollider col = m_ColliderCheck.AddComponent <SphereCollider> ();
			col.isTrigger = true;
			col.radius = m_AttackRadius - 0.7f;
		}

		// Capture-the-flag mode adds a second trigger of the same size on the arena-object layer.
		if (m_MyGameManager.m_ArenaManager.m_ArenaMode == ArenaMode.CaptureTheFlag)
		{
			m_ColliderCheckFlag = new GameObject();
			ColliderCallbackBasic call = m_ColliderCheckFlag.AddComponent <ColliderCallbackBasic>();
			call.m_ColliderEventStartCallBackArenaObject = ArenaObjectCameClose;

			Transform tr = m_ColliderCheckFlag.transform;
			tr.parent = m_Transform;
			tr.localPosition = Vector3.zero;

			SphereCollider col = m_ColliderCheckFlag.AddComponent<SphereCollider>();
			col.isTrigger = true;
			col.radius = m_AttackRadius - 0.7f;

			CollidersLayerHelper.SetArenaObjectLayerForObject (m_ColliderCheckFlag);
		}

		CollidersLayerHelper.SetTeamCollision (m_ColliderCheck, mobTag, false);
	}

	private void ObjectWasKilled(BaseObject obj)
	{
		// A killed object is removed exactly as if it had left the sphere.
		SomeoneWentFar (obj);
	}

	/// <summary>
	/// Each object is added once and its kill event is hooked so that its death removes it. Only
	/// arrivals of non-players recolour the zone, because CheckCircleColor reads the mob count.
	/// </summary>
	private void SomeoneCameClose(BaseObject obj)
	{
		if (obj is GamePlayer)
		{
			if (!m_PlayersNearby.Contains (obj))
			{
				m_PlayersNearby.Add (obj);
				obj.m_MobWasKilled += ObjectWasKilled;
			}
		} else
		{
			if (!m_MobsNearby.Contains (obj))
			{
				m_MobsNearby.Add (obj);
				obj.m_MobWasKilled += ObjectWasKilled;

				CheckCircleColor ();
			}
		}
	}

	private void ArenaObjectCameClose(ArenaObject obj)
	{
	}

	/// <summary>
	/// Mirrors SomeoneCameClose. It removes the object from whichever list holds it and unhooks its
	/// kill event.
	/// </summary>
	private void SomeoneWentFar(BaseObject obj)
	{
		if (m_PlayersNearby.Contains (obj))
		{
			m_PlayersNearby.Remove (obj);
			obj.m_MobWasKilled -= ObjectWasKilled;
		} else if (m_MobsNearby.Contains (obj))
		{
			m_MobsNearby.Remove (obj);
			obj.m_MobWasKilled -= ObjectWasKilled;

			CheckCircleColor ();
		}
	}

}
