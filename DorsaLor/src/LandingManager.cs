/*
 * Runs the landing phase, in which each team's rocket descends toward a point on the planet while
 * a countdown runs; when the countdown ends the rocket is removed and the local player is given an
 * orientation. All state lives in m_AllShips, indexed by team mob tag minus one. Setup comes
 * either from the first constructor, which picks free hex cells at random, or from a server
 * snapshot through Deserialize. Both paths end in CreateShips, which spawns the rockets and the
 * local team's arrow and effect. Each frame, ApplyShipsFromServer adjusts timing and targets,
 * UpdateShips ticks the countdowns, and ApplyPositionForShip places rockets and the camera and
 * reports joystick steering to the server.
 */
using SimpleJSONExt;
using UnityEngine;
using System.Collections.Generic;
using DorsaLor.Guild;

public class LandingManager
{
    private GameManager m_Manager;
    private const float PerTeamDelay = 0.1f;
    private const float SteerSlowdown = 0.1f;
    private const float LandingDistance = 500;
    private const float ShipOffset = 4f;
    private const float MyDistanceScale = 3;
    public Vector3 m_LookFrom = new Vector3(0, 10, -30);
    public Vector3 m_LookTo = new Vector3(0, 6, 0);
    public float m_RotationAngle = -40;

	private float PlanetRadius;
    private const float m_MoveSpeed = 0.02f;

    private float LandingTime = 5f;

    private Transform m_MyShip;
    private LandingShip[] m_AllShips;

    private Transform m_LandingArrow;
    private GameObject m_LandingEffect;
    private const float MinDefaultArrowScale = 3;
    private const float MaxDefaultArrowScale = 30;

    /// <summary>
    /// Flight state of one team's rocket. m_LandingPoint is a direction from the planet centre that
    /// is multiplied by the planet radius when placed. m_VectorUp and m_VectorRight give the
    /// rocket's heading on the surface there.
    /// </summary>
    struct LandingShip
    {
        public bool m_Landed;

        public Vector3 m_LandingPoint;

        public Vector3 m_VectorUp;
        public Vector3 m_VectorRight;

        /// <summary>
        /// Seconds left before landing. It is also divided by LandingTime to set the rocket's
        /// altitude and size.
        /// </summary>
        public float m_TimeToLand;

        public Vector3 m_LandingPoint_Target;
        public Vector3 m_VectorUp_Target;

        public Transform m_Ship;
        public Transform m_Parent;

        /// <summary>
        /// Rate at which the countdown runs, taken from the server so the local countdown ends when
        /// the server's does.
        /// </summary>
        public float m_TimeScale;
        public bool m_Smooth;

        public List<GamePlayer> m_Players;
        public List<BuffBase> m_BuffLanding;

        /// <summary>
        /// Bit mask of Control flags reported by the server. Any nonzero value slows the descent.
        /// </summary>
        public byte m_Control;
        public BaseObject.MobTag m_Team;

        /// <summary>
        /// Acts only on the first change from flying to landed, so repeated calls do nothing. If no
        /// rocket object exists yet, only the flag is set. Otherwise, when the local player is on
        /// this team, the player is oriented from the rocket's right vector projected onto the
        /// surface. The rocket prefab is then returned to the buffer and its parent object
        /// destroyed.
        /// </summary>
        public void SetLanded(bool landed)
        {
            if (!m_Landed && landed)
            {
                m_Landed = landed;
                if (m_Ship != null)
                {
                    GamePlayer player = GameManager.GetGameManager().m_MyPlayer;
                    if (player != null && player.mobTag == m_Team)
                    {
                        Vector3 direct = m_Parent.localPosition.normalized;
                        Vector3 vectorUp = PhysicsManager.GetLookVectorProjection(m_Ship.right, direct).normalized;
                        Vector3 vectorRight = -Vector3.Cross(direct, vectorUp);
                        player.SetOrientation((vectorUp + vectorRight).normalized, (vectorRight - vectorUp).normalized);
                    }

                    PrefabsBuffer.LetPrefabGo(m_Ship.gameObject);
                    GameObject.Destroy(m_Parent.gameObject);
                    m_Ship = m_Parent = null;
                }
            }
        }
    }

    /// <summary>
    /// Cleared when a snapshot has no landing data or when UpdateShips finds every ship landed.
    /// After that, updates do no work.
    /// </summary>
    private bool m_AnyShipsLeft = true;

