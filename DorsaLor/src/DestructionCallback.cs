/*
 * Invokes the m_OnDestroy delegate, when one is assigned, as Unity destroys this component.
 */
using UnityEngine;

public class DestructionCallback : MonoBehaviour
{
    public delegate void EventCallBackHandler();

    public EventCallBackHandler m_OnDestroy;

    void OnDestroy()
    {
        if (m_OnDestroy != null)
        {
            m_OnDestroy();
        }
    }
}
