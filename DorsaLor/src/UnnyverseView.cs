/*
 * Moves a camera out to a displaced view and back as a small state machine: None, ZoomingOut,
 * Active, ZoomingIn, then None again. Activate stores the camera, its position and the input
 * controller's camera distance, so it must run before Update or DeactivateInstantly. Each zoom
 * step interpolates both the position and the distance by the same factor. Update returns true
 * while the view is in any state other than None. The opened and hidden callbacks run once and are
 * then cleared.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnnyverseView
{
    private enum State
    {
        None,
        ZoomingOut,
        Active,
        ZoomingIn,
    }

    private const float ZoomOutTime = 0.5f;
    private const float ZoomInTime = 0.5f;

    /// <summary>
    /// Applied along the camera's right, up and forward axes to form the zoomed-out target point.
    /// </summary>
    public Vector3 m_Displacement = new Vector3(-80, 50, -500);

    public UnityAction m_UnnyverseViewOpened;
    public UnityAction m_UnnyverseViewHiden;

    private State m_State = State.None;
    private Vector3 m_SavedPosition;
    private float m_SavedDistance;
    private Transform m_Camera;
    private InputControllerBuildings m_Input;
    private float m_Time;

    public void Activate(Transform cam)
    {
        m_State = State.ZoomingOut;
        m_SavedPosition = cam.position;
        m_Camera = cam;
        m_Input = InputControllerBuildings.m_Instance;
        m_SavedDistance = m_Input.m_CameraDistance;
        m_Time = 0;
    }

    public void Deactivate()
    {
        m_State = State.ZoomingIn;
        m_Time = 0;
    }

    public void DeactivateInstantly()
    {
        m_State = State.None;
        // Setting m_Time to ZoomInTime makes k zero, so the camera snaps straight back to the
        // saved position and distance.
        m_Time = ZoomInTime;

        if (m_UnnyverseViewHiden != null)
        {
            m_UnnyverseViewHiden.Invoke();
            // Cleared after invoking, so each later close needs the callback assigned again.
            m_UnnyverseViewHiden = null;
        }

        float	k = (1 - m_Time / ZoomInTime);

        m_Camera.position = Vector3.Lerp(m_SavedPosition, m_Camera.right * m_Displacement.x + m_Camera.up * m_Displacement.y + m_Camera.forward * m_Displacement.z, k);
        m_Input.m_CameraDistance = m_SavedDistance + (Mathf.Abs(m_Displacement.z) - m_SavedDistance) * k;
    }

    public bool IsActive()
    {
        return (m_State != State.None);
    }

    public bool Update(float deltaTime)
    {
        switch (m_State)
        {
            case State.ZoomingOut:
                m_Time += deltaTime;

                if (m_Time >= ZoomOutTime)
                {
                    m_Time = ZoomOutTime;
                    m_State = State.Active;
                    if (m_UnnyverseViewOpened != null)
                    {
                        m_UnnyverseViewOpened.Invoke();
                        m_UnnyverseViewOpened = null;
                    }
                }

                {
                    // At m_Time 0.25 k is 0.5, so the distance is halfway from the saved value to
                    // |m_Displacement.z|, which is 500 by default.
                    float k = m_Time / ZoomOutTime;

                    m_Camera.position = Vector3.Lerp(m_SavedPosition, m_Camera.right * m_Displacement.x + m_Camera.up * m_Displacement.y + m_Camera.forward * m_Displacement.z, k);
                    m_Input.m_CameraDistance = m_SavedDistance + (Mathf.Abs(m_Displacement.z) - m_SavedDistance) * k;
                }

                return true;

            case State.ZoomingIn:
                m_Time += deltaTime;

                if (m_Time >= ZoomInTime)
                {
                    m_Time = ZoomInTime;
                    m_State = State.None;
                    if (m_UnnyverseViewHiden != null)
                    {
                        m_UnnyverseViewHiden.Invoke();
                        m_UnnyverseViewHiden = null;
                    }
                }
                {
                    // k runs from 1 down to 0, retracing the zoom-out path backwards.
                    float k = (1 - m_Time / ZoomInTime);

                    m_Camera.position = Vector3.Lerp(m_SavedPosition, m_Camera.right * m_Displacement.x + m_Camera.up * m_Displacement.y + m_Camera.forward * m_Displacement.z, k);
                    m_Input.m_CameraDistance = m_SavedDistance + (Mathf.Abs(m_Displacement.z) - m_SavedDistance) * k;
                }

                return true;

            case State.Active:
                return true;
        }

        // Only the None state returns false.
        return false;
    }
}