    /// <summary>
    /// Creates teamsCount ships. Each starts at a random grid key and steps forward until it finds
    /// a cell with no mountain, road, building or tree. A random neighbouring hex then sets the
    /// ship's heading.
    /// </summary>
    public LandingManager(GameManager manager, int teamsCount, float duration)
    {
        m_Manager = manager;
        LandingTime = duration;

        m_AllShips = new LandingShip[teamsCount];

        List<int> keys = m_Manager.m_BuildingManager.m_HexGrid.GetSortedKeys();

		PlanetRadius = m_Manager.m_PhysicsManager.m_PlanetRadius;

        BuildingManager b_manager = m_Manager.m_BuildingManager;

        for (int i = 0; i < m_AllShips.Length; i++)
        {
            LandingShip ls = new LandingShip();
            ls.m_Landed = false;
            int num;
            int k = Random.Range(0, keys.Count);
            while(true)
            {
                num = keys[k];
                if (b_manager.IsCellMountainOrFakeMountain(num) || b_manager.IsCellRoad(num) || ((b_manager.GetBuildingAtHex(num) != null)||(b_manager.GetTreeInCell(num) != null)))
                {
                    // Wraps around the sorted key list, so the search resumes from the first key
                    // after the last one.
                    k = (k + 1) % keys.Count;
                    continue;
                }
                break;
            }
            HexGridSphereWithSkirts.PointInfoSkirt pSkirt = m_Manager.m_BuildingManager.m_HexGrid.GetHexForKey(num) as HexGridSphereWithSkirts.PointInfoSkirt;
            int n = Random.Range(0, pSkirt.m_PointsCount);
            HexGridSphereWithSkirts.PointInfoSkirt pAnoher = pSkirt.m_ConnectedHex[n];
            ls.m_LandingPoint = m_Manager.m_BuildingManager.GetPosition(pSkirt).normalized;
            // The direction toward the chosen neighbour, projected onto the surface plane at the
            // landing point, becomes the rocket's up vector.
            Vector3 look = pAnoher.m_RealCenterPoint - pSkirt.m_RealCenterPoint;
            ls.m_VectorUp = PhysicsManager.GetLookVectorProjection(look, ls.m_LandingPoint).normalized;

            // Staggers landings by team. With a duration of 5, teams 0, 1 and 2 land after 5.0,
            // 5.1 and 5.2 seconds.
            ls.m_TimeToLand = LandingTime + i * PerTeamDelay;
            ls.m_Ship = null;
            ls.m_TimeScale = 1;
            ls.m_Players = new List<GamePlayer>();
            ls.m_BuffLanding = new List<BuffBase>();

            ls.m_Control = 0;
            
            m_AllShips[i] = ls;

            CalculateVectorRight(i);
        }

        foreach (KeyValuePair<ushort, GamePlayer> p in m_Manager.m_AllPlayers)
        {
            // Mob tags start at 1, so tag 1 maps to ship 0. Each player also receives a landing
            // buff from the zero player, stored with the ship.
            int mt = (int)p.Value.mobTag - 1;

            m_AllShips[mt].m_Players.Add(p.Value);

            m_AllShips[mt].m_BuffLanding.Add(m_Manager.m_ZeroPlayer.ApplyLandingBuff(p.Value));
        }

        CreateShips();
    }

    /// <summary>
    /// Restores a landing already under way from a server snapshot instead of choosing new points.
    /// </summary>
    public LandingManager(GameManager manager, JSONClass json, float duration)
    {
        m_Manager = manager;
        LandingTime = duration;

        PlanetRadius = m_Manager.m_PhysicsManager.m_PlanetRadius;

        Deserialize(json);
    }

    /// <summary>
    /// The "land" object carries a ship count "c" and one entry per ship still flying, keyed by its
    /// index as text. The count is used only when the array does not exist yet. Each entry sets
    /// control (default 0), remaining time, up vector and position. CreateShips skips ships that
    /// are landed or already have a parent, so calling Deserialize again does not duplicate
    /// rockets.
    /// </summary>
    public void Deserialize(JSONClass json)
    {
        if (json.ContainsKey("land"))
        {
            JSONClass obj = json["land"].AsObject;
            if (m_AllShips == null)
            {
                m_AllShips = new LandingShip[obj["c"].AsInt];
                for (int j = 0; j < m_AllShips.Length; j++)
                {
                    // New entries would otherwise have a time scale of 0, and the countdown would
                    // never advance.
                    m_AllShips[j].m_TimeScale = 1;
                }
            }
            for (int i = 0; i < m_AllShips.Length; i++)
            {
                string s = i.ToString();
                if (obj.ContainsKey(s))
                {
                    JSONClass local_obj = obj[s].AsObject;
                    m_AllShips[i].m_Control = (byte)(local_obj.ContainsKey("c") ? local_obj["c"].AsInt : 0);
                    m_AllShips[i].m_TimeToLand = local_obj["t"].AsFloat;
                    m_AllShips[i].m_VectorUp = new Vector3Short(local_obj["up"]).GetFloatVector();
                    m_AllShips[i].m_LandingPoint = new Vector3Short(local_obj["pos"]).GetFloatVector();
                }
                else
                {
                    // A ship missing from the snapshot counts as landed. If it never had a rocket
                    // object, only the flag changes.
                    m_AllShips[i].SetLanded(true);
                }
            }
            CreateShips();
        }
        else
        {
            m_AnyShipsLeft = false;
        }
    }

