/*
 * Drives a scripted invasion tutorial as one long coroutine chain. Start caches the building
 * manager, adds sphere colliders over a fixed set of hex cells, moves the player's spells into
 * m_AllSpells and sets building hit points, then runs Logic. Logic steps through dialogue, a
 * camera tour, a walking lesson, a hero-specific pair of spell lessons, clearing the first wave,
 * breaking a gate and destroying the main house. Most lessons set m_GameManager.m_PausedMobs and
 * poll each frame until an event handler or a distance check clears it, and m_Point, m_BObject and
 * m_LearningSpell carry the target of whichever step is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class PlanetEnvadeLogic : QuestLogicBase
{
    public DorsaLor.Quests.Scripted.QuestScripted m_Quest;
    /// <summary>
    /// Fraction of MaxHitPoints every building is set to in PrepareForAttack; a 300 hp building
    /// becomes 150, and with integer truncation a 301 hp building also becomes 150.
    /// </summary>
    const float HitpointsPercentageForBuildings = 0.5f;
    /// <summary>
    /// Slack in units when comparing distances to the main house in WalkingTutorial: mobs pause
    /// when the player is more than this much farther from the house than the first attacker, or
    /// more than this much nearer than the first defender.
    /// </summary>
    const float MaxDistanceToArmy = 5;
    /// <summary>
    /// Compared against a squared distance, so the fight starts once the first attacker and first
    /// defender are within 5 units (square root of 25) of each other.
    /// </summary>
    const float DistanceToStartFight = 25;

    const float WaitBeforeTeachToCastFirstSpell = 0.1f;
    /// <summary>
    /// Seconds mobs must stay paused without a break in WalkingTutorial before the fairy's hint may
    /// be spoken.
    /// </summary>
    const float WaitTimeBeforeWalkTip = 5;

    BuildingManager m_BuildingManager;
    MobFairy  m_MobFairy;
    GamePlayer m_Player;
    /// <summary>
    /// Attackers and defenders of the invasion; WalkingTutorial reads only element 0 of each, while
    /// the spell lessons look for the first living entry.
    /// </summary>
    List<GameMobBase> m_AttackMobs, m_DefenseMobs;
    /// <summary>
    /// Snapshot of the player's spells taken before they are cleared; GiveSpellByType hands them
    /// back one type at a time.
    /// </summary>
    ElementBase[] m_AllSpells;

    /// <summary>
    /// All gate buildings; Logic makes them undamageable and then picks the first whose
    /// CanBeDamaged() returns true as the gate to break.
    /// </summary>
    BuildingBase[] m_Gates;
    /// <summary>
    /// Shared with callbacks: m_LearningSpell is the spell SpellWasUsed waits for, and m_Point with
    /// m_BObject form the target CheckPoint tests, because those callbacks take no extra arguments.
    /// </summary>
    SpellType m_LearningSpell;
    Vector3 m_Point;
    BaseObject m_BObject;

    /// <summary>
    /// Hex keys passed to GetHexForKey in CreateCollidersForLockedCells; a key that yields no skirt
    /// point is skipped.
    /// </summary>
    int[] LockedCells = {-86050, 21929933, 15949915, 7974904, -22016096, -44000089, -14095977, 67016072, 59043067, 51069050, 86050, 13095027 };

    /// <summary>
    /// Order matters: the building manager must be cached before the colliders and PrepareForAttack
    /// use it, and spells and hit points are changed before Logic starts running.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        m_BuildingManager = m_GameManager.m_BuildingManager;
        CreateCollidersForLockedCells();

        PrepareForAttack();
        StartCoroutine(Logic());
    }

    /// <summary>
    /// Reparents this object beside the planet with the planet's scale so collider centers share
    /// the planet's local space, then adds one SphereCollider per locked cell. Centers are scaled
    /// by (R + 1.5) / R, so a center at radius R lands at R + 1.5; for R = 30 the factor is 1.05.
    /// Each radius is 1.3 times the distance between the cell's first two corner points.
    /// </summary>
    void CreateCollidersForLockedCells()
    {
        var grid = m_BuildingManager.m_HexGrid;

        var go = gameObject;
        var trm = go.transform;
        var trmPlanet = grid.transform;

        trm.parent = trmPlanet.parent;
        trm.localScale = trmPlanet.localScale;
        var mult = (grid.m_PlanetRadius + 1.5f) / grid.m_PlanetRadius;
        for (var i = 0; i < LockedCells.Length; ++i)
        {
            var point = grid.GetHexForKey(LockedCells[i]) as HexGridSphereWithSkirts.PointInfoSkirt;
            if (point != null)
            {
                var collider = go.AddComponent<SphereCollider>();
                collider.center = point.m_RealCenterPoint * mult;
                collider.radius = (point.m_PointsAround[1] - point.m_PointsAround[0]).magnitude * 1.3f;
            }
        }
    }
    void PrepareForAttack()
    {
        m_Player = m_GameManager.m_MyPlayer;

        //Временно убираем все заклинания, чтобы не путать игрока
        {
            // The list is copied before ClearAvailableSpells so the spells survive for
            // GiveSpellByType to return later.
            List<ElementBase> spells = m_Player.GetAvailableSpells();
            m_AllSpells = new ElementBase[spells.Count];
            for (int i = 0; i < spells.Count; i++)
            {
                m_AllSpells[i] = spells[i];
            }
            m_Player.ClearAvailableSpells();
        }

        //Уменьшаем хп зданий
        m_GameManager.TestAttackOnMyPlanet(4, 4);

        // Story characters are created here when absent so that CompleteTutorial can call
        // PlaceCharacters on them.
        if (m_BuildingManager.m_StoryCharacters == null)
        {
            m_BuildingManager.m_StoryCharacters = new StoryCharacters();
            m_BuildingManager.m_StoryCharacters.InitCharacters(m_BuildingManager);
        }

        var buildings = m_BuildingManager.GetAllBuildings();
        // Runs after TestAttackOnMyPlanet, so every building ends at half its maximum whatever
        // that test attack left.
        foreach (var building in buildings)
        {
            building.Value.HitPoints = (int)(building.Value.MaxHitPoints * HitpointsPercentageForBuildings);
        }

        m_Gates = m_BuildingManager.GetBuildings(BuildingType.Gates);
    }
    /// <summary>
    /// Reports completion to the quest, places the story characters and destroys this object, which
    /// also removes the locked-cell colliders added to it and stops its coroutines.
    /// </summary>
    void CompleteTutorial()
    {
        m_Quest.TellQuestToComplete();
        m_BuildingManager.m_StoryCharacters.PlaceCharacters();
        Destroy(gameObject);
    }

    /// <summary>
    /// First waits until the player has walked 3 units in total, summing movement frame by frame so
    /// back-and-forth also counts. Then it unpauses mobs and loops, pausing them while the player
    /// lags behind or runs ahead, until the first attacker and first defender meet or the first
    /// defender dies.
    /// </summary>
    IEnumerator WalkingTutorial()
    {
        FENNOVO.GUIManager.m_Instance.StartJoystickTutorial();
        Vector3 initPos = m_Player.GetLocalPosition();
        float dist = 0;
        while (dist < 3)
        {
            dist += Vector3.Magnitude(initPos - m_Player.GetLocalPosition());
            initPos = m_Player.GetLocalPosition();
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        FENNOVO.GUIManager.m_Instance.StopTutorial();
        if (m_AttackMobs.Count > 0)
        {
            FENNOVO.GUIManager.m_Instance.StartWayTutorial(m_Player, m_AttackMobs[0].m_Transform);
        }

        m_GameManager.m_PausedMobs = false;
        AnalyticsEvents.SendCustomEvent("InvasionWSAD");
        // начинаем слежку за папой
        var lastNonPauseTime = Time.realtimeSinceStartup;
        // Each pass ends with Coroutine_WaitForSeconds; while either mob list is empty it only
        // waits.
        while (true)
        {
            if (m_AttackMobs.Count > 0 && m_DefenseMobs.Count > 0)
            {
                var time = Time.realtimeSinceStartup;

                float du = (m_AttackMobs[0].m_Transform.localPosition - m_DefenseMobs[0].m_Transform.localPosition).sqrMagnitude;
                if (du < DistanceToStartFight || m_DefenseMobs[0].IsDead())
                {
                    m_GameManager.m_PausedMobs = false;
                    break;
                }

                var dArmy = (m_AttackMobs[0].m_Transform.localPosition - m_BuildingManager.m_MainHouse.m_Transform.localPosition).magnitude;
                var dPlayer = (m_Player.m_Transform.localPosition - m_BuildingManager.m_MainHouse.m_Transform.localPosition).magnitude;

                // Example: the first attacker 20 units from the main house and the player 26 away
                // gives 25 < 26, so mobs pause until the player catches up.
                m_GameManager.m_PausedMobs = dArmy + MaxDistanceToArmy < dPlayer;
                if (!m_GameManager.m_PausedMobs)
                {
                    dArmy = (m_DefenseMobs[0].m_Transform.localPosition - m_BuildingManager.m_MainHouse.m_Transform.localPosition).magnitude;
                    m_GameManager.m_PausedMobs = dArmy > dPlayer + MaxDistanceToArmy;
                }

                if (!m_GameManager.m_PausedMobs)
                {
                    // lastNonPauseTime marks the last unpaused check, so after the subtraction
                    // time is how long mobs have stayed paused without a break.
                    lastNonPauseTime = time;
                }
               
                time -= lastNonPauseTime;

                if (time > WaitTimeBeforeWalkTip)
                {
                    // The hint fires once the pause has lasted over WaitTimeBeforeWalkTip and
                    // either the player faces away from the first defender (negative dot product)
                    // or the pause exceeds 15 seconds.
                    var dPlayerArmy = m_DefenseMobs[0].m_Transform.localPosition - m_Player.m_Transform.localPosition;
                    // Второе условие, что бы пояснение выходило, после 15 секунд бега игрока к папа.
                    if (Vector3.Dot(dPlayerArmy.normalized, m_Player.m_Transform.forward) < 0 || time > 15)
                    {
                        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Fairy, "tut_envd_4", false, true));
                        FENNOVO.GUIManager.m_Instance.HideTalk();
                        // Resetting the timer gives the player another WaitTimeBeforeWalkTip
                        // seconds before the hint can repeat.
                        lastNonPauseTime = Time.realtimeSinceStartup;
                    }
                }
            }
            yield return PrefabManager.Coroutine_WaitForSeconds;
        }
        // Also clears the way tutorial started before the loop.
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// Damage handler for AttackSpellTutorial: any damage the player deals ends the pause that the
    /// tutorial loop waits on.
    /// </summary>
    void PlayerMadeDamage(BaseObject target, ElementBase spell, int value, byte flag)
    {
        m_GameManager.m_PausedMobs = false;
    }

    /// <summary>
    /// Pauses mobs, points the attack tutorial at the first living defender and waits each frame
    /// until PlayerMadeDamage clears the pause. With no living defender no tutorial is shown, yet
    /// the wait still lasts until the player deals damage.
    /// </summary>
    IEnumerator AttackSpellTutorial(SpellType spell)
    {
        m_GameManager.m_PausedMobs = true;

        m_Player.AddDamageDealHandlerListener(PlayerMadeDamage);
        for (int i = 0; i < m_DefenseMobs.Count; i++)
        {
            if (!m_DefenseMobs[i].IsDead())
            {
                FENNOVO.GUIManager.m_Instance.StartAttackTutorial(m_DefenseMobs[i].m_Transform, m_Player.m_HeroType, spell);
                break;
            }
        }
        while (m_GameManager.m_PausedMobs)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        FENNOVO.GUIManager.m_Instance.StopTutorial();
        m_Player.RemoveDamageDealHandlerListener(PlayerMadeDamage);
    }
    
    /// <summary>
    /// Only the tutorial's own player casting the spell being taught ends the pause; any other cast
    /// is ignored.
    /// </summary>
    void SpellWasUsed(GamePlayer player, ElementBase spell)
    {
        if (player == m_Player && spell.m_SpellType == m_LearningSpell)
        {
            m_GameManager.m_PausedMobs = false;
        }
    }
    /// <summary>
    /// Same pause-and-wait pattern as AttackSpellTutorial, driven by the spell-used event; the
    /// handler is unsubscribed once the pause clears so later casts no longer touch m_PausedMobs.
    /// </summary>
    IEnumerator SpellTutorial2(GameGestures.GestureType gesture, SpellType type, BaseObject target)
    {
        m_LearningSpell = type;
        m_GameManager.m_PausedMobs = true;
        EventManager.m_PlayerUsedSpell += SpellWasUsed;
        FENNOVO.GUIManager.m_Instance.StartGestureTutorial(gesture, target, m_Player.m_HeroType, type);
        while (m_GameManager.m_PausedMobs)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        FENNOVO.GUIManager.m_Instance.StopTutorial();
        EventManager.m_PlayerUsedSpell -= SpellWasUsed;
    }
    
    /// <summary>
    /// A squared distance below 9 means within 3 units of m_Point; a dead target also counts as
    /// arrival, so a target destroyed early ends the wait too.
    /// </summary>
    bool CheckPoint()
    {
        return (m_Player.GetLocalPosition() - m_Point).sqrMagnitude < 9 || m_BObject.IsDead();
    }

    /// <summary>
    /// Stores its arguments in fields because WaitUntil takes a predicate with no parameters.
    /// </summary>
    IEnumerator GoToPoint(Vector3 point, BaseObject bObject)
    {
        m_Point = point;
        m_BObject = bObject;
        yield return new WaitUntil(CheckPoint);
    }

    /// <summary>
    /// Set by GatesWereDamaged when the gate takes a hit.
    /// </summary>
    bool m_GatesWereDamaged;
    void GatesWereDamaged(BaseObject target, ElementBase spell, int value, byte flag)
    {
        m_GatesWereDamaged = true;
    }
    /// <summary>
    /// Lets the chosen gate take damage until its first hit, then locks it again while the
    /// hero-specific spell is taught against it, and finally unlocks it and waits for its death. A
    /// gate already dead skips everything, and heroes other than the three listed get no spell
    /// lesson.
    /// </summary>
    IEnumerator DestroyGates(BuildingGate gates)
    {
        if (!gates.IsDead())
        {
            gates.m_CanBeDamaged = true;
            gates.AddDamageHandlerListener(GatesWereDamaged);
            while (!m_GatesWereDamaged)
            {
                yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            }
            gates.RemoveDamageHandlerListener(GatesWereDamaged);
            gates.m_CanBeDamaged = false;
            
            switch (m_Player.m_HeroType)
            {
                case HeroType.Daemon:
                    {
                        GiveSpellByType(SpellType.FireWall);
                        yield return StartCoroutine(SpellTutorial2(GameGestures.GestureType.Swipe, SpellType.FireWall, gates));
                    }
                    break;
                case HeroType.Monk:
                    {
                        GiveSpellByType(SpellType.MonkWaterWave);
                        yield return StartCoroutine(SpellTutorial2(GameGestures.GestureType.SwipeFromPerson, SpellType.MonkWaterWave, gates));
                    }
                    break;
                case HeroType.Ninja:
                    {
                        GiveSpellByType(SpellType.NinjaSecondAttack);
                        yield return StartCoroutine(SpellTutorial2(GameGestures.GestureType.SwipeFromPerson, SpellType.NinjaSecondAttack, gates));
                    }
                    break;
            }
            // Ждем, пока ворота умрут
            gates.m_CanBeDamaged = true;
            while (!gates.IsDead())
            {
                yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            }
        }
    }

    /// <summary>
    /// Keeps the direction of pos, sets its length to m_PlanetRadius and places the player there;
    /// SmoothCamera sweeps the view by calling this every frame.
    /// </summary>
    void LookAtPoint(Vector3 pos)
    {
        var mult = pos.normalized;
        pos = mult * m_BuildingManager.m_HexGrid.m_PlanetRadius;
        m_Player.m_Transform.localPosition = pos;
    }

    const float CameraSpeed = 10;
    /// <summary>
    /// Duration is distance over CameraSpeed, so 40 units take 4 seconds; t / duration is clamped
    /// so the last frame lands exactly on y. Equal points give zero duration and no frames at all.
    /// </summary>
    IEnumerator SmoothCamera(Vector3 x, Vector3 y)
    {
        float duration = (x - y).magnitude / CameraSpeed;
        float t = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            LookAtPoint(Vector3.Lerp(x, y, Mathf.Min(1, t / duration)));
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
    }
    /// <summary>
    /// Cubic Bezier variant; its duration uses only the straight distance from x to y, not the
    /// length of the curve.
    /// </summary>
    IEnumerator SmoothCamera(Vector3 x, Vector3 y, Vector3 z, Vector3 w)
    {
        float duration = (x - y).magnitude / CameraSpeed;
        float t = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            LookAtPoint(SunnyFunctions.GetBeziePoint(x, y, z, w, Mathf.Min(1, t / duration)));
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
    }
    /// <summary>
    /// Camera tour with captain commentary. The player's visual object is detached and the
    /// rigidbody frozen, so moving the player transform along the sweep leaves the model and
    /// physics untouched; afterwards the player snaps back to the model's world position, the model
    /// is reattached with identity rotation and the constraints are restored.
    /// </summary>
    IEnumerator ShowPlanFromCap(BuildingGate gate)
    {
        // Показываем, откуда летят монстры
        while (m_DefenseMobs.Count == 0)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        // Reached only once at least one defender exists, since the tour is aimed at
        // m_DefenseMobs[0].
        m_Player.HideInfo(true);
        Transform realTrm = m_Player.m_RealGameObject.transform;
        realTrm.parent = null;
        // Original constraints are saved so they can be restored after the tour.
        RigidbodyConstraints cWas = m_Player.m_RigidBody.constraints;
        m_Player.m_RigidBody.constraints = RigidbodyConstraints.FreezeAll; 

        Vector3 initPos = m_Player.GetLocalPosition();
        Vector3 mobPos = m_DefenseMobs[0].m_Transform.localPosition;
        Vector3 gatesPos = gate.GetLocalPosition();
        Vector3 mhPos = m_BuildingManager.m_MainHouse.GetLocalPosition();
        // поворачиваем камеру на монстров
        yield return StartCoroutine(SmoothCamera(initPos, mobPos));
        yield return new WaitForSeconds(0.3f);
        // Рассказ про монстров (тк говорим - смотрим вбок)
        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Captain, "tut_cap_1", true, false));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        // Рассказ про врата (говорим - смотрим вперед)
        yield return StartCoroutine(SmoothCamera(mobPos, gatesPos));
        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Captain, "tut_cap_2", true, false));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        // Рассказ про мейн хаус
        yield return StartCoroutine(SmoothCamera(gatesPos, mhPos));
        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Captain, "tut_cap_3", true, false));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        // поворачиваем камеру вокруг игрока
        yield return StartCoroutine(SmoothCamera(mhPos, gatesPos, mobPos, initPos));

        m_Player.m_RigidBody.constraints = cWas;
        m_Player.m_Transform.position = realTrm.position;
        realTrm.parent = m_Player.m_Transform;
        realTrm.localRotation = Quaternion.identity;

        m_Player.HideInfo(false);
    }

    /// <summary>
    /// Linear search of the snapshot; returns null for a type the player did not have when
    /// PrepareForAttack ran.
    /// </summary>
    ElementBase GetSpellByType(SpellType type)
    {
        for (int i = 0; i < m_AllSpells.Length; i++)
        {
            if (m_AllSpells[i].m_SpellType == type)
                return m_AllSpells[i];
        }
        return null;
    }
    public void GiveSpellByType(SpellType type)
    {
        m_Player.AddActiveSpell(GetSpellByType(type));
    }

    /// <summary>
    /// Daemon lessons: the fireball attack lesson only when some defender is alive, a 5 second gap,
    /// then the fire shield gesture lesson aimed at the player.
    /// </summary>
    IEnumerator StartFireTutorial()
    {
        GiveSpellByType(SpellType.FireBall);

        bool q = false;
        for (int i = 0; i < m_DefenseMobs.Count; i++)
        {
            if (!m_DefenseMobs[i].IsDead())
            {
                q = true;
                break;
            }
        }

        if (q)
        {
            yield return StartCoroutine(AttackSpellTutorial(SpellType.FireBall));
        }
        yield return new WaitForSeconds(5);

        GiveSpellByType(SpellType.FireShield);
        AnalyticsEvents.SendCustomEvent("InvasionSecondSpell");
        yield return StartCoroutine(SpellTutorial2(GameGestures.GestureType.TickUp, SpellType.FireShield, m_Player));
    }

    /// <summary>
    /// Monk variant: the shield lesson targets the first living attacker instead of the player, is
    /// skipped when none is alive, and is followed by another 5 seconds.
    /// </summary>
    IEnumerator StartWaterTutorial()
    {
        GiveSpellByType(SpellType.WaterBall);

        bool q = false;
        for (int i = 0; i < m_DefenseMobs.Count; i++)
        {
            if (!m_DefenseMobs[i].IsDead())
            {
                q = true;
                break;
            }
        }

        if (q)
        {
            yield return StartCoroutine(AttackSpellTutorial(SpellType.WaterBall));
        }
        yield return new WaitForSeconds(5);

        GiveSpellByType(SpellType.MonkWaterShield);
        GameMobBase mob = null;
        for (int i = 0; i < m_AttackMobs.Count; i++)
        {
            if (!m_AttackMobs[i].IsDead())
            {
                mob = m_AttackMobs[i];
                break;
            }
        }
        AnalyticsEvents.SendCustomEvent("InvasionSecondSpell");
        if (mob != null)
            yield return StartCoroutine(SpellTutorial2(GameGestures.GestureType.TickUp, SpellType.MonkWaterShield, mob));
        
        yield return new WaitForSeconds(5);
    }

    /// <summary>
    /// Ninja variant, shaped like the fire lesson, with the ninja attack and stealth spells.
    /// </summary>
    IEnumerator StartNinjaTutorial()
    {
        GiveSpellByType(SpellType.NinjaAttack);

        bool q = false;
        for (int i = 0; i < m_DefenseMobs.Count; i++)
        {
            if (!m_DefenseMobs[i].IsDead())
            {
                q = true;
                break;
            }
        }

        if (q)
        {
            yield return StartCoroutine(AttackSpellTutorial(SpellType.NinjaAttack));
        }
        yield return new WaitForSeconds(5);

        GiveSpellByType(SpellType.Stealth);
        AnalyticsEvents.SendCustomEvent("InvasionSecondSpell");
        yield return StartCoroutine(SpellTutorial2(GameGestures.GestureType.TickUp, SpellType.Stealth, m_Player));
    }

    /// <summary>
    /// Main script; each yield return StartCoroutine lets the step finish before the next one
    /// begins.
    /// </summary>
    IEnumerator Logic()
    {
        m_GameManager.m_PausedMobs = true;

        AnalyticsEvents.SendCustomEvent("InvasionStarted");

        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        yield return PrefabManager.Coroutine_WaitForSeconds;

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Baron, "tut_envd_1"));
        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Captain, "tut_envd_2",true));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        // Every gate starts undamageable, so none can be destroyed before DestroyGates unlocks the
        // chosen one.
        for (int i = 0, count = m_Gates.Length; i < count; ++i)
        {
            ((BuildingGate)m_Gates[i]).m_CanBeDamaged = false;
        }
        while (m_DefenseMobs.Count == 0)
        {
            yield return new WaitForEndOfFrame();
        }
        // Defenders start at half health; integer division turns 151 into 75.
        for (int i = m_DefenseMobs.Count - 1; i >= 0; --i)
        {
            m_DefenseMobs[i].HitPoints = m_DefenseMobs[i].MaxHitPoints / 2;
        }

        // выбираем подходящие для атаки ворота
        BuildingGate gates = null; 
        int size = m_Gates.Length;
        for (int i = 0; i < size; i++)
        {
            if (m_Gates[i].CanBeDamaged())
            {
                gates = m_Gates[i] as BuildingGate;
                break;
            }
        }

        // отключаем ложное (пока мобы не появяться) объяснение, как будем убивать ворота
        gates.m_CanBeDamaged = false;
        // The chosen gate's weapons stay off until the main house is destroyed, when Logic turns
        // them back on.
        gates.m_WeaponsEnabled = false;

        // показываем, с какой стороны прилетает толпа врагов
        yield return StartCoroutine(ShowPlanFromCap(gates));
        
        m_MobFairy.FollowTarget(m_GameManager.m_MyPlayer);

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Fairy, "tut_envd_4"));
        FENNOVO.GUIManager.m_Instance.HideTalk();

        AnalyticsEvents.SendCustomEvent("InvasionWalking");
        yield return StartCoroutine(WalkingTutorial());

        AnalyticsEvents.SendCustomEvent("InvasionFirstSpell");
        yield return new WaitForSeconds(WaitBeforeTeachToCastFirstSpell);

        // Hero types other than these three get no spell lesson and go straight to waiting for the
        // wave.
        switch (m_Player.m_HeroType)
        {
            case HeroType.Daemon:
                {
                    yield return StartCoroutine(StartFireTutorial());
                }
                break;
            case HeroType.Monk:
                {
                    yield return StartCoroutine(StartWaterTutorial());
                }
                break;
            case HeroType.Ninja:
                {
                    yield return StartCoroutine(StartNinjaTutorial());
                }
                break;
        }

        //Ждем, пока убьют всех монстров в первой волне:
        while (true)
        {
            // Polls each frame until no defender is alive; an empty list also counts as all dead.
            bool anyAlive = false;
            for (int i = 0; i < m_DefenseMobs.Count; i++)
            {
                if (!m_DefenseMobs[i].IsDead())
                {
                    anyAlive = true;
                    break;
                }
            }
            if (!anyAlive)
            {
                break;
            }
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        // Target 4 units to the gate's right; GoToPoint ends within 3 units of it or when the gate
        // dies.
        Vector3 point = gates.GetLocalPosition() + gates.m_Transform.right * 4;
        FENNOVO.GUIManager.m_Instance.StartWayTutorial(m_Player, point);
        yield return StartCoroutine(GoToPoint(point, gates));

        FENNOVO.GUIManager.m_Instance.StopTutorial();

        AnalyticsEvents.SendCustomEvent("InvasionKillGates");
        yield return StartCoroutine(DestroyGates(gates));

        point = m_BuildingManager.m_MainHouse.GetLocalPosition();
        // Point 9 units from the main house along the line toward the player, so the player
        // approaches from the side they are already on.
        point += (m_Player.GetLocalPosition() - point).normalized * 9.0f;

        FENNOVO.GUIManager.m_Instance.StartWayTutorial(m_Player, point);
        yield return StartCoroutine(GoToPoint(point, m_BuildingManager.m_MainHouse));
        FENNOVO.GUIManager.m_Instance.StopTutorial();

        FENNOVO.GUIManager.m_Instance.StartDestroyMainHouseTutorial();
        yield return StartCoroutine(DestroyMainHouse());

        gates.m_WeaponsEnabled = true;

        AnalyticsEvents.SendCustomEvent("InvasionComplete");
    }

    /// <summary>
    /// Waits until the main house dies, then pauses the whole game and clears the tutorial UI.
    /// </summary>
    IEnumerator DestroyMainHouse()
    {
        yield return new WaitUntil(m_BuildingManager.m_MainHouse.IsDead);

        m_GameManager.m_Paused = true;
        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// Undoes the pause set by DestroyMainHouse and completes the tutorial, which destroys this
    /// object.
    /// </summary>
    void VictortWindowClosed()
    {
        FENNOVO.GUIManager.m_Instance.StopTutorial();
        m_GameManager.m_Paused = false;
        CompleteTutorial();
    }
}
