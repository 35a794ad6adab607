/*
 * Destroys its game object outright m_iTimeOut seconds after Start, without any pool.
 */
using System.Collections;
using UnityEngine;

public class ObjDestruction2 : MonoBehaviour
{
    public float m_iTimeOut = 5;

    IEnumerator DestroyObject ()
    {
        yield return new WaitForSeconds (m_iTimeOut);
        Destroy(gameObject);
    }

    private void Start ()
    {
        StartCoroutine(DestroyObject ());
    }
}