    private void RecalculateVectors(int num)
    {
        // Moves the rocket's parent to the surface point and, for the local ship, moves the arrow
        // there too. It then projects the up vector back onto the surface plane and rebuilds the
        // right vector.
        m_AllShips[num].m_Parent.localPosition = m_AllShips[num].m_LandingPoint * m_Manager.m_PhysicsManager.m_PlanetRadius;
        if (m_AllShips[num].m_Ship == m_MyShip)
        {
            m_LandingArrow.localPosition = m_AllShips[num].m_LandingPoint * m_Manager.m_PhysicsManager.m_PlanetRadius;
			// Arrow size is remaining time over LandingTime, clamped to 3..30. With 2.5 s left of
			// 5 the ratio is 0.5, so the arrow is drawn at scale 3.
			m_LandingArrow.localScale = UnityEngine.Vector3.one * UnityEngine.Mathf.Clamp(m_AllShips[num].m_TimeToLand / LandingTime, MinDefaultArrowScale, MaxDefaultArrowScale);
			m_LandingArrow.up = m_AllShips[num].m_LandingPoint;
        }
        m_AllShips[num].m_VectorUp = PhysicsManager.GetLookVectorProjection(m_AllShips[num].m_VectorUp, m_AllShips[num].m_LandingPoint).normalized;
        CalculateVectorRight(num);
    }
    private void CalculateVectorRight(int num)
    {
        // The cross product of the surface normal and the up vector is a tangent perpendicular to
        // both, which completes the rocket's local frame.
        m_AllShips[num].m_VectorRight = Vector3.Cross(m_AllShips[num].m_LandingPoint, m_AllShips[num].m_VectorUp).normalized;
    }

    /// <summary>
    /// Each entry of "objects" addresses a ship by "number". Entries with "c" start a smooth glide
    /// toward new target position and heading and set the steering mask. Entries without "c" clear
    /// steering and land the ship if "land" is present.
    /// </summary>
    public void ApplyShipsFromServer(JSONClass json)
    {
        JSONArray arr = json["objects"].AsArray;
        for (int i = 0; i < arr.Count; i++)
        {
            JSONClass obj = arr[i].AsObject;
            int temp = obj["number"].AsInt;

            float t = obj["time"].AsFloat;
            // Rescales the local countdown so it ends after the server's remaining time. With 4 s
            // left locally and 5 s reported, the scale becomes 0.8, and 4 / 0.8 = 5 s.
            m_AllShips[temp].m_TimeScale = m_AllShips[temp].m_TimeToLand / t;

            if (obj.ContainsKey("c"))
            {
                m_AllShips[temp].m_Smooth = true;
                m_AllShips[temp].m_VectorUp_Target = new Vector3Short(obj["up"]).GetFloatVector();
                m_AllShips[temp].m_LandingPoint_Target = new Vector3Short(obj["pos"]).GetFloatVector();
                m_AllShips[temp].m_Control = (byte) obj["c"].AsInt;
            }
            else
            {
                if (obj.ContainsKey("land"))
                {
                    m_AllShips[temp].SetLanded(true);
                }

                m_AllShips[temp].m_Control = 0;
            }
        }
    }

