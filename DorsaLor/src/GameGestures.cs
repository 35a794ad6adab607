/*
 * Tracks up to two simultaneous touches and classifies each finished stroke into a game gesture. A
 * singleton built by Init owns a fixed array of GestureTouch slots. TouchBegan claims a free slot,
 * TouchMoved appends points and feeds the trail recognizer, and TouchEnded picks a type from the
 * recognizer's shape, a tap test or the outline matcher. When two fingers are down, the first to
 * lift is flagged and freed. When the second finger lifts, it can then be combined with the first
 * into a two-finger tap or an outward double swipe. Callers read results through GetGesture and
 * release slots with ClearTouch.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameGestures
{
    /// <summary>
    /// One finger's stroke: its point history, timing, recognizer link and the gesture type decided
    /// for it. A touchId of -1 marks the slot as free for the next TouchBegan.
    /// </summary>
    public class GestureTouch
    {
        public int touchId = -1;
        public List<Vector2> touchPoints = new List<Vector2>();
        public Transform m_TrailTrm;

        /// <summary>
        /// Set only when gesture drawing is on, and TouchEnded classifies a stroke only while this
        /// is non-null.
        /// </summary>
        public GestureRecognizer m_Recognizer;
        /// <summary>
        /// Cast point stored at recognition time for ticks and two-finger taps; GetCastPoint
        /// returns it for those types.
        /// </summary>
        public Vector2 m_CastPoint;

        public float startTouchTime;
        public float endTouchTime;
        public GestureType type;

        /// <summary>
        /// Set on the finger that lifts while another claimed finger is still down, so that the
        /// later finger can be paired with it in CheckForMultiGesture.
        /// </summary>
        public bool b_WillBeUsedForMultiTouch;
        /// <summary>
        /// Set while the slot stays claimed for the recognizer's waiting animation; TouchEnded does
        /// not pick such a slot as a pairing partner.
        /// </summary>
        public bool b_WaitingForAnimation;
        /// <summary>
        /// Once set, the next TouchEnded on this slot reports TouchFinished instead of classifying
        /// the stroke again.
        /// </summary>
        public bool b_AlreadyRecognized;

        public Vector2 m_ReturnPoint;

        /// <summary>
        /// Aborts the stroke: it drops the trail if there is one, blocks later recognition, clears
        /// the type and frees the slot.
        /// </summary>
        public void CancelGesture()
        {
            if (m_TrailTrm != null)
            {
                CameraTrail ct = m_TrailTrm.GetComponent<CameraTrail>();
                ct.RemoveTrail();
            }
            MarkAsRecognized();
            type = GestureType.None;
            RemoveGesture();
        }

        public void MarkAsRecognized()
        {
            b_AlreadyRecognized = true;
        }

        public Vector2 GetFirstPoint()
        {
            return touchPoints[0];
        }

        /// <summary>
        /// Frees the slot and releases the recognizer, but leaves the point list and type intact.
        /// CheckForMultiGesture relies on this when it reads a freed partner slot.
        /// </summary>
        public void RemoveGesture()
        {
            touchId = -1;
            if (m_Recognizer != null)
            {
                m_Recognizer.RemoveGesture();
                m_Recognizer = null;
            }
            b_WaitingForAnimation = false;
        }

        /// <summary>
        /// Keeps touchId, so the slot stays claimed, while the recognizer animates; the waiting
        /// flag excludes the slot from pairing in TouchEnded.
        /// </summary>
        public void SaveGestureForWaiting()
        {
            if (m_Recognizer != null)
            {
                m_Recognizer.AnimateWaiting();
            }
            b_WaitingForAnimation = true;
        }

        public Vector2 GetLastPoint()
        {
            return touchPoints[touchPoints.Count - 1];
        }

        /// <summary>
        /// A tap must be at most c_TapTime (2 s) old by UnnyNet.m_LastRealtime, with every point
        /// within c_TapDistance of the first on both axes. For example, with c_TapDistance at 10.8,
        /// a point 12 px right of the start fails the test.
        /// </summary>
        public bool CanBeTap()
        {
            if (UnnyNet.m_LastRealtime - startTouchTime >  c_TapTime)
            {
                return false;
            }

            for (int i = 1; i < touchPoints.Count; ++i)
            {
                if (Mathf.Abs(touchPoints[0].x - touchPoints[i].x) > GameGestures.c_TapDistance
                    || Mathf.Abs(touchPoints[0].y - touchPoints[i].y) > GameGestures.c_TapDistance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Triangle picks the point with the smallest y, searching from index 1, so point 0 is
        /// chosen only when no later point has a y below float.MaxValue, as with a single-point
        /// stroke. Swipe uses the midpoint of start and end, Circle and Infinity use the average of
        /// all points, and unlisted types use the last point.
        /// </summary>
        public Vector2 GetCastPoint()
        {
            switch (type)
            {
                case GestureType.TapTwoFingers:
                    return m_CastPoint;
                case GestureType.Triangle:
                    float lowestY = float.MaxValue;
                    int lowestPointid = 0;
                    for (int i = 1; i < touchPoints.Count; i++)
                    {
                        if (touchPoints[i].y < lowestY)
                        {
                            lowestPointid = i;
                            lowestY = touchPoints[i].y;
                        }
                    }
                    return touchPoints[lowestPointid];

                case GestureType.Swipe:
                    return (touchPoints[0] + touchPoints[touchPoints.Count - 1]) / 2;

                case GestureType.TickUp:
                case GestureType.TickLeft:
                case GestureType.TickRight:
                case GestureType.TickDown:
                    return m_CastPoint;

                case GestureType.Circle:
                case GestureType.Infinity:
                    return GetMiddlePoint();

                default:
                    return GetLastPoint();
            }
        }

        /// <summary>
        /// Unit vector from the first to the last point; Unity returns a zero vector when the two
        /// points coincide.
        /// </summary>
        public Vector2 GetTouchDirection()
        {
            return (touchPoints[touchPoints.Count - 1] - touchPoints[0]).normalized;
        }

        public Vector2 GetCenterPoint()
        {
            return (touchPoints[0] + touchPoints[touchPoints.Count - 1]) / 2;
        }

        /// <summary>
        /// Average of all recorded points; with an empty list the division by a zero count yields
        /// NaN components.
        /// </summary>
        public Vector2 GetMiddlePoint()
        {
            Vector2 p = Vector2.zero;
            foreach (Vector2 i in touchPoints)
            {
                p += i;
            }

            return p / touchPoints.Count;
        }

        /// <summary>
        /// Index found by integer division, so 10 points give index 2 here, and GetThreeQuaterPoint
        /// gives 30 / 4 = 7.
        /// </summary>
        public Vector2 GetQuaterPoint()
        {
            int numb = touchPoints.Count / 4;
            return touchPoints[numb];
        }

        public Vector2 GetThreeQuaterPoint()
        {
            int numb = (touchPoints.Count) * 3 / 4;
            return touchPoints[numb];
        }

        /// <summary>
        /// Point with the smallest y. If no point beats float.MaxValue, id stays -1 and the first
        /// point is returned; an empty list still throws on that access.
        /// </summary>
        public Vector2 GetLowestPoint()
        {
            float lowest = float.MaxValue;
            int id = -1;
            for (int i = 0; i < touchPoints.Count; ++i)
            {
                if (lowest > touchPoints[i].y)
                {
                    lowest = touchPoints[i].y;
                    id = i;
                }
            }

            if (id < 1)
            {
                return touchPoints[0];
            }
            return touchPoints[id];
        }
    }

    /// <summary>
    /// Kinds assigned to a GestureTouch. This class itself sets None, TouchStarted, TouchFinished,
    /// Tap, DoubleTap, TapTwoFingers, Swipe, SwipeFromPerson, DoubleSwipeOut and the four ticks; no
    /// code in this class assigns the other values.
    /// </summary>
    public enum GestureType
    {
        None = 0,
        TouchStarted = 1,
        TouchFinished = 2,
        Tap = 3,
        DoubleTap = 4,
        TapTwoFingers = 5,
        SwipeFromPerson = 6,
        Swipe = 7,
        AnySwipe = 8,
        DoubleSwipeOut = 9,
        Circle = 10,
        Triangle = 11,
        Rectangle = 12,
        Infinity = 13,
        TickUp = 14,
        TickLeft = 15,
        TickRight = 16,
        TickDown = 17,
        Star = 18,
        CameraRotation = 19,
        Locked = 20,
        Count = 21,
    }

    private struct LineParams
    {
        public Vector2 m_Direction;
        public Vector2 m_DirectionNormalized;
        public float m_Distance;
    }

    /// <summary>
    /// Number of tracked fingers; a third simultaneous touch finds no free slot and is ignored by
    /// TouchBegan.
    /// </summary>
    public const int c_TouchesCount = 2;
    /// <summary>
    /// Longest press, in seconds, that still counts as a tap in both CanBeTap and CheckForGesture.
    /// </summary>
    public const float c_TapTime = 2f;
    /// <summary>
    /// Two taps classified at most this many seconds apart form a DoubleTap.
    /// </summary>
    private const float c_DoubleTapTime = 0.3f;

    private bool m_DrawGestures = true;

    /// <summary>
    /// Per-axis tap tolerance in pixels. InitGestureTouch resets it to 1% of the screen width, for
    /// example 10.8 on a 1080-pixel-wide screen.
    /// </summary>
    public static float c_TapDistance = 10f;

    public GestureTouch[] m_GestureTouch;

    /// <summary>
    /// Marks a free slot, and is the same value that GestureTouch.touchId starts with.
    /// </summary>
    public const int m_CustomTouchId = -1; 

    /// <summary>
    /// Realtime of the last single tap, shared across slots for double-tap detection. It is reset
    /// to 0 after a DoubleTap, so a third quick tap counts as a new single Tap.
    /// </summary>
    static float m_LastTapTime;

    public static GameGestures m_Instance;

    /// <summary>
    /// Creates the singleton only once; ActivateGestures dereferences m_Instance without a check,
    /// so Init must run first.
    /// </summary>
    public static void Init()
    {
        if (m_Instance == null)
        {
            m_Instance = new GameGestures();
            m_Instance.InitGestureTouch();
        }
    }
    /// <summary>
    /// When this is off, TouchBegan creates no trail or recognizer, so TouchEnded leaves those
    /// strokes unclassified.
    /// </summary>
    public static void ActivateGestures(bool active)
    {
        m_Instance.m_DrawGestures = active;
    }

    void InitGestureTouch()
    {
        m_GestureTouch = new GestureTouch[c_TouchesCount];
        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            m_GestureTouch[i] = new GestureTouch();
        }
        c_TapDistance = Screen.width * 0.01f;
    }

    /// <summary>
    /// Claims the first free slot for a new finger and records its start point and time.
    /// </summary>
    public void TouchBegan(int touchId, Vector2 pos)
    {
        if (m_GestureTouch == null)
        {
            return;
        }

        //вдруг он завис где то
        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            // A slot already bound to this id is freed first, so one id never occupies two slots.
            if (m_GestureTouch[i].touchId == touchId)
            {
                m_GestureTouch[i].RemoveGesture();
            }
        }


        // If no slot is free, the touch is ignored. With drawing on, a missing trail prefab also
        // returns before the slot is claimed.
        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i].touchId == m_CustomTouchId)
            {
                if (m_DrawGestures)
                {
                    // The trail is parented to the camera 10 units ahead, so it sits in front of
                    // the view and moves with it.
                    GameObject trailGameo = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.NewGestures, true);

                    if (trailGameo != null)
                    {
                        Transform trailTrm = trailGameo.transform;
                        trailTrm.parent = CameraTracker.m_CameraTrm;
                        trailTrm.localPosition = Vector3.forward * 10;
                        trailTrm.localRotation = Quaternion.identity;
                        m_GestureTouch[i].m_Recognizer = trailGameo.GetComponent<GestureRecognizer>();
                    }
                    else
                    {
                        return;
                    }
                }
                m_GestureTouch[i].touchId = touchId;
                m_GestureTouch[i].touchPoints.Clear();
                m_GestureTouch[i].touchPoints.Add(pos);
                // Uses Time.realtimeSinceStartup, the same clock that CheckForGesture measures tap
                // duration with.
                m_GestureTouch[i].startTouchTime = Time.realtimeSinceStartup;
                m_GestureTouch[i].b_WillBeUsedForMultiTouch = false;
                // Clearing the recognized flag lets TouchEnded classify this new stroke.
                m_GestureTouch[i].type = GestureType.TouchStarted;
                m_GestureTouch[i].b_AlreadyRecognized = false;
                break;
            }
        }
    }

    /// <summary>
    /// Appends the point to the finger's stroke. For CameraRotation, it also turns the player's
    /// camera by the horizontal step as a fraction of screen width times 360 degrees, negated. For
    /// example, a 50 px move right on a 1000 px screen rotates by -18.
    /// </summary>
    public void TouchMoved(int touchId, Vector2 pos)
    {
        if (m_GestureTouch == null)
        {
            return;
        }

        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i].touchId == touchId)
            {
                m_GestureTouch[i].touchPoints.Add(pos);

                if (m_GestureTouch[i].m_Recognizer != null)
                {
                    m_GestureTouch[i].m_Recognizer.AddPoint(pos);
                }

                if (m_GestureTouch[i].type == GestureType.CameraRotation)
                {
                    // Count-2 is the previous point; TouchBegan already stored one, so the list
                    // holds at least two points here.
                    GameManager.GetGameManager().m_MyPlayer.RotateCamera(
                                - (pos.x- m_GestureTouch[i].touchPoints[m_GestureTouch[i].touchPoints.Count-2].x) /Screen.width*360);
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// Finishes a stroke. It classifies the stroke, then either pairs it with another finger still
    /// down or checks it against a finger that lifted earlier.
    /// </summary>
    public void TouchEnded(int touchId, Vector2 pos)
    {
        if (m_GestureTouch == null)
        {
            return;
        }

        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i].touchId == touchId)
            {
                if (m_GestureTouch[i].m_TrailTrm != null)
                {
                    CameraTrail ct = m_GestureTouch[i].m_TrailTrm.GetComponent<CameraTrail>();
                    ct.RemoveTrail();
                }
                
                m_GestureTouch[i].endTouchTime = Time.realtimeSinceStartup;

                // Without a recognizer (drawing off), nothing is classified and the slot stays
                // claimed.
                if (m_GestureTouch[i].m_Recognizer != null)
                {
                    // A stroke already handled during the drag only reports that it ended.
                    if (m_GestureTouch[i].b_AlreadyRecognized)
                    {
                        Debug.LogError("TouchFinished");
                        m_GestureTouch[i].type = GestureType.TouchFinished;
                    }
                    else
                    {
                        switch (m_GestureTouch[i].m_Recognizer.GetLastGesture())
                        {
                            // A line starting within 20% of screen width and 20% of height of the
                            // player's screen point counts as SwipeFromPerson. For example, on a
                            // 1000x2000 screen with the player at (500,1000), a start at
                            // (600,1300) gives 0.1 and 0.15, so SwipeFromPerson.
                            case GestureRecognizer.GestureType.Line:
                                GamePlayer player = GameManager.GetGameManager().m_MyPlayer;
                                if ((Mathf.Abs((m_GestureTouch[i].touchPoints[0].x - player.m_ScreenPointOfPlayer.x) / Screen.width) < 0.2f)
                                    && (Mathf.Abs((m_GestureTouch[i].touchPoints[0].y - player.m_ScreenPointOfPlayer.y) / Screen.height) < 0.2f))
                                {
                                    m_GestureTouch[i].type = GestureType.SwipeFromPerson;
                                }
                                else
                                {
                                    m_GestureTouch[i].type = GestureType.Swipe;
                                }
                                break;
                            // Ticks keep the recognizer's own cast point, which GetCastPoint later
                            // returns.
                            case GestureRecognizer.GestureType.TickUp:
                                m_GestureTouch[i].type = GestureType.TickUp;
                                m_GestureTouch[i].m_CastPoint = m_GestureTouch[i].m_Recognizer.CalculateCastPoint();
                                break;
                            case GestureRecognizer.GestureType.TickDown:
                                m_GestureTouch[i].type = GestureType.TickDown;
                                m_GestureTouch[i].m_CastPoint = m_GestureTouch[i].m_Recognizer.CalculateCastPoint();
                                break;
                            case GestureRecognizer.GestureType.TickRight:
                                m_GestureTouch[i].type = GestureType.TickRight;
                                m_GestureTouch[i].m_CastPoint = m_GestureTouch[i].m_Recognizer.CalculateCastPoint();
                                break;
                            case GestureRecognizer.GestureType.TickLeft:
                                m_GestureTouch[i].type = GestureType.TickLeft;
                                m_GestureTouch[i].m_CastPoint = m_GestureTouch[i].m_Recognizer.CalculateCastPoint();
                                break;
                            // All other shapes go through the tap test and then outline matching.
                            default:
                                CheckForGesture(m_GestureTouch[i]);
                                break;
                        }

                        // Looks for one other claimed finger that is not waiting. If this stroke
                        // is a Tap but that finger has moved or been held too long, both strokes
                        // are cancelled. Otherwise this stroke is flagged for pairing and the loop
                        // stops at that first partner.
                        for (int j = 0; j < m_GestureTouch.Length; ++j)
                        {
                            if (i != j && m_GestureTouch[j].touchId != m_CustomTouchId && !m_GestureTouch[j].b_WaitingForAnimation)
                            {
                                if ((m_GestureTouch[i].type == GestureType.Tap && !m_GestureTouch[j].CanBeTap()))
                                {
                                    m_GestureTouch[j].CancelGesture();
                                    m_GestureTouch[i].CancelGesture();
                                    return;
                                }
                                else
                                {
                                    m_GestureTouch[i].b_WillBeUsedForMultiTouch = true;
                                    break;
                                }
                            }
                        }
                        // With no partner down, the stroke is compared against any finger that
                        // lifted earlier. A flagged stroke is freed instead, keeping its points
                        // and type for its partner's later TouchEnded.
                        if (!m_GestureTouch[i].b_WillBeUsedForMultiTouch)
                        {
                            CheckForMultiGesture(m_GestureTouch[i]);
                        }
                        else
                        {
                            m_GestureTouch[i].RemoveGesture();
                        }
                    }                  
                }
            }
        }
    }

    /// <summary>
    /// Aborts the stroke bound to touchId and frees its slot.
    /// </summary>
    public void TouchCancelled(int touchId)
    {
        if (m_GestureTouch == null)
        {
            return;
        }

        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i].touchId == touchId)
            {
                m_GestureTouch[i].CancelGesture();
                break;
            }
        }
    }

    /// <summary>
    /// Returns the slot for touchId, or null when none matches or the slot is flagged for
    /// multi-touch pairing.
    /// </summary>
    public GestureTouch GetGesture(int touchId)
    {
        if (m_GestureTouch == null)
        {
            return null;
        }

        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i].touchId == touchId)
            {
                if (m_GestureTouch[i].b_WillBeUsedForMultiTouch)
                {
                    return null;
                }

                return m_GestureTouch[i];
            }
        }
        return null;
    }



    /// <summary>
    /// Releases the slot for touchId. With clear set to false, it keeps the slot claimed while the
    /// recognizer plays its waiting animation.
    /// </summary>
    public void ClearTouch(int touchId, bool clear = true)
    {
        if (m_GestureTouch == null)
        {
            return;
        }

        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i].touchId == touchId)
            {
                if (clear)
                {
                    m_GestureTouch[i].RemoveGesture();
                }
                else
                {
                    m_GestureTouch[i].SaveGestureForWaiting();
                }
            }
        }
    }

    /// <summary>
    /// Combines the just-ended stroke with a flagged one that lifted earlier, clearing the flag so
    /// each pairing is used once. Two Tap or DoubleTap strokes whose start points are 5% to 50% of
    /// the screen height apart become TapTwoFingers, cast at their midpoint; for example, 200 px
    /// apart on a 1000 px screen gives 0.2.
    /// </summary>
    void CheckForMultiGesture(GestureTouch gestureTouch)
    {
        if (m_GestureTouch == null)
        {
            return;
        }
        //вдруг они оба не сработали
        for (int i = 0; i < m_GestureTouch.Length; ++i)
        {
            if (m_GestureTouch[i] != gestureTouch && m_GestureTouch[i].b_WillBeUsedForMultiTouch && !gestureTouch.b_WillBeUsedForMultiTouch)
            {
                m_GestureTouch[i].b_WillBeUsedForMultiTouch = false;

                if ((m_GestureTouch[i].type == GestureType.Tap) ||
                    (m_GestureTouch[i].type == GestureType.DoubleTap))
                {
                    if ((gestureTouch.type == GestureType.Tap) ||
                        (gestureTouch.type == GestureType.DoubleTap))
                    {
                        float dist = (gestureTouch.GetFirstPoint() - m_GestureTouch[i].GetFirstPoint()).magnitude / Screen.height;
                        if (dist > 0.05f && dist < 0.5f)
                        {
                            gestureTouch.m_CastPoint = (gestureTouch.touchPoints[0] + m_GestureTouch[i].touchPoints[0]) / 2;
                            gestureTouch.type = GestureType.TapTwoFingers;
                            // This callback comes after the one CheckForGesture already sent if
                            // this stroke was a single Tap.
                            GUIEventManager.OnGestureRecognitionClbck(gestureTouch);
                        }
                    }
                }

                //двойные свайпы наружу
                if ((m_GestureTouch[i].type == GestureType.Swipe) ||
                    (m_GestureTouch[i].type == GestureType.SwipeFromPerson))
                {
                    if ((gestureTouch.type == GestureType.Swipe) ||
                        (gestureTouch.type == GestureType.SwipeFromPerson))
                    {
                        // Compares the first segment of each swipe. A negative dot product means
                        // they start more than 90 degrees apart; for example, (1,0) and (-1,0.2)
                        // give -1. Each swipe needs at least two points here.
                        Vector2 p1 = m_GestureTouch[i].touchPoints[1] - m_GestureTouch[i].touchPoints[0];
                        Vector2 p2 = gestureTouch.touchPoints[1] - gestureTouch.touchPoints[0];
                        float value = Vector2.Dot(p1, p2);
                        if (value < 0)
                        {
                            gestureTouch.type = GestureType.DoubleSwipeOut;
                        }                            
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the tap test first: the press must be within c_TapTime, with every point within
    /// c_TapDistance of the first on both axes. A tap within c_DoubleTapTime of the previous one
    /// becomes DoubleTap; otherwise it is a Tap and is reported at once. Anything held longer or
    /// moved further goes to ComplexOutline for shape matching.
    /// </summary>
    void CheckForGesture(GestureTouch gestureTouch)
    {
        if (m_GestureTouch == null)
        {
            return;
        }
        //точки
        float realtime = Time.realtimeSinceStartup;
        bool isTap = true;
        if (realtime - gestureTouch.startTouchTime <= c_TapTime)
        {
            for (int i = 1; i < gestureTouch.touchPoints.Count; ++i)
            {
                if (Mathf.Abs(gestureTouch.touchPoints[0].x - gestureTouch.touchPoints[i].x) <= c_TapDistance
                && Mathf.Abs(gestureTouch.touchPoints[0].y - gestureTouch.touchPoints[i].y) <= c_TapDistance)
                {
                    continue;
                }
                isTap = false;
                break;
            }

            if (isTap)
            {
                // For example, a previous tap at 5.0 s and this one at 5.2 s gives 0.2, which is
                // at most 0.3, so DoubleTap. A DoubleTap is not sent to GUIEventManager here.
                if (realtime - m_LastTapTime <= c_DoubleTapTime)
                {
                    gestureTouch.type = GestureType.DoubleTap;
                    m_LastTapTime = 0;
                }
                else
                {
                    gestureTouch.type = GestureType.Tap;
                    m_LastTapTime = realtime;

                    GUIEventManager.OnGestureRecognitionClbck(gestureTouch);
                }
                return;
            }
        }

        gestureTouch.type = ComplexOutline.m_Instance.RetrieveGesture(gestureTouch);
    }
}
