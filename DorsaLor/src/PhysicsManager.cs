/*
 * Places and measures positions on a planet surface that is either a sphere centred at the origin
 * with radius m_PlanetRadius or a plane at height m_PlanetRadius, and also gives gravity, screen
 * picking and layer-masked obstacle casts. Awake takes the surface collider and force field and
 * fills the static layer masks once. Start then builds trigger colliders for clicks, the cast
 * helper and water ripples, unless m_AutoCalculateColliders is off. The picking methods read
 * m_Collider and the cast helper, so CalculateAdditionalColliders has to have run first. The
 * obstacle casts read the static masks, so they need some instance's Awake to have run.
 */
using UnityEngine;
using System;

public class PhysicsManager : MonoBehaviour
{
    /// <summary>
    /// Selects the branch in every surface method: Sphere measures along the distance from the
    /// origin, Flat measures along the y coordinate.
    /// </summary>
    public enum PhysicsType
    {
        Flat,
        Sphere,
    }

    /// <summary>
    /// Categories that GetObstacleMaskFromType turns into layer masks; GetObstacleTypeFromLayer
    /// yields all of them except SpellHard.
    /// </summary>
    public enum ObstacleType
    {
        Default,
        Mob,
        Spell,
        Building,
        SpellHard,
    }

    /// <summary>
    /// Assigned in Awake from the first ForceField found on this object or its children.
    /// </summary>
    [System.NonSerialized]
    public ForceField m_ForceField;
    /// <summary>
    /// Overwritten in Awake with the force field's own collider, so an inspector value does not
    /// survive.
    /// </summary>
    public Collider m_ForceFieldCollider;

    /// <summary>
    /// Magnitude of flat-mode gravity; the sphere branch of GetGravityValueForPosition uses the
    /// literal 10 instead.
    /// </summary>
    public const float m_GravityValue = 10.0f;

    /// <summary>
    /// Trigger collider used for click picking, created in CalculateAdditionalColliders: a sphere
    /// of radius m_PlanetRadius + 1.5 or a box over the flat surface. It is null before that call.
    /// </summary>
    Collider m_Collider;
    /// <summary>
    /// Replaced in Awake by the collider on this object; Sphere mode casts it to SphereCollider and
    /// Flat mode to BoxCollider in CalculateAdditionalColliders.
    /// </summary>
    public Collider m_SurfaceCollider;

    [System.NonSerialized]
    public GameManager m_MyGameManager;

    public PhysicsType m_PhysicsType = PhysicsType.Sphere;

    /// <summary>
    /// The cast helper objects are created only in the Sphere branch of
    /// CalculateAdditionalColliders, so in Flat mode they stay null.
    /// </summary>
    GameObject m_CastHelper;
    Transform m_CastHelperTransform;
    BoxCollider m_CastHelpCollider;

    Vector3 m_NormalGravity = new Vector3(0, -1, 0);

    /// <summary>
    /// Radius of the sphere in Sphere mode; height of the ground plane in Flat mode.
    /// </summary>
    public float m_PlanetRadius = 50;
    [NonSerialized]
    public short m_PlanetCellsCount = 30;

    /// <summary>
    /// When false, Start skips CalculateAdditionalColliders and the caller must invoke it.
    /// </summary>
    public bool m_AutoCalculateColliders = true;


    #region layers_stuff
    /// <summary>
    /// -1 (every layer) marks the masks as not yet filled; InitObjectMasks checks only
    /// m_BuildingMask. Until it runs, each mask lets casts hit any layer.
    /// </summary>
    static LayerMask m_BuildingMask = -1;
    static LayerMask m_SpellMask = -1;
    static LayerMask m_MobMask = -1;
    static LayerMask m_SpellHard1Mask = -1;
    static LayerMask m_SpellHard2Mask = -1;
    static LayerMask m_SpellHard3Mask = -1;
    static LayerMask m_SpellHardAllMask = -1;
    #endregion