    public void UpdateShips(float deltaTime)
    {
        if (!m_AnyShipsLeft)
        {
            return;
        }

        // Cleared here and set again by any ship still flying, so one frame with all ships landed
        // stops later updates.
        m_AnyShipsLeft = false;
        for (int i = 0; i < m_AllShips.Length; i++)
        {
            if (m_AllShips[i].m_Landed)
            {
                continue;
            }
            m_AnyShipsLeft = true;
            m_AllShips[i].m_TimeToLand -= deltaTime * m_AllShips[i].m_TimeScale;

            if (m_AllShips[i].m_TimeToLand <= 0f)
            {
                m_AllShips[i].SetLanded(true);
            }
            else
            {
                if (m_AllShips[i].m_Smooth)
                {
                    // Moves a share of the remaining gap equal to twice the frame time. At 60 fps
                    // that is about 3.3% per frame, so the motion slows as it closes in.
                    float f = deltaTime * 2f;
                    m_AllShips[i].m_LandingPoint = Vector3.Lerp(m_AllShips[i].m_LandingPoint, m_AllShips[i].m_LandingPoint_Target, f);
                    m_AllShips[i].m_VectorUp = Vector3.Lerp(m_AllShips[i].m_VectorUp, m_AllShips[i].m_VectorUp_Target, f);

                    float d = (m_AllShips[i].m_LandingPoint - m_AllShips[i].m_LandingPoint_Target).sqrMagnitude;
                    // Snaps to the target once the squared distance is at most 0.0001, a distance
                    // of 0.01, and stops smoothing.
                    if (d <= 0.0001f)
                    {
                        m_AllShips[i].m_Smooth = false;
                        m_AllShips[i].m_LandingPoint = m_AllShips[i].m_LandingPoint_Target;
                        m_AllShips[i].m_VectorUp = m_AllShips[i].m_VectorUp_Target;
                    }

                    CalculateVectorRight(i);

                    m_AllShips[i].m_Parent.localPosition = m_AllShips[i].m_LandingPoint * m_Manager.m_PhysicsManager.m_PlanetRadius;

                    if (m_AllShips[i].m_Ship == m_MyShip)
                    {
                        m_LandingArrow.localPosition = m_AllShips[i].m_LandingPoint * m_Manager.m_PhysicsManager.m_PlanetRadius;
						m_LandingArrow.localScale = UnityEngine.Vector3.one * UnityEngine.Mathf.Clamp(m_AllShips[i].m_TimeToLand / LandingTime, MinDefaultArrowScale, MaxDefaultArrowScale);
						m_LandingArrow.up = m_AllShips[i].m_LandingPoint;
                    }
                }
                if (m_AllShips[i].m_Control != 0)
                {
                    // Steering adds back a tenth of the frame time. At time scale 1 the countdown
                    // then runs at 0.9 of real time.
                    m_AllShips[i].m_TimeToLand += deltaTime * SteerSlowdown;
                }
            }
        }

        // Runs on every frame in which ships were still flying at the start of the update.
        ApplyPositionForShip();
    }

