/*
 * Relays Unity trigger messages to delegate fields that other code assigns. Each message first
 * sorts the other collider's GameObject into a category with CollidersLayerHelper.GetObjectType.
 * For that category it fetches the argument the handler expects: a BaseObject, an ArenaFlag, a
 * SpellTrigger, a CastingSpell or the raw Collider. The handler runs only when both the handler
 * and that argument are non-null. ColliderCallbackBasic handles enter and exit, ColliderCallback
 * adds the per-physics-step stay message with its own handlers, and categories with no case are
 * ignored.
 */
using UnityEngine;

public class ColliderCallbackBasic : MonoBehaviour
{
    public delegate void ColliderEventCallBackHandler(BaseObject baseObj);

    public delegate void ColliderEventCallBackHandlerSpellTrigger(SpellTrigger trigger);

    public delegate void ColliderEventCallBackHandlerCastingSpell(CastingSpell spell);

    public delegate void ColliderEventCallBackHandlerCastingSpellCollider(Collider collider);

    public delegate void ColliderEventCallBackHandlerArenaObject(ArenaObject arenaObject);

    /// <summary>
    /// These are public fields rather than events, so any caller can replace a handler outright
    /// with = or chain more with +=. Immune and Object hits share these two.
    /// </summary>
    public ColliderEventCallBackHandler m_ColliderEventStartCallBack;
    public ColliderEventCallBackHandler m_ColliderEventFinishCallBack;
    /// <summary>
    /// Objects sorted as DeadLayer have their own handlers, so dead targets never reach the
    /// living-object handlers.
    /// </summary>
    public ColliderEventCallBackHandler m_ColliderEventStartCallBackDead;
    public ColliderEventCallBackHandler m_ColliderEventFinishCallBackDead;
    /// <summary>
    /// Casting spells get the raw Collider on enter and exit, while the stay handler in
    /// ColliderCallback receives the CastingSpell component instead.
    /// </summary>
    public ColliderEventCallBackHandlerCastingSpellCollider m_CastingColliderEventStartCallBack;
    public ColliderEventCallBackHandlerCastingSpellCollider m_CastingColliderEventFinishCallBack;
    public ColliderEventCallBackHandlerArenaObject m_ColliderEventStartCallBackArenaObject;

    private void OnTriggerEnter(Collider collision)
    {
        // The category is worked out before any handler check, so it runs on every entry even when
        // no handler is set.
        var type = CollidersLayerHelper.GetObjectType(collision.gameObject);
        switch (type)
        {
            case CollidersLayerHelper.ObjectType.Immune:
            case CollidersLayerHelper.ObjectType.Object:
                {
                    if (m_ColliderEventStartCallBack != null)
                    {
                        // The BaseObject lookup happens only once a handler exists; if it yields
                        // null, the entry is dropped rather than reported.
                        var target = CollidersLayerHelper.GetBaseObject(collision);
                        if (target != null)
                        {
                            // Because Immune and Object fall through to one case, the handler
                            // cannot tell them apart from its argument alone.
                            m_ColliderEventStartCallBack(target);
                        }
                    }
                    break;
                }
            case CollidersLayerHelper.ObjectType.DeadLayer:
                {
                    if (m_ColliderEventStartCallBackDead != null)
                    {
                        var target = CollidersLayerHelper.GetBaseObject(collision);
                        if (target != null)
                        {
                            m_ColliderEventStartCallBackDead(target);
                        }
                    }
                    break;
                }
            case CollidersLayerHelper.ObjectType.ArenaObject:
                {
                    if (m_ColliderEventStartCallBackArenaObject != null)
                    {
                        // The ArenaFlag component is handed over as an ArenaObject; an arena
                        // collider without an ArenaFlag produces no callback.
                        var arenaObject = collision.GetComponent<ArenaFlag>();
                        if (arenaObject != null)
                        {
                            m_ColliderEventStartCallBackArenaObject(arenaObject);
                        }
                    }
                    break;
                }
            case CollidersLayerHelper.ObjectType.CastingSpell:
                {
                    if (m_CastingColliderEventStartCallBack != null)
                        m_CastingColliderEventStartCallBack(collision);
                }
                break;
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        // Exit mirrors entry except that ArenaObject has no case, so leaving an arena object goes
        // unreported.
        var type = CollidersLayerHelper.GetObjectType(collision.gameObject);
        switch (type)
        {
            case CollidersLayerHelper.ObjectType.Immune:
            case CollidersLayerHelper.ObjectType.Object:
                {
                    if (m_ColliderEventFinishCallBack != null)
                    {
                        var target = CollidersLayerHelper.GetBaseObject(collision);
                        if (target != null)
                        {
                            m_ColliderEventFinishCallBack(target);
                        }
                    }
                    break;
                }
            case CollidersLayerHelper.ObjectType.DeadLayer:
                {
                    if (m_ColliderEventFinishCallBackDead != null)
                    {
                        var target = CollidersLayerHelper.GetBaseObject(collision);
                        if (target != null)
                        {
                            m_ColliderEventFinishCallBackDead(target);
                        }
                    }
                    break;
                }
            case CollidersLayerHelper.ObjectType.CastingSpell:
                {
                    if (m_CastingColliderEventFinishCallBack != null)
                        m_CastingColliderEventFinishCallBack(collision);
                }
                break;
        }
    }
}

/// <summary>
/// Adds OnTriggerStay, which Unity calls every physics step for each collider still inside the
/// trigger, so these handlers can fire many times per contact.
/// </summary>
public class ColliderCallback : ColliderCallbackBasic
{
    public ColliderEventCallBackHandler m_ColliderEventStay;
    public ColliderEventCallBackHandler m_ColliderEventStayDead;
    public ColliderEventCallBackHandlerSpellTrigger m_ColliderEventStayCallBack;
    public ColliderEventCallBackHandlerCastingSpell m_CastingSpellEventStayCallBack;

    private void OnTriggerStay(Collider collision)
    {
        var type = CollidersLayerHelper.GetObjectType(collision.gameObject);
        switch (type)
        {
            case CollidersLayerHelper.ObjectType.Immune:
            case CollidersLayerHelper.ObjectType.Object:
                {
                    if (m_ColliderEventStay != null)
                    {
                        var target = CollidersLayerHelper.GetBaseObject(collision);
                        if (target != null)
                        {
                            m_ColliderEventStay(target);
                        }
                    }
                    break;
                }
            case CollidersLayerHelper.ObjectType.DeadLayer:
                {
                    if (m_ColliderEventStayDead != null)
                    {
                        var target = CollidersLayerHelper.GetBaseObject(collision);
                        if (target != null)
                        {
                            m_ColliderEventStayDead(target);
                        }
                    }
                    break;
                }
            // Spell hits are handled only here; enter and exit ignore this category.
            case CollidersLayerHelper.ObjectType.Spell:
                {
                    if (m_ColliderEventStayCallBack != null)
                    {
                        var spell = collision.GetComponent<SpellTrigger>();
                        if (spell != null)
                        {
                            m_ColliderEventStayCallBack(spell);
                        }
                    }
                }
                break;
            case CollidersLayerHelper.ObjectType.CastingSpell:
                {
                    if (m_CastingSpellEventStayCallBack != null)
                    {
                        // Unlike enter and exit, the stay path fetches the CastingSpell component
                        // and skips colliders that lack one.
                        var spell = collision.GetComponent<CastingSpell>();
                        if (spell != null)
                        {
                            m_CastingSpellEventStayCallBack(spell);
                        }
                    }
                }
                break;
        }
    }
}