    public bool IsSpherePhysics()
    {
        return m_PhysicsType == PhysicsType.Sphere;
    }

    /// <summary>
    /// Reads the mode and radius from the global GameManager's PhysicsManager, not from an
    /// instance. Sphere: with radius 50, p = (0, 0, 100) gives up = (0, 0, 1) and returns (0, 0,
    /// 50.03). A near-zero p normalizes to zero, so the result is zero. Flat: x and z are kept, y
    /// becomes 50.03, and up is world up.
    /// </summary>
    public static Vector3 GetPointOnSurface(Vector3 p, out Vector3 up, float addDist = 0.03f)
    {
        PhysicsManager physManager = GameManager.GetGameManager().m_PhysicsManager;

        switch (physManager.m_PhysicsType)
        {
            case PhysicsType.Sphere:
                p.Normalize();
                up = p;
                return p * (physManager.m_PlanetRadius + addDist);
            case PhysicsType.Flat:
                up = Vector3.up;
                p.y = physManager.m_PlanetRadius + addDist;
                return p;
        }

        // Reached only for enum values that no case handles.
        up = Vector3.up;
        return Vector3.zero;
    }

    /// <summary>
    /// Instance form with a default offset of 0 rather than 0.03. With radius 50, p = (3, 0, 4)
    /// gives (30, 0, 40) in Sphere mode and (3, 50, 4) in Flat mode.
    /// </summary>
    public Vector3 GetPointOnSurface(Vector3 p, float radius = 0)
    {
        radius += m_PlanetRadius;

        switch (m_PhysicsType)
        {
            case PhysicsType.Sphere:
                return p.normalized * radius;
            case PhysicsType.Flat:
                p.y = radius;
                return p;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Only pulls an object down: above surface + radius it is moved onto that level and false is
    /// returned. Otherwise nothing moves, and the result is true only when the object is more than
    /// 0.3 below the bare m_PlanetRadius, ignoring the offset. With radius 50 and offset 0, a
    /// height of 52 is moved to 50 and returns false, 49.8 returns false and 49.5 returns true.
    /// </summary>
    public bool KeepAtTheSurface(Transform trm, float radius = 0)
    {
        radius += m_PlanetRadius;

        switch (m_PhysicsType)
        {
            case PhysicsType.Sphere:
                {
                    float curRadius = trm.localPosition.magnitude;
                    if (curRadius - radius > 0)
                    {
                        trm.localPosition = trm.localPosition / curRadius * radius;
                    }
                    else
                        return m_PlanetRadius - curRadius > 0.3f;
                    break;
                }
            case PhysicsType.Flat:
                {
                    float curRadius = trm.localPosition.y;
                    if (curRadius - radius > 0)
                    {
                        Vector3 p = trm.localPosition;
                        p.y = radius;
                        trm.localPosition = p;
                    }
                    else
                        return m_PlanetRadius - curRadius > 0.3f;
                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// Signed result: negative below surface + radius. With radius 50, a local position of
    /// magnitude 48 gives -2 in Sphere mode.
    /// </summary>
    public float GetHeightAboveTheSurface(Transform trm, float radius = 0)
    {
        radius += m_PlanetRadius;

        switch (m_PhysicsType)
        {
            case PhysicsType.Sphere:
                return trm.localPosition.magnitude - radius;
            case PhysicsType.Flat:
                return trm.localPosition.y - radius;
        }

        return 0;
    }

    /// <summary>
    /// Always moves the transform onto the surface and turns its up axis to the outward normal, or
    /// to world up in Flat mode.
    /// </summary>
    public void PutStaticObjectOnTheSurface(Transform trm, float radius = 0)
    {
        radius += m_PlanetRadius;

        switch (m_PhysicsType)
        {
            case PhysicsType.Sphere:
                {
                    Vector3 normalPos = trm.localPosition.normalized;
                    trm.localPosition = radius * normalPos;
                    trm.up = normalPos;
                    break;
                }
            case PhysicsType.Flat:
                {
                    Vector3 p = trm.localPosition;
                    p.y = radius;
                    trm.localPosition = p;
                    trm.up = Vector3.up;
                    break;
                }
        }
    }

    /// <summary>
    /// Snaps both down and up whenever the object is off surface + radius by more than 0.001. It
    /// zeroes the velocity of a non-kinematic rigidbody on a GameMobBase so the snap is not undone
    /// by leftover motion. Rotation is left alone.
    /// </summary>
    public void PutOnTheSurface(BaseObject bObj, float radius = 0)
    {
        radius += m_PlanetRadius;

        Transform trm = bObj.m_Transform;
        Rigidbody body = null;
        GameMobBase gmObj = bObj as GameMobBase;

        if (gmObj != null)
        {
            body = gmObj.m_RigidBody;
        }

        switch (m_PhysicsType)
        {
            case PhysicsType.Sphere:
                {
                    float curRadius = trm.localPosition.magnitude;
                    if (Mathf.Abs(curRadius - radius) > 0.001f)
                    {
                        trm.localPosition = trm.localPosition.normalized * radius;

                        if (body != null && !body.isKinematic)
                            body.velocity = Vector3.zero;
                    }
                    break;
                }
            case PhysicsType.Flat:
                {
                    float curRadius = trm.localPosition.y;
                    if (Mathf.Abs(curRadius - radius) > 0.001f)
                    {
                        Vector3 p = trm.localPosition;
                        p.y = radius;
                        trm.localPosition = p;

                        if (body != null && !body.isKinematic)
                            body.velocity = Vector3.zero;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Lifts positions at, below or just above the surface (within 0.01) onto it, and returns
    /// higher ones unchanged. With radius 50, magnitude 49 or 50.005 snaps to 50, while magnitude
    /// 51 is returned as given.
    /// </summary>
    public Vector3 GetClosePosition(Vector3 position, float radius = 0)
    {
        radius += m_PlanetRadius;

        switch (m_PhysicsType)
        {
            case PhysicsType.Sphere:
                {
                    float curRadius = position.magnitude;
                    if (curRadius - radius <= 0.01f)
                    {
                        return position.normalized * radius;
                    }
                    else
                        return position;
                }
            case PhysicsType.Flat:
                {
                    float curRadius = position.y;
                    if (curRadius - radius <= 0.01f)
                    {
                        Vector3 p = position;
                        p.y = radius;
                        return p;
                    }
                    else
                        return position;
                }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Sphere mode gives magnitude 10 toward the centre, e.g. (0, 0, 50) gives (0, 0, -10); Flat
    /// mode gives (0, -10, 0).
    /// </summary>
    public Vector3 GetGravityValueForPosition(Vector3 position)
    {
        if (m_PhysicsType == PhysicsType.Sphere)
        {
            return -10 * position.normalized;
        }

        return m_GravityValue * m_NormalGravity;
    }

    public Vector3 GetGravityForPosition(Vector3 position)
    {
        if (m_PhysicsType == PhysicsType.Sphere)
        {
            return -position.normalized;
        }

        return m_NormalGravity;
    }

    /// <summary>
    /// Removes the part of lookVector that lies along upVector; upVector must be unit length for
    /// the result to be perpendicular to it. Example: look (1, 1, 0) with up (0, 1, 0) gives (1, 0,
    /// 0).
    /// </summary>
    public static Vector3 GetLookVectorProjection(Vector3 lookVector, Vector3 upVector)
    {
        lookVector -= Vector3.Dot(lookVector, upVector) * upVector;

        return lookVector;
    }

    /// <summary>
    /// Turns obj toward target while keeping its current up axis, so the turn is only around that
    /// axis.
    /// </summary>
    public static void LookAtTarget(BaseObject obj, BaseObject target)
    {
        obj.m_Transform.LookAt(obj.GetLocalPosition() + PhysicsManager.GetLookVectorProjection(target.GetLocalPosition() - obj.GetLocalPosition(), obj.m_Transform.up), obj.m_Transform.up);
    }

    /// <summary>
    /// Casts a camera ray only against the surface collider and snaps the hit onto the surface
    /// radius. On a miss, success is false and the result is zero.
    /// </summary>
    public Vector3 GetProjectionOfThePointOnSurface(Vector3 mousePos, out bool success)
    {
        Ray ray = CameraTracker.m_Camera.ScreenPointToRay(mousePos);
        RaycastHit hit;

        if (m_SurfaceCollider.Raycast(ray, out hit, 999999))
        {
            hit.point = GetPointOnSurface(hit.point);
            success = true;
            return hit.point;
        }

        success = false;
        return Vector3.zero;
    }

    public Vector3 GetProjectionOfThePointOnSurface(Vector2 screenPoint, out bool success)
    {
        Vector3 point = new Vector3(screenPoint.x, screenPoint.y, -1);

        return GetProjectionOfThePointOnSurface(point, out success);
    }

    /// <summary>
    /// Falls through three stages: the click collider, then the cast helper plane near the player,
    /// then a fixed point 20 units from the player.
    /// </summary>
    public Vector3 GetProjectionOfThePoint(Vector2 screenPoint)
    {
        Vector3 point = new Vector3(screenPoint.x, screenPoint.y, -1);

        Ray ray = CameraTracker.m_Camera.ScreenPointToRay(point);
        RaycastHit hit;

        // In Sphere mode the click collider is tried only when the ray also meets the planet
        // itself; in Flat mode it is tried directly.
        if (!IsSpherePhysics() || m_SurfaceCollider.Raycast(ray, out hit, 999999))
        {
            if (m_Collider.Raycast(ray, out hit, 999999))
            {
                hit.point = GetPointOnSurface(hit.point);
                return hit.point;
            }
        }

        // Fallback: the click's offset from the player's screen point, in screen fractions, picks
        // a direction in the player's facing frame that is always scaled to 20 units. On an
        // 800-wide screen, a player at (400, 300) and a click at (800, 300) give (0.5, 0), which
        // is the player's right vector times 20. A click exactly on the player gives a zero
        // vector, so pos is the player's position.
        GamePlayer player = m_MyGameManager.m_MyPlayer;
        Vector2 mousePos = screenPoint - player.m_ScreenPointOfPlayer;
        mousePos.x /= Screen.width;
        mousePos.y /= Screen.height;

        Vector3 moveVector = (player.GetFaceForwardVector() * mousePos.y + player.GetFaceRightVector() * mousePos.x).normalized * 20;

        Vector3 pos = player.m_Transform.localPosition + moveVector;

        // Moves the 20x20 helper box to pos, standing on the surface normal and facing along the
        // move direction, so a ray passing over the planet can still land near the player. The
        // cast helper exists only in Sphere mode.
        if (m_CastHelper != null)
        {
            m_CastHelperTransform.localPosition = pos;
            Vector3 tempUp = pos.normalized;

            m_CastHelperTransform.LookAt(pos + PhysicsManager.GetLookVectorProjection(moveVector, tempUp).normalized, tempUp);

            if (m_CastHelpCollider.Raycast(ray, out hit, 999999))
            {
                hit.point = GetPointOnSurface(hit.point);
                return hit.point;
            }
        }

        // Unsnapped fallback point, used when every cast misses.
        return pos;
    }

    /// <summary>
    /// Returns the raw hit on the click collider without snapping; position is untouched on a miss.
    /// </summary>
    public bool IsProjectionOfThePointOnSphere(Vector2 screenPoint, ref Vector3 position)
    {
        Vector3 point = new Vector3(screenPoint.x, screenPoint.y, -1);

        Ray ray = CameraTracker.m_Camera.ScreenPointToRay(point);
        RaycastHit hit;

        if (m_Collider.Raycast(ray, out hit, 999999))
        {
            position = hit.point;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 on a miss, which is also the index of layer 0, so a miss and a layer-0 hit look
    /// the same.
    /// </summary>
    public int GetObjectLayerAtScreenPoint(Vector3 vector, int layerMask = -1)
    {
        Ray ray = CameraTracker.m_Camera.ScreenPointToRay(vector);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            return hit.collider.gameObject.layer;
        }

        return 0;
    }

    /// <summary>
    /// Resolves the clicked BaseObject; when nothing usable is hit, the building manager's closest
    /// grid point picks the building. closestKey stays 0 unless that grid path is taken.
    /// </summary>
    public BaseObject GetObjectAtScreenPoint(Vector2 screenPoint, out int closestKey, int layerMask = -1)
    {
        Vector3 point = new Vector3(screenPoint.x, screenPoint.y, -1);

        Ray ray = CameraTracker.m_Camera.ScreenPointToRay(point);
        RaycastHit hit;
        closestKey = 0;

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            Transform otherTransform = hit.collider.transform;
            BaseObject objBase = null;
            if (otherTransform != null)
            {
                objBase = otherTransform.GetComponentInParent <BaseObject>();
            }

            // Obstacles and the player are never returned directly; they fall through to the grid
            // lookup.
            if(objBase is BuildingObstacle || objBase is GamePlayer)
			{
				objBase = null;
			}

            BaseObject selectedBuilding = m_MyGameManager.m_BuildingManager.m_SelectedBuilding;
            if (objBase == null)
            {
                // If the closest point is not a HexGridSphere.PointInfo, nothing is found and null
                // is returned.
                HexGridSphere.PointInfo pointInfo = m_MyGameManager.m_BuildingManager.GetClosestPoint(hit.point) as HexGridSphere.PointInfo;
                if (pointInfo != null)
                {
                    closestKey = pointInfo.m_MyKey;
                    return m_MyGameManager.m_BuildingManager.GetBuildingAtPosition(pointInfo.m_MyKey, hit.point);
                }
            }
            else if (selectedBuilding != null && objBase != selectedBuilding && objBase.m_BuildPosition.m_Key == selectedBuilding.m_BuildPosition.m_Key)
            {
                // A different object on the same build key as the selected building resolves to
                // the selected building, so the selection does not switch on that cell.
                return selectedBuilding;
            }

            return objBase;
        }

        return null;
    }

    public BaseObject GetObjectAtPoint(Vector3 point, Vector3 cameraPos, int layer = -1)
    {
        Ray ray = new Ray(cameraPos, (point - cameraPos).normalized);
        RaycastHit hit;

        // Zero or negative means the mask -6, which has every bit set except bits 0 and 2;
        // otherwise the mask has only that layer's bit, e.g. layer 9 gives 512.
        layer = layer <= 0 ? -6 : 1 << layer;

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer))
        {
            BaseObject baseObject = CollidersLayerHelper.GetBaseObject(hit.collider);

            return baseObject;
        }
        return null;
    }

    //return direction vector
    public static Vector2 GetDirectionFromNumber(byte number)
    {
        float p = Mathf.PI * 2 / 8 * number;
        return new Vector2(Mathf.Cos(p), Mathf.Sin(p));
    }

    public Vector3 GetPointPosition(BuildingPosition pos)
    {
        return pos.m_Position;
    }

    /// <summary>
    /// Divides the cell index by the deck size and adds half a cell measured against the flat size.
    /// Cell x 3, deck 10, cell size 2 and flat size 20 give 0.3 + 0.05 = 0.35.
    /// </summary>
    public static Vector2 GetNormalizedFlatCellCoords(sVector2 cell, float deckSizeX, float deckSizeZ, float cellSize, float c_flatSizeX, float c_flatSizeZ)
    {
        return new Vector2() { x = cell.x / deckSizeX + cellSize / (c_flatSizeX * 2), y = cell.y / deckSizeZ + cellSize / (c_flatSizeZ * 2) };
    }

    /// <summary>
    /// Maps 0..1 to a rectangle centred on the origin, with z flipped so that normalized y 0 lands
    /// on +sizeZ/2. (0.35, 0.25) with size 20 by 20 gives x -3, z 5. The result is written into pos
    /// as well as returned.
    /// </summary>
    public static Vector3 GetFlatWorldCoords(Vector2 normCoords, float sizeX, float sizeZ, ref Vector3 pos)
    {
        pos.x = (normCoords.x) * sizeX - sizeX / 2;
        pos.y = 0;
        pos.z = sizeZ / 2 - (normCoords.y) * sizeZ;
        return pos;
    }

    /// <summary>
    /// Layer 0 counts as Building, which matches bit 0 in m_BuildingMask. Layers not listed return
    /// Default.
    /// </summary>
    public static ObstacleType GetObstacleTypeFromLayer(int layer)
    {
        switch (layer)
        {
            case 13:
            case 0:
                return ObstacleType.Building;
            case 8:
            case 9:
            case 14:
            case 16:
                return ObstacleType.Mob;
            case 10:
            case 11:
            case 15:
            case 17:
                return ObstacleType.Spell;
        }

        return PhysicsManager.ObstacleType.Default;
    }

    /// <summary>
    /// Returns the cached masks. SpellHard leaves out the given team's own hard-spell layer, so
    /// Team1 hits only Team2 to Team4 hard spells. Other tags get all four, and Default gets -1
    /// (all layers).
    /// </summary>
    public static LayerMask GetObstacleMaskFromType(ObstacleType type, BaseObject.MobTag mobTag = BaseObject.MobTag.None)
    {
        LayerMask mask = -1;

        switch (type)
        {
            case PhysicsManager.ObstacleType.Building:
                return m_BuildingMask;
            case PhysicsManager.ObstacleType.Mob:
                return m_MobMask;
            case PhysicsManager.ObstacleType.Spell:
                return m_SpellMask;
            case PhysicsManager.ObstacleType.SpellHard:
                switch (mobTag)
                {
                    case BaseObject.MobTag.Team1:
                        return m_SpellHard1Mask;
                    case BaseObject.MobTag.Team2:
                        return m_SpellHard2Mask;
                    case BaseObject.MobTag.Team3:
                        return m_SpellHard3Mask;
                }
                return m_SpellHardAllMask;
        }

        return mask;
    }

    /// <summary>
    /// Every instance's Awake calls this, but only the first call fills the shared masks, because
    /// the guard checks for the -1 marker.
    /// </summary>
    static void InitObjectMasks()
    {
        if (m_BuildingMask == -1)
        {

            m_BuildingMask = LayerMask.GetMask("Default", "Building_Team1", "Building_Team2");
            m_BuildingMask |= 1;

            m_MobMask = LayerMask.GetMask("Team1Mob", "Team2Mob", "Team3Mob", "Team4Mob");

            m_SpellMask = LayerMask.GetMask("Team1Spell", "Team2Spell", "Team3Spell", "Team4Spell");
            // Each team mask lists the other teams' hard-spell layers only.
            m_SpellHard1Mask = LayerMask.GetMask("Team2SpellHard", "Team3SpellHard", "Team4SpellHard");
            m_SpellHard2Mask = LayerMask.GetMask("Team1SpellHard", "Team3SpellHard", "Team4SpellHard");
            m_SpellHard3Mask = LayerMask.GetMask("Team1SpellHard", "Team2SpellHard", "Team4SpellHard");
            m_SpellHardAllMask = LayerMask.GetMask("Team1SpellHard", "Team2SpellHard", "Team3SpellHard", "Team4SpellHard");
        }
    }

    public static bool CastAgainstStaticObstacles(Ray ray, out RaycastHit hit, float distance)
    {
        int mask = GetObstacleMaskFromType(ObstacleType.Building);

        if (Physics.Raycast(ray.origin, ray.direction, out hit, distance, mask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mob and spell layers combined.
    /// </summary>
    public static bool CastAgainstDynamicObstacles(Ray ray, out RaycastHit hit, float distance)
    {
        int mask = GetObstacleMaskFromType(ObstacleType.Mob);
        mask |= GetObstacleMaskFromType(ObstacleType.Spell);

        if (Physics.Raycast(ray.origin, ray.direction, out hit, distance, mask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The offset shifts the start before the cast, the mask comes from CollidersLayerHelper for
    /// the tag, and the hit details are discarded.
    /// </summary>
    public static bool CastSphereAgainstAllObstacles(Vector3 origin, float radius, Vector3 direction, float distance, Vector3 offset, BaseObject.MobTag tag)
    {
        origin += offset;
        LayerMask mask = CollidersLayerHelper.GetChargeCollisionLayerMask(tag);
        RaycastHit hit;

        return Physics.SphereCast(origin, radius, direction, out hit, distance, mask);
    }

    public static bool CastSphereAgainstStaticHardObstacles(Vector3 origin, float radius, Vector3 direction, float distance, BaseObject.MobTag mobTag)
    {
        int mask = GetObstacleMaskFromType(ObstacleType.Building);
        mask |= GetObstacleMaskFromType(ObstacleType.SpellHard, mobTag);
        RaycastHit hit;

        return Physics.SphereCast(origin, radius, direction, out hit, distance, mask);
    }

    /// <summary>
    /// Building and mob layers only; spell layers are not in this mask.
    /// </summary>
    public static bool CastAgainstAllObstacles(Vector3 origin, Vector3 direction, float distance)
    {
        int mask = GetObstacleMaskFromType(ObstacleType.Building);
        mask |= GetObstacleMaskFromType(ObstacleType.Mob);

        if (Physics.Raycast(origin, direction, distance, mask))
        {
            return true;
        }

        return false;
    }

    public static bool CastAgainstAllObstacles(Ray ray, out RaycastHit hit, float distance)
    {
        int mask = GetObstacleMaskFromType(ObstacleType.Building);
        mask |= GetObstacleMaskFromType(ObstacleType.Mob);

        if (Physics.Raycast(ray.origin, ray.direction, out hit, distance, mask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Buildings plus the hard spells of teams other than mobTag.
    /// </summary>
    public static bool CastAgainstStaticHardObstacles(Ray ray, out RaycastHit hit, float distance, BaseObject.MobTag mobTag)
    {
        int mask = GetObstacleMaskFromType(ObstacleType.Building);
        mask |= GetObstacleMaskFromType(ObstacleType.SpellHard, mobTag);

        if (Physics.Raycast(ray.origin, ray.direction, out hit, distance, mask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs a ForceField on this object or a child; otherwise the GetComponent call on
    /// m_ForceField fails.
    /// </summary>
    void Awake()
    {
        m_SurfaceCollider = GetComponent<Collider>();

        m_ForceField = this.GetComponentInChildren<ForceField>();

        m_ForceFieldCollider = m_ForceField.GetComponent<Collider>();

        InitObjectMasks();
    }

    /// <summary>
    /// Each call creates a new set of helper objects. Start calls it once when
    /// m_AutoCalculateColliders is set.
    /// </summary>
    public void CalculateAdditionalColliders()
    {
        if (m_PhysicsType == PhysicsType.Flat)
        {
            BoxCollider boxCol = m_SurfaceCollider as BoxCollider;

            GameObject newCol = new GameObject();

            CollidersLayerHelper.SetClickLayer(newCol);

            newCol.name = "ClickCollider";

            BoxCollider boxClick = newCol.AddComponent<BoxCollider>();
            m_Collider = boxClick;
            // The click box matches the surface bounds, with its centre y set to 1.5 minus the
            // half height. With half height 2, the centre is at -0.5 and the box spans -2.5 to
            // 1.5, so its top sits at 1.5.
            boxClick.size = boxCol.bounds.extents * 2;
            var cent = boxCol.bounds.center;
            cent.y = 1.5f - boxCol.bounds.extents.y;
            boxClick.center = cent;

            newCol.transform.parent = transform;

            m_Collider.isTrigger = true;

            // A child BoxCollider named Water, if present, replaces the surface box for the water
            // test below.
            var water = transform.Find("Water");

            if (water != null)
            {
                var cWater = water.GetComponent<BoxCollider>();

                if (cWater != null)
                    boxCol = cWater;
            }

            // Ripples are added only when the top of that box lies below -0.5.
            if (boxCol.bounds.center.y + boxCol.bounds.size.y / 2 < -0.5f)
            {
                GameObject col = new GameObject();
                col.name = "Ripples";
                var bCol = col.AddComponent<BoxCollider>();

                // The ripple object is not parented and has unit scale, so the size and centre are
                // scaled by this transform's lossyScale by hand.
                bCol.size = Vector3.Scale(boxCol.size, transform.lossyScale);
                bCol.center = Vector3.Scale(boxCol.center, transform.lossyScale);
                col.transform.position = transform.position + Vector3.up * 0.7f;

                bCol.isTrigger = true;

                var ripples = col.AddComponent<WaterRipples>();
                ripples.m_PhysManager = this;

                col.AddComponent<SoundsWaterStepsTrigger>();

                CollidersLayerHelper.SetWaterLayer(col, true);
            }
        }
        else
        {
            m_CastHelper = new GameObject("CastHelper");

            CollidersLayerHelper.SetClickLayer(m_CastHelper);

            m_CastHelperTransform = m_CastHelper.transform;
            m_CastHelperTransform.parent = transform;
            m_CastHelpCollider = m_CastHelper.AddComponent<BoxCollider>();
            // A 20x20 panel, 1 deep, whose centre is 0.5 ahead, so it spans z from 0 to 1 in front
            // of the helper's origin.
            m_CastHelpCollider.size = new Vector3(20, 20, 1);
            m_CastHelpCollider.center = new Vector3(0, 0, 0.5f);
            m_CastHelpCollider.isTrigger = true;

            SphereCollider sphereCol = m_SurfaceCollider as SphereCollider;
            sphereCol.radius = m_PlanetRadius;

            GameObject newCol = new GameObject();
            CollidersLayerHelper.SetClickLayer(newCol);
            newCol.name = "ClickCollider";

            SphereCollider circleClick = newCol.AddComponent<SphereCollider>();
            m_Collider = circleClick;
            // 1.5 larger than the planet so clicks register slightly above the ground.
            circleClick.radius = m_PlanetRadius + 1.5f;

            newCol.transform.parent = transform;

            m_Collider.isTrigger = true;

            //water

            GameObject ripCol = new GameObject();
            ripCol.name = "Ripples";
            var waterCol = ripCol.AddComponent<SphereCollider>();

            // Set 0.3 inside the surface, the same depth that KeepAtTheSurface reports as
            // submerged.
            waterCol.radius = m_PlanetRadius - 0.3f;

            waterCol.isTrigger = true;

            var ripples = ripCol.AddComponent<WaterRipples>();
            ripples.m_PhysManager = this;

            ripCol.AddComponent<SoundsWaterStepsTrigger>();

            CollidersLayerHelper.SetWaterLayer(ripCol, true);
        }
    }

    protected virtual void Start()
    {
        if (m_AutoCalculateColliders)
            CalculateAdditionalColliders();
    }
}