    private void CreateShips()
    {
        for (int i = 0; i < m_AllShips.Length; i++)
        {
            if (!m_AllShips[i].m_Landed && m_AllShips[i].m_Parent == null)
            {
                m_AllShips[i].m_Parent = new GameObject().transform;
                m_AllShips[i].m_Parent.localPosition = m_AllShips[i].m_LandingPoint * PlanetRadius;

                GameObject ship = PrefabManager.GetBuildingPrefab("LandingRocket", null);

                m_AllShips[i].m_Ship = ship.transform;
                m_AllShips[i].m_Ship.parent = m_AllShips[i].m_Parent;

                // The team is assigned only when the rocket is created. SetLanded reads it only
                // when a rocket exists.
                m_AllShips[i].m_Team = (BaseObject.MobTag)(i + 1);
            }
        }


        int temp = (int)m_Manager.m_MyPlayer.mobTag - 1;

        // The arrow and the descent effect are created once, and only while the local team's ship
        // is still flying.
        if (!m_AllShips[temp].m_Landed && m_LandingArrow == null)
        {
            m_MyShip = m_AllShips[temp].m_Ship;
            m_AllShips[temp].m_Ship.localScale = UnityEngine.Vector3.one;

            GameObject obj = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.SelectArrow, true);
            m_LandingArrow = obj.transform;
            m_LandingArrow.localPosition = m_AllShips[temp].m_LandingPoint * m_Manager.m_PhysicsManager.m_PlanetRadius;
            // The arrow sits on the surface at the landing point and points outward from the
            // planet centre.
            m_LandingArrow.up = m_AllShips[temp].m_LandingPoint;
            m_LandingEffect = PrefabManager.GetClientOnlyPrefab("LandingEffect");
            Transform trm = m_LandingEffect.transform;
            trm.parent = m_MyShip;
            trm.localPosition = Vector3.zero;
            // Tilted by the same angle that ApplyPositionForShip applies to the rocket's parent.
            trm.localEulerAngles = new Vector3(m_RotationAngle, 0, 0);
            trm.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The values are bit positions in the steering mask: Left 1, Right 2, Top 4, Bottom 8.
    /// </summary>
    private enum Control
    {
        Left,
        Right,
        Top,
        Bottom
    }

    private void ApplyPositionForShip()
    {
        // Height available above the surface. With a planet radius of 100, rockets start at most
        // 400 units above their point.
        float maxDist = LandingDistance - PlanetRadius;
        int num = (int)m_Manager.m_MyPlayer.mobTag - 1;
        for (int i = 0; i < m_AllShips.Length; i++)
        {
            if (m_AllShips[i].m_Landed)
            {
                continue;
            }
            Vector3 v = m_AllShips[num].m_VectorUp;
            Transform shipTrm = m_AllShips[i].m_Ship;
            Transform locTrm = m_AllShips[i].m_Parent;
            // The parent rotation is reset before the tilt below, so the tilt does not build up
            // from frame to frame.
            locTrm.localRotation = Quaternion.identity;
            float scale = (i == num ? MyDistanceScale : 1f);
			float percent = m_AllShips[i].m_TimeToLand / LandingTime;
            // Altitude falls linearly with remaining time, and the local rocket is set three times
            // farther out. With maxDist 400 and half the time left, other rockets are at 200 and
            // the local one at 600.
            shipTrm.localPosition = m_AllShips[i].m_LandingPoint * (maxDist * percent * scale);
            if (i != num)
            {
				// Other rockets shrink from scale 4 at the start to 1 at touchdown.
				shipTrm.localScale = UnityEngine.Vector3.one * (1f + percent * 3f);
            }
            shipTrm.LookAt(UnityEngine.Vector3.zero, v);
            // The rocket nose points at the planet centre, and the rocket is shifted 4 units along
            // its own up axis before the parent is tilted.
            shipTrm.localPosition -= shipTrm.up * ShipOffset;
            locTrm.Rotate(shipTrm.right, m_RotationAngle);
        }
        if (!m_AllShips[num].m_Landed)
        {
            Quaternion rot = m_MyShip.rotation;
            Vector3 p = m_MyShip.position;
            // The camera sits at m_LookFrom in the rocket's rotated frame and aims at m_LookTo.
            // Its up vector is projected to lie perpendicular to the view direction.
            CameraTracker.m_CameraTrm.localPosition = p + rot * m_LookFrom;
            Vector3 dir = rot * (m_LookTo - m_LookFrom);
            Vector3 newUp = PhysicsManager.GetLookVectorProjection(m_MyShip.up, dir.normalized);
            CameraTracker.m_CameraTrm.LookAt(p + rot * m_LookTo, newUp);

            InputController.GameTouch gt = m_Manager.m_MyPlayer.m_InputController.m_JoysticMove;
            byte contr = 0;
            // Each joystick axis must pass ±0.5 to count, and each axis sets at most one bit. A
            // move of (0.7, -0.6) gives Right|Bottom = 10.
            if (gt.touchId != -1)
            {
                if (gt.deltaMove.x > 0.5f)
                {
                    contr |= (byte)(1 << (int)Control.Right);
                }
                else if (gt.deltaMove.x < -0.5f)
                {
                    contr |= (byte)(1 << (int)Control.Left);
                }
                if (gt.deltaMove.y > 0.5f)
                {
                    contr |= (byte)(1 << (int)Control.Top);
                }
                else if (gt.deltaMove.y < -0.5f)
                {
                    contr |= (byte)(1 << (int)Control.Bottom);
                }
            }
            // The mask is sent only when it changes, including the return to 0 when the stick is
            // released.
            if (m_LastSendControl != contr)
            {
                m_LastSendControl = contr;
                m_Manager.SendRPCToServer((byte)MessageId.SendLandingControl, contr);
            }
        }
        else if (m_LandingArrow != null)
        {
            // After the local ship lands, the arrow and effect are released once, and the null
            // check stops later frames from repeating it.
            PrefabsBuffer.LetPrefabGo(m_LandingArrow.gameObject);
            m_LandingArrow = null;
            PrefabsBuffer.LetPrefabGo(m_LandingEffect);
            m_LandingEffect = null;
        }
    }
    /// <summary>
    /// Starts at 0, so nothing is sent until steering begins.
    /// </summary>
    private byte m_LastSendControl = 0;
}
