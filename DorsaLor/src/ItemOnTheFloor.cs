/*
 * A dropped item lying in the world. DropItemOnTheFloor takes a pooled prefab and places it at a
 * seeded random point around the drop position. It can make the item jump there along a Bezier arc
 * and then registers it with the game manager. Trigger callbacks track which players stand inside
 * the pickup sphere, and the local player's entry and exit add and remove a GUI entry. Pick-up is
 * either decided here or sent as a request. Removal tells the manager and returns the prefab to
 * the pool.
 */
using FENNOVO;
using UnityEngine;

using System.Collections.Generic;

public class ItemOnTheFloor : MonoBehaviour
{
    /// <summary>
    /// Used both for the sphere trigger and by GetColiderRadius, so the two always agree.
    /// </summary>
    private const float COLLIDER_RADIUS = 2.0f;
    private const float DropRadius = 3.0f;
    private const float DropHeight = 0.0f;
    public ItemNewSlot m_Item;
    public int m_ItemInstanceId;
    public int m_CellKey;
    public Transform m_Transform;
    public Vector3 m_InitialPosition;
    public Vector3 m_FinalPosition;
    private float m_Time;
    private const float AnimationTime = 1f;
    private const float JumpHeight = 10.0f;
    private bool m_Fell = false;
    private LODObject m_LODObject;
    
    /// <summary>
    /// Holds the players currently inside the trigger; TryToPickItem treats membership as being
    /// close enough to pick up.
    /// </summary>
    private List<GamePlayer> m_PlayersCollidedWith=new List<GamePlayer>();

    public SimpleJSONExt.JSONClass Serialize()
    {
        SimpleJSONExt.JSONClass ret = new SimpleJSONExt.JSONClass();
        ret["id"].AsInt = this.m_Item.GetItemId();
        ret["s"].AsInt = (int)this.m_Item.m_StacksCount;
        // Stores the current local position, which may be mid-arc if the drop animation is still
        // running.
        Vector3Short resultVector = new Vector3Short(transform.localPosition);
        ret["x"].AsInt = resultVector.x;
        ret["y"].AsInt = resultVector.y;
        ret["z"].AsInt = resultVector.z;
        ret["c"].AsInt = m_CellKey;
        return ret;
    }

    public float GetColiderRadius()
    {
        return COLLIDER_RADIUS;
    }

    public void InitWithItem()
    {
    }

