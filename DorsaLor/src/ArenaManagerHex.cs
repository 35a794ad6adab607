/*
 * Prepares a hex-grid arena once its grid has finished initializing. It reads the arena's JSON
 * record, fits the surface and force-field colliders to the grid's extent, places buffs and
 * trampolines, and loads resurrection, wave, barrier and protector settings before the base
 * preparation runs. On each arena update it counts down to the next mob wave and spawns melee and
 * mage mobs for both teams on every lane, cycling through the wave list. It then spawns any
 * protector mobs queued by goblin kills. Premium skin counts swap building, wall and flag models
 * per team, and the tutorial methods hide or restore the same set of objects.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SimpleJSONExt;
using DorsaLor;
using DorsaLor.AI;

public class ArenaManagerHex : ArenaManager
{
	/// <summary>
	/// Defaults substituted by InitWaves and InitProtectors when the matching arena JSON value
	/// parses to zero or less.
	/// </summary>
	private const float	DEFAULT_FIRST_WAVE_TIME_SEC		= 20.0f;
	private const float	DEFAULT_TIME_BETWEEN_WAVES_SEC	= 15.0f;
	private const int	DEFAULT_MONSTER_WAVE_LEVEL		= 1;
	private const float	DEFAULT_MONSTER_WAVE_RANGE		= 4.0f;
	private const float	DEFAULT_BARRIER_COOLDOWN_SEC	= 20.0f;
	private const int	DEFAULT_PROTECTORS_AMOUNT		= 5;

	
	#region Fields
	protected List<WaveConfig> m_Waves;
	protected float m_TimeUntilFirstWave;
	protected float m_TimeBetweenWaves;
	/// <summary>
	/// Index into m_Waves of the next wave to spawn; it wraps to 0 after the last entry, so the
	/// list repeats.
	/// </summary>
	protected int m_CurrentWave;

	
	/// <summary>
	/// Countdown in seconds, decremented by UpdateMobWaves; it starts at m_TimeUntilFirstWave and
	/// is reset to m_TimeBetweenWaves after each spawn.
	/// </summary>
	private float m_TimeUntilNextWave;
	private int m_MonsterWaveLevel;
	private float m_MonsterWaveRange;
	/// <summary>
	/// Goblin kills a team needs before m_ProtectorsAmount protectors are queued for it; zero or
	/// less turns the mechanic off in OnGoblinKilled.
	/// </summary>
	private int m_GoblinKillsForProtectors;
	private int m_ProtectorsAmount;
	
	/// <summary>
	/// Both flags are cleared in PrepareArena and set together by InitImmune inside the preparation
	/// coroutine, so IsBuildingImmuneEnabled stays false until that coroutine reaches InitImmune.
	/// </summary>
	private bool m_EnableBuildingImmune;
	private bool m_BuildingImmuneInitialized;
	private bool m_ShouldSpawnProtectors;
	/// <summary>
	/// Parallel lists filled together by CreateTrampolines: the GameObjects toggled by the tutorial
	/// methods, and their ArenaTrampoline components returned by GetTrampolines.
	/// </summary>
	protected List<GameObject> m_Trampolines = new List<GameObject>();
	protected List<ArenaTrampoline> m_Tramps = new List<ArenaTrampoline>();
	private const string team_trampolines = "team_trampolines";
	/// <summary>
	/// Indexed by the integer value of a team's MobTag, so tag values must stay below 21;
	/// UpdateProtectors casts the index back to a MobTag.
	/// </summary>
	private int[] m_KilledGoblinsPerTeam = new int[21];
	private int[] m_ProtectorsToSpawnPerTeam = new int[21];
	/// <summary>
	/// Resurrection time is min(max, base + deaths * perDeath); these defaults give a flat 10
	/// seconds until the "resurrection" key overrides them.
	/// </summary>
	private int m_ResurrectionTimeBase = 10;
	private int m_ResurrectionTimePerDeath = 0;
	private int m_ResurrectionTimeMax = 30;

	#endregion


	#region Get and set
	public bool IsBuildingImmuneEnabled
	{
		get { return m_BuildingImmuneInitialized && m_EnableBuildingImmune; }
	}
	public bool IsBuildingImmuneInitialized
	{
		get { return m_BuildingImmuneInitialized; }
	}
	public List<ArenaTrampoline> GetTrampolines()
	{
		return m_Tramps;
	}
	#endregion
	
	
	#region Prepare arena
	/// <summary>
	/// Only resets the barrier flags and starts WaitForHexesToInit; all other setup, including
	/// base.PrepareArena, happens later inside that coroutine.
	/// </summary>
	public override void PrepareArena( GameManager manager )
	{
		m_EnableBuildingImmune = false;
		m_BuildingImmuneInitialized = false;
		
		manager.StartCoroutine( WaitForHexesToInit( manager ) );
	}
	/// <summary>
	/// Hides the trampolines, every MapBuff, any arena object with positive local z, and all gate
	/// buildings; the remaining arena objects get PrepareForTutorial instead.
	/// </summary>
	public void PrepareMOBATutorial()
	{
		for(int i = 0; i < m_Trampolines.Count; i++)
		{
			m_Trampolines[i].SetActive(false);
		}

		for(int i = 0; i < m_ArenaObjects.Count; i++)
		{
			if(m_ArenaObjects[i] is MapBuff || m_ArenaObjects[i].GetLocalPosition().z > 0)
				m_ArenaObjects[i].SetObjectActive(false);
			else m_ArenaObjects[i].PrepareForTutorial();
		}

		var buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings();
		
		foreach (KeyValuePair<ushort, BuildingBase> pair in buildings)
		{
			if (pair.Value.m_BuildingType == BuildingType.Gates)
			{
				pair.Value.gameObject.SetActive(false);
			}
		}

	}
	
	/// <summary>
	/// Mirrors PrepareMOBATutorial with the same filters, so the objects hidden there are the ones
	/// reactivated here.
	/// </summary>
	public void StopMOBATutorial()
	{
		for(int i = 0; i < m_Trampolines.Count; i++)
		{
			m_Trampolines[i].SetActive(true);
		}
		for(int i = 0; i < m_ArenaObjects.Count; i++)
		{
			if(m_ArenaObjects[i] is MapBuff || m_ArenaObjects[i].GetLocalPosition().z > 0)
				m_ArenaObjects[i].SetObjectActive(true);
			else m_ArenaObjects[i].StopTutorial();
		}
		
		var buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings();
		
		foreach (KeyValuePair<ushort, BuildingBase> pair in buildings)
		{
			if (pair.Value.m_BuildingType == BuildingType.Gates)
			{
				pair.Value.gameObject.SetActive(true);
			}
		}
	}

	private IEnumerator	WaitForHexesToInit( GameManager manager )
	{
		Debug.Log( "WaitForHexesToInit" );
		// Stored here because the later steps, such as trampoline team assignment and the wall and
		// skin handling, read m_MyGameManager.
		m_MyGameManager = manager;

		// Polls until the grid both exists and reports itself initialized, because the positions
		// and respawn points read below come from the grid.
		while ( manager.m_BuildingManager.m_HexGrid == null || ( manager.m_BuildingManager.m_HexGrid.IsInitialized() == false ) )
		{
			yield return PrefabManager.Coroutine_WaitForSeconds;
		}

		// Respawn points come only from a flat-model grid: each Team_Respawn point's m_Level is
		// cast to the team MobTag.
		var flatModel = manager.m_BuildingManager.m_HexGrid as HexGridFlatModel;
		if( flatModel != null )
		{
			foreach ( KeyValuePair< int, HexGridFlatModel.HouseType > pair in flatModel.m_AllPoints ) 
			{
				var house = pair.Value;
				var type = house.m_Type;
				if( type != HexGridFlatModel.SpecialPointType.Team_Respawn ) continue;
				
				Vector3 pos = manager.m_BuildingManager.GetPosition( pair.Key );
				AddRespawnPoint( ( BaseObject.MobTag ) house.m_Level, pos );
			}
		}

		JSONClass arenaInfo = ArenasInfo.GetArenaInfo( manager.GetLevelName() ).AsObject;

		// The JSON level is 1-based; it is converted to 0-based and clamped, so a missing or zero
		// value becomes 0.
		int buildingsLevel = arenaInfo[ "arena_building_level" ].AsInt - 1;
		buildingsLevel = Mathf.Max( buildingsLevel, 0 );

		manager.m_BuildingManager.CreateWalls( flatModel.m_AvailableCells, true, buildingsLevel );
		
		// Both bounds start at zero, so the bounding rectangle of hex centers in x and z always
		// contains the origin.
		Vector3 maxV = Vector3.zero;
		Vector3 minV = Vector3.zero;
		Dictionary< int, HexGridSphere.PointInfo > hexes = manager.m_BuildingManager.m_HexGrid.GetAllHexes();
		
		foreach ( KeyValuePair< int, HexGridSphere.PointInfo > pair in hexes )
		{
			if( pair.Value.m_CenterPoint.x > maxV.x )
			{
				maxV.x = pair.Value.m_CenterPoint.x;
			}
			else if( pair.Value.m_CenterPoint.x < minV.x )
			{
				minV.x = pair.Value.m_CenterPoint.x;
			}
			
			if( pair.Value.m_CenterPoint.z > maxV.z )
			{
				maxV.z = pair.Value.m_CenterPoint.z;
			}
			else if( pair.Value.m_CenterPoint.z < minV.z )
			{
				minV.z = pair.Value.m_CenterPoint.z;
			}
		}

		// Scales the hex centers by the planet radius to get world extents; for example, x from
		// -0.5 to 0.5 with radius 40 gives a 40-unit-wide box centred at 0.
		minV *= manager.m_BuildingManager.m_HexGrid.m_PlanetRadius;
		maxV *= manager.m_BuildingManager.m_HexGrid.m_PlanetRadius;

		BoxCollider box = manager.m_PhysicsManager.m_SurfaceCollider as BoxCollider;
		// The surface collider is a 1-unit-thick slab centred at y = -0.5, so its top lies at y =
		// 0.
		box.center = new Vector3( ( ( minV.x + maxV.x ) / 2.0f ), -0.5f, ( ( minV.z + maxV.z ) / 2.0f ) );
		box.size = new Vector3( maxV.x - minV.x, 1.0f, maxV.z - minV.z );

		// The force-field box shares the surface footprint and is 100 units tall around y = 40, so
		// it spans y = -10 to y = 90.
		BoxCollider fBox = manager.m_PhysicsManager.m_ForceFieldCollider as BoxCollider;
		fBox.center = new Vector3( box.center.x, 40, box.center.z );
		Vector3 size = box.size;
		size.y = 100;
		fBox.size = size;

		manager.m_PhysicsManager.CalculateAdditionalColliders();
		

		//load parameters
		m_ArenaDuration = arenaInfo[ "duration" ].AsInt;
		ApplyResurrectionParams(arenaInfo);
		CreateNeutralBuffs(arenaInfo, manager, manager.m_BuildingManager.m_HexGrid);
		// Team trampolines read the first respawn point of each team, so this call must follow the
		// respawn loop above.
		CreateTrampolines(arenaInfo, manager, manager.m_BuildingManager.m_HexGrid);
		InitWaves( arenaInfo );
		InitImmune( arenaInfo );
		InitProtectors( arenaInfo );
		m_MaxScores = arenaInfo[ "flag" ].AsInt;

		base.PrepareArena(manager);

		if (arenaInfo.ContainsKey( "music" ))
		{
			// The music prefab is only requested from PrefabManager; the result is not kept here.
			PrefabManager.GetClientOnlyPrefab((string)arenaInfo[ "music" ]);
		}

		ApplyParametersToControlPoints(arenaInfo);
	}


	/// <summary>
	/// The count of "Premium" models per team sets a skin tier: 1 or more reskins gates, bases and
	/// walls, 2 or more towers, and 3 or more the team boss and flag models.
	/// </summary>
	protected override void ApplySkinsOnTheArena()
	{
		base.ApplySkinsOnTheArena();
		
		int[] premiumPerTeam = new int[m_TeamsCount];
		for (int i = 0; i < m_ModelsPerSkin.Length; i++)
		{
			if (m_ModelsPerSkin[i].ContainsKey("Premium"))
			{
				premiumPerTeam[i] = m_ModelsPerSkin[i]["Premium"];
			}
		}

		// Only teams 0 and 1 decide whether any swapping happens at all.
		if (premiumPerTeam[0] > 0 || premiumPerTeam[1] > 0)
		{
			var buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings();
			foreach (KeyValuePair<ushort, BuildingBase> pair in buildings)
			{
				// Converts the building's MobTag to a 0-based team index, matching the (i + 1)
				// conversion used for walls below.
				int teamIndex = (int) pair.Value.mobTag - 1;
				switch (pair.Value.m_BuildingType)
				{
					case BuildingType.Gates:
						if (premiumPerTeam[teamIndex] >= 1)
						{
							pair.Value.ChangeSkinInRealtime("Premium");
						}
						break;
					case BuildingType.MOBA_Tower:
						if (premiumPerTeam[teamIndex] >= 2)
						{
							pair.Value.ChangeSkinInRealtime("Premium");
						}
						break;
					case BuildingType.MOBA_Base:
						if (premiumPerTeam[teamIndex] >= 1)
						{
							pair.Value.ChangeSkinInRealtime("Premium");
						}
						break;
					case BuildingType.Team_Boss:
						if (premiumPerTeam[teamIndex] >= 3)
						{
							pair.Value.ChangeSkinInRealtime("Premium");
						}
						break;
				}
			}

			var walls = m_MyGameManager.m_BuildingManager.GetWallsByTeams();
			var wallsPar = m_MyGameManager.m_BuildingManager.m_Walls;
			for (int i = 0; i < walls.Length; i++)
			{
				if (premiumPerTeam[i] > 0)
				{
					// Walls are replaced in place: each premium wall copies the old wall's parent
					// and local transform and is appended, the old one goes back to PrefabsBuffer,
					// and the first wallsCount entries are then removed. Caching the count keeps
					// the loop off the appended walls.
					int wallsCount = walls[i].Count;
					for (int j = 0; j < wallsCount; j++)
					{
						var wall = PrefabManager.GetBuildingPrefab(BuildingBase.GetNameWithSkin(BuildingType.Wall, "Premium"), null);
						
						var coloring = wall.GetComponent<TeamColoring>();
						if (coloring != null)
						{
							// Colours the wall by whether team i + 1 is a friend of the local
							// player.
							coloring.ColorEverything(m_MyGameManager.IsMyFriend(m_MyGameManager.m_MyPlayer, (BaseObject.MobTag) (i + 1)), BuildingBase.GetNameWithSkin(BuildingType.Wall, "Premium"));
						}
						
						var objTr = wall.transform;
						var oldTr = walls[i][j].transform;
				
						objTr.SetParent( wallsPar );
						objTr.localPosition = oldTr.localPosition;
						objTr.localScale = oldTr.localScale;
						objTr.localRotation = oldTr.localRotation;
						PrefabsBuffer.LetPrefabGo( walls[i][j] );
						
						walls[i].Add(wall);
					}
					walls[i].RemoveRange(0, wallsCount);
				}
			}

			for (int i = 0; i < m_ArenaObjects.Count; i++)
			{
				if (m_ArenaObjects[i] is FlagTurtle)
				{
					var flag = m_ArenaObjects[i] as FlagTurtle;
					// Flag models are indexed by GetFriendTagOrder of the flag's tag rather than
					// by the building team index.
					int tagOrder = GetFriendTagOrder(flag.m_Flag.m_FlagTag);
					if (premiumPerTeam[tagOrder] >= 3)
					{
						var model = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.FlagTurtle_Model, "Premium");
						flag.ChangeParent(model);
					}
				}
			}
		}
	}
	

	
	/// <summary>
	/// Turns the barrier on; from here IsBuildingImmuneEnabled returns true.
	/// </summary>
	private void InitImmune( JSONClass json )
	{
		m_BuildingImmuneInitialized = true;
		m_EnableBuildingImmune = true;
	}
	/// <summary>
	/// A missing or non-positive protector count falls back to 5, while a missing kill threshold
	/// stays 0, which disables protectors.
	/// </summary>
	private void InitProtectors(JSONClass arenaInfo)
	{
		m_GoblinKillsForProtectors = arenaInfo[ "kills_for_protectors" ].AsInt;
		m_ProtectorsAmount = arenaInfo[ "mob_protectors_amount" ].AsInt;
		
		if(m_ProtectorsAmount <= 0)	m_ProtectorsAmount = DEFAULT_PROTECTORS_AMOUNT;
	}
	private void ApplyParametersToControlPoints(JSONClass arenaInfo)
	{
		for (int i = 0; i < m_TerritoryFlags.Count; i++)
		{
			m_TerritoryFlags[i].ApplyParameters(arenaInfo);
		}
	}
	/// <summary>
	/// Expects "base,perDeath,max" in seconds, for example "10,2,30"; a field that fails to parse
	/// becomes 0, because TryParse writes 0 on failure.
	/// </summary>
	private void ApplyResurrectionParams(JSONClass arenaInfo)
	{
		if (arenaInfo.ContainsKey("resurrection"))
		{
			string s = (string) arenaInfo["resurrection"];
			var values = s.Split(',');
			int.TryParse(values[0], out m_ResurrectionTimeBase);
			int.TryParse(values[1], out m_ResurrectionTimePerDeath);
			int.TryParse(values[2], out m_ResurrectionTimeMax);
		}
	}
	/// <summary>
	/// "trampoline" holds ';'-separated entries taken in pairs: the first gives the launch position
	/// and the second the aim. Each entry is "label:hex,hex,..." with the label ignored, and its
	/// position is the average of the listed hex positions. An odd trailing entry is skipped.
	/// </summary>
	private void CreateTrampolines(JSONClass arenaInfo, GameManager manager, HexGridSphereWithSkirts hexGrid)
	{
		if (arenaInfo.ContainsKey("trampoline"))
		{
			bool tramp;
			if (arenaInfo.ContainsKey(team_trampolines))
			{
				tramp = arenaInfo[team_trampolines].AsInt == 1;
			}
			else
			{
				tramp = false;
			}
			string s = (string) arenaInfo["trampoline"];
			var trs = s.Split(';');
			for (int i = 0; i < trs.Length / 2; i++)
			{
				
				int j = 2 * i;
				
				var hexes = trs[j].Split(':');
				var points = hexes[1].Split(',');
				Vector3 tramplinePos = Vector3.zero;
				
				for (int k = 0; k < points.Length; k++)
				{
					int hex;
					if (int.TryParse(points[k], out hex))
					{
						var point = hexGrid.GetHexForKey(hex);
						tramplinePos += manager.m_BuildingManager.GetPosition(point);
					}
				}

				// Divides by every listed token, including any that failed to parse, so such
				// tokens pull the average toward the origin.
				tramplinePos /= points.Length;
				
	
				j++;
				
				hexes = trs[j].Split(':');
				points = hexes[1].Split(',');
				Vector3 aim = Vector3.zero;
				for (int k = 0; k < points.Length; k++)
				{
					int hex;
					if (int.TryParse(points[k], out hex))
					{
						var point = hexGrid.GetHexForKey(hex);
						aim += manager.m_BuildingManager.GetPosition(point);
					}
				}

				aim /= points.Length;
				
				
				GameObject prefab = PrefabManager.GetInstantiatedPrefab( PrefabArenaStuff.Trampoline );
				var trans = prefab.transform;
				trans.parent = manager.m_Transform;
				trans.localPosition = tramplinePos; 
				// Faces the aim point, with up set opposite to gravity at the launch position.
				trans.LookAt(manager.m_Transform.localPosition + aim, -manager.m_PhysicsManager.GetGravityForPosition(tramplinePos));

				
				var tramplin = prefab.GetComponent<ArenaTrampoline>();
				tramplin.PrepareTrampoline(manager, aim);
				
				
				
				m_Trampolines.Add(prefab);
				m_Tramps.Add(tramplin);
				
				// With team_trampolines set to 1, each trampoline belongs to the team whose first
				// respawn point is nearer by squared distance, and ties go to Team2; otherwise it
				// stays None.
				BaseObject.MobTag team = BaseObject.MobTag.None;
				if (tramp)
				{
					float diff1 = (tramplinePos - m_MyGameManager.m_ArenaManager.m_RespawnPoints[0][0]).sqrMagnitude; 
					float diff2 = (tramplinePos - m_MyGameManager.m_ArenaManager.m_RespawnPoints[1][0]).sqrMagnitude;
						
					team = diff1 < diff2? BaseObject.MobTag.Team1 : BaseObject.MobTag.Team2;
				}
				
				tramplin.MakeTeamTrampoline(team);
			}
		}
	}

	/// <summary>
	/// "buffs" holds ';'-separated entries "kind:hex,hex,...". buff_h, buff_d and buff_a select
	/// renew, damage and armor; any other kind becomes speed. A token "hex?dx?dy?dz" offsets that
	/// buff, for example "12?0?1.5?0" places it (0, 1.5, 0) from hex 12, with floats read in the
	/// invariant culture.
	/// </summary>
	private void CreateNeutralBuffs(JSONClass arenaInfo, GameManager manager, HexGridSphereWithSkirts hexGrid)
	{
		if (arenaInfo.ContainsKey("buffs"))
		{
			string s = (string) arenaInfo["buffs"];
			var buffs = s.Split(';');
			for (int i = 0; i < buffs.Length; i++)
			{
				var hexes = buffs[i].Split(':');

				PrefabArenaStuff stuff;
				if (string.Equals(hexes[0], "buff_h"))
				{
					stuff = PrefabArenaStuff.Buff_Renew;
				}
				else if (string.Equals(hexes[0], "buff_d"))
				{
					stuff = PrefabArenaStuff.Buff_IncDamage;
				}
				else if (string.Equals(hexes[0], "buff_a"))
				{
					stuff = PrefabArenaStuff.Buff_Armor;
				}
				else
				{
					stuff = PrefabArenaStuff.Buff_Speed;
				}
				
				var points = hexes[1].Split(',');

				for (int j = 0; j < points.Length; j++)
				{
					int h = 0;
					Vector3 diff = Vector3.zero;
					if (points[j].Contains("?"))
					{
						var spl = points[j].Split('?');
						int.TryParse(spl[0], out h);
						float.TryParse(spl[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out diff.x);
						float.TryParse(spl[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out diff.y);
						float.TryParse(spl[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out diff.z);
					}
					else
					{
						// An unparsable key leaves h at 0.
						int.TryParse(points[j], out h);
					}
					
					
					var point = hexGrid.GetHexForKey(h);

					GameObject prefab = PrefabManager.GetInstantiatedPrefab(stuff);
					var trans = prefab.transform;
					trans.parent = manager.m_Transform;
					trans.localPosition = manager.m_BuildingManager.GetPosition(point) + diff;
					trans.localRotation = Quaternion.identity;
					
					ArenaObject arObj = prefab.GetComponent<ArenaObject>();
					if (arObj != null)
					{
						// Registers the buff under its hex key; a prefab without an ArenaObject is
						// only logged.
						AddArenaObject( arObj, h );
					}
					else
					{
						Debug.LogWarning("No Arena Object for " + prefab);
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// For example, with base 10, per-death 2 and max 30, 4 deaths give 18 seconds and 12 deaths
	/// give 30 seconds.
	/// </summary>
	protected override float GetResurrectionTime(PlayersInfo info)
	{
		return Mathf.Min( m_ResurrectionTimeMax, (m_ResurrectionTimeBase + info.m_DeathsCount * m_ResurrectionTimePerDeath) );
	
	}
	/// <summary>
	/// Remaining time is the resurrection time minus the time since the last death, floored at 0. A
	/// player without info gets zero times and a zero death count, but the per-death penalty is
	/// still reported.
	/// </summary>
	public void GetResurrectionTimeInfo( GamePlayer player, out float timeLeft, out float resurrectionTime, out int deathsCount, out int deathsPenalty )
	{
		var info = GetPlayerInfo( player );
		deathsCount = info != null ? info.m_DeathsCount : 0;
		deathsPenalty = m_ResurrectionTimePerDeath;
		if ( info != null )
		{
			resurrectionTime = GetResurrectionTime( info );
			timeLeft = Mathf.Max( 0.0f, resurrectionTime - BaseNetwork.GetTimePassedSince( info.m_LastDeathTime ) );
		}
		else
		{
			timeLeft = resurrectionTime = 0.0f;
		}
	}

	/// <summary>
	/// Waits for the building, if any, to finish initializing, then for the arena to start, and
	/// only then creates the environment; a null building skips the first wait.
	/// </summary>
	public IEnumerator WaitForEverythingToPrepare( BuildingBase building )
	{
		while ( building != null &&  !building.m_Initialized )
		{
			yield return PrefabManager.Coroutine_WaitForSeconds;
		}

		while ( !IsArenaStarted() )
		{
			yield return PrefabManager.Coroutine_WaitForSeconds;
		}
		
		m_MyGameManager.m_BuildingManager.CreateEnvironment();
	}

	public override void SPlrLst( JSONClass json )
	{
		// After the base handling, the environment is created here as well.
		base.SPlrLst( json );
		
		m_MyGameManager.m_BuildingManager.CreateEnvironment();
	}
	
	public override bool CanControlCamera()
	{
		return false;
	}

	/// <summary>
	/// Respawn points are added instead from Team_Respawn grid points in WaitForHexesToInit.
	/// </summary>
	protected override void PrepareRespPoints()
	{
		//do nothing
	}

	/// <summary>
	/// The MobTag minus 1 selects the team's list, so Team_Respawn levels must map to tags starting
	/// at 1.
	/// </summary>
	private void AddRespawnPoint( BaseObject.MobTag team, Vector3 pos )
	{
		m_RespawnPoints[ ( int ) team - 1 ].Add( pos );
	}
	#endregion


	
	#region Waves config and update
	/// <summary>
	/// Fills the wave cycle from "mob_waves". Timing, level and range values that are zero or below
	/// fall back to the defaults, and the first countdown uses the first-wave delay.
	/// </summary>
	private void InitWaves( JSONClass json )
	{
		m_CurrentWave = 0;
		
		string desc = json[ "mob_waves" ].Value;
		m_Waves = ParseMonsterWaves( desc );
		
		m_TimeUntilFirstWave = json[ "mob_wave_first" ].AsFloat;
		m_TimeBetweenWaves = json[ "mob_wave_time" ].AsFloat;
		m_MonsterWaveLevel = json[ "mob_wave_level" ].AsInt;
		m_MonsterWaveRange = json[ "mob_wave_range" ].AsFloat;

		if(m_TimeUntilFirstWave <= 0) m_TimeUntilFirstWave = DEFAULT_FIRST_WAVE_TIME_SEC;
		if(m_TimeBetweenWaves <= 0) m_TimeBetweenWaves = DEFAULT_TIME_BETWEEN_WAVES_SEC;
		if(m_MonsterWaveLevel <= 0) m_MonsterWaveLevel = DEFAULT_MONSTER_WAVE_LEVEL;
		if(m_MonsterWaveRange <= 0) m_MonsterWaveRange = DEFAULT_MONSTER_WAVE_RANGE;
		
		m_TimeUntilNextWave = m_TimeUntilFirstWave;
	}
	/// <summary>
	/// Returns null for an empty description, which disables waves in UpdateMobWaves; malformed
	/// entries are dropped, so "2,1;x;3,0" gives two waves.
	/// </summary>
	private List<WaveConfig> ParseMonsterWaves( string desc )
	{
		if ( string.IsNullOrEmpty( desc ) ) return null;

		string[] descArray = desc.Split( ';' );
		List< WaveConfig > waveArray = new List< WaveConfig >();
		
		foreach ( string wave in descArray )
		{
			WaveConfig config;
			if ( ParseSingleWave( wave, out config ) )
			{
				waveArray.Add( config );
			}
		}

		return waveArray;
	}
	/// <summary>
	/// A wave must be exactly two integers, "melee,ranged"; anything else returns false with a
	/// default wave.
	/// </summary>
	private bool ParseSingleWave( string desc, out WaveConfig wave )
	{
		string[] val = desc.Split( ',' );
		int melee, range;
		if ( ( val.Length == 2 ) && int.TryParse( val[ 0 ], out melee ) && int.TryParse( val[ 1 ], out range ) )
		{
			wave.m_Melee = melee;
			wave.m_Rangered = range;
			return true;
		}

		wave = new WaveConfig();
		return false;
	}

	public override void UpdateArena( float deltaTime )
	{
		// After game over nothing updates, including the base arena logic.
		if ( m_GameOver ) return;
		
		base.UpdateArena( deltaTime );
		
		UpdateMobWaves( deltaTime );
		UpdateProtectors();
	}

	/// <summary>
	/// Queued protectors spawn on the next update, and that team's queue is cleared.
	/// </summary>
	private void UpdateProtectors()
	{
		for ( int i = 0; i < m_ProtectorsToSpawnPerTeam.Length; i++ )
		{
			if ( m_ProtectorsToSpawnPerTeam[ i ] <= 0 ) continue;

			SpawnProtectors( (BaseObject.MobTag) i, m_ProtectorsToSpawnPerTeam[ i ] );
			m_ProtectorsToSpawnPerTeam[ i ] = 0;
		}
	}

	private void UpdateMobWaves( float deltaTime )
	{
		if ( m_Waves != null && m_Waves.Count > 0 )
		{
			m_TimeUntilNextWave -= deltaTime;
			// At most one wave spawns per call; any overshoot past zero is dropped when the timer
			// resets to m_TimeBetweenWaves.
			if ( m_TimeUntilNextWave <= 0.0f )
			{
				SpawnWave( m_Waves[ m_CurrentWave ] );
				m_CurrentWave++;
				m_CurrentWave %= m_Waves.Count;
				m_TimeUntilNextWave = m_TimeBetweenWaves;
			}
		}
	}

	/// <summary>
	/// Each unit in the counts spawns one mob per lane for each team, so wave "2,1" on 3 lanes
	/// spawns (2 + 1) × 2 × 3 = 18 mobs.
	/// </summary>
	protected void SpawnWave( WaveConfig wave )
	{
		for ( int i = 0; i < wave.m_Melee; i++ )
		{
			SpawnMobsForBothTeam( MobType.Melee );
		}
		
		for ( int i = 0; i < wave.m_Rangered; i++ )
		{
			SpawnMobsForBothTeam( MobType.Mage );
		}
	}
	
	protected void SpawnMobsForBothTeam( MobType type )
	{
		SpawnMobsForTeam( BaseObject.MobTag.Team1, type, m_MonsterWaveLevel, m_MonsterWaveRange );
		SpawnMobsForTeam( BaseObject.MobTag.Team2, type, m_MonsterWaveLevel, m_MonsterWaveRange );
	}

	protected void SpawnMobsForTeam( BaseObject.MobTag team, MobType type, int level, float range )
	{
		int lines = m_MyGameManager.m_BuildingManager.m_HexGrid.m_AllPaths.Count;
		for ( int j = 0; j < lines; j++ )
		{
			SpawnMobOnLane( type, team, j, GetSpawnPointForTeam( team, j ), level, range );
		}
	}

	/// <summary>
	/// Team1 starts at path index 1 and Team2 at the second-to-last index, one step in from each
	/// end of the lane; any other tag uses 0.
	/// </summary>
	private int GetSpawnPointForTeam(BaseObject.MobTag type, int lane)
	{
		if (type == BaseObject.MobTag.Team1)
		{
			return 1;
		}
		else if (type == BaseObject.MobTag.Team2)
		{
			return m_MyGameManager.m_BuildingManager.m_HexGrid.m_AllPaths[lane].m_Path.Count - 2;
		}
		else
		{
			return 0;
		}
	}

	protected void SpawnMobOnLane( MobType mobType, BaseObject.MobTag mobTag, int lane, int point, int level, float range )
	{
		// A random offset within a circle of radius range in the x-z plane; it is also stored on
		// the mob as Shift.
		Vector2 shift = UnityEngine.Random.insideUnitCircle * range;
		Vector3 pos = new Vector3( shift.x, 0.0f, shift.y );

		var index = m_MyGameManager.m_BuildingManager.m_HexGrid.m_AllPaths[ lane ].m_Path[ point ];
		Vector3 start = m_MyGameManager.m_BuildingManager.GetPosition ( index );

		var beh = DorsaLor.AI.Library.CreateMobBehaviour();
		// The level is passed 0-based as level - 1.
		GameMobBase mob = m_MyGameManager.m_NetworkInstantiate.InstantiateMob( start + pos,
			mobTag, mobType, level - 1, null, Quaternion.identity, beh );

		// Lane state is set only on mobs that carry a BehTreeMob.
		var treeMob = mob.GetComponent<BehTreeMob>();
		if ( treeMob != null )
		{
			treeMob.CurrentLaneIndex = lane;
			treeMob.CurrentPointOnLane = point;
			treeMob.Shift = pos;
		}
	}
	
	#endregion
	
	
	#region Barrier
	public bool CanUseBarrier( BaseObject player )
	{
		// Requires the barrier to be enabled and the ZeroPlayer's immune cooldown for this player
		// to have run out.
		return m_EnableBuildingImmune && m_MyGameManager.m_ZeroPlayer.GetCurrentImmuneCooldown(player) <= 0;
	}
	public BaseObject.ErrorType StartBarrier(BaseObject player)
	{
		// Danger is checked first, so with no enemy near the player's towers the result is
		// NoDanger even while the barrier is on cooldown.
		if ( IsEnemyNearMyTowers(player.mobTag) == false )
		{
			return BaseObject.ErrorType.NoDanger;
		}
		
		if ( CanUseBarrier(player) == false )
		{
			return BaseObject.ErrorType.SpellIsNotReady;
		}
		
		MakeTowersInvincible(player);
		
		return BaseObject.ErrorType.None;
	}

	/// <summary>
	/// True if any MOBA_Tower of the given team reports an enemy nearby.
	/// </summary>
	public bool IsEnemyNearMyTowers( BaseObject.MobTag type )
	{
		var buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings();
		
		foreach (KeyValuePair<ushort, BuildingBase> fact in buildings)
		{
			if (fact.Value.mobTag == type)
			{
				var tower = fact.Value as MOBA_Tower;
				if ( tower != null && tower.IsEnemyNear ) return true;
			}
		}

		return false;
	}
	/// <summary>
	/// Delegates to ZeroPlayer.ActivateImmune when a ZeroPlayer exists.
	/// </summary>
	private void MakeTowersInvincible(BaseObject player)
	{
		if (m_MyGameManager.m_ZeroPlayer != null)
		{
			m_MyGameManager.m_ZeroPlayer.ActivateImmune(player);
		}
	}
	#endregion


	#region Other
	/// <summary>
	/// Kills by the ZeroPlayer don't count. With a threshold of 10 and an amount of 5, the tenth
	/// kill by a team queues 5 protectors and resets that team's counter.
	/// </summary>
	public void OnGoblinKilled( BaseObject killer )
	{
		if ( m_GoblinKillsForProtectors <= 0 || killer == m_MyGameManager.m_ZeroPlayer ) return;
		
		m_KilledGoblinsPerTeam[ ( int ) killer.mobTag ]++;

		int goblins = m_KilledGoblinsPerTeam[ ( int ) killer.mobTag ];
		if (  goblins >=  m_GoblinKillsForProtectors )
		{
			m_ProtectorsToSpawnPerTeam[ ( int ) killer.mobTag ] += m_ProtectorsAmount;
			m_KilledGoblinsPerTeam[ ( int ) killer.mobTag ] = 0;
		}
	}

	/// <summary>
	/// Each protector is one melee mob per lane at the wave level and range, so 5 protectors on 3
	/// lanes spawn 15 mobs.
	/// </summary>
	private void SpawnProtectors( BaseObject.MobTag team, int amount )
	{
		for ( int i = 0; i < amount; i++ )
		{
			SpawnMobsForTeam( team, MobType.Melee, m_MonsterWaveLevel, m_MonsterWaveRange );
		}
	}
	#endregion
	
	/// <summary>
	/// Mob counts for one wave: melee mobs, and ranged mobs, which are spawned as MobType.Mage.
	/// </summary>
	protected struct WaveConfig
	{
		public int m_Melee;
		public int m_Rangered;
	}

}
