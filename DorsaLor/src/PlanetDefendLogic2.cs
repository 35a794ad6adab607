/*
 * Runs a scripted planet-defence tutorial as one chain of coroutines that Logic starts from Start.
 * It switches to the main hero and keeps that hero's hit points topped up. It turns off gate
 * damage and weapons, spawns an evil character and then waves of mobs near it. Before each wave
 * fight, mobs are paused through m_GameManager.m_PausedMobs, one spell is granted, and a GUI
 * tutorial waits until a damage or spell-used handler clears that flag. Camera sequences are
 * synchronised through m_WaitForCast, which animation callbacks clear, and m_PauseLogic, which
 * clears when the big ball lands. SkipTutorial and CompleteTutorial both re-enable the gates and
 * tell the quest to complete, and the skip path also resets the planet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Quests.Scripted;
using DorsaLor.Info;
using DorsaLor.Quests;
using UnityEngine.Events;

public class PlanetDefendLogic2 : QuestLogicBase
{
	/// <summary>
	/// Quest told to complete in CompleteTutorial, so it must be assigned before that runs.
	/// </summary>
	public QuestScripted m_Quest;
	private BuildingManager m_BuildingManager;
	private GamePlayer m_Player;
	/// <summary>
	/// Snapshot of the player's spells taken once by PrepareSpellsForTutorial; spells are granted
	/// from here one at a time by GiveSpell and FightWithMobsBeam.
	/// </summary>
	private static ElementBase[] m_AllSpells;
	/// <summary>
	/// Loaded by PrepareAndLaunchMusic on first use; destroyed and set back to null in
	/// CompleteTutorial.
	/// </summary>
	private static TutorialSounds m_Sounds;

	/// <summary>
	/// Grid keys of cells that get a sphere collider in CreateCollidersForLockedCells; keys the
	/// grid does not resolve are skipped there.
	/// </summary>
	private int[] LockedCells = new int[] { -49929950, -66931973, -21929933, 5068072 };
	/// <summary>
	/// Team every spawned mob joins; PrepareForAttack puts the player on Team1 so the two sides are
	/// enemies.
	/// </summary>
	private BaseObject.MobTag m_MobTeam = BaseObject.MobTag.Team2;
	private const int MobsCell = 3;

	private GameObject m_EvilRing;
	private Transform m_EvilTrm;
	private StoryCharacterAnimation m_EvilAnim;
	/// <summary>
	/// Set to true just before a cast animation is played with CastWasMade as its callback; loops
	/// spin each frame until the callback clears it.
	/// </summary>
	private bool m_WaitForCast;
	private bool m_ResetHP;
	/// <summary>
	/// Lets the static SkipActiveQuest reach the running instance; set in Logic once music starts,
	/// cleared in CompleteTutorial.
	/// </summary>
	private static PlanetDefendLogic2 m_SkippableQuest;

	protected override void Start()
	{
		// base.Start runs before m_GameManager is read on the next line.
		base.Start ();
		m_BuildingManager = m_GameManager.m_BuildingManager;
		StartCoroutine (Logic ());
	}

	/// <summary>
	/// Reparents this object under the grid's parent and copies the grid's scale, so collider
	/// centres given in the grid's local units line up with the planet. Each centre is the cell
	/// centre pushed outward by pointSize. Each radius is 1.3 times the distance between the cell's
	/// first two corner points.
	/// </summary>
	private void CreateCollidersForLockedCells()
	{
		HexGridSphereWithSkirts grid = m_BuildingManager.m_HexGrid;
		GameObject me = this.gameObject;
		Transform trm = me.transform;
		Transform parTrm = grid.transform;
		trm.parent = parTrm.parent;
		trm.localScale = parTrm.localScale;
		// Ratio of a sphere 1.5 above the surface to the planet: with radius 10 it is 11.5 / 10 =
		// 1.15, so centres sit 15% further out than the unit cell centre.
		float pointSize = (grid.m_PlanetRadius + 1.5f) / grid.m_PlanetRadius;
		for (int i=0; i<LockedCells.Length; i++) {
			HexGridSphereWithSkirts.PointInfoSkirt p0 = grid.GetHexForKey (LockedCells [i]) as HexGridSphereWithSkirts.PointInfoSkirt;
			if (p0 != null) {
				SphereCollider col = me.AddComponent<SphereCollider> ();
				col.center = p0.m_RealCenterPoint * pointSize;
				col.radius = (p0.m_PointsAround [1] - p0.m_PointsAround [0]).magnitude * 1.3f;
			}
		}
	}
		
	/// <summary>
	/// Steers the player to the target cell by writing m_MoveVector each frame. It snaps to the
	/// exact point once within 0.1 and zeroes the vector so the player stops.
	/// </summary>
	private IEnumerator AutoWalk(HexGridSphereWithSkirts.PointInfoSkirt target)
	{
		Vector3 toPoint = target.m_CenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius;
		while (true) {
			Vector3 dir = toPoint - m_Player.GetLocalPosition ();
			float d = dir.magnitude;
			if (d < 0.1f) {
				m_Player.SetLocalPosition (toPoint);
				break;
			}
			// dir / d is the unit direction, so the move vector always has the player's current
			// speed as its length.
			m_Player.m_MoveVector = dir / d * m_Player.GetCurrentVelocity ();
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		m_Player.m_MoveVector = Vector3.zero;
	}

	/// <summary>
	/// Maps each argument's index to its MobType; any argument that is not a MobType makes the cast
	/// throw.
	/// </summary>
	private Dictionary<int, MobType> GetMobsDict(params object[] arg)
	{
		Dictionary<int, MobType> dict = new Dictionary<int, MobType> ();
		for (int i = 0; i < arg.Length; i++) {
			dict.Add (i, (MobType)arg [i]);
		}
		return dict;
	}

	/// <summary>
	/// koef above 1 multiplies MaxHitPoints; koef of 1 or below sets current HitPoints to that
	/// fraction of max and leaves max alone. For example, 0.02 with a max of 500 gives 10 HP. Speed
	/// scales the base velocity MobManager reports for the mob's type and level.
	/// </summary>
	private void SetMobsHP(List<GameMobBase> wave, float koef, float speed)
	{
		for (int i = 0, cnt = wave.Count; i < cnt; i++) {
			if (koef > 1) {
				wave [i].MaxHitPoints = (int)(wave [i].MaxHitPoints * koef);
			} else {
				wave [i].HitPoints = (int)(wave [i].MaxHitPoints * koef);
			}
			wave [i].m_NormalMovementVelocity = MobManager.GetMobVelocity (wave [i].m_MobType, wave [i].m_Level) * speed;
		}
	}

	/// <summary>
	/// Polls the wave at the Coroutine_WaitForSeconds interval until every mob reports dead.
	/// </summary>
	private IEnumerator WaitWaveToDie(List<GameMobBase> wave, bool autokill = false)
	{
		while (true) {
			bool any = false;
			for (int i = 0, cnt = wave.Count; i < cnt; i++) {
				if (!wave [i].IsDead ()) {
					any = true;
					if (autokill) {
						// Integer division: a mob with 300 max HP loses 10 per poll, so autokill
						// takes 30 polls from full health.
						wave [i].HitPoints -= wave [i].MaxHitPoints / 30;
						if (wave [i].HitPoints <= 0) {
							wave [i].ObjectWasKilled (null);
						}
					}
				}
			}
			if (!any) {
				break;
			}
			yield return PrefabManager.Coroutine_WaitForSeconds;
		}
	}

	/// <summary>
	/// Any damage the player deals unpauses mobs, which ends the wait loop in FireBallTutorial.
	/// </summary>
	private void PlayerMadeDamage(BaseObject target, ElementBase spell, int value, byte flag)
	{
		m_GameManager.m_PausedMobs = false;
	}

	/// <summary>
	/// Pauses mobs and listens for damage dealt; the handler is removed only after the pause flag
	/// clears.
	/// </summary>
	private IEnumerator FireBallTutorial(BaseObject mob)
	{
		AnalyticsEvents.SendCustomEvent ("NT_FireBall");
		m_GameManager.m_PausedMobs = true;
		m_Player.AddDamageDealHandlerListener (PlayerMadeDamage);
		FENNOVO.GUIManager.m_Instance.StartAttackTutorial (mob.m_Transform, m_Player.m_HeroType, SpellType.FireBall);
		while (m_GameManager.m_PausedMobs) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
		m_Player.RemoveDamageDealHandlerListener (PlayerMadeDamage);
	}

	/// <summary>
	/// Accepts any spell except FireBall, so the fireball granted earlier cannot end the FireSpray
	/// or Mortar tutorial; it unsubscribes itself once it fires.
	/// </summary>
	private void PlayerUsedSpell(GamePlayer player, ElementBase spell)
	{
		if (spell.m_SpellType != SpellType.FireBall) {
			m_GameManager.m_PausedMobs = false;
			EventManager.m_PlayerUsedSpell -= PlayerUsedSpell;
		}
	}

	/// <summary>
	/// Accepts either of the two spells GiveSpell(3) can grant.
	/// </summary>
	private void PlayerUsedSpell3(GamePlayer player, ElementBase spell)
	{
		if (spell.m_SpellType == SpellType.FireShield || spell.m_SpellType == SpellType.FireBoost) {
			m_GameManager.m_PausedMobs = false;
			EventManager.m_PlayerUsedSpell -= PlayerUsedSpell3;
		}
	}

	private void PlayerUsedSpellBeam(GamePlayer player, ElementBase spell)
	{
		if (spell.m_SpellType == SpellType.FireBeam) {
			m_GameManager.m_PausedMobs = false;
			EventManager.m_PlayerUsedSpell -= PlayerUsedSpellBeam;
		}
	}

	/// <summary>
	/// No unsubscribe after the loop, because PlayerUsedSpell removes itself when it clears the
	/// pause.
	/// </summary>
	private IEnumerator FireSprayTutorial(BaseObject mob)
	{
		AnalyticsEvents.SendCustomEvent ("NT_FireSpray");
		m_GameManager.m_PausedMobs = true;
		EventManager.m_PlayerUsedSpell += PlayerUsedSpell;
		FENNOVO.GUIManager.m_Instance.StartGestureTutorial (GameGestures.GestureType.SwipeFromPerson, mob, m_Player.m_HeroType, SpellType.FireSpray);
		while (m_GameManager.m_PausedMobs) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
	}

	/// <summary>
	/// Uses PlayerUsedSpell3 so that only a shield or boost cast ends the wait.
	/// </summary>
	private IEnumerator FireShieldTutorial(BaseObject mob)
	{
		AnalyticsEvents.SendCustomEvent ("NT_FireShield");
		m_GameManager.m_PausedMobs = true;
		EventManager.m_PlayerUsedSpell += PlayerUsedSpell3;
		FENNOVO.GUIManager.m_Instance.StartGestureTutorial (GameGestures.GestureType.TickUp, mob, m_Player.m_HeroType, SpellType.FireShield);
		while (m_GameManager.m_PausedMobs) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
	}

	/// <summary>
	/// Shares PlayerUsedSpell with FireSprayTutorial; each subscription removes itself when it
	/// fires.
	/// </summary>
	private IEnumerator FireMortarTutorial(BaseObject mob)
	{
		AnalyticsEvents.SendCustomEvent ("NT_Mortar");
		m_GameManager.m_PausedMobs = true;
		EventManager.m_PlayerUsedSpell += PlayerUsedSpell;
		FENNOVO.GUIManager.m_Instance.StartGestureTutorial (GameGestures.GestureType.TickDown, mob, m_Player.m_HeroType, SpellType.Mortar);
		while (m_GameManager.m_PausedMobs) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
	}

	/// <summary>
	/// Uses PlayerUsedSpellBeam so that only a beam cast ends the wait.
	/// </summary>
	private IEnumerator FireBeamTutorial(BaseObject mob)
	{
		AnalyticsEvents.SendCustomEvent ("NT_FireBeam2");
		m_GameManager.m_PausedMobs = true;
		EventManager.m_PlayerUsedSpell += PlayerUsedSpellBeam;
		FENNOVO.GUIManager.m_Instance.StartGestureTutorial (GameGestures.GestureType.TapTwoFingers, mob, m_Player.m_HeroType, SpellType.FireBeam);
		while (m_GameManager.m_PausedMobs) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
	}

	/// <summary>
	/// Tuning for PlayCoolCamera: durations in seconds, angles in degrees, LookAt and LookFrom
	/// offsets in the evil character's local axes. The Scale values multiply the lerp fraction, so
	/// a value above 1 reaches the end point early.
	/// </summary>
	public float m_RotationDuration = 3f;
	public float m_RotationMaxAngle = 180f;
	public Vector3 m_EvilLookAt = new Vector3 (0, 2, 0);
	public Vector3 m_EvilLookFrom = new Vector3 (0, 10, 15);
	public Vector3 m_EvilLookAt2 = new Vector3 (0, 4, 0);
	public Vector3 m_EvilLookFrom2 = new Vector3 (0, 15, 15);
	public float m_DurationFromPlayerToEvil = 2.5f;
	public float m_DurationFromEvilToPlayer = 3.0f;
	public float m_PosScale = 1f;
	public float m_LookScale = 1f;
	public float m_UpScale = 1f;
	public float m_PosScale2 = 1f;
	public float m_LookScale2 = 3f;

	/// <summary>
	/// Spreads count mobs over a half circle of radius 3 around the evil character in its right and
	/// forward plane, then projects each point onto the planet surface. Each mob memorises the
	/// player as its enemy.
	/// </summary>
	private List<GameMobBase> MakeMobs(int count, MobType type, float hpScale = 1f, float speed = 1f)
	{
		List<GameMobBase> list = new List<GameMobBase> ();
		float r = m_BuildingManager.m_HexGrid.m_PlanetRadius;
		// For count 3, da is PI/2, giving angles 0, PI/2 and PI: right of, in front of and left of
		// the evil character.
		float da = Mathf.PI / (count - 1);
		float angle = 0f;
		for (int i = 0; i < count; i++) {
			Vector3 pos = (m_EvilTrm.localPosition + (m_EvilTrm.forward * Mathf.Sin (angle) + m_EvilTrm.right * Mathf.Cos (angle)) * 3).normalized * r;
			GameAIBase mob = m_GameManager.m_NetworkInstantiate.InstantiateMob (pos, m_MobTeam, type, 1, null, Quaternion.identity, null) as GameAIBase;
			mob.ApplyOrientation ();
			list.Add (mob);
			mob.MemoriseEnemy (m_Player, 100f, true);
			angle += da;
		}
		SetMobsHP (list, hpScale, speed);
		return list;
	}

	/// <summary>
	/// Measures only the first living mob in list order and polls every Coroutine_WaitForSeconds01.
	/// If every mob is dead, mobDist stays -1, which is below any non-negative dist, so the wait
	/// ends.
	/// </summary>
	private IEnumerator WaitForMobsToCome(List<GameMobBase> wave, float dist)
	{
		while (true) {
			float mobDist = -1f;
			for (int i = 0, cnt = wave.Count; i < cnt; i++) {
				if (!wave[i].IsDead()) {
					mobDist = (wave [i].GetLocalPosition () - m_Player.GetLocalPosition ()).magnitude;
					break;
				}
			}
			if (mobDist < dist) {
				break;
			}
			yield return PrefabManager.Coroutine_WaitForSeconds01;
		}
	}

	/// <summary>
	/// Used both as the portal effect's wait and as the wait after the evil's summon animation.
	/// </summary>
	private const float AnimationTime = 2.2f;

	/// <summary>
	/// Shows the spawn effect 3.5 above the surface, 3 units in front of the evil character, starts
	/// both sounds, then waits AnimationTime.
	/// </summary>
	private IEnumerator MakePortal()
	{
		GameObject o = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.MobAppearEffect);
		float pr = 3.5f + m_BuildingManager.m_HexGrid.m_PlanetRadius;
		Vector3 pos = (m_EvilTrm.localPosition + m_EvilTrm.forward * 3).normalized * pr;
		o.transform.localPosition = pos;
		PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.MobAppearSoundStart);
		PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.MobAppearSoundEnd);
		yield return new WaitForSeconds (AnimationTime);
	}

	/// <summary>
	/// Live wave kept where SkipTutorial can destroy it; each fight clears it at its end.
	/// </summary>
	private List<GameMobBase> m_CurrentWave;

	/// <summary>
	/// Two melee waves of three. The first has 2% HP and 0.6 speed and teaches FireBall; the second
	/// has 40% HP and 0.8 speed and teaches the slot-2 spell.
	/// </summary>
	private IEnumerator FightWithMobs()
	{
		yield return StartCoroutine (MakePortal ());

		List<GameMobBase> wave = MakeMobs (3, MobType.Melee, 0.02f, 0.6f);
		m_CurrentWave = wave;

		// Middle mob of the half circle, the one in front of the evil character, is the fireball
		// target.
		GameMobBase mob = wave [1];
		yield return StartCoroutine (WaitForMobsToCome (wave, CommonParameters.GetAutoAttackDistance () - 6f));

		// Control is held and mobs paused while the blocking tutorial shows for
		// m_TimeBeforeUseSpell, then control returns for the spell tutorial.
		m_Player.DisableControl ();
		m_GameManager.m_PausedMobs = true;
		GiveSpell (1);

		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		yield return new WaitForSeconds (m_TimeBeforeUseSpell);

		m_Player.EnableControl ();
		yield return StartCoroutine (FireBallTutorial (mob));

		// Blocking overlay stays up while the rest of the wave is fought.
		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		yield return StartCoroutine (WaitWaveToDie (wave));	

		AnalyticsEvents.SendCustomEvent ("NT_EvilBall2");
		yield return StartCoroutine (MakePortal ());

		List<GameMobBase> wave2 = MakeMobs (3, MobType.Melee, 0.4f, 0.8f);
		m_CurrentWave = wave2;

		m_EvilAnim.PlayAnimaton (1);
		yield return new WaitForSeconds (AnimationTime);

		yield return StartCoroutine (WaitForMobsToCome (wave2, CommonParameters.GetAutoAttackDistance () - 5f));

		m_Player.DisableControl ();
		m_GameManager.m_PausedMobs = true;
		GiveSpell (2);

		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		yield return new WaitForSeconds (m_TimeBeforeUseSpell);

		m_Player.EnableControl ();
		yield return StartCoroutine (FireSprayTutorial (wave2 [2]));

		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();

		yield return StartCoroutine (WaitWaveToDie (wave2));	

		// Clear also empties the local wave list, since both names point to the same list.
		m_CurrentWave.Clear ();
		m_CurrentWave = null;
	}

	/// <summary>
	/// Moves a big ball from 2 units in front of the evil character toward a point 1.5 above the
	/// player at 7 units per second. Renormalising after every step keeps the ball on a sphere 1.5
	/// above the surface. When it first comes within 5 units, it pauses for the shield tutorial;
	/// the ball does not move while that tutorial runs.
	/// </summary>
	private IEnumerator FightWithEvil(Vector3 evilPos)
	{
		Vector3 fromPoint = evilPos;
		Vector3 dir = (m_Player.GetLocalPosition () - evilPos).normalized;
		fromPoint += dir * 2f;
		float r = 1.5f + m_BuildingManager.m_HexGrid.m_PlanetRadius;
		// Rescales the start point onto the sphere of radius r.
		fromPoint *= r / fromPoint.magnitude;
		GameObject evilBall = PrefabManager.GetInstantiatedPrefab (PrefabTutorial.EvilBigBall);
		Transform trm = evilBall.transform;
		trm.localPosition = fromPoint;
		bool spellGive = false;
		while (true) {
			dir = m_Player.GetLocalPosition () + m_Player.m_Transform.up * 1.5f - fromPoint;
			float d = dir.magnitude;
			if (d < 5f) {
				if (!spellGive) {
					spellGive = true;
					m_Player.DisableControl ();
					m_GameManager.m_PausedMobs = true;
					GiveSpell (3);

					FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
					yield return new WaitForSeconds (m_TimeBeforeUseSpell);

					m_Player.EnableControl ();
					yield return StartCoroutine (FireShieldTutorial (m_Player));
				}
				// Hit when the remaining distance is shorter than one frame's step, so the ball
				// never overshoots.
				if (d < 7f * UnnyNet.m_LastDeltaTime) {
					PrefabsBuffer.LetPrefabGo (evilBall);
					PrefabManager.GetInstantiatedPrefab (PrefabTutorial.EvilBall_Hit, m_Player.m_Transform);
					break;
				}
			}
			fromPoint += (dir / d) * 7f * UnnyNet.m_LastDeltaTime;
			fromPoint *= (r / fromPoint.magnitude);
			trm.localPosition = fromPoint;
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		// Releases Logic, which waits on m_PauseLogic after starting the camera sequence.
		m_PauseLogic = false;
	}

	/// <summary>
	/// Six mages with half HP and half speed, teaching the slot-4 spell on the middle mob, wave[2].
	/// </summary>
	private IEnumerator FightWithMobs2()
	{
		yield return StartCoroutine (MakePortal ());

		List<GameMobBase> wave = MakeMobs (6, MobType.Mage, 0.5f, 0.5f);
		m_CurrentWave = wave;	

		yield return new WaitForSeconds (AnimationTime);
		yield return StartCoroutine (WaitForMobsToCome (wave, CommonParameters.GetAutoAttackDistance () - 2f));

		m_Player.DisableControl ();
		m_GameManager.m_PausedMobs = true;
		GiveSpell (4);

		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		yield return new WaitForSeconds (m_TimeBeforeUseSpell);

		m_Player.EnableControl ();
		yield return StartCoroutine (FireMortarTutorial (wave [2]));

		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		yield return StartCoroutine (WaitWaveToDie (wave));	

		m_CurrentWave.Clear ();
		m_CurrentWave = null;
	}

	/// <summary>
	/// Six exploding mobs at full HP and half speed, used to teach FireBeam. The beam comes from
	/// the spell snapshot, or the player is sent to learn a talent first. The wave is then
	/// auto-killed.
	/// </summary>
	private IEnumerator FightWithMobsBeam(HexGridSphereWithSkirts.PointInfoSkirt p1)
	{
		yield return StartCoroutine (MakePortal ());

		List<GameMobBase> wave = MakeMobs (6, MobType.Explode, 1f, 0.5f);	
		m_CurrentWave = wave;

		// Mobs are paused and auto-attack is cancelled on every focus spell so nothing hits the
		// wave before the beam tutorial.
		m_GameManager.m_PausedMobs = true;
		for (int i = 0; i < m_AllSpells.Length; i++) {
			if (m_AllSpells [i] is ISpellFocus) {
				(m_AllSpells [i] as ISpellFocus).CancelAutoAttack ();
			}
		}
		m_Player.DisableControl ();

		AnalyticsEvents.SendCustomEvent ("NT_FireBeam");

		bool waitForTalentToLearn = false;
		ElementBase beam = GetSpellByType (SpellType.FireBeam);
		if (beam != null) {
			m_Player.AddActiveSpell (beam);
			FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		} else {
			waitForTalentToLearn = true;
			FENNOVO.GUIManager.m_Instance.StartLearnTalentTutorial (73172, HeroType.Destruction);
			// Polls the player every 0.3 seconds until learning the talent gives it a beam.
			while (null == (beam = m_Player.GetSpellByType (SpellType.FireBeam))) {
				yield return new WaitForSeconds (0.3f);
			}
			FENNOVO.GUIManager.m_Instance.StopTutorial ();
			FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		}
		// Scales the damage on the same spell object the player now holds.
		beam.m_Damage *= 5;
		if (waitForTalentToLearn) {
			// Показать GUI
			yield return new WaitForSeconds (1f);
			GUIEventManager.OnActiveSpellAdd (m_Player.m_CharacterId, beam);
		}

		((SpellFireBeam)beam).PrepareSpellForTutorial ();
		int uniqueId = beam.GetSpellUniqueId ();

		yield return new WaitForSeconds (m_TimeBeforeUseSpell);

		m_Player.EnableControl ();
		yield return StartCoroutine (FireBeamTutorial (wave [2]));
		// Cleared again here because PlayerUsedSpellBeam may already have unsubscribed while other
		// code paused mobs.
		m_GameManager.m_PausedMobs = false;

		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		// autokill drains the wave so it dies even if the beam misses.
		yield return StartCoroutine (WaitWaveToDie (wave, true));	

		beam.StopSpell ();
		((SpellFireBeam)beam).StopSpellFromTutorial ();

		AnalyticsEvents.SendCustomEvent ("NT_MobsKilled");
		// Passing 10 takes PlayCoolCamera's last branch: teleport effect, phrase 7, and the evil
		// character hidden after 3.1 seconds.
		yield return StartCoroutine (PlayCoolCamera (null, null, 2f, 10));

		m_CurrentWave.Clear ();
		m_CurrentWave = null;
	}

	private const HeroType m_MainHeroType = HeroType.Main;
	/// <summary>
	/// Waits for story characters, then switches to the first character whose public hero type is
	/// Main if the current one is not. m_Player is read only after that possible switch, and then
	/// its team, max HP and spell snapshot are set.
	/// </summary>
	private IEnumerator PrepareForAttack ()
	{
		while (m_BuildingManager.m_StoryCharacters == null) {
			yield return PrefabManager.Coroutine_WaitForSeconds01;
		}
		if (m_GameManager.m_MyPlayer.m_HeroType != m_MainHeroType) {
			Dictionary<string, DorsaLor.Info.CharacterInfo> dict = m_GameManager.m_LandLord.GetCharacters ();
			foreach (KeyValuePair<string, DorsaLor.Info.CharacterInfo> chr in dict) {
				if (chr.Value.GetPublicInfo ().HeroType == m_MainHeroType) {
					m_GameManager.SwitchCharacter (chr.Key);
					break;
				}
			}
		}
		m_Player = m_GameManager.m_MyPlayer;
		m_Player.mobTag = BaseObject.MobTag.Team1;
		m_Player.MaxHitPoints = 999999;
		PrepareSpellsForTutorial (m_Player);
		yield break;
	}

	private HexGridSphereWithSkirts.PointInfoSkirt walkingPos = null;

	/// <summary>
	/// Places the ring at the player's starting cell, one normal length above it, upright along the
	/// normal and scaled by 3, with Team2 collision enabled.
	/// </summary>
	private void EvilCastsRing()
	{
		HexGridSphereWithSkirts.PointInfoSkirt p1 = walkingPos;
		m_EvilRing = PrefabManager.GetInstantiatedPrefab (PrefabTutorial.EvilRing);
		Transform trm = m_EvilRing.transform;
		CollidersLayerHelper.SetTeamCollision (m_EvilRing, BaseObject.MobTag.Team2, true);
		trm.localPosition = p1.m_RealCenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius + p1.m_NormalPoint;
		trm.up = p1.m_NormalPoint;
		trm.localScale = Vector3.one * 3f;
	}

	private void CastWasMade()
	{
		m_WaitForCast = false;
	}

	/// <summary>
	/// Phrases 1 to 10 have a clip; any other number returns null, so the phrase is shown without
	/// sound.
	/// </summary>
	private AudioClip GetClipForPhrase(int phrase)
	{
		switch (phrase) {
		case 1:
			return m_Sounds.m_Tut_Def_1_F;
		case 2:
			return m_Sounds.m_Tut_Def_2_E;
		case 3:
			return m_Sounds.m_Tut_Def_3_F;
		case 4:
			return m_Sounds.m_Tut_Def_4_E;
		case 5:
			return m_Sounds.m_Tut_Def_5_E;
		case 6:
			return m_Sounds.m_Tut_Def_6_E;
		case 7:
			return m_Sounds.m_Tut_Def_7_E;
		case 8:
			return m_Sounds.m_Tut_Def_8_E;
		case 9:
			return m_Sounds.m_Tut_Def_9_F;
		case 10:
			return m_Sounds.m_Tut_Def_10_F;
		default:
			return null;
		}
	}

	/// <summary>
	/// Plays the numbered clip, then delegates to the string overload with the key "tut_def_" plus
	/// the number.
	/// </summary>
	protected IEnumerator SayPhraseAndWait(PrefabPlanetCharacters chr, int phrase, bool left = false, bool showShadow = true, bool showWindow = false)
	{
		AudioClip clip = GetClipForPhrase (phrase);
		if (clip != null) {
			PlanetAmbientSounds.PlayOneSound (clip);
		}
		yield return StartCoroutine (SayPhraseAndWait (chr, "tut_def_" + phrase, left, showShadow, showWindow));
	}

	/// <summary>
	/// Shows a localized bubble over trm for delay seconds; the audio clip is started but not
	/// waited for.
	/// </summary>
	private IEnumerator SayAndWait(Transform trm, int phrase, float delay)
	{
		AudioClip clip = GetClipForPhrase (phrase);
		if (clip != null) {
			PlanetAmbientSounds.PlayOneSound (clip);
		}
		FENNOVO.GUIManager.m_Instance.ShowBubble (trm, LocalizationManager.GetLocalization ("tut_def_" + phrase));
		yield return new WaitForSeconds (delay);
		FENNOVO.GUIManager.m_Instance.HideBubble ();
	}

	/// <summary>
	/// Returns the evil object to the prefab buffer after time seconds, letting the teleport effect
	/// play first.
	/// </summary>
	private IEnumerator HideEvil(float time)
	{
		yield return new WaitForSeconds (time);
		PrefabsBuffer.LetPrefabGo (m_EvilTrm.gameObject);
	}

	/// <summary>
	/// Three phases. First, the camera flies from the player's view to a pose near the evil
	/// character. Next, it orbits around the character while the cast plays. Last, after callbacks
	/// and waits, it flies back to the player's camera. evilAnim chooses the cast: 3 is the ball
	/// with phrase 5, 2 is the ring with phrase 4, and any other value teleports the character away
	/// with phrase 7.
	/// </summary>
	private IEnumerator PlayCoolCamera(UnityAction castCallBack, UnityAction cast2CallBack, float waitingTime, int evilAnim)
	{
		m_Player.DisableControl ();
		Vector3 icPos = CameraTracker.m_CameraTrm.localPosition;
		Vector3 icLookAt = m_Player.GetCameraLookAtPoint ();
		// Offsets are given in the evil character's right, up and forward axes, so the shot
		// follows its orientation.
		Vector3 evilAt = m_EvilTrm.localPosition + m_EvilLookAt.x * m_EvilTrm.right + m_EvilLookAt.y * m_EvilTrm.up + m_EvilLookAt.z * m_EvilTrm.forward;
		Vector3 evilAt2 = m_EvilTrm.localPosition + m_EvilLookAt2.x * m_EvilTrm.right + m_EvilLookAt2.y * m_EvilTrm.up + m_EvilLookAt2.z * m_EvilTrm.forward;
		Vector3 evilFrom = m_EvilTrm.localPosition + m_EvilLookFrom.x * m_EvilTrm.right + m_EvilLookFrom.y * m_EvilTrm.up + m_EvilLookFrom.z * m_EvilTrm.forward;
		Vector3 evilForward = (evilAt - evilFrom).normalized;
		Vector3 evilUp = PhysicsManager.GetLookVectorProjection (m_EvilTrm.up, evilForward).normalized;
		float t = 0f;
		while (true) {
			t += UnnyNet.m_LastDeltaTime;
			// Normalized progress; the loop ends before dt reaches 1, so the final pose is set
			// exactly after the loop.
			float dt = t / m_DurationFromPlayerToEvil;
			if (dt >= 1f) {
				break;
			}
			float dd = UnnyNet.m_LastDeltaTime;
			CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp (icPos, evilFrom, dt * m_PosScale);
			Vector3 lookAt = Vector3.Lerp (icLookAt, evilAt, dt * m_LookScale);
			// Turns the camera's up vector by at most dd * m_UpScale radians per frame instead of
			// snapping.
			Vector3 up = Vector3.RotateTowards (CameraTracker.m_CameraTrm.up, evilUp, dd * m_UpScale, 0f);
			CameraTracker.m_CameraTrm.LookAt (lookAt, up);
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		CameraTracker.m_CameraTrm.localPosition = evilFrom;
		CameraTracker.m_CameraTrm.LookAt (evilAt, evilUp);

		GameObject prefab;
		if (evilAnim == 3) {
			yield return StartCoroutine (SayAndWait (m_EvilTrm, 5, 2f));
			prefab = PrefabManager.GetInstantiatedPrefab (PrefabTutorial.Evil_Ball_SpellEffect);
			Animator anim = prefab.GetComponentInChildren<Animator> ();
			anim.SetInteger (MobAnimation.Animation_Anims, evilAnim);
			// Branch 3 depends on CastWasMade, which is registered with the animation after the
			// branches.
			m_WaitForCast = true;
		} else if (evilAnim == 2) {
			m_EvilAnim.PlayAnimaton (4, CastWasMade);
			yield return StartCoroutine (SayAndWait (m_EvilTrm, 4, 3f));
			prefab = PrefabManager.GetInstantiatedPrefab (PrefabTutorial.Evil_Ring_SpellEffect);
			m_WaitForCast = true;
		} else {
			m_EvilAnim.PlayAnimaton (10);
			yield return StartCoroutine (SayAndWait (m_EvilTrm, 7, 3f));
			prefab = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.Teleport_Effect, null, true);
			StartCoroutine (HideEvil (3.1f));
		}

		Transform pTrm = prefab.transform;
		pTrm.localPosition = m_EvilTrm.localPosition + m_EvilTrm.up * 0.1f;
		pTrm.localRotation = m_EvilTrm.localRotation;
		m_EvilAnim.PlayAnimaton (evilAnim, CastWasMade);
		t = 0f;
		while (true) {
			t += UnnyNet.m_LastDeltaTime;
			float dt = t / m_RotationDuration;
			if (dt >= 1f) {
				break;
			}
			// Degrees to radians: dt 0.5 with a maximum of 180 gives PI/2, a quarter turn.
			float angle = dt * m_RotationMaxAngle * Mathf.PI / 180f;
			// Right and forward rotated by angle about the evil character's up axis, giving the
			// orbit basis.
			Vector3 right = m_EvilTrm.right * Mathf.Cos (angle) - m_EvilTrm.forward * Mathf.Sin (angle);
			Vector3 forward = m_EvilTrm.right * Mathf.Sin (angle) + m_EvilTrm.forward * Mathf.Cos (angle);
			evilFrom = m_EvilTrm.localPosition + m_EvilLookFrom.x * right + m_EvilLookFrom.y * m_EvilTrm.up + m_EvilLookFrom.z * forward;
			Vector3 evilFrom2 = m_EvilTrm.localPosition + m_EvilLookFrom2.x * right + m_EvilLookFrom2.y * m_EvilTrm.up + m_EvilLookFrom2.z * forward;
			CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp (evilFrom, evilFrom2, dt);
			Vector3 eAt = Vector3.Lerp (evilAt, evilAt2, dt);
			evilForward = (eAt - evilFrom).normalized;
			evilUp = PhysicsManager.GetLookVectorProjection (m_EvilTrm.up, evilForward).normalized;
			CameraTracker.m_CameraTrm.LookAt (eAt, evilUp);
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		// Blocks until the cast animation's CastWasMade callback fires.
		while (m_WaitForCast) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		if (castCallBack != null) {
			castCallBack ();
		}
		yield return new WaitForSeconds (waitingTime);
		// The second callback also replays animation 1 and holds for 3 seconds.
		if (cast2CallBack != null) {
			m_EvilAnim.PlayAnimaton (1);
			cast2CallBack ();
			yield return new WaitForSeconds (3f);
		}
		// The player's camera pose is captured now, not at the start, because the player may have
		// moved.
		icPos = m_Player.GetCameraPosition ();
		icLookAt = m_Player.GetCameraLookAtPoint ();
		Vector3 icUp = m_Player.GetCameraUpVector ();
		Vector3 curPos = CameraTracker.m_CameraTrm.localPosition;
		t = 0f;
		while (true) {
			t += UnnyNet.m_LastDeltaTime;
			float dt = t / m_DurationFromEvilToPlayer;
			if (dt >= 1f) {
				break;
			}
			float dd = UnnyNet.m_LastDeltaTime;
			CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp (curPos, icPos, dt * m_PosScale2);
			Vector3 lookAt = Vector3.Lerp (evilAt2, icLookAt, dt * m_LookScale2);
			Vector3 up = Vector3.RotateTowards (CameraTracker.m_CameraTrm.up, icUp, dd * m_UpScale, 0f);
			CameraTracker.m_CameraTrm.LookAt (lookAt, up);
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		// For the ball cast, control stays disabled; FightWithEvil enables it again during the
		// shield tutorial.
		if (evilAnim != 3) {
			m_Player.EnableControl ();
		}
	}

	private void LaunchMobs()
	{
		m_PauseLogic = false;
	}

	/// <summary>
	/// Passed as PlayCoolCamera's cast callback so the ball launches from where the evil character
	/// stands.
	/// </summary>
	private void LauncHugehBall()
	{
		StartCoroutine (FightWithEvil (m_EvilTrm.localPosition));
	}

	/// <summary>
	/// Refills hit points once per second while m_ResetHP is set; Logic's end and SkipTutorial
	/// clear it.
	/// </summary>
	private IEnumerator ResetHP()
	{
		while (m_ResetHP) {
			m_Player.HitPoints = m_Player.MaxHitPoints;
			yield return new WaitForSeconds (1f);
		}
	}

	/// <summary>
	/// Links the tutorial prefab group, waits until the game is ready, loads the tutorial sounds
	/// once, and replaces the background music with the first tutorial loop.
	/// </summary>
	public static IEnumerator PrepareAndLaunchMusic()
	{
		PrefabManager.m_Instance.AddPrefabGroupLink (PrefabGroup.tutorial, true, null);
		while (!GameHelper.m_Instance.IsGameReady ()) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		if (m_Sounds == null) {
			GameObject soundsObj = PrefabManager.GetInstantiatedPrefab (PrefabTutorial.TutorialSounds);
			m_Sounds = soundsObj.GetComponent<TutorialSounds> ();
		}
		PlanetAmbientSounds.StopBackgroundMusic ();
		PlanetAmbientSounds.PlayLoopedSound (m_Sounds.m_Music_1);
	}

	/// <summary>
	/// Main script: setup, intro dialogue, the evil character's ring, two melee waves, the ball and
	/// shield, mages, beam, then teardown and completion.
	/// </summary>
	private IEnumerator Logic()
	{
		AnalyticsEvents.SendCustomEvent ("NT_DefendStart");
	
		yield return StartCoroutine(PrepareForAttack());

		CreateCollidersForLockedCells ();

		yield return StartCoroutine(PrepareAndLaunchMusic());

		// Skipping works only from here on; before this, SkipActiveQuest finds nothing.
		m_SkippableQuest = this;

		m_Player.MaxHitPoints = 9999999;
		m_ResetHP = true;
		StartCoroutine (ResetHP ());
		// Gates can't be damaged and stop firing for the whole tutorial; the end of Logic and
		// SkipTutorial both turn this back on.
		BuildingBase[] bGates = m_BuildingManager.GetBuildings (BuildingType.Gates);
		for (int i = 0; i < bGates.Length; i++) {
			BuildingGate bGate = (BuildingGate)bGates [i];
			bGate.m_CanBeDamaged = false;
			bGate.m_WeaponsEnabled = false;
		}

		// The three cells come from fixed keys; evilPos, playerPos and nextPos are dereferenced
		// later without null checks.
		HexGridSphereWithSkirts.PointInfoSkirt evilPos = m_BuildingManager.m_HexGrid.GetHexForKey (12958089) as HexGridSphereWithSkirts.PointInfoSkirt;
		HexGridSphereWithSkirts.PointInfoSkirt playerPos = m_BuildingManager.m_HexGrid.GetHexForKey (-26999904) as HexGridSphereWithSkirts.PointInfoSkirt;
		HexGridSphereWithSkirts.PointInfoSkirt nextPos = m_BuildingManager.m_HexGrid.GetHexForKey (-8024904) as HexGridSphereWithSkirts.PointInfoSkirt;
		walkingPos = playerPos;
		float pr = m_BuildingManager.m_HexGrid.m_PlanetRadius;
		Vector3 pPos = playerPos.m_RealCenterPoint * pr;
		// The player is moved only when more than 1 unit away (squared distance above 1).
		if ((pPos - m_Player.GetLocalPosition ()).sqrMagnitude > 1f) {
			m_Player.SetLocalPosition (pPos);
		}
		m_Player.ApplyOrientation ();

		GameObject baron = m_BuildingManager.m_StoryCharacters.GetCharacter (PrefabPlanetCharacters.Baron);
		GameObject gladiator = m_BuildingManager.m_StoryCharacters.GetCharacter (PrefabPlanetCharacters.Gladiator);
		FENNOVO.GUIManager.m_Instance.StartBeforeLearnSpellsTutorial ();
		PlanetAmbientSounds.PlayOneSound (m_Sounds.m_BaronVoice);
		StartCoroutine(QuestWelcomeLogic.SayAndWait (baron.transform, "tut_welcome_1", 4f));
		yield return new WaitForSeconds (3f);

		GameObject evilObj = PrefabManager.GetInstantiatedPrefab (PrefabPlanetCharacters.Evil, null, false);
		m_EvilTrm = evilObj.transform;
		m_EvilTrm.parent = m_GameManager.m_Transform;
		m_EvilTrm.localPosition = evilPos.m_RealCenterPoint * pr;
		// Faces the evil character toward the player's cell, projected onto its tangent plane,
		// with the cell direction as up.
		m_EvilTrm.localRotation = Quaternion.LookRotation(PhysicsManager.GetLookVectorProjection(walkingPos.m_RealCenterPoint - evilPos.m_RealCenterPoint, evilPos.m_RealCenterPoint), evilPos.m_RealCenterPoint);
		m_EvilAnim = evilObj.GetComponentInChildren<StoryCharacterAnimation> ();
		PrefabManager.GetInstantiatedPrefab (PrefabTutorial.Evil_Ring_SpellEffect);

		// The ring is placed only after the cast animation's callback clears m_WaitForCast.
		m_WaitForCast = true;
		m_EvilAnim.PlayAnimaton (2, CastWasMade);

		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (QuestWelcomeLogic.SayAndWait (baron.transform, "tut_welcome_2", 3f));
		while (m_WaitForCast) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		EvilCastsRing ();
		FENNOVO.GUIManager.m_Instance.TutorialSkip (true);
		PlanetAmbientSounds.PlayLoopedSound (m_Sounds.m_Music_2);
		yield return new WaitForSeconds (0.3f);
		yield return StartCoroutine(SayAndWait (gladiator.transform, 1, 3f));
		// Faces the player from its start cell toward nextPos, then syncs the orientation state to
		// that transform.
		m_Player.m_Transform.localRotation = Quaternion.LookRotation(nextPos.m_RealCenterPoint - playerPos.m_RealCenterPoint, playerPos.m_RealCenterPoint);
		m_Player.SetOrientation (m_Player.m_Transform.forward.normalized, -m_Player.m_Transform.right.normalized);
		yield return new WaitForSeconds (0.3f);

		m_GameManager.LockPlayerOrientation ();
		m_GameManager.RotateCameraToPlayer (true, false);
		m_Player.EnableControl ();
		yield return new WaitForSeconds (1f);
		m_GameManager.StartTutorialDefence ();
		yield return StartCoroutine(SayAndWait (m_EvilTrm, 2, 3f));

		yield return StartCoroutine (FightWithMobs ());

		AnalyticsEvents.SendCustomEvent ("NT_EvilBall");

		// PlayCoolCamera is started without being awaited; Logic waits on m_PauseLogic, which
		// FightWithEvil clears when the ball hits.
		m_PauseLogic = true;
		StartCoroutine (PlayCoolCamera (LauncHugehBall, null, 1f, 3));
		while (m_PauseLogic) {
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		FENNOVO.GUIManager.m_Instance.StartBlockingTutorial ();
		yield return PrefabManager.Coroutine_WaitForSeconds;
		PlanetAmbientSounds.PlayLoopedSound(m_Sounds.m_Music_3);

		yield return StartCoroutine (SayAndWait (m_EvilTrm, 6, 3f));

		yield return StartCoroutine (FightWithMobs2 ());
		yield return StartCoroutine (FightWithMobsBeam (walkingPos));

		PrefabsBuffer.LetPrefabGo (m_EvilRing);
		m_EvilRing = null;

		yield return PrefabManager.Coroutine_WaitForSeconds;

		yield return StartCoroutine (SayAndWait (gladiator.transform, 10, 5f));

		yield return PrefabManager.Coroutine_WaitForSeconds;
		yield return PrefabManager.Coroutine_WaitForSeconds;

		// Teardown order: stop the HP refill, reset the planet, re-enable gates, close the
		// tutorial GUI, then complete.
		m_ResetHP = false;
		m_GameManager.ResetPlanet (true);
		for (int i = 0; i < bGates.Length; i++) {
			((BuildingGate)bGates [i]).m_CanBeDamaged = true;
			((BuildingGate)bGates [i]).m_WeaponsEnabled = true;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
		CompleteTutorial ();
	}

	private bool m_PauseLogic = false;

	/// <summary>
	/// Hides the skip button and clears the static instance before telling the quest to complete.
	/// It then unlinks the tutorial prefabs and destroys this object and the sounds object; Unity's
	/// Destroy takes effect after the current frame, so the rest of the method still runs.
	/// </summary>
	private void CompleteTutorial()
	{
		FENNOVO.GUIManager.m_Instance.TutorialSkip (false);
		m_SkippableQuest = null;
		PlanetAmbientSounds.StopLoopedSound ();
		m_Quest.TellQuestToComplete ();
		PrefabManager.m_Instance.RemovePrefabGroupLink (PrefabGroup.tutorial);
		Destroy (gameObject);
		if (m_Sounds != null) {
			Destroy (m_Sounds.gameObject);
			m_Sounds = null;
		}
	}

	/// <summary>
	/// Arguments are a preference list: the first type with any match in the snapshot wins. Each
	/// argument must be a SpellType. It returns null when the snapshot has none of them.
	/// </summary>
	private ElementBase GetSpellByType(params object [] types)
	{
		for (int j = 0; j < types.Length; j++) {
			SpellType type = (SpellType)types [j];
			for (int i = 0; i < m_AllSpells.Length; i++) {
				if (m_AllSpells [i].m_SpellType == type) {
					return m_AllSpells [i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Slots 1 to 4 map to spell groups in preference order; an unknown slot or no match adds
	/// nothing.
	/// </summary>
	private void GiveSpell(int slot)
	{
		ElementBase b = null;
		switch (slot) {
		case 1:
			b = GetSpellByType (SpellType.FireBall);
			break;
		case 2:
			b = GetSpellByType (SpellType.FireSpray, SpellType.FireWave, SpellType.FireWall);
			break;
		case 3:
			b = GetSpellByType (SpellType.FireShield, SpellType.FireBoost);
			break;
		case 4:
			b = GetSpellByType (SpellType.Mortar, SpellType.FireRings, SpellType.PillarOfFlame);
			break;
		}
		if (b != null) {
			m_Player.AddActiveSpell (b);
		}
	}
		
	/// <summary>
	/// Seconds the blocking overlay is shown before control returns for each spell tutorial.
	/// </summary>
	private const float m_TimeBeforeUseSpell = 2.5f;

	public static void SkipActiveQuest()
	{
		if (m_SkippableQuest != null) {
			m_SkippableQuest.SkipTutorial ();
		}
	}

	/// <summary>
	/// StopAllCoroutines ends Logic and every coroutine started on this component. The rest undoes
	/// their effects: HP refill, paused mobs, disabled control, the ring, the live wave, the planet
	/// and the gates.
	/// </summary>
	public void SkipTutorial()
	{
		AnalyticsEvents.SendCustomEvent ("Skip_Tutorial");
		StopAllCoroutines ();
		m_ResetHP = false;
		m_GameManager.m_PausedMobs = false;
		if (m_Player != null) {
			m_Player.EnableControl ();
		}
		if (m_EvilRing != null) {
			PrefabsBuffer.LetPrefabGo (m_EvilRing);
			m_EvilRing = null;
		}
		if (m_CurrentWave != null) {
			for (int i = 0, cnt = m_CurrentWave.Count; i < cnt; i++) {
				// Entries are checked for null before each mob is destroyed.
				if (m_CurrentWave [i] != null) {
					m_CurrentWave [i].DestroyObject ();
				}
			}
			m_CurrentWave.Clear ();
			m_CurrentWave = null;
		}
		m_GameManager.ResetPlanet (true);
		BuildingBase[] bGates = m_BuildingManager.GetBuildings (BuildingType.Gates);
		for (int i = 0; i < bGates.Length; i++) {
			((BuildingGate)bGates [i]).m_CanBeDamaged = true;
			((BuildingGate)bGates [i]).m_WeaponsEnabled = true;
		}
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
		CompleteTutorial ();
	}

	/// <summary>
	/// Takes the player's available spells only once, caps each cooldown at 4 seconds (6 becomes 4,
	/// 2.5 stays), then empties the player's list so spells can be granted one by one.
	/// </summary>
	public static void PrepareSpellsForTutorial(GamePlayer player)
	{
		if (m_AllSpells == null) {
			List<ElementBase> list = player.GetAvailableSpells ();
			m_AllSpells = new ElementBase[list.Count];
			for (int i = 0; i < list.Count; i++) {
				m_AllSpells [i] = list [i];
				m_AllSpells [i].c_CooldownSpell = Mathf.Min (4f, m_AllSpells [i].c_CooldownSpell);
			}
			player.ClearAvailableSpells ();
		}
	}
}
