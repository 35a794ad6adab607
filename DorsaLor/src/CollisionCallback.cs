/*
 * Forwards Unity's non-trigger collision enter, stay and exit messages to optional delegate
 * fields, passing the other object's GameObject with no layer filtering or component lookup.
 */
using UnityEngine;

public class CollisionCallback : MonoBehaviour
{
    public delegate void CollisionEventCallBackHandler(GameObject obj);

    public CollisionEventCallBackHandler m_ColliderEventStartCallBack;
    public CollisionEventCallBackHandler m_ColliderEventStay;
    public CollisionEventCallBackHandler m_ColliderEventFinishCallBack;

    private void OnCollisionEnter(Collision collision)
    {
        if (m_ColliderEventStartCallBack != null)
        {
            m_ColliderEventStartCallBack(collision.gameObject);
        }
    }

    /// <summary>
    /// Runs every physics step while contact persists, so its handler fires repeatedly.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (m_ColliderEventStay != null)
        {
            m_ColliderEventStay(collision.gameObject);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (m_ColliderEventFinishCallBack != null)
        {
            m_ColliderEventFinishCallBack(collision.gameObject);
        }
    }
}
