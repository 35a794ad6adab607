/*
 * Runs a scripted welcome sequence as one coroutine started from Start. It loads the tutorial
 * prefabs, makes a Destruction character the active player, places that player on one grid hex
 * facing another, and sets two story characters at fixed poses. After a pause it hands over
 * walking control and waits until the player's closest hex is the destination. It then parents the
 * camera to the Baron character and glides it to a fixed local pose with input blocked. Finally it
 * tells m_Quest to complete and destroys its own game object.
 */
using System.Collections;
using UnityEngine;
using DorsaLor.Quests.Scripted;


public class QuestWelcomeLogic : QuestLogicBase
{
    public QuestScripted m_Quest;
    /// <summary>
    /// Hex keys passed to GetHexForKey for the start hex, the hex the player first faces and the
    /// walking destination.
    /// </summary>
    public const int InitialPoint = 12958089;
    public const int LookAtPoint = -8024904;
    public const int DestinationPoint = -26999904; 
    private Vector3 BaronPos = new Vector3(-7.17f, 5.96f, 24.16f);
    private Quaternion BaronRotation = Quaternion.Euler(76.40701f, -28.204f, -11.363f);
    private Vector3 FairyPos = new Vector3(-11.4577f, 3.416816f, 23.0878f);
    private Quaternion FairyRotation = Quaternion.Euler(49.993f, 54.519f, 78.205f);
    /// <summary>
    /// These values are local to the Baron character, because the camera is parented to it before
    /// AnimateCamera runs.
    /// </summary>
    private Vector3 CamFinalPos = new Vector3(6.8f, 7.71f, 23.43f);
    private Quaternion CamFinalRot = Quaternion.Euler(16.247f, -159.82f, -6.79f);

    /// <summary>
    /// The camera's local pose just after reparenting, used as the start of the camera lerp.
    /// </summary>
    private Vector3 m_CamInitialPos;
    private Quaternion m_CamInitialRot;

    private BuildingManager m_BuildingManager;
    private GamePlayer m_Player;

    protected override void Start()
    {
        base.Start();
        m_BuildingManager = m_GameManager.m_BuildingManager;
        StartCoroutine(WorkOnLogic());
    }

    private IEnumerator WorkOnLogic()
    {
        AnalyticsEvents.SendCustomEvent("NT_Start");

		yield return StartCoroutine(PlanetDefendLogic2.PrepareAndLaunchMusic());

        // This must finish first, because it assigns m_Player, which the placement below uses.
        yield return StartCoroutine(PrepareForAttack());

        HexGridSphereWithSkirts.PointInfoSkirt playerPos = m_BuildingManager.m_HexGrid.GetHexForKey(InitialPoint) as HexGridSphereWithSkirts.PointInfoSkirt;
        HexGridSphereWithSkirts.PointInfoSkirt nextPos = m_BuildingManager.m_HexGrid.GetHexForKey(LookAtPoint) as HexGridSphereWithSkirts.PointInfoSkirt;
        HexGridSphereWithSkirts.PointInfoSkirt walkingPos = m_BuildingManager.m_HexGrid.GetHexForKey(DestinationPoint) as HexGridSphereWithSkirts.PointInfoSkirt;
        float pr = m_BuildingManager.m_HexGrid.m_PlanetRadius;
        m_Player.SetLocalPosition(playerPos.m_RealCenterPoint * pr);
        // Faces the LookAtPoint hex. Up is taken from the player's own hex point, which is the
        // outward direction because positions are that point times the planet radius.
        m_Player.m_Transform.localRotation = Quaternion.LookRotation((nextPos.m_RealCenterPoint - playerPos.m_RealCenterPoint), playerPos.m_RealCenterPoint);
        m_Player.SetOrientation(m_Player.m_Transform.forward.normalized, -m_Player.m_Transform.right.normalized);
        m_GameManager.LockPlayerOrientation();
        m_BuildingManager.m_StoryCharacters.PutCharAt(PrefabPlanetCharacters.Baron, BaronPos, BaronRotation);
        m_BuildingManager.m_StoryCharacters.PutCharAt(PrefabPlanetCharacters.Gladiator, FairyPos, FairyRotation);

        yield return new WaitForSeconds(3);

        m_GameManager.SwitchToWalkingMode(true, true);
        yield return new WaitForSeconds(2);
        AnalyticsEvents.SendCustomEvent("NT_GiveControl");
        yield return StartCoroutine(WalkingPathTutorial(walkingPos));
        // Not waited on: it steers the player onto the exact destination point while the camera
        // sequence below starts.
        StartCoroutine(AutoWalk(walkingPos));
        AnalyticsEvents.SendCustomEvent("NT_FinishedWalking");

        CameraTracker.m_CameraTrm.parent =
            m_GameManager.m_BuildingManager.m_StoryCharacters.GetCharacter(PrefabPlanetCharacters.Baron).transform;
        m_CamInitialPos = CameraTracker.m_CameraTrm.localPosition;
        m_CamInitialRot = CameraTracker.m_CameraTrm.localRotation;

        FENNOVO.GUIManager.m_Instance.StartBlockingTutorial();
        m_Player.DisableControl();

        yield return StartCoroutine(AnimateCamera());

        FENNOVO.GUIManager.m_Instance.StopTutorial();

        CompleteTutorial();
    }

