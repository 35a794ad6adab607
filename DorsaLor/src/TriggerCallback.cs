/*
 * Forwards trigger enter, stay and exit events to three assignable delegates, passing the other
 * collider's GameObject and skipping any delegate that is null. It also schedules the end of this
 * object's life after a delay. While the timer runs, the object is registered with the GameManager
 * through AddObjectWithoutTrigger and is removed just before release. Then it goes back to
 * PrefabsBuffer, or a caller callback runs instead. An inactive object cannot run a coroutine, so
 * it is released or the callback is invoked at once, without registering.
 */
using System.Collections;
using UnityEngine;

public class TriggerCallback : MonoBehaviour
{
    public delegate void CollisionEventCallBackHandler(GameObject obj);

     public CollisionEventCallBackHandler m_ColliderEventStartCallBack;
     public CollisionEventCallBackHandler m_ColliderEventStay;
     public CollisionEventCallBackHandler m_ColliderEventFinishCallBack;

     /// <summary>
     /// After this, trigger events reach no handler until new ones are assigned.
     /// </summary>
     public void ClearCallbacks()
     {
         m_ColliderEventStartCallBack = m_ColliderEventStay = m_ColliderEventFinishCallBack = null;
     }

     void OnTriggerEnter(Collider collision)
     {
         if (m_ColliderEventStartCallBack != null)
         {
            m_ColliderEventStartCallBack(collision.gameObject);
         }
     }

     void OnTriggerStay(Collider collision)
     {
         if (m_ColliderEventStay != null)
         {
            m_ColliderEventStay(collision.gameObject);
         }
     }

     void OnTriggerExit(Collider collision)
     {
         if (m_ColliderEventFinishCallBack != null)
         {
            m_ColliderEventFinishCallBack(collision.gameObject);
         }
     }


    /// <summary>
    /// Waits in scaled game time, unregisters, then hands the object back to the prefab buffer.
    /// </summary>
    IEnumerator DestroyObject(float timeOut, GameManager manager)
    {
        yield return new WaitForSeconds(timeOut);
        manager.RemoveObjectWithoutTrigger(gameObject);
        PrefabsBuffer.LetPrefabGo(this.gameObject, null, false);
    }

    /// <summary>
    /// The activeInHierarchy check is needed because a coroutine cannot start on an inactive
    /// object; that branch skips registration and releases immediately.
    /// </summary>
    public void StartDestroyCalculation(float timeOut, GameManager manager)
    {
        if (gameObject.activeInHierarchy)
        {
            manager.AddObjectWithoutTrigger(gameObject);
            StartCoroutine(DestroyObject(timeOut, manager));
        }
        else
        {
            PrefabsBuffer.LetPrefabGo(this.gameObject, null, false);
        }
    }

    /// <summary>
    /// Same timing as the other overload, but the callback replaces the release into the prefab
    /// buffer.
    /// </summary>
    IEnumerator DestroyObject(float timeOut, GameManager manager, System.Action callback)
    {
        yield return new WaitForSeconds(timeOut);
        manager.RemoveObjectWithoutTrigger(gameObject);
        callback();
    }

    public void StartDestroyCalculation(float timeOut, GameManager manager, System.Action callback)
    {
        if (gameObject.activeInHierarchy)
        {
            manager.AddObjectWithoutTrigger(gameObject);
            StartCoroutine(DestroyObject(timeOut, manager, callback));
        }
        else
        {
            callback();
        }
    }
}
