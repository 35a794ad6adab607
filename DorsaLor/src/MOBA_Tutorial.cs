/*
 * Drives a scripted arena tutorial through a coroutine state machine over TutorialPhase.
 * PrepareTutorial must be called first. It hooks the enemy buildings' kill and damage-deal events,
 * switches towers to tutorial lasers, places force-field walls, lowers enemy bots' health, picks
 * the flag respawn base on the negative-z side and starts PlayTutorial. PlayTutorial polls every
 * tick, shows speech that pauses the game until dismissed, shows waypoint arrows, and advances as
 * the player walks, captures the flag, gets a mob and reaches the tower. Destroying an enemy
 * building removes the big walls, and the first damage-deal event removes the wall before the
 * tower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MOBA_Tutorial : MonoBehaviour
{
	enum TutorialPhase
	{
		WelcomeSpeach = 0,
		Walk,
		WalkToGoblin,
		CapturingGoblin,
		GoblinCreation,
		WalkingToTower,
		Tower,
		EnemySnow,
		EnemyFight,
	}

	/// <summary>
	/// Index on the goblin route where the Walk phase stops to explain the base.
	/// </summary>
	private static int			c_PointNearBaseIdx = 2;
	private const string		ForceField = "ForceField";
	private const float			BuildingsHPDrop = .3f;
	private const float			BotHPDrop = .4f;

	/// <summary>
	/// Transforms for the two big walls and for the single wall in front of the tower, all placed
	/// by PrepareTutorial.
	/// </summary>
	private readonly Vector3	ffRotation = new Vector3 (0, -90, 0);
	private readonly Vector3	ffScale = new Vector3 (1, 13, 50);
	private readonly Vector3[]	ffPositions = new Vector3[]
	{
		new Vector3 (34.4f, 00f, 5f),
		new Vector3 (-34.4f, 00f, 5f),
	};
	private readonly Vector3	ff2Position = new Vector3 (-5f, 00f, -22f);
	private readonly Vector3	ff2Rotation = new Vector3 (0, 0, 0);
	private readonly Vector3	ff2Scale = new Vector3 (1, 13, 40);


	/// <summary>
	/// Route followed during Walk and WalkToGoblin. Index c_PointNearBaseIdx is the base stop.
	/// </summary>
	private readonly Vector3[]	m_MovePointsToGoblin = new Vector3[]
	{
		new Vector3 (63f, 0, 0f),
		new Vector3 (52f, 0, -4f),
		new Vector3 (38f, 0, -7f),
		new Vector3 (35f, 0, -15f),
		new Vector3 (23f, 0, -15f),
		new Vector3 (8f, 0, -15f),
		new Vector3 (-0.06f, 0.35f, -25.39f),
	};
	/// <summary>
	/// Route followed during WalkingToTower. Arriving within 2 units of its last point ends that
	/// phase.
	/// </summary>
	private readonly Vector3[]	m_MovePointsToTower = new Vector3[]
	{
		new Vector3 (-11f, 0, -21f),
		new Vector3 (-21f, 0, -22f),
	};



	private GameManager			m_MyGameManager;
	private GamePlayer			m_Player;

	private TutorialPhase		m_TutorialPhase;
	private MobsRespawnBase		m_Flag;
	/// <summary>
	/// True between the flag capture and the flag's next mob creation.
	/// </summary>
	private bool				m_WaitingForMob;
	/// <summary>
	/// Fraction of maximum health below which Update will not let the player drop.
	/// </summary>
	private const float			MinHP = .2f;

	private GameObject			m_ClientWallBeforeTower;
	/// <summary>
	/// Holds the last big wall created. A non-null value marks that the big walls still exist.
	/// </summary>
	private GameObject			m_BigWall;
	private readonly List<GameObject>	m_BigWalls = new List<GameObject> ();
	/// <summary>
	/// True while the kill handlers are attached to enemy buildings, so they are detached only
	/// once.
	/// </summary>
	private bool				m_SignedForDestruction;

	private void MobWasCreated(GameMobBase mob)
	{
		// One-shot handler. It unsubscribes itself before releasing the GoblinCreation phase.
		m_Flag.m_MobCreatedAction -= MobWasCreated;

		m_WaitingForMob = false;
	}

	protected void UnpauseGame()
	{
		m_MyGameManager.m_Paused = false;
	}

	/// <summary>
	/// Shows a localized line. With lockGame, it pauses the game, passes UnpauseGame as the dialog
	/// callback and polls until the game is unpaused, so a caller's yield resumes only after
	/// dismissal. Without lockGame it returns at once. Clicking is enabled when either click or
	/// lockGame is set.
	/// </summary>
	protected IEnumerator SayPhraseAndWait(PrefabPlanetCharacters chr, string phrase, bool right = false, 
		bool showShadow = true, bool showWindow = false, bool lockGame = true, bool click = true )
	{

		if (lockGame)
			m_MyGameManager.m_Paused = true;
		phrase = LocalizationManager.GetLocalization (phrase);

		UnityAction action = null;
		if (lockGame)
			action = UnpauseGame;

		FENNOVO.GUIManager.m_Instance.ShowTalk (chr, right ? TutorialConsts.m_DefCharPosRight : TutorialConsts.m_DefCharPosLeft, phrase, 1f, action, right, showShadow, showWindow, (click || lockGame));

		if (lockGame)
		{
			while (m_MyGameManager.m_Paused)
				yield return PrefabManager.Coroutine_WaitForSeconds01;
		}
	}

	/// <summary>
	/// Finds the waypoint nearest the player and advances to the next one if the player is already
	/// close to it. The threshold is the segment length plus 1 at the first point and plus 4
	/// elsewhere. For example, with points 10 apart, a player nearest index 3 and 12 units from
	/// index 4 gives 12 &lt; 14, so index 4 is chosen. The last point is never advanced past.
	/// </summary>
	private bool FollowPoints(Vector3 [] waypoints, ref int lastBestNumber)
	{
		float MinDist = float.MaxValue;
		int bestIdx = 0;

		for (int i = 0; i < waypoints.Length; ++i)
		{
			float dist = (waypoints [i] - m_Player.GetLocalPosition ()).sqrMagnitude;
			if (dist < MinDist)
			{
				MinDist = dist;
				bestIdx = i;
			}
		}


		if (bestIdx != waypoints.Length - 1)
		{
			float dist = (waypoints [bestIdx + 1] - m_Player.GetLocalPosition ()).magnitude;
			float distToNext = (waypoints [bestIdx + 1] - waypoints [bestIdx]).magnitude;
			
			if (bestIdx == 0)
			{
				if (dist < distToNext + 1)
					bestIdx++;
			} else
			{
				if (dist < (distToNext + 4))
					bestIdx++;
			}
		}

		// Reports true only when the chosen index changes, and points the way arrow at it. The
		// exception is the base stop during Walk, where the phase shows its own pointer instead.
		if (lastBestNumber != bestIdx)
		{
			lastBestNumber = bestIdx;

			if (lastBestNumber != c_PointNearBaseIdx || m_TutorialPhase != TutorialPhase.Walk)
				FENNOVO.GUIManager.m_Instance.StartWayTutorial (m_Player, waypoints [bestIdx]);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Steers the player toward the point at current velocity every wait. Within 0.1 units it snaps
	/// the player exactly onto the point and then clears the move vector.
	/// </summary>
	private IEnumerator AutoWalk(Vector3 toPoint)
	{
		while (true)
		{
			Vector3 dir = toPoint - m_Player.GetLocalPosition ();
			dir.y = 0f;

			float dist = dir.magnitude;
			if (dist < .1f)
			{
				// exactly check
				m_Player.SetLocalPosition (toPoint);
				break;
			}

			m_Player.m_MoveVector = dir / dist * m_Player.GetCurrentVelocity ();

			yield return PrefabManager.Coroutine_WaitForSeconds01;
		}

		m_Player.m_MoveVector = Vector3.zero;
	}

	/// <summary>
	/// The loop has no exit of its own and evaluates one switch per tick. Tower and EnemyFight have
	/// no case and just idle, so the script waits in Tower until TowerWasDestroyed sets EnemySnow.
	/// </summary>
	private IEnumerator PlayTutorial()
	{
		AnalyticsEvents.SendCustomEvent ("MT_Started");

		bool tutorial = true;
		// Shared by both routes. The value -1 makes the first FollowPoints call report a change.
		int lastBestNumber = -1;

		bool guiTutorialStarted = false;
		bool guiTutorialStarted2 = false;

		while (tutorial)
		{
			switch (m_TutorialPhase)
			{
			case TutorialPhase.WelcomeSpeach:
				{
					AnalyticsEvents.SendCustomEvent ("MT_BeforeSpeach");

					yield return new WaitForSeconds (1f);

					yield return StartCoroutine (SayPhraseAndWait (PrefabPlanetCharacters.Gladiator,
						"tut_arena_welcome", true, false, false, true, true));

					FENNOVO.GUIManager.m_Instance.HideTalk ();
					m_TutorialPhase = TutorialPhase.Walk;

					AnalyticsEvents.SendCustomEvent ("MT_Speach");
				}
				break;

			case TutorialPhase.Walk:
			case TutorialPhase.WalkToGoblin:
				{
					if (FollowPoints (m_MovePointsToGoblin, ref lastBestNumber))
						guiTutorialStarted = true;

					switch (m_TutorialPhase)
					{
					case TutorialPhase.Walk:
						{
							// At the base stop, the explanation is shown and the arrow is then
							// aimed at that same point, which FollowPoints skipped during Walk.
							if (lastBestNumber == c_PointNearBaseIdx)
							{
								FENNOVO.GUIManager.m_Instance.StartPointToArenaBaseTutorial();
								AnalyticsEvents.SendCustomEvent ("MT_BeforeBase");

								yield return StartCoroutine (SayPhraseAndWait (PrefabPlanetCharacters.Gladiator,
									"tut_arena_base", false, false, false, true, true));

								FENNOVO.GUIManager.m_Instance.HideTalk ();
								FENNOVO.GUIManager.m_Instance.StartWayTutorial (m_Player, m_MovePointsToGoblin [lastBestNumber]);

								m_TutorialPhase = TutorialPhase.WalkToGoblin;
								AnalyticsEvents.SendCustomEvent ("MT_Base");
							}
						}
						break;

					case TutorialPhase.WalkToGoblin:
						{
							// Moves on once capture progress passes 10%.
							if (m_Flag.m_Progress > .1f)
							{
								m_TutorialPhase = TutorialPhase.CapturingGoblin;
							}
						}
						break;
					}

				}
				break;

			default:
				{
					// Every later phase first stops the goblin-route guidance, once.
					if (guiTutorialStarted)
					{
						FENNOVO.GUIManager.m_Instance.StopTutorial ();
						guiTutorialStarted = false;
					}

					switch (m_TutorialPhase)
					{
					case TutorialPhase.CapturingGoblin:
						{
							if (m_Flag.isCaptured ())
							{
								AnalyticsEvents.SendCustomEvent ("MT_BeforeCaptured");

								FENNOVO.GUIManager.m_Instance.HideTalk ();
								yield return new WaitForSeconds (1f);

								yield return StartCoroutine (SayPhraseAndWait (PrefabPlanetCharacters.Gladiator,
									"tut_arena_wait", false, false, false, false, false));

								// The flag is set before subscribing, and MobWasCreated clears it
								// when the mob appears.
								m_WaitingForMob = true;
								m_Flag.m_MobCreatedAction += MobWasCreated;

								m_TutorialPhase = TutorialPhase.GoblinCreation;
								AnalyticsEvents.SendCustomEvent ("MT_Captured");
							}
						}
						break;

					case TutorialPhase.GoblinCreation:
						{
							if (!m_WaitingForMob)
							{
								AnalyticsEvents.SendCustomEvent ("MT_BeforeCreated");

								FENNOVO.GUIManager.m_Instance.HideTalk ();

								yield return StartCoroutine (SayPhraseAndWait (PrefabPlanetCharacters.Gladiator,
									"tut_arena_goblin", false, false, false, true, true));

								FENNOVO.GUIManager.m_Instance.HideTalk ();
								m_TutorialPhase = TutorialPhase.WalkingToTower;

								AnalyticsEvents.SendCustomEvent ("MT_Created");
							}
						}
						break;

					case TutorialPhase.WalkingToTower:
						{
							if (FollowPoints (m_MovePointsToTower, ref lastBestNumber))
							{
								guiTutorialStarted2 = true;
							}
							float dist = (m_MovePointsToTower [m_MovePointsToTower.Length - 1] - m_Player.GetLocalPosition ()).magnitude;
							if (dist <= 2f)
							{
								m_TutorialPhase = TutorialPhase.Tower;
							}
						}
						break;

					default:
						{
							// Every phase after WalkingToTower stops the tower-route guidance,
							// once.
							if (guiTutorialStarted2)
							{
								FENNOVO.GUIManager.m_Instance.StopTutorial ();
								guiTutorialStarted2 = false;
							}


							switch (m_TutorialPhase)
							{
							case TutorialPhase.EnemySnow:
								{
									AnalyticsEvents.SendCustomEvent ("MT_BeforeEnemy");

									yield return new WaitForSeconds (2f);
									yield return StartCoroutine (SayPhraseAndWait (PrefabPlanetCharacters.Gladiator,
										"tut_arena_enemy", false, false, false, true, true));

									FENNOVO.GUIManager.m_Instance.HideTalk ();
									m_TutorialPhase = TutorialPhase.EnemyFight;

									AnalyticsEvents.SendCustomEvent ("MT_Enemy");
								}
								break;
							}


						}
						break;
					}
				}
				break;
			}

			yield return PrefabManager.Coroutine_WaitForSeconds01;
		}
	}

	private void OnDestroy()
	{
		// Detaches the building kill handlers if they are still attached.
		UnsignFromDestruction ();
	}

	private void UnsignFromDestruction()
	{
		// Walks all buildings with the same enemy test used when attaching and removes the handler
		// from each.
		if (m_SignedForDestruction)
		{
			Dictionary<ushort, BuildingBase> buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings ();
			foreach (var b in buildings)
			{
				if (m_MyGameManager.IsMyEnemy (m_Player, b.Value))
					b.Value.m_MobWasKilled -= TowerWasDestroyed;
			}

			m_SignedForDestruction = false;
		}
	}

	private void Update()
	{
		// Clamps health each frame to the floor. For example, with a maximum of 1000, anything
		// below 200 is set back to 200.
		if (m_Player.HitPoints < m_Player.MaxHitPoints * MinHP)
			m_Player.HitPoints = (int)(m_Player.MaxHitPoints * MinHP);
	}

	public void PrepareTutorial(GameManager manager, GamePlayer player)
	{
		m_MyGameManager = manager;
		m_Player = player;
		// Marked before hooking so that UnsignFromDestruction will later detach from the same
		// enemy buildings.
		m_SignedForDestruction = true;

		Dictionary<ushort, BuildingBase> buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings ();
		foreach (var b in buildings)
		{
			if (m_MyGameManager.IsMyEnemy (m_Player, b.Value))
			{
				b.Value.m_MobWasKilled += TowerWasDestroyed;

				MOBA_Tower tower = b.Value as MOBA_Tower;
				if (tower != null)
					tower.MakeTutorialLaser ();

				b.Value.AddDamageDealHandlerListener (TowerMadeDamage);
				// If an enemy building is already dead at start, the script skips straight to
				// EnemyFight.
				if (b.Value.IsDead ())
					m_TutorialPhase = TutorialPhase.EnemyFight;

				MOBA_Building mobaBuilding = b.Value as MOBA_Building;
				if (mobaBuilding != null)
					mobaBuilding.SetBuildingActive (mobaBuilding.m_BuildPosition.m_Position.z < 1f);
			}
		}

		for (int i = 0; i < ffPositions.Length; ++i)
		{
			GameObject pref = PrefabManager.GetBuildingPrefab (ForceField);
			Transform tr = pref.transform;
			tr.parent = m_MyGameManager.m_Transform;
			tr.localPosition = ffPositions [i];
			tr.eulerAngles = ffRotation;
			tr.localScale = ffScale;

			// Each big wall is kept in m_BigWalls for release, and m_BigWall ends up holding the
			// last one.
			m_BigWall = pref;
			m_BigWalls.Add (pref);
		}

		{
			GameObject pref = PrefabManager.GetBuildingPrefab (ForceField);
			Transform tr = pref.transform;
			tr.parent = m_MyGameManager.m_Transform;
			tr.localPosition = ff2Position;
			tr.eulerAngles = ff2Rotation;
			tr.localScale = ff2Scale;

			m_ClientWallBeforeTower = pref;
		}



		// Bot health is lowered after one short wait rather than immediately.
		StartCoroutine (WaitAndPrepareBot());

		List<ArenaObject> objs = m_MyGameManager.m_ArenaManager.GetAllArenaObjects ();
		for (int i = 0; i < objs.Count; ++i)
		{
			if (objs [i] is MobsRespawnBase)
			{
				// The first respawn base with negative local z becomes the tutorial flag. If none
				// exists, m_Flag stays null.
				if (objs [i].m_Transform.localPosition.z < 0)
				{
					m_Flag = objs [i] as MobsRespawnBase;
					break;
				}
			}
		}

		StartCoroutine (PlayTutorial ());

		(m_MyGameManager.m_ArenaManager as ArenaManagerHex).PrepareMOBATutorial ();
	}

	/// <summary>
	/// Sets each enemy GamePlayer to 40% of maximum health. For example, 500 becomes 200.
	/// </summary>
	private IEnumerator WaitAndPrepareBot()
	{
		yield return PrefabManager.Coroutine_WaitForSeconds01;

		foreach (var mob in m_MyGameManager.m_AllMobs)
		{
			if (m_MyGameManager.IsMyEnemy (m_Player, mob.Value) && mob.Value is GamePlayer)
				mob.Value.HitPoints = (int)(mob.Value.MaxHitPoints * BotHPDrop);
		}

	}

	private void TowerWasDestroyed(BaseObject obj)
	{
		// Runs on the first enemy building kill. It detaches from all buildings, sets EnemySnow,
		// and releases the big walls to the prefab buffer a single time.
		UnsignFromDestruction ();

		m_TutorialPhase = TutorialPhase.EnemySnow;
		if (m_BigWall != null)
		{
			for (int i = 0; i < m_BigWalls.Count; ++i)
				PrefabsBuffer.LetPrefabGo (m_BigWalls [i]);
			m_BigWalls.Clear ();
			m_BigWall = null;
		}
	}

	/// <summary>
	/// On the first event from any enemy building, it detaches from all of them, so the handler
	/// runs once. It then releases the wall before the tower.
	/// </summary>
	private void TowerMadeDamage(BaseObject target, ElementBase spell, int damage, byte flag)
	{
		Dictionary<ushort, BuildingBase> buildings = m_MyGameManager.m_BuildingManager.GetAllBuildings ();
		foreach (var b in buildings)
		{
			if (m_MyGameManager.IsMyEnemy (m_Player, b.Value))
				b.Value.RemoveDamageDealHandlerListener (TowerMadeDamage);
		}
		
		if (m_ClientWallBeforeTower != null)
		{
			PrefabsBuffer.LetPrefabGo (m_ClientWallBeforeTower);
			m_ClientWallBeforeTower = null;
		}
	}
}