    /// <summary>
    /// Each frame sets the move vector toward the target at the player's current velocity. For
    /// example, a target 5 units away at velocity 2 gives a vector of length 2 along that
    /// direction. Within 0.1 units it snaps to the target and clears the move vector.
    /// </summary>
    private IEnumerator AutoWalk(HexGridSphereWithSkirts.PointInfoSkirt target)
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
            m_Player.m_MoveVector = (dir / d) * m_Player.GetCurrentVelocity();
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        m_Player.m_MoveVector = Vector3.zero;
    }

	public static IEnumerator SayAndWait(Transform trm, string phrase, float delay)
	{
		FENNOVO.GUIManager.m_Instance.ShowBubble(trm, LocalizationManager.GetLocalization(phrase));
		yield return new WaitForSeconds(delay);
		FENNOVO.GUIManager.m_Instance.HideBubble();
	}

    /// <summary>
    /// Unpauses mobs, then polls every 0.3 seconds until the grid point closest to the player is
    /// the target, compared with == against the point fetched by key.
    /// </summary>
    private IEnumerator WalkingPathTutorial(HexGridSphereWithSkirts.PointInfoSkirt target)
    {
        FENNOVO.GUIManager.m_Instance.StartWalkingPathTutorial(m_Player,
            (target.m_RealCenterPoint * m_BuildingManager.m_HexGrid.m_PlanetRadius),
            3f);
        FENNOVO.GUIManager.m_Instance.ChangeGUIToWalkMode(true);
        m_GameManager.m_PausedMobs = false;
        while (true)
        {
            HexGridSphereWithSkirts.PointInfoSkirt p = m_BuildingManager.m_HexGrid.GetClosestPoint(m_Player.GetLocalPosition(), false) as HexGridSphereWithSkirts.PointInfoSkirt;
            if (p == target)
            {
                break;
            }
            yield return new WaitForSeconds(0.3f);
        }

        FENNOVO.GUIManager.m_Instance.StopTutorial();
    }

    /// <summary>
    /// t grows by half the frame delta, so the move lasts about two seconds; a 0.02 s delta adds
    /// 0.01 per frame. Clamping t to 1 makes the last frame land exactly on the final pose.
    /// </summary>
    private IEnumerator AnimateCamera()
    {
        float t = 0f;
        bool q = true;
        while (q)
        {
            t += UnnyNet.m_LastDeltaTime / 2f;
            if (t >= 1.0f)
            {
                q = false;
                t = 1f;
            }
            CameraTracker.m_CameraTrm.localPosition = Vector3.Lerp(m_CamInitialPos, CamFinalPos, t);
            CameraTracker.m_CameraTrm.localRotation = Quaternion.Lerp(m_CamInitialRot, CamFinalRot, t);
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
    }

    private IEnumerator PrepareForAttack()
    {
        PrefabManager.m_Instance.AddPrefabGroupLink(PrefabGroup.tutorial, true, null);
        while (m_BuildingManager.m_StoryCharacters == null)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }

        // If the active hero is not Destruction, switches to the first owned Destruction character
        // found. With none, the current hero stays.
        if (m_GameManager.m_MyPlayer.m_HeroType != HeroType.Destruction)
        {
            var chars = m_GameManager.m_LandLord.GetCharacters();
            foreach (var pair in chars)
            {
                if (pair.Value.GetPublicInfo().HeroType == HeroType.Destruction)
                {
                    m_GameManager.SwitchCharacter(pair.Key);
                    break;
                }
            }
        }

        // Read after any switch; the coroutine then waits until the player is initialised and the
        // splash loader is gone.
        m_Player = m_GameManager.m_MyPlayer;
        m_Player.mobTag = BaseObject.MobTag.Team1;
        PlanetDefendLogic2.PrepareSpellsForTutorial(m_Player);
        while (!m_Player.m_Initialized)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }
        while (FENNOVO.GUIManager.IsSplashLoaderShown())
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }
    }

    /// <summary>
    /// Destroying the game object also stops any coroutines still running on this component.
    /// </summary>
    private void CompleteTutorial()
    {
        FENNOVO.GUIManager.m_Instance.StopTutorial();
        GameOverCamera.StopOverScene();
        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }
}
