/*
 * Runs a scripted defence tutorial on a hex-grid planet as one long coroutine chain that Start
 * launches through Logic. PrepareForAttack runs first: it switches to the Player hero, stores its
 * spells and clears them. Logic then places the player and the Evil character along the grid's
 * first path, plays dialogue, runs the walking tutorials and stages two camera cut-scenes in which
 * Evil casts a ring and then a big ball. The shared flags m_PauseLogic, m_GameManager.m_PausedMobs
 * and m_WaitForCast let spawned coroutines and event handlers tell a waiting coroutine when to
 * continue. At the end the gates and HP refill are restored, the planet is reset, the quest is
 * told to complete and the object destroys itself.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DorsaLor.Quests.Scripted;
using DorsaLor.Quests;

public class PlanetDefendLogic : QuestLogicBase
{
    /// <summary>
    /// Grid keys of the cells that get blocking sphere colliders in CreateCollidersForLockedCells;
    /// a key that GetHexForKey does not resolve to a PointInfoSkirt is skipped.
    /// </summary>
    private readonly int[] LockedCells = new int[] { -49929950, -66931973, -21929933, 5068072 };

    /// <summary>
    /// CompleteTutorial calls TellQuestToComplete on this, so it must be assigned before Logic
    /// finishes.
    /// </summary>
    public QuestScripted m_Quest;
    BuildingManager m_BuildingManager;
    GamePlayer m_Player;

    MobFairy m_MobFairy;
    TutorialSounds m_Sounds;

    /// <summary>
    /// Snapshot of the player's available spells, taken in PrepareForAttack just before the
    /// player's list is cleared; GetSpellByType and GiveSpell search only this array.
    /// </summary>
    ElementBase[] m_AllSpells;

    /// <summary>
    /// Seconds the player stays frozen in FightWithEvil after the shield spell is given, before
    /// control returns and the shield gesture tutorial starts.
    /// </summary>
    const float m_TimeBeforeUseSpell = 3.5f;

    GameObject m_EvilRing;
    Transform m_EvilTrm;
    StoryCharacterAnimation m_EvilAnim;
    StoryCharacterAnimation m_FairyAnim;

    /// <summary>
    /// The four look offsets are in Evil's local frame (x along right, y along up, z along
    /// forward); the first pair frames Evil when the camera arrives, and the second pair is where
    /// the orbit in PlayCoolCamera ends.
    /// </summary>
    public Vector3 m_EvilLookAt = new Vector3(0, 2, 0);
    public Vector3 m_EvilLookFrom = new Vector3(0, 10, 15);
    public Vector3 m_EvilLookAt2 = new Vector3(0, 4, 0);
    public Vector3 m_EvilLookFrom2 = new Vector3(0, 15, 15);
    /// <summary>
    /// Seconds for the camera flight to Evil and back again in PlayCoolCamera.
    /// </summary>
    public float m_DurationFromPlayerToEvil = 2.5f;
    public float m_DurationFromEvilToPlayer = 3;
    /// <summary>
    /// These factors multiply the lerp parameter, and Vector3.Lerp clamps at 1; with m_LookScale2 =
    /// 3 the look point reaches the player after one third of m_DurationFromEvilToPlayer. m_UpScale
    /// is the up-vector turn rate in radians per second.
    /// </summary>
    public float m_PosScale = 1;
    public float m_LookScale = 1;
    public float m_UpScale = 1;
    public float m_PosScale2 = 1;
    public float m_LookScale2 = 3;
    /// <summary>
    /// The orbit around Evil lasts m_RotationDuration seconds and sweeps m_RotationMaxAngle
    /// degrees.
    /// </summary>
    public float m_RotationDuration = 3f;
    public float m_RotationMaxAngle = 180f;

    /// <summary>
    /// Set when a cast effect is spawned in PlayCoolCamera and cleared by the CastWasMade animation
    /// callback; the camera waits on it before firing the cast callback.
    /// </summary>
    bool m_WaitForCast = false;

    /// <summary>
    /// The cell two steps past the player's start cell along the path toward Evil. It is the target
    /// of the walking tutorial and of AutoWalk, and the place where the evil ring is spawned.
    /// </summary>
    HexGridSphereWithSkirts.PointInfoSkirt walkingPos;

    /// <summary>
    /// The building manager is read from m_GameManager after base.Start; every other step happens
    /// inside the Logic coroutine.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        m_BuildingManager = m_GameManager.m_BuildingManager;
        StartCoroutine(Logic());
    }

    /// <summary>
    /// Every collider is added to this logic object itself. The object is first moved under the
    /// grid's parent with the grid's scale, so collider centres given in grid coordinates line up
    /// with the cells.
    /// </summary>
    void CreateCollidersForLockedCells()
    {
        HexGridSphereWithSkirts hg = m_BuildingManager.m_HexGrid;

        GameObject goCld = gameObject;
        Transform trm = goCld.transform;
        Transform pTrm = hg.transform;
        trm.parent = pTrm.parent;
        trm.localScale = pTrm.localScale;
        // Ratio that pushes each centre outward by 1.5 in planet-radius units; for a radius of 20
        // it is 21.5 / 20 = 1.075.
        float outerRad = (hg.m_PlanetRadius + 1.5f) / hg.m_PlanetRadius;
        for (int ii = 0; ii < LockedCells.Length; ++ii)
        {
            HexGridSphereWithSkirts.PointInfoSkirt pt = hg.GetHexForKey(LockedCells[ii]) as HexGridSphereWithSkirts.PointInfoSkirt;
            if (pt != null)
            {

                SphereCollider col = goCld.AddComponent<SphereCollider>();
                col.center = pt.m_RealCenterPoint * outerRad;
                // The radius is 1.3 times the distance between the cell's first two corner points,
                // so the sphere slightly overlaps the hex it blocks.
                col.radius = (pt.m_PointsAround[1] - pt.m_PointsAround[0]).magnitude * 1.3f;
            }
        }
    }

    /// <summary>
    /// Shows path guidance to the target cell's surface position and unpauses mobs. It then polls
    /// every 0.3 s for the grid cell nearest the player and ends only when that cell is the target
    /// object itself; there is no timeout.
    /// </summary>
    IEnumerator WalkingPathTutorial(HexGridSphereWithSkirts.PointInfoSkirt target)
    {
        AnalyticsEvents.SendCustomEvent("DefenceWalk");
        FENNOVO.GUIManager.m_Instance.StartWalkingPathTutorial(m_Player, target.m_RealCenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius, 3f);
        m_GameManager.m_PausedMobs = false;
        while (true)
        {
            HexGridSphereWithSkirts.PointInfoSkirt p = m_BuildingManager.m_HexGrid.GetClosestPoint(m_Player.GetLocalPosition()) as HexGridSphereWithSkirts.PointInfoSkirt;
            if (p == target)
            {
                break;
            }
            yield return new WaitForSeconds(0.3f);
        }
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// Sums the distance moved frame by frame, which is path length rather than net displacement,
    /// so pacing back and forth also counts; the loop ends once the total reaches 3 units.
    /// </summary>
    IEnumerator WalkingTutorialWSAD()
    {
        AnalyticsEvents.SendCustomEvent("DefenceWSAD");

        FENNOVO.GUIManager.m_Instance.StartJoystickTutorial();

        Vector3 initPos = m_Player.GetLocalPosition();
        float dist = 0;
        while (dist < 3f)
        {
            dist += Vector3.Magnitude(initPos - m_Player.GetLocalPosition());
            initPos = m_Player.GetLocalPosition();
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// Same as WalkingPathTutorial, except the joystick step runs first and the guidance uses
    /// StartWayTutorial without a duration argument.
    /// </summary>
    IEnumerator WalkingTutorial(HexGridSphereWithSkirts.PointInfoSkirt target)
    {
        yield return StartCoroutine(WalkingTutorialWSAD());

        AnalyticsEvents.SendCustomEvent("DefenceWalk");
        FENNOVO.GUIManager.m_Instance.StartWayTutorial(m_Player, target.m_RealCenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius);
        m_GameManager.m_PausedMobs = false;
        while (true)
        {
            HexGridSphereWithSkirts.PointInfoSkirt p = m_BuildingManager.m_HexGrid.GetClosestPoint(m_Player.GetLocalPosition()) as HexGridSphereWithSkirts.PointInfoSkirt;
            if (p == target)
            {
                break;
            }
            yield return new WaitForSeconds(0.3f);
        }
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// Steers the player in a straight line toward the target's surface point by setting
    /// m_MoveVector each frame to the unit direction times the current velocity. It snaps to the
    /// point once within 0.1 and then zeroes the move vector so the player stops.
    /// </summary>
    IEnumerator AutoWalk(HexGridSphereWithSkirts.PointInfoSkirt target)
    {
        Vector3 toPoint = target.m_RealCenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius;
        while (true)
        {
            Vector3 dir = toPoint - m_Player.GetLocalPosition();
            float d = dir.magnitude;
            if (d < 0.1f)
            {
                m_Player.SetLocalPosition(toPoint);
                break;
            }
            m_Player.m_MoveVector = dir / d * m_Player.GetCurrentVelocity();
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        m_Player.m_MoveVector = Vector3.zero;
    }

    /// <summary>
    /// Maps each argument's index to it as a MobType; an argument that is not a boxed MobType
    /// throws on the cast.
    /// </summary>
    Dictionary<int, MobType> GetMobsDict(params object[] arg)
    {
        Dictionary<int, MobType> dict = new Dictionary<int, MobType>();
        for (int ii = 0; ii < arg.Length; ++ii)
           dict.Add(ii, (MobType)arg[ii]);
        return dict;
    }

    /// <summary>
    /// Any damage dealt by the player clears the mob pause, which is the exit condition of the wait
    /// loop in FireBallTutorial.
    /// </summary>
    void PlayerMadeDamage(BaseObject target, ElementBase spell, int value, byte flag)
    {
        m_GameManager.m_PausedMobs = false;
    }

    /// <summary>
    /// Pauses mobs and listens for damage through PlayerMadeDamage; once that clears the pause, the
    /// tutorial UI is stopped and the listener removed.
    /// </summary>
    IEnumerator FireBallTutorial(BaseObject mob)
    {
        AnalyticsEvents.SendCustomEvent("DefenceFireBall");
        m_GameManager.m_PausedMobs = true;
        m_Player.AddDamageDealHandlerListener(PlayerMadeDamage);
        FENNOVO.GUIManager.m_Instance.StartAttackTutorial(mob.m_Transform, m_Player.m_HeroType, SpellType.FireBall);
        while (m_GameManager.m_PausedMobs)
        {
           yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        FENNOVO.GUIManager.m_Instance.StopTutorial();
        m_Player.RemoveDamageDealHandlerListener(PlayerMadeDamage);
    }

    /// <summary>
    /// One-shot handler used by the spray and mortar tutorials: any spell other than FireBall
    /// resumes mobs and unsubscribes this handler.
    /// </summary>
    void PlayerUsedSpell(GamePlayer player, ElementBase spell)
    {
        if (spell.m_SpellType != SpellType.FireBall)
        {
            m_GameManager.m_PausedMobs = false;
            EventManager.m_PlayerUsedSpell -= PlayerUsedSpell;
        }
    }

    /// <summary>
    /// Only a shield or boost cast, the two candidates GiveSpell offers for slot 3, ends the pause.
    /// </summary>
    void PlayerUsedSpell3(GamePlayer player, ElementBase spell)
    {
        if (spell.m_SpellType == SpellType.FireShield || spell.m_SpellType == SpellType.FireBoost)
        {
            m_GameManager.m_PausedMobs = false;
            EventManager.m_PlayerUsedSpell -= PlayerUsedSpell3;
        }
    }

    /// <summary>
    /// Only a FireBeam cast ends the pause and unsubscribes this handler.
    /// </summary>
    void PlayerUsedSpellBeam(GamePlayer player, ElementBase spell)
    {
        if (spell.m_SpellType == SpellType.FireBeam)
        {
            m_GameManager.m_PausedMobs = false;
            EventManager.m_PlayerUsedSpell -= PlayerUsedSpellBeam;
        }
    }

    /// <summary>
    /// The handler is subscribed before the gesture prompt appears and removes itself when it
    /// fires, so this coroutine has nothing to unsubscribe.
    /// </summary>
    IEnumerator FireSprayTutorial(BaseObject mob)
    {
        AnalyticsEvents.SendCustomEvent("DefenceFireSpray");
        m_GameManager.m_PausedMobs = true;
        EventManager.m_PlayerUsedSpell += PlayerUsedSpell;
        FENNOVO.GUIManager.m_Instance.StartGestureTutorial(GameGestures.GestureType.SwipeFromPerson, mob, m_Player.m_HeroType, SpellType.FireSpray);
        while (m_GameManager.m_PausedMobs)
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// Called from FightWithEvil with the player as the target. It waits until PlayerUsedSpell3
    /// sees a shield or boost cast.
    /// </summary>
    IEnumerator FireShieldTutorial(BaseObject mob)
    {
        AnalyticsEvents.SendCustomEvent("DefenceFireShield");
        m_GameManager.m_PausedMobs = true;
        EventManager.m_PlayerUsedSpell += PlayerUsedSpell3;
        FENNOVO.GUIManager.m_Instance.StartGestureTutorial(GameGestures.GestureType.TickUp, mob, m_Player.m_HeroType, SpellType.FireShield);
        while (m_GameManager.m_PausedMobs)
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    IEnumerator FireMortarTutorial(BaseObject mob)
    {
        AnalyticsEvents.SendCustomEvent("DefenceMortar");
        m_GameManager.m_PausedMobs = true;
        EventManager.m_PlayerUsedSpell += PlayerUsedSpell;
        FENNOVO.GUIManager.m_Instance.StartGestureTutorial(GameGestures.GestureType.TickDown, mob, m_Player.m_HeroType, SpellType.Mortar);
        while (m_GameManager.m_PausedMobs)
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    IEnumerator FireBeamTutorial(BaseObject mob)
    {
        AnalyticsEvents.SendCustomEvent("DefenceFireBeam");
        m_GameManager.m_PausedMobs = true;
        EventManager.m_PlayerUsedSpell += PlayerUsedSpellBeam;
        FENNOVO.GUIManager.m_Instance.StartGestureTutorial(GameGestures.GestureType.TapTwoFingers, mob, m_Player.m_HeroType, SpellType.FireBeam);
        while (m_GameManager.m_PausedMobs)
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    bool m_PauseLogic;
    IEnumerator FightWithMobs()
    {
        yield break;
    }

    /// <summary>
    /// Spawns the big ball 2 units from Evil toward the player and keeps it on a shell of radius
    /// planetRadius + 1.5, for example 21.5 when the radius is 20. It moves the ball at 7 units per
    /// second toward a point 1.5 above the player. At the end it clears m_PauseLogic, which
    /// releases Logic's second wait.
    /// </summary>
    IEnumerator FightWithEvil(Vector3 evilPos)
    {
        Vector3 fromPoint = evilPos;
        Vector3 dir = (m_Player.GetLocalPosition() - evilPos).normalized;
        fromPoint += dir * 2f;
        float r = m_BuildingManager.m_HexGrid.m_PlanetRadius + 1.5f;
        fromPoint *= r / fromPoint.magnitude;

        GameObject evilBall = PrefabManager.GetInstantiatedPrefab(PrefabTutorial.EvilBigBall);
        Transform trm = evilBall.transform;
        trm.localPosition = fromPoint;

        bool spellGiven = false;
        while (true)
        {
            dir = m_Player.GetLocalPosition() + m_Player.m_Transform.up * 1.5f - fromPoint;
            float d = dir.magnitude;
            // The first time the ball comes within 5 units, the player is frozen, mobs are paused
            // and the slot 3 spell is given. The ball stays put while the shield tutorial runs,
            // because this coroutine is suspended until that tutorial ends.
            if (d < 5f)
            {
                if (!spellGiven)
                {
                    spellGiven = true;
                    m_Player.DisableControl();
                    m_GameManager.m_PausedMobs = true;
                    GiveSpell(3);
                    FENNOVO.GUIManager.m_Instance.StartBlockingTutorial();
                    yield return new WaitForSeconds(m_TimeBeforeUseSpell);
                    m_Player.EnableControl();
                    yield return StartCoroutine(FireShieldTutorial(m_Player));
                }
                // The hit is triggered once the remaining distance is less than one frame's step
                // (7 × delta time). This keeps the next step from overshooting the target.
                if (d < 7f * UnnyNet.m_LastDeltaTime)
                {
                    PrefabsBuffer.LetPrefabGo(evilBall);
                    PrefabManager.GetInstantiatedPrefab(PrefabTutorial.EvilBall_Hit, m_Player.m_Transform);
                    break;
                }
            }
            fromPoint += dir / d * 7f * UnnyNet.m_LastDeltaTime;
            // Rescaling after each step pulls the ball back onto the shell of radius r, so it
            // travels over the planet rather than through it.
            fromPoint *= r / fromPoint.magnitude;
            trm.localPosition = fromPoint;
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        m_PauseLogic = false;
    }

    IEnumerator FightWithMobs2()
    {
        yield break;
    }

    IEnumerator FightWithMobsBeam(HexGridSphereWithSkirts.PointInfoSkirt p1, HexGridSphereWithSkirts.PointInfoSkirt p2, Vector3 right)
    {
        yield break;
    }

    /// <summary>
    /// Places the ring at walkingPos, offset from the surface point by the cell's normal, aligns it
    /// with that normal and scales it by 3. The ring collides with Team2, while the player is
    /// tagged Team1 in PrepareForAttack.
    /// </summary>
    void EvilCastsRing()
    {
        HexGridSphereWithSkirts.PointInfoSkirt pt = walkingPos;
        m_EvilRing = PrefabManager.GetInstantiatedPrefab(PrefabTutorial.EvilRing);
        Transform trm = m_EvilRing.transform;
        CollidersLayerHelper.SetTeamCollision(m_EvilRing, BaseObject.MobTag.Team2, true);
        trm.localPosition = pt.m_RealCenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius + pt.m_NormalPoint;
        trm.up = pt.m_NormalPoint;
        trm.localScale = Vector3.one * 3f;
    }

    /// <summary>
    /// Animation callback passed to PlayAnimaton; it releases the m_WaitForCast wait in
    /// PlayCoolCamera.
    /// </summary>
    void CastWasMade()
    {
        m_WaitForCast = false;
    }

    /// <summary>
    /// Phrases 1 to 10 each have a voice clip; any other number returns null and is shown without
    /// sound.
    /// </summary>
    AudioClip GetClipForPhrase(int phrase)
    {
        switch (phrase)
        {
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
    /// Plays the voice clip, if any, and then waits on the base-class overload with the key
    /// "tut_def_" + phrase; phrase 3 gives "tut_def_3".
    /// </summary>
    protected IEnumerator SayPhraseAndWait(PrefabPlanetCharacters chr, int phrase, bool left = false, bool showShadow = true, bool showWindow = false)
    {
        AudioClip clip = GetClipForPhrase(phrase);
        if (clip != null)
            PlanetAmbientSounds.PlayOneSound(clip, 1f);
        yield return StartCoroutine(SayPhraseAndWait(chr, "tut_def_" + phrase, left, showShadow, showWindow));
    }

    /// <summary>
    /// Shows a localized bubble over the transform for a fixed delay, regardless of the clip
    /// length, then hides it.
    /// </summary>
    IEnumerator SayAndWait(Transform trm, int phrase, float delay)
    {
        AudioClip clip = GetClipForPhrase(phrase);
        if (clip != null)
            PlanetAmbientSounds.PlayOneSound(clip, 1f);
        FENNOVO.GUIManager.m_Instance.ShowBubble(trm, LocalizationManager.GetLocalization("tut_def_" + phrase));
        yield return new WaitForSeconds(delay);
        FENNOVO.GUIManager.m_Instance.HideBubble();
    }

    /// <summary>
    /// Returns the Evil object to the prefab buffer after the delay; PlayCoolCamera uses 3.1 s
    /// after spawning the teleport effect.
    /// </summary>
    IEnumerator HideEvil(float time)
    {
        yield return new WaitForSeconds(time);
        PrefabsBuffer.LetPrefabGo(m_EvilTrm.gameObject);
    }

    /// <summary>
    /// Cut-scene: fly the camera to Evil, play a phrase and a cast animation chosen by evilAnim (3
    /// for the ball, 2 for the ring, anything else for a teleport that hides Evil), orbit while the
    /// cast plays, and wait for the cast to end. It then fires castCallBack, waits waitingTime,
    /// optionally plays animation 1 with cast2CallBack and waits 3 s, and finally flies back to the
    /// player's camera.
    /// </summary>
    IEnumerator PlayCoolCamera(UnityAction castCallBack, UnityAction cast2CallBack, float waitingTime, int evilAnim)
    {
        m_Player.DisableControl();
        Vector3 icPos = CameraTracker.m_CameraTrm.localPosition;
        Vector3 icLook = CameraTracker.m_CameraTrm.forward;
        Vector3 icUp = CameraTracker.m_CameraTrm.up;
        Vector3 icLookAt = m_Player.GetCameraLookAtPoint();

        Vector3 evilAt = m_EvilTrm.localPosition + m_EvilLookAt.x * m_EvilTrm.right + m_EvilLookAt.y * m_EvilTrm.up + m_EvilLookAt.z * m_EvilTrm.forward;
        Vector3 evilAt2 = m_EvilTrm.localPosition + m_EvilLookAt2.x * m_EvilTrm.right + m_EvilLookAt2.y * m_EvilTrm.up + m_EvilLookAt2.z * m_EvilTrm.forward;
        Vector3 evilFrom = m_EvilTrm.localPosition + m_EvilLookFrom.x * m_EvilTrm.right + m_EvilLookFrom.y * m_EvilTrm.up + m_EvilLookFrom.z * m_EvilTrm.forward;
        Vector3 evilForward = (evilAt - evilFrom).normalized;
        // The up vector is Evil's up projected against the view direction, so LookAt gets an up
        // that suits the final framing.
        Vector3 evilUp = PhysicsManager.GetLookVectorProjection(m_EvilTrm.up, evilForward).normalized;

        float t = 0;
        while (true)
        {
            t += UnnyNet.m_LastDeltaTime;
            float dt = t / m_DurationFromPlayerToEvil;
            if (dt >= 1)
            {
                break;
            }
            float dd = UnnyNet.m_LastDeltaTime;
            CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp(icPos, evilFrom, dt * m_PosScale);
            Vector3 lookAt = Vector3.Lerp(icLookAt, evilAt, dt * m_LookScale);
            // The up vector turns at most dd × m_UpScale radians per frame, so with m_UpScale = 1
            // it turns about 57 degrees per second.
            Vector3 up = Vector3.RotateTowards(CameraTracker.m_CameraTrm.up, evilUp, dd * m_UpScale, 0f);
            CameraTracker.m_CameraTrm.LookAt(lookAt, up);
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        // Sets the final pose exactly, because the loop breaks before dt reaches 1.
        CameraTracker.m_CameraTrm.localPosition = evilFrom;
        CameraTracker.m_CameraTrm.LookAt(evilAt, evilUp);

        if (evilAnim == 3)
        {
            yield return StartCoroutine(SayAndWait(m_EvilTrm, 5, 3f));
        }
        else if (evilAnim == 2)
        {
            m_EvilAnim.PlayAnimaton(4, CastWasMade);
            yield return StartCoroutine(SayAndWait(m_EvilTrm, 4, 3f));
        }
        else
        {
            m_EvilAnim.PlayAnimaton(10, null);
            yield return StartCoroutine(SayAndWait(m_EvilTrm, 7, 3f));
        }

        GameObject prefab;
        if (evilAnim == 3)
        {
            prefab = PrefabManager.GetInstantiatedPrefab(PrefabTutorial.Evil_Ball_SpellEffect);
            Animator animator = prefab.GetComponentInChildren<Animator>();
            animator.SetInteger(MobAnimation.Animation_Anims, evilAnim);
            // For the ball and ring casts, m_WaitForCast is cleared by the CastWasMade callback
            // passed to PlayAnimaton. The teleport branch never sets it, so its wait loop below
            // exits at once.
            m_WaitForCast = true;
        }
        else if (evilAnim == 2)
        {
            prefab = PrefabManager.GetInstantiatedPrefab(PrefabTutorial.Evil_Ring_SpellEffect);
            m_WaitForCast = true;
        }
        else
        {
            prefab = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Teleport_Effect, null, true);
            StartCoroutine(HideEvil(3.1f));
        }

        Transform pTrm = prefab.transform;
        pTrm.localPosition = m_EvilTrm.localPosition + m_EvilTrm.up * 0.1f;
        pTrm.localRotation = m_EvilTrm.localRotation;
        m_EvilAnim.PlayAnimaton(evilAnim, CastWasMade);

        t = 0;
        while (true)
        {
            t += UnnyNet.m_LastDeltaTime;
            float dt = t / m_RotationDuration;
            if (dt >= 1)
            {
                break;
            }
            // Degrees are converted to radians, and the camera offset basis is rotated around
            // Evil's up. With a 180 degree sweep, at dt = 0.5 the angle is 90 degrees, so right
            // becomes -forward and forward becomes right.
            float angle = dt * m_RotationMaxAngle * Mathf.PI / 180f;
            Vector3 right = m_EvilTrm.right * Mathf.Cos(angle) - m_EvilTrm.forward * Mathf.Sin(angle);
            Vector3 forward = m_EvilTrm.right * Mathf.Sin(angle) + m_EvilTrm.forward * Mathf.Cos(angle);
            evilFrom = m_EvilTrm.localPosition + m_EvilLookFrom.x * right + m_EvilLookFrom.y * m_EvilTrm.up + m_EvilLookFrom.z * forward;
            Vector3 evilFrom2 = m_EvilTrm.localPosition + m_EvilLookFrom2.x * right + m_EvilLookFrom2.y * m_EvilTrm.up + m_EvilLookFrom2.z * forward;
            CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp(evilFrom, evilFrom2, dt);
            Vector3 eAt = Vector3.Lerp(evilAt, evilAt2, dt);
            evilForward = (eAt - evilFrom).normalized;
            evilUp = PhysicsManager.GetLookVectorProjection(m_EvilTrm.up, evilForward).normalized;
            CameraTracker.m_CameraTrm.LookAt(eAt, evilUp);
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        while (m_WaitForCast)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        // For the ring this is EvilCastsRing; for the ball it is LauncHugehBall.
        if (castCallBack != null)
            castCallBack();

        yield return new WaitForSeconds(waitingTime);

        if (cast2CallBack != null)
        {
            m_EvilAnim.PlayAnimaton(1, null);
            cast2CallBack();
            yield return new WaitForSeconds(3f);
        }

        // The player's camera pose is read again here because the player may have moved during the
        // cut-scene, for example under AutoWalk.
        icPos = m_Player.GetCameraPosition();
        icLookAt = m_Player.GetCameraLookAtPoint();
        icLook = (icLookAt - icPos).normalized;
        icUp = m_Player.GetCameraUpVector();
        Vector3 curPos = CameraTracker.m_CameraTrm.localPosition;

        t = 0;
        while (true)
        {
            t += UnnyNet.m_LastDeltaTime;
            float dt = t / m_DurationFromEvilToPlayer;
            if (dt >= 1)
            {
                break;
            }
            float dd = UnnyNet.m_LastDeltaTime;
            CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp(curPos, icPos, dt * m_PosScale2);
            Vector3 lookAt = Vector3.Lerp(evilAt2, icLookAt, dt * m_LookScale2);
            Vector3 up = Vector3.RotateTowards(CameraTracker.m_CameraTrm.up, icUp, dd * m_UpScale, 0f);
            CameraTracker.m_CameraTrm.LookAt(lookAt, up);
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        // After the ball cut-scene, control stays disabled here; FightWithEvil re-enables it after
        // giving the shield spell.
        if (evilAnim != 3)
            m_Player.EnableControl();
    }

    /// <summary>
    /// Second callback of the ring cut-scene. It releases Logic's first wait while PlayCoolCamera
    /// still runs its 3 s pause and the flight back.
    /// </summary>
    void LaunchMobs()
    {
        m_PauseLogic = false;
    }

    /// <summary>
    /// Cast callback of the ball cut-scene; m_PauseLogic stays set until the ball hits the player.
    /// </summary>
    void LauncHugehBall()
    {
        StartCoroutine(FightWithEvil(m_EvilTrm.localPosition));
    }
    
    bool m_ResetHP = false;
    /// <summary>
    /// Refills the player's HP once per second while m_ResetHP is true. Logic sets the flag before
    /// starting this and clears it at the end.
    /// </summary>
    IEnumerator ResetHP()
    {
        while (m_ResetHP)
        {
            m_Player.HitPoints = m_Player.MaxHitPoints;
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator Logic()
    {
        // Must finish first, because it sets m_Player and m_AllSpells, which everything below
        // uses.
        yield return StartCoroutine(PrepareForAttack());
        CreateCollidersForLockedCells();
        PrefabManager.m_Instance.AddPrefabGroupLink(PrefabGroup.tutorial);
        while (!GameHelper.m_Instance.IsGameReady())
        {
            yield return new WaitForEndOfFrame();
        }
        GameObject obj = PrefabManager.GetInstantiatedPrefab(PrefabTutorial.TutorialSounds);
        m_Sounds = obj.GetComponent<TutorialSounds>();

        PlanetAmbientSounds.StopBackgroundMusic();

        PlanetAmbientSounds.PlayLoopedSound(m_Sounds.m_Music_1);
        AnalyticsEvents.SendCustomEvent("DefenceStarted");

        m_Player.MaxHitPoints = 9999999;
        m_ResetHP = true;
        StartCoroutine(ResetHP());

        // Gates are made invulnerable and disarmed for the tutorial; the loop near the end
        // reverses both flags.
        var bGates = m_BuildingManager.GetBuildings(BuildingType.Gates);
        for (int i = 0; i < bGates.Length; ++i)
        {
            BuildingGate bgt = (BuildingGate)bGates[i];
            bgt.m_CanBeDamaged = false;
            bgt.m_WeaponsEnabled = false;
        }
        // Positions come from the first path. Evil stands at index 2, the player at Count-3,
        // nextPos at Count-4, walkingPos at Count-5 and walkingNextPos at Count-6, so the path
        // needs at least 6 entries. With Count = 10 these are indices 7, 6, 5 and 4.
        HexGridSphereWithSkirts.PathInfo path = m_BuildingManager.m_HexGrid.m_AllPaths[0];
        HexGridSphereWithSkirts.PointInfoSkirt evilPos = m_BuildingManager.m_HexGrid.GetHexForKey(path.m_Path[2]) as HexGridSphereWithSkirts.PointInfoSkirt;
        HexGridSphereWithSkirts.PointInfoSkirt playerPos = m_BuildingManager.m_HexGrid.GetHexForKey(path.m_Path[path.m_Path.Count - 3]) as HexGridSphereWithSkirts.PointInfoSkirt;
        HexGridSphereWithSkirts.PointInfoSkirt nextPos = m_BuildingManager.m_HexGrid.GetHexForKey(path.m_Path[path.m_Path.Count - 3 - 1]) as HexGridSphereWithSkirts.PointInfoSkirt;
        walkingPos = m_BuildingManager.m_HexGrid.GetHexForKey(path.m_Path[path.m_Path.Count - 3 - 2]) as HexGridSphereWithSkirts.PointInfoSkirt;
        HexGridSphereWithSkirts.PointInfoSkirt walkingNextPos = m_BuildingManager.m_HexGrid.GetHexForKey(path.m_Path[path.m_Path.Count - 3 - 3]) as HexGridSphereWithSkirts.PointInfoSkirt;
        float planetRadius = m_BuildingManager.m_HexGrid.m_PlanetRadius;

        m_Player.SetLocalPosition(playerPos.m_RealCenterPoint * planetRadius);

        // The player faces the next path cell with its up along the cell's outward direction;
        // SetOrientation is then given the resulting forward and the negated right.
        m_Player.m_Transform.localRotation = Quaternion.LookRotation(nextPos.m_RealCenterPoint - playerPos.m_RealCenterPoint, playerPos.m_RealCenterPoint);
        m_Player.SetOrientation(m_Player.m_Transform.forward.normalized, -m_Player.m_Transform.right.normalized);

        GameObject evilObj = PrefabManager.GetInstantiatedPrefab(PrefabPlanetCharacters.Evil);
        m_EvilTrm = evilObj.transform;
        m_EvilTrm.SetParent(m_GameManager.m_Transform);
        m_EvilTrm.localPosition = evilPos.m_RealCenterPoint * planetRadius;
        // Evil faces walkingPos, with the direction projected against its own cell direction so
        // the facing lies along the surface.
        m_EvilTrm.localRotation = Quaternion.LookRotation(PhysicsManager.GetLookVectorProjection(walkingPos.m_RealCenterPoint - evilPos.m_RealCenterPoint, evilPos.m_RealCenterPoint), evilPos.m_RealCenterPoint);

        m_EvilAnim = evilObj.GetComponentInChildren<StoryCharacterAnimation>();

        AnalyticsEvents.SendCustomEvent("SayFirstPhrases");

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Fairy, 1, false, true));
        PlanetAmbientSounds.PlayLoopedSound(m_Sounds.m_Music_2);
        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Evil, 2, true, true));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        m_GameManager.StartTutorialDefence();
        FENNOVO.GUIManager.m_Instance.StartBlockingTutorial();

        Vector3 forward = nextPos.m_RealCenterPoint - playerPos.m_RealCenterPoint;
        Vector3 right = Vector3.Cross(m_Player.m_Transform.up, forward).normalized;

        // Over 2 seconds (t advances by half the delta time) the fairy slides along -right from 9
        // units to 2 units from the player; at t = 0.5 it is 5.5 units away.
        Vector3 fairyPos = m_Player.GetLocalPosition() - right * 9;
        float t = 0;
        while (true)
        {
            t += UnnyNet.m_LastDeltaTime / 2;

            if (t >= 1)
            {
                break;
            }

            fairyPos = m_Player.GetLocalPosition() - right * (t * 2 + (1 - t) * 9);

            m_MobFairy.SetLocalPosition(fairyPos);
            m_MobFairy.m_Transform.LookAt(m_Player.m_Transform, m_Player.m_Transform.up);
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        FENNOVO.GUIManager.m_Instance.StopTutorial();

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Fairy, 3, false, true));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        AnalyticsEvents.SendCustomEvent("DefenceWalking");

        yield return StartCoroutine(WalkingPathTutorial(walkingPos));

        FENNOVO.GUIManager.m_Instance.StartBlockingTutorial();

        // AutoWalk runs in parallel and snaps the player onto the centre of walkingPos while the
        // ring cut-scene starts.
        StartCoroutine(AutoWalk(walkingPos));
        AnalyticsEvents.SendCustomEvent("DefenceEvilRing");

        // m_PauseLogic is set before the cut-scene starts and cleared by its LaunchMobs callback,
        // so the loop below waits until the ring is cast and the 2 s pause has passed.
        m_PauseLogic = true;
        StartCoroutine(PlayCoolCamera(new UnityAction(EvilCastsRing), new UnityAction(LaunchMobs), 2, 2));

        AnalyticsEvents.SendCustomEvent("DefenceFirstSpell");

        while (m_PauseLogic)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        // Started without waiting, so the bubble shows while the following steps run.
        StartCoroutine(SayAndWait(m_EvilTrm, 8, 3));
        yield return StartCoroutine(FightWithMobs());

        AnalyticsEvents.SendCustomEvent("DefenceEvilBall");

        // The ball cut-scene has no second callback; FightWithEvil clears m_PauseLogic once the
        // ball reaches the player.
        m_PauseLogic = true;
        StartCoroutine(PlayCoolCamera(new UnityAction(LauncHugehBall), null, 1, 3));
        while (m_PauseLogic)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        FENNOVO.GUIManager.m_Instance.StartBlockingTutorial();

        yield return PrefabManager.Coroutine_WaitForSeconds;

        PlanetAmbientSounds.PlayLoopedSound(m_Sounds.m_Music_3);
        yield return StartCoroutine(SayAndWait(m_EvilTrm, 6, 3));
        yield return StartCoroutine(FightWithMobs2());
        yield return StartCoroutine(FightWithMobsBeam(walkingPos, walkingNextPos, right));

        yield return PrefabManager.Coroutine_WaitForSeconds;
        yield return StartCoroutine(SayAndWait(m_MobFairy.m_Transform, 10, 5f));
        yield return PrefabManager.Coroutine_WaitForSeconds;
        // Teardown restores what the start changed: the HP refill stops, the planet is reset, the
        // gates are re-enabled, the ring is released and the tutorial UI is stopped.
        m_ResetHP = false;
        m_GameManager.ResetPlanet(true);
        for (int i = 0; i < bGates.Length; ++i)
        {
            BuildingGate bgt = (BuildingGate)bGates[i];
            bgt.m_CanBeDamaged = true;
            bgt.m_WeaponsEnabled = true;
        }
        PrefabsBuffer.LetPrefabGo(m_EvilRing);
        FENNOVO.GUIManager.m_Instance.StopTutorial();

        CompleteTutorial();
    }

    /// <summary>
    /// Stops the looped music, reports the quest complete, releases the tutorial prefab group and
    /// destroys this object.
    /// </summary>
    void CompleteTutorial()
    {
        PlanetAmbientSounds.StopLoopedSound();
        m_Quest.TellQuestToComplete();
        PrefabManager.m_Instance.RemovePrefabGroupLink(PrefabGroup.tutorial);
        Destroy(gameObject);
    }

    /// <summary>
    /// Takes boxed SpellType arguments in order of preference: the first type found in m_AllSpells
    /// wins, so (FireSpray, FireWave, FireWall) returns FireWave only when there is no FireSpray.
    /// Returns null if none is found.
    /// </summary>
    ElementBase GetSpellByType(params object[] types)
    {
        for (int i = 0; i < types.Length; ++i)
        {
            SpellType spellType = (SpellType)types[i];
            for (int ii = 0; ii < m_AllSpells.Length; ++ii)
            {
                if (m_AllSpells[ii].m_SpellType == spellType)
                {
                    return m_AllSpells[ii];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the first available candidate for the slot as an active spell; an unknown slot, or no
    /// matching spell, adds nothing.
    /// </summary>
    void GiveSpell(int slot)
    {
        ElementBase spell = null;
        switch (slot)
        {
            case 1:
                spell = GetSpellByType(SpellType.FireBall);
                break;
            case 2:
                spell = GetSpellByType(SpellType.FireSpray, SpellType.FireWave, SpellType.FireWall);
                break;
            case 3:
                spell = GetSpellByType(SpellType.FireShield, SpellType.FireBoost);
                break;
            case 4:
                spell = GetSpellByType(SpellType.Mortar, SpellType.FireRings, SpellType.PillarOfFlame);
                break;
        }
        if (spell != null)
            m_Player.AddActiveSpell(spell);
    }

    /// <summary>
    /// Polls until the building manager's story characters exist. If the current hero is not of
    /// type Player, it switches to the first Player-type character found in the dictionary.
    /// </summary>
    IEnumerator PrepareForAttack()
    {
        while (m_BuildingManager.m_StoryCharacters == null)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }

        if (m_GameManager.m_MyPlayer.m_HeroType != PlanetCharacter.CharacterType.Player)
        {
            Dictionary<string, DorsaLor.Info.CharacterInfo> ss = m_GameManager.m_LandLord.GetCharacters();
            foreach (KeyValuePair<string, DorsaLor.Info.CharacterInfo> kvp in ss)
            {
                if (kvp.Value.GetPublicInfo().HeroType == PlanetCharacter.CharacterType.Player)
                {
                    m_GameManager.SwitchCharacter(kvp.Key);
                    break;
                }
            }
        }

        // m_Player is read only after any switch, so it refers to the Player-type character.
        m_Player = m_GameManager.m_MyPlayer;
        m_Player.mobTag = BaseObject.MobTag.Team1;
        var spells = m_Player.GetAvailableSpells();
        m_AllSpells = new ElementBase[spells.Count];
        for (int ii = 0; ii < spells.Count; ++ii)
        {
            m_AllSpells[ii] = spells[ii];
            // Each spell's cooldown is capped at 4; a cooldown of 6 becomes 4, while 2 stays 2.
            m_AllSpells[ii].c_CooldownSpell = Mathf.Min(4, m_AllSpells[ii].c_CooldownSpell);
        }
        // The player's list is cleared so only spells handed out by GiveSpell, plus Food, are
        // usable during the tutorial.
        m_Player.ClearAvailableSpells();

        var spell = GetSpellByType(SpellType.Food);
        if (spell != null)
            m_Player.AddActiveSpell(spell);
    }	
}
