/*
 * Turns short touches into tap events. Update watches Input.touches; when a touch ends or is
 * cancelled within c_TapTime seconds of a touch beginning, its release point is scaled to 0–1
 * screen fractions and checked against TapRangeX and TapRangeY before the listeners run.
 */
using UnityEngine;
using UnityEngine.Events;

public class TapCatcher : MonoBehaviour
{
    /// <summary>
    /// x is the lower and y the upper accepted fraction; the defaults accept the whole screen.
    /// </summary>
    public Vector2 TapRangeX = new Vector2(0f, 1f);
    public Vector2 TapRangeY = new Vector2(0f, 1f);

    public static float c_TapDistance = 10f;
    public const float c_TapTime = 0.3f;
    /// <summary>
    /// One flag and one start time serve all touches, so any touch that begins restarts the timing.
    /// </summary>
    private bool m_TapCharged = false;
    private Vector3 m_LastPoint;
    private float m_TouchStartTime;

    private UnityEngine.Events.UnityAction m_Callback;

    public void AddTapListener(UnityEngine.Events.UnityAction callback)
    {
        m_Callback += callback;
    }

    public void RemoveTapListener(UnityEngine.Events.UnityAction callback)
    {
        m_Callback -= callback;
    }
    void TapHappened(float x, float y)
    {
        if (x >= TapRangeX.x &&
            x <= TapRangeX.y &&
            y >= TapRangeY.x &&
            y <= TapRangeY.y &&
            m_Callback != null)
        {
            m_Callback();
        }
    }

    void Update()
    {
        foreach (Touch t in Input.touches)
        {
            switch (t.phase)
            {
                case TouchPhase.Began:
                    m_TapCharged = true;
                    m_TouchStartTime = Time.realtimeSinceStartup;
                    break;

                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                    if (m_TapCharged)
                    {
                        m_TapCharged = false;
                        // Example: a release at (540, 480) on a 1080×1920 screen gives (0.5,
                        // 0.25).
                        if (Time.realtimeSinceStartup - m_TouchStartTime <= c_TapTime)
                        {
                            TapHappened(t.position.x / Screen.width, t.position.y / Screen.height);
                        }
                    }
                    break;
            }
        }
    }
}