    // Use this for initialization
    void Awake()
    {
        m_Transform = transform;
    }

    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_Fell)
        {
            // t runs from 0 to 1 over AnimationTime seconds, so after 0.5 s it is 0.5. Clamping at
            // the end places the final frame exactly on m_FinalPosition and stops further updates.
            m_Time += Time.deltaTime;
            if (m_Time >= AnimationTime)
            {
                m_Fell = true;
                m_Time = AnimationTime;
            }

            // The control point is the midpoint lifted by JumpHeight along the item's up axis,
            // which gives the arc its height.
            Vector3 control = (m_InitialPosition + m_FinalPosition) / 2.0f;
            control += m_Transform.up * JumpHeight;
            Vector3 res = SunnyFunctions.GetBeziePoint(m_InitialPosition, control, m_FinalPosition, m_Time / AnimationTime);
            m_Transform.localPosition = res;
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        switch (CollidersLayerHelper.GetObjectType(collision.gameObject))
        {
            case CollidersLayerHelper.ObjectType.Immune:
            case CollidersLayerHelper.ObjectType.Object:
                BaseObject baseObject = CollidersLayerHelper.GetBaseObject(collision) as BaseObject;
                GamePlayer collidedWithPlayer = baseObject as GamePlayer;
                if (collidedWithPlayer != null)
                {
                    m_PlayersCollidedWith.Add(collidedWithPlayer);
                    // Only the player this client controls adds the item to the floor-item GUI;
                    // other players are just tracked for range checks.
                    if(collidedWithPlayer.m_MyGameManager.m_MyPlayer == collidedWithPlayer)
                    {
                        GUIEventManager.OnFloorItemAdd(this);
                    }
                }
                break;
        }
    }

    void OnTriggerExit(Collider collision)
    {
        switch (CollidersLayerHelper.GetObjectType(collision.gameObject))
        {
            case CollidersLayerHelper.ObjectType.Immune:
            case CollidersLayerHelper.ObjectType.Object:
                BaseObject baseObject = CollidersLayerHelper.GetBaseObject(collision) as BaseObject;
                GamePlayer collidedWithPlayer = baseObject as GamePlayer;
                if (collidedWithPlayer != null)
                {
                    m_PlayersCollidedWith.Remove(collidedWithPlayer);
                    if (collidedWithPlayer.m_MyGameManager.m_MyPlayer == collidedWithPlayer)
                    {
                        GUIEventManager.OnFloorItemRemove(this);
                    }
                }
                break;
        }
    }

    public bool CanPickItem(GamePlayer plyer)
    {
        return (m_Item.CanPickUp(plyer) == InstanceErrors.NoError);
    }

    /// <summary>
    /// The pick-up effect runs only for the character this client owns, but the item is removed for
    /// any player, and also when player is null.
    /// </summary>
    public void PlayerPickedUpItem(GameManager manager, GamePlayer player)
    {
        if (player != null)
        {
            if (player.IsCharacterMine())
            {
                m_Item.TryToPickUp(player);
            }
        }
        RemoveItem(manager, player);
    }

    public InstanceErrors TryToPickItem(GamePlayer player, BaseRequest.EventCallback callback = null)
    {
        // On the side that makes decisions, the pick-up is checked against trigger range, applied,
        // and the item removed on success.
        if (player.m_MyGameManager.IsResponsibleForDecisions())
        {
            if (!m_PlayersCollidedWith.Contains(player))
            {
                return InstanceErrors.PlayerIsTooFar;
            }
            InstanceErrors item = m_Item.TryToPickUp(player);
            if (item == InstanceErrors.NoError)
            {
                RemoveItem(player.m_MyGameManager, player);
            }
            return item;
        }
        else
        {
            // Otherwise the result is checked locally and a request is sent only when that check
            // passes. The item is not removed here, and the returned value is only the local
            // check.
            InstanceErrors canPickUp = m_Item.CanPickUp(player);
            if (canPickUp == InstanceErrors.NoError)
            {
                player.m_MyGameManager.m_RequestManager.PickUpItemRequest(m_ItemInstanceId, callback);
            }
            return canPickUp;
        }
    }

    public void RemoveItem(GameManager manager, GamePlayer player)
    {
        manager.RemoveDropItem(this, player);
        DestroyItem(manager);
    }

    public void DestroyItem(GameManager manager)
    {
        m_LODObject.ClearHD();
        // Must run before the list is cleared, because this check needs the list of players
        // inside.
        if (m_PlayersCollidedWith.Contains(manager.m_MyPlayer))
            GUIEventManager.OnFloorItemRemove(this);
        m_Item = null;
        m_PlayersCollidedWith.Clear();
        PrefabsBuffer.LetPrefabGo(gameObject);
    }

    public static void DropItemOnTheFloor(int cell, Vector3 position, GameManager manager, int instanceId, ushort amount, int itemId, bool animate = true)
    {
        ItemNew item = ItemNewManager.GetItemById(itemId);
        if (item == null)
        {
            Debug.LogError("No Item found " + itemId);
            return;
        }
        DropItemOnTheFloor(cell, position, manager, instanceId, amount, item, animate);
    }

    public static void DropItemOnTheFloor(int cell, Vector3 position, GameManager manager, int instanceId, ushort amount, ItemNew item, bool animate = true)
    {
        ItemNewSlot s = new ItemNewSlot(item, amount);
        DropItemOnTheFloor(cell, position, manager, instanceId, s, animate);
    }

    public static void DropItemOnTheFloor(int cell, Vector3 position, GameManager manager, int instanceId, ItemNewSlot slot, bool animate = true)
    {
        // Seeding with the instance id ties the random offset below to that id.
        SunnyRandom.seed = instanceId;
        // The variable named down holds the negated gravity vector, and it becomes the item's up
        // axis.
        Vector3 down = -manager.m_PhysicsManager.GetGravityForPosition(position);
        PrefabBufferAdvanced.PrefabInfoFloorItem prefab = PrefabBufferAdvanced.GetInstantiatedFloorItem();
        ItemOnTheFloor item = prefab.m_FloorItem;

        // configure prefab
        prefab.m_Transform.parent = manager.m_Items;
        prefab.m_Transform.up = down;

        item.m_CellKey = cell;

        //calculate position for item
        Vector3 newPosition = position;
        float angle = SunnyRandom.GetRandom(0, 1) * 2f * Mathf.PI;
        // With both random draws at 0.2, the angle is 0.4π and the radius is (0.2 × 0.5 + 0.5) × 3
        // = 1.8. Draws between 0 and 1 keep the radius between 1.5 and 3.
        float radius = (SunnyRandom.GetRandom(0, 1) * (1f - 0.5f) + 0.5f) * DropRadius;
        newPosition += prefab.m_Transform.right * Mathf.Cos(angle) * radius;
        newPosition += prefab.m_Transform.forward * Mathf.Sin(angle) * radius;
        // The offset lies in the plane of the item's right and forward axes, and is then moved
        // onto the surface.
        newPosition = manager.m_PhysicsManager.GetPointOnSurface(newPosition);

        if (animate)
        {
            // The item starts at the drop point and Update carries it to the landing point.
            // Resetting m_Fell and m_Time is needed because the prefab comes from a pool.
            item.m_InitialPosition = position;
            item.m_FinalPosition = newPosition;
            item.m_Transform.localPosition = position;
            item.m_Fell = false;
            item.m_Time = 0f;
        }
        else
        {
            item.m_Transform.localPosition = newPosition;
            item.m_Fell = true;
        }
        // Only the first LOD entry gets the item's asset name and package.
        LODObject.LODParams lodParams = prefab.m_LodObject.m_Params[0];
        lodParams.m_Name = slot.m_Item.GetAssetName();
        lodParams.m_Package = slot.m_Item.GetAssetPackageName();
        item.m_LODObject = prefab.m_LodObject;

        item.m_Item = slot;
        item.m_ItemInstanceId = instanceId;
        manager.AddDropItem(item);

        SphereCollider colider = prefab.m_Collider;
        colider.radius = COLLIDER_RADIUS;

        // Putting the item on this layer lets its trigger react only to mobs.
        prefab.m_GameObject.layer = CollidersLayerHelper.GetLayerToCollideOnlyWithMobs();
    }
}
