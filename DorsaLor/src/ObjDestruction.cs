/*
 * Hands a pooled object back to PrefabsBuffer m_iTimeOut seconds after it becomes active, and
 * again after each later re-enable. m_Destroying marks a pending return; the timer and OnDisable
 * act only while it is set and clear it, so they release the object once.
 */
using System.Collections;
using UnityEngine;

public class ObjDestruction : MonoBehaviour
{
    public float m_iTimeOut = 5;

    private bool m_Started;
    private bool m_Destroying;
    
    /// <summary>
    /// The first OnEnable runs before Start, so m_Started prevents a double launch. Later enables
    /// relaunch the timer because deactivation stops running coroutines.
    /// </summary>
    public void OnEnable ()
    {
        if (m_Started)
        {
            Launch();
        }
    }

    private void Launch()
    {
        m_Destroying = true;
        StartCoroutine(DestroyObject ());
    }

    private void Start ()
    {
        m_Started = true;
        Launch();
    }

    IEnumerator DestroyObject ()
    {
        yield return new WaitForSeconds (m_iTimeOut);
        if (m_Destroying)
        {
            m_Destroying = false;
            PrefabsBuffer.LetPrefabGo(gameObject);
        }
    }

    public void DestroyNow()
    {
        m_Destroying = false;
        StopCoroutine(DestroyObject());
        PrefabsBuffer.LetPrefabGo(gameObject);
    }

    private void OnDisable()
    {
        if (m_Destroying)
        {
            m_Destroying = false;
            PrefabsBuffer.TryToTakeTheObjectBack(gameObject);
        }
    }
}
