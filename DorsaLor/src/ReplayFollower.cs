/*
 * Keeps the main camera behind and above the player it is attached to. The position is rebuilt
 * each LateUpdate from the player's up vector and camera-forward vector, and the most recently
 * started instance is published in m_Instance.
 */
using UnityEngine;

public class ReplayFollower : MonoBehaviour
{
    private GamePlayer m_Player;
    private Transform m_Camera;

    public static ReplayFollower m_Instance;

    public const float m_CameraDistanceAway = 30f;
    public const float m_CameraDistanceUp = 40f;
    /// <summary>
    /// A shared multiplier for both offsets; it changes the distance without changing the viewing
    /// angle.
    /// </summary>
    public static float m_CameraDistance = 1.0f;

    // Use this for initialization
    void Start()
    {
        m_Player = GetComponent<GamePlayer>();
        m_Camera = CameraTracker.m_CameraTrm;

        m_Instance = this;
    }

    Vector3 GetCameraLookAtPoint()
    {
        return m_Player.m_Transform.position;
    }

    float GetCameraDistanceUp()
    {
        return m_CameraDistanceUp * m_CameraDistance;
    }

    float GetCameraDistanceAway()
    {
        return m_CameraDistanceAway * m_CameraDistance;
    }

    public Vector3 GetCameraPosition()
    {
        Vector3 position = GetCameraLookAtPoint();
        position += m_Player.m_Transform.up * GetCameraDistanceUp();
        position -= GetCameraDistanceAway() * m_Player.GetCameraForwardVector();

        return position;
    }

    void ApplyCameraPosition()
    {
        Vector3 position = GetCameraPosition();

        // With the default offsets the angle is atan2(30, 40), so cos is 0.8 and sin is 0.6. The
        // resulting up vector, 0.8·forward + 0.6·up, is perpendicular to the view from camera to
        // player (30·forward − 40·up) when forward and up are perpendicular.
        float angle = Mathf.Atan2(GetCameraDistanceAway(), GetCameraDistanceUp());
        Vector3 upVector = m_Player.GetCameraForwardVector() * Mathf.Cos(angle) + Mathf.Sin(angle) * m_Player.m_Transform.up;
        upVector.Normalize();
        Vector3 lookAtPoint = GetCameraLookAtPoint();


        m_Camera.position = position;
        m_Camera.LookAt(lookAtPoint, upVector);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if(m_Player != null)
        {
            ApplyCameraPosition();
        }
    }
}
