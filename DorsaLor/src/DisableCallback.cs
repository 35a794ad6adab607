/*
 * Raises an event whenever this component is disabled, passing itself so one handler can tell
 * senders apart.
 */
using UnityEngine;

public class DisableCallback : MonoBehaviour
{
    public delegate void EventDisable(DisableCallback script);

    public event EventDisable m_EventDisable;

    private void OnDisable()
    {
        if (m_EventDisable != null)
        {
            m_EventDisable(this);
        }
    }
}
