/*
 * Builds two five-point roads for each team from the positions of arena buildings and mobs, then
 * turns each player's camera to look along a blend of the two roads. PrepareCameraControl fills
 * team 0's left and right arrays and swaps crossed pairs with ChangeRoadsIfNecessary. It orients
 * team 0 relative to the first respawn point and derives team 1 by reversing the roads and
 * swapping their sides. CalculateRoadDistances then stores segment lengths, directions and
 * spherical angles. ControlCameraForPlayer only reads those arrays, so PrepareCameraControl must
 * run before it. Positions come from GetLocalPosition and are turned about the Y axis by
 * RotateVector before any angle is taken.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaManagerMOBA : ArenaManager
{
    /// <summary>
    /// Angle in radians, since it goes straight into Mathf.Sin and Mathf.Cos; it is applied only
    /// through the cached sinAngle and cosAngle.
    /// </summary>
    const float RotAngle = -0.55357f;

    public string m_AssetsBundle = "arenas/moba";


    /// <summary>
    /// Indexed by mob tag minus one, so Team1 uses slot 0 and Team2 uses slot 1; the entries stay
    /// null until PrepareCameraControl creates them.
    /// </summary>
    private TeamRoads[] m_TeamRoads = new TeamRoads[2];
    /// <summary>
    /// The sine and cosine are computed once per instance, so RotateVector needs no trigonometry on
    /// each call.
    /// </summary>
    private readonly float sinAngle = Mathf.Sin(RotAngle);
    private readonly float cosAngle = Mathf.Cos(RotAngle);

    /// <summary>
    /// Passed negated to player.RotateCamera after every orientation update in
    /// ControlCameraForPlayer.
    /// </summary>
    public int AdditionalRotateAngle = 30;

    public float MaxDistanceKoeff = 1.2f;

    /// <summary>
    /// The list index is the tag value minus one, so Team1 points go to m_RespawnPoints[0], and
    /// PrepareCameraControl reads that list's first entry as the reference base.
    /// </summary>
    public void AddRespawnPoint(BaseObject.MobTag team, Vector3 pos)
    {
        m_RespawnPoints[(int)team - 1].Add(pos);
    }

    /// <summary>
    /// The override has an empty body, so this arena prepares no resurrection angels here.
    /// </summary>
    public override void PrepareRessurectionAngels(ref RessurectionAngel[] ressurectionAngels, GameManager manager)
    {
    }

    /// <summary>
    /// The override has an empty body, so no respawn points are set up here; they arrive through
    /// AddRespawnPoint instead.
    /// </summary>
    protected override void PrepareRespPoints()
    {
    }

    /// <summary>
    /// Holds two parallel polylines for one team, where index i on the left road pairs with index i
    /// on the right. The distance and direction arrays have one entry per segment (point count
    /// minus one). The Phi and Teta arrays have one entry per point, holding the azimuth and polar
    /// angle of the rotated position.
    /// </summary>
    private class TeamRoads
    {
        public Vector3[] m_LeftRoad;
        public Vector3[] m_RightRoad;

        public float[] m_DistancesLeft;
        public float[] m_DistancesRight;

        public float m_SumDistanceLeft;
        public float m_SumDistanceRight;

        public Vector3[] m_DirectionLeft;
        public Vector3[] m_DirectionRight;

        public float[] m_LeftPhi;
        public float[] m_RightPhi;

        public float[] m_LeftTeta;
        public float[] m_RightTeta;
    };

    /// <summary>
    /// For each interior index, takes the previous left point p and tests the sign of the triple
    /// product p·(d1×d2), which says on which side of the plane through the origin and p the left
    /// and right points lie. A negative sign swaps the pair so the left road stays on one
    /// consistent side. The first and last points are skipped. Because p is read after any earlier
    /// swap, the indices must be processed in increasing order.
    /// </summary>
    void ChangeRoadsIfNecessary(TeamRoads roads)
    {
        for (int i = 1; i < roads.m_RightRoad.Length - 1; i++)
        {
            Vector3 p = roads.m_LeftRoad[i - 1];
            Vector3 d1 = roads.m_LeftRoad[i] - p;
            Vector3 d2 = roads.m_RightRoad[i] - p;

            if (Vector3.Dot(p, Vector3.Cross(d1, d2)) < 0)
            {
                Vector3 tmp = roads.m_LeftRoad[i];
                roads.m_LeftRoad[i] = roads.m_RightRoad[i];
                roads.m_RightRoad[i] = tmp;
            }
        }
    }

    /// <summary>
    /// Fills all the derived arrays of one team's roads and expects at least four points per road,
    /// because the smoothing below reads direction indices 0, 1 and the last one.
    /// </summary>
    void CalculateRoadDistances(TeamRoads roads)
    {
        roads.m_DistancesLeft = new float[roads.m_LeftRoad.Length - 1];
        roads.m_DirectionLeft = new Vector3[roads.m_DistancesLeft.Length];
        roads.m_DistancesRight = new float[roads.m_RightRoad.Length - 1];
        roads.m_DirectionRight = new Vector3[roads.m_DistancesRight.Length];
        roads.m_SumDistanceLeft = roads.m_SumDistanceRight = 0;

        for (int i = 0; i < roads.m_DistancesLeft.Length; i++)
        {
            // The raw difference is stored first so its magnitude can be taken as the segment
            // length before Normalize turns it into a unit direction.
            roads.m_DirectionLeft[i] = roads.m_LeftRoad[i + 1] - roads.m_LeftRoad[i];
            roads.m_DistancesLeft[i] = roads.m_DirectionLeft[i].magnitude;
            roads.m_DirectionLeft[i].Normalize();
            roads.m_SumDistanceLeft += roads.m_DistancesLeft[i];
        }

        for (int i = 0; i < roads.m_DistancesRight.Length; i++)
        {
            roads.m_DirectionRight[i] = roads.m_RightRoad[i + 1] - roads.m_RightRoad[i];
            roads.m_DistancesRight[i] = roads.m_DirectionRight[i].magnitude;
            roads.m_DirectionRight[i].Normalize();
            roads.m_SumDistanceRight += roads.m_DistancesRight[i];
        }


        roads.m_LeftPhi = new float[roads.m_LeftRoad.Length];
        roads.m_LeftTeta = new float[roads.m_LeftRoad.Length];

        for (int i = 0; i < roads.m_LeftPhi.Length; i++)
        {
            // Spherical coordinates in the rotated frame, with Z as the polar axis: phi = atan2(y,
            // x) and teta = atan2(√(x²+y²), z). For example, p = (0, 0, 1) gives teta = 0.
            Vector3 p = RotateVector(roads.m_LeftRoad[i]);
            roads.m_LeftPhi[i] = Mathf.Atan2(p.y, p.x);
            roads.m_LeftTeta[i] = Mathf.Atan2(Mathf.Sqrt(p.x * p.x + p.y * p.y), p.z);
        }

        roads.m_RightPhi = new float[roads.m_RightRoad.Length];
        roads.m_RightTeta = new float[roads.m_RightRoad.Length];

        for (int i = 0; i < roads.m_RightPhi.Length; i++)
        {
            Vector3 p = RotateVector(roads.m_RightRoad[i]);
            roads.m_RightPhi[i] = Mathf.Atan2(p.y, p.x);
            roads.m_RightTeta[i] = Mathf.Atan2(Mathf.Sqrt(p.x * p.x + p.y * p.y), p.z);
        }


        // Smooths the direction arrays: both roads start from the same base, so their first
        // directions are replaced by the normalized average. For v = (1,0,0) and w = (0,1,0) that
        // gives (0.707, 0.707, 0).
        Vector3 v, w, k, p2;
        v = roads.m_DirectionLeft[0];
        w = roads.m_DirectionRight[0];
        k = (v + w).normalized;

        roads.m_DirectionLeft[0] = roads.m_DirectionRight[0] = k;

        float divK = 0.5f;

        // Inner segments are biased toward their own road: left becomes normalize(v + 0.5w) and
        // right becomes normalize(0.5v + w), so v = (1,0,0) and w = (0,1,0) give left (0.894,
        // 0.447, 0). With five points there are four directions, so only index 1 is blended and
        // index 2 keeps its raw value.
        for (int i = 1; i < roads.m_DirectionLeft.Length - 2; i++)
        {
            v = roads.m_DirectionLeft[i];
            w = roads.m_DirectionRight[i];
            p2 = v + w * divK;
            k = p2.normalized;
            // The right-hand side still uses the original left direction, because k was already
            // computed from it on the previous line.
            v = v * divK + w;
            w = v.normalized;

            roads.m_DirectionLeft[i] = k;
            roads.m_DirectionRight[i] = w;
        }

        // The last segments end at the shared far base, so they are averaged just like the first
        // ones.
        int indx = roads.m_DirectionLeft.Length - 1;

        v = roads.m_DirectionLeft[indx];
        w = roads.m_DirectionRight[indx];
        k = (v + w).normalized;

        roads.m_DirectionRight[indx] = roads.m_DirectionLeft[indx] = k;
    }

    /// <summary>
    /// Requires at least one Team1 respawn point and the buildings and mobs already registered with
    /// the game manager. Slot 0 takes the level-1 base, slot 4 the other base, slot 1 the level-1
    /// towers, slot 3 the other towers and slot 2 the mobs.
    /// </summary>
    public void PrepareCameraControl()
    {
        for (int i = 0; i < m_TeamsCount; i++)
        {
            m_TeamRoads[i] = new TeamRoads();
        }

        BuildingManager buildings = m_MyGameManager.m_BuildingManager;

        Vector3 firstBase = m_RespawnPoints[0][0];

        m_TeamRoads[0].m_LeftRoad = new Vector3[5];
        m_TeamRoads[0].m_RightRoad = new Vector3[5];

        int count1 = 0;
        int count2 = 0;
        // Enumeration order decides which of two equal candidates lands on the left road;
        // ChangeRoadsIfNecessary corrects the sides afterwards. As a side effect, gates lose their
        // HP bar here.
        foreach (KeyValuePair<ushort, BuildingBase> obj in buildings.GetAllBuildings())
        {
            switch (obj.Value.m_BuildingType)
            {
                case BuildingType.Gates:
                    obj.Value.m_ShowHPBar = false;
                    break;
                case BuildingType.MOBA_Base:

                    if (obj.Value.m_Level == 1)
                    {
                        m_TeamRoads[0].m_LeftRoad[0] = m_TeamRoads[0].m_RightRoad[0] = obj.Value.GetLocalPosition();
                    }
                    else
                    {
                        m_TeamRoads[0].m_LeftRoad[4] = m_TeamRoads[0].m_RightRoad[4] = obj.Value.GetLocalPosition();
                    }

                    break;

                case BuildingType.MOBA_Tower:
                    if (obj.Value.m_Level == 1)
                    {
                        // The first matching tower goes to the left road and every later one
                        // overwrites the right road, so with three towers the last one enumerated
                        // wins.
                        if (count1 == 0)
                        {
                            m_TeamRoads[0].m_LeftRoad[1] = obj.Value.GetLocalPosition();
                        }
                        else
                        {
                            m_TeamRoads[0].m_RightRoad[1] = obj.Value.GetLocalPosition();
                        }

                        count1++;          
                    }
                    else
                    {
                        if (count2 == 0)
                        {
                            m_TeamRoads[0].m_LeftRoad[3] = obj.Value.GetLocalPosition();
                        }
                        else
                        {
                            m_TeamRoads[0].m_RightRoad[3] = obj.Value.GetLocalPosition();
                        }

                        count2++;
                    }
                    break;
            }
        }

        int count = 0;
        // Every mob is read here: the first sets the left middle point and each later one
        // overwrites the right middle point.
        foreach (KeyValuePair<ushort, GameMobBase> mob in m_MyGameManager.m_AllMobs)
        {
            if (count == 0)
            {
                m_TeamRoads[0].m_LeftRoad[2] = mob.Value.GetLocalPosition();
            }
            else
            {
                m_TeamRoads[0].m_RightRoad[2] = mob.Value.GetLocalPosition();
            }

            count++;
        }


        ChangeRoadsIfNecessary(m_TeamRoads[0]);

        // If the level-1 end lies farther from Team1's first respawn point than the other end, the
        // built roads run away from Team2's side. In that case they are handed to team 1, and team
        // 0 gets reversed copies. Reversing the travel direction also swaps left and right. For
        // example, right [A,F,G,H,E] becomes the new left [E,H,G,F,A].
        if ((m_TeamRoads[0].m_LeftRoad[0] - firstBase).sqrMagnitude >
           (m_TeamRoads[0].m_LeftRoad[m_TeamRoads[0].m_LeftRoad.Length - 1] - firstBase).sqrMagnitude
           )
        {
            // Team 1 takes the same array objects, while team 0 receives newly allocated arrays,
            // so the two teams never share an array.
            m_TeamRoads[1].m_LeftRoad = m_TeamRoads[0].m_LeftRoad;
            m_TeamRoads[1].m_RightRoad = m_TeamRoads[0].m_RightRoad;

            m_TeamRoads[0].m_LeftRoad = new Vector3[m_TeamRoads[1].m_RightRoad.Length];

            for (int i = 0; i < m_TeamRoads[0].m_LeftRoad.Length; i++)
            {
                m_TeamRoads[0].m_LeftRoad[i] = m_TeamRoads[1].m_RightRoad[m_TeamRoads[1].m_RightRoad.Length - i - 1];
            }

            m_TeamRoads[0].m_RightRoad = new Vector3[m_TeamRoads[1].m_LeftRoad.Length];

            for (int i = 0; i < m_TeamRoads[0].m_RightRoad.Length; i++)
            {
                m_TeamRoads[0].m_RightRoad[i] = m_TeamRoads[1].m_LeftRoad[m_TeamRoads[1].m_LeftRoad.Length - i - 1];
            }
        }
        else
        {
            m_TeamRoads[1].m_LeftRoad = new Vector3[m_TeamRoads[0].m_RightRoad.Length];

            for (int i = 0; i < m_TeamRoads[1].m_LeftRoad.Length; i++)
            {
                m_TeamRoads[1].m_LeftRoad[i] = m_TeamRoads[0].m_RightRoad[m_TeamRoads[0].m_RightRoad.Length - i - 1];
            }

            m_TeamRoads[1].m_RightRoad = new Vector3[m_TeamRoads[0].m_LeftRoad.Length];

            for (int i = 0; i < m_TeamRoads[1].m_RightRoad.Length; i++)
            {
                m_TeamRoads[1].m_RightRoad[i] = m_TeamRoads[0].m_LeftRoad[m_TeamRoads[0].m_LeftRoad.Length - i - 1];
            }
        }

        // Runs only after both teams' point arrays are final, because the derived arrays are
        // computed from them.
        CalculateRoadDistances(m_TeamRoads[0]);
        CalculateRoadDistances(m_TeamRoads[1]);
    }

    /// <summary>
    /// Returns two consecutive indices p1 and p2 = p1 + 1 around the nearest point, choosing the
    /// neighbour that is closer to pos. On a tie in nearest distance the lower index is kept,
    /// because the comparison is strict. Example: squared distances 9, 1, 4 give nearest 1, d1 = 9
    /// and d2 = 4, so the result is (1, 2).
    /// </summary>
    void FindTwoClosestPoints(Vector3 pos, Vector3[] points, out int p1, out int p2)
    {
        float minDist = float.MaxValue;

        p1 = 0;

        for (int i = 0; i < points.Length; i++)
        {
            float dist = (points[i] - pos).sqrMagnitude;

            if (dist < minDist)
            {
                minDist = dist;
                p1 = i;
            }
        }

        float d1, d2;

        // At either end, the missing neighbour counts as infinitely far. A nearest point at index
        // 0 therefore yields (0, 1), and one at the last index yields (last−1, last).
        if (p1 == 0)
        {
            d1 = float.MaxValue;
        }
        else
        {
            d1 = (points[p1 - 1] - pos).sqrMagnitude;
        }

        if (p1 == points.Length - 1)
        {
            d2 = float.MaxValue;
        }
        else
        {
            d2 = (points[p1 + 1] - pos).sqrMagnitude;
        }

        if (d2 > d1)
        {
            p1 = p1 - 1;
        }

        p2 = p1 + 1;
    }

    /// <summary>
    /// Rotation about the Y axis by RotAngle: y is unchanged while x and z are mixed by the cached
    /// cosine and sine.
    /// </summary>
    Vector3 RotateVector(Vector3 p)
    {
        Vector3 res;
        res.y = p.y;
        res.x = cosAngle * p.x - sinAngle * p.z;
        res.z = sinAngle * p.x + cosAngle * p.z;
        return res;
    }

    /// <summary>
    /// Gets the player's spherical angles in the rotated frame and maps the azimuth to a fraction
    /// lp along each road, where 0 is at the road's first point and 1 at its last; the value is not
    /// clamped. GetBeziePoint is evaluated at lp over the four segment directions, with the last
    /// one passed twice, and over the five polar angles. The polar angles place the player between
    /// the two roads.
    /// </summary>
    public override bool ControlCameraForPlayer(GamePlayer player)
    {
        Vector3 playerPos = RotateVector(player.GetLocalPosition());
        float playerPhi;
        float playerTeta;

        playerPhi = Mathf.Atan2(playerPos.y, playerPos.x);
        playerTeta = Mathf.Atan2(Mathf.Sqrt(playerPos.x * playerPos.x + playerPos.y * playerPos.y), playerPos.z);

        TeamRoads roads = m_TeamRoads[(int)player.mobTag - 1];

        // Example: first phi 0.2, last phi 1.0 and player phi 0.6 give lp = 0.5.
        float lp = (playerPhi - roads.m_RightPhi[0]) / (roads.m_RightPhi[roads.m_RightPhi.Length - 1] - roads.m_RightPhi[0]);
        

        Vector3 pointRight;

        pointRight = SunnyFunctions.GetBeziePoint(
            roads.m_DirectionRight[0],
            roads.m_DirectionRight[1],
            roads.m_DirectionRight[2],
            roads.m_DirectionRight[3],
            roads.m_DirectionRight[3],
            lp);

        float thetaRight = SunnyFunctions.GetBeziePoint(
        roads.m_RightTeta[0],
        roads.m_RightTeta[1],
        roads.m_RightTeta[2],
        roads.m_RightTeta[3],
        roads.m_RightTeta[4],
        lp);


        lp = (playerPhi - roads.m_LeftPhi[0]) / (roads.m_LeftPhi[roads.m_LeftPhi.Length - 1] - roads.m_LeftPhi[0]);

        Vector3 pointLeft;

        pointLeft = SunnyFunctions.GetBeziePoint(
            roads.m_DirectionLeft[0],
            roads.m_DirectionLeft[1],
            roads.m_DirectionLeft[2],
            roads.m_DirectionLeft[3],
            roads.m_DirectionLeft[3],
            lp);

        float thetaLeft = SunnyFunctions.GetBeziePoint(
            roads.m_LeftTeta[0],
            roads.m_LeftTeta[1],
            roads.m_LeftTeta[2],
            roads.m_LeftTeta[3],
            roads.m_LeftTeta[4],
            lp);

        float thetaDifference = thetaRight - thetaLeft;
        float thetaAbs = Mathf.Abs(thetaDifference);
        float playerdelta = playerTeta - thetaLeft;

        float realRightKoeff;
        float realLeftKoeff;
        // Mathf.Sign returns 1 for zero, so a zero difference counts as positive. If the player
        // lies on the far side of the left road, the left direction is used alone; beyond the
        // right road, the right direction is used alone. Otherwise the weights are linear, so
        // thetaLeft 1.0, thetaRight 1.2 and playerTeta 1.05 give right 0.25 and left 0.75.
        if (Mathf.Sign(thetaDifference) != Mathf.Sign(playerdelta))
        {
            realRightKoeff = 0;
            realLeftKoeff = 1;
        }else
        {
            playerdelta = Mathf.Abs(playerdelta);
            if (thetaAbs < playerdelta)
            {
                realLeftKoeff = 0;
                realRightKoeff = 1;
            }else
            {
                realRightKoeff = playerdelta / thetaAbs;
                realLeftKoeff = 1 - realRightKoeff;
            }
        }


        Vector3 lookV = pointLeft * realLeftKoeff + pointRight * realRightKoeff;


        // Projecting onto the player's up axis keeps the look direction tangent to the surface
        // before it is normalized and used to build the right vector.
        lookV = PhysicsManager.GetLookVectorProjection(lookV, player.m_Transform.up).normalized;


        Vector3 right = -Vector3.Cross(player.m_Transform.up, lookV);

        player.SetOrientation(lookV, right);
        player.RotateCamera(-AdditionalRotateAngle);

        // Every call returns false.
        return false;
    }



}
