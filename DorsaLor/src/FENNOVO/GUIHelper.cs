/*
 * Drives an on-screen hand that demonstrates input, in three modes chosen by the StartAnimation
 * overloads or StartFollowAnimation: a repeating tap over a world object or UI element, a drag
 * from a UI element toward a screen-fraction displacement, and gesture strokes traced through a
 * list of points. Each start call stores the parent scale provider, picks the one- or two-finger
 * hand through InitAnimation, and places the hand. Update then runs the matching Play method every
 * frame while m_Animate is set. Gesture points are offsets from the followed object's projected
 * canvas point, which is recomputed every frame, and SetupGesturePicture stretches a matching
 * gesture image over the path. StopAnimation clears the mode and hides both hands and the four
 * gesture images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIHelper : MonoBehaviour
    {
        public enum AnimationType
        {
            None,
            Drag,
            Tap,
            Circle,
            Tick,
            Swipe,
            Gesture
        }

        /// <summary>
        /// Phases of one looping drag or gesture cycle, run in declaration order: show, pause,
        /// move, pause, hide, then back to Appear.
        /// </summary>
        public enum State
        {
            Appear,
            WaitTapped1,
            Drag,
            WaitTapped2,
            Disappear
        }

        public RectTransform m_RTransform;

        [Header("Gesture images")]
        public RectTransform m_TickUp;
        public RectTransform m_TickDown;
        public RectTransform m_Swipe;
        public RectTransform m_TickRight;

        [Header("two fingers")]
        public Animator m_SingleAnimator;
        public GameObject m_SingleCircle;
        public GameObject m_HandTwo;
        public RectTransform m_TrailMark;

        [Header("three fingers")]
        public Animator m_DoubleAnimator;
        public GameObject m_DoubleCircle1;
        public GameObject m_DoubleCircle2;
        public GameObject m_HandThree;

        public GameObject m_Single;
        public GameObject m_Double;

        /// <summary>
        /// Timings in seconds. In tap mode c_TimeToPress and c_TimeToNormal are the pressed and
        /// released parts of a 1.5 s cycle. In drag mode c_TimeToPress also marks when movement
        /// starts.
        /// </summary>
        const float c_TimeToPress = 0.5f;
        const float c_TimeToNormal = 1.0f;
        /// <summary>
        /// Gesture mode multiplies this by the parent width, so 0.3 × 800 gives 240 canvas units
        /// per second.
        /// </summary>
        const float c_DragVelocity = 0.3f; //screen part per second
        const float c_AppearTime = 0.3f;
        const float c_WaitTapTime1 = 0.2f;
        const float c_WaitTapTime2 = 0.2f;
        const float c_DisappearTime = 0.3f;
        const float m_TrailTime = 3.0f;

        AnimationType m_AnimType;
        GameGestures.GestureType m_GestureType;
        bool m_Animate;
        bool m_IsPressed;
        /// <summary>
        /// Meaning depends on mode. In tap mode it counts down to the next press toggle. In drag
        /// mode it is time since the cycle began, so its thresholds are absolute. In gesture mode
        /// it is time since the last reset, which Appear, WaitTapped1, WaitTapped2 and Disappear
        /// perform when they end.
        /// </summary>
        float m_Time;
        float m_DragTime;
        /// <summary>
        /// Drag target as fractions of the parent width and height, converted to screen units in
        /// PlayDragAnimation.
        /// </summary>
        Vector2 m_Displacement;
        Vector2 m_CurrDragPos;

        private State _State;
        private State m_State
        {
            get { return _State; }
            set
            {
                _State = value;
            }
        }

        float m_TimeToStop;
        float m_TimeToNormal;
        float m_AnimateTime;
        /// <summary>
        /// World object whose projected point anchors tap-follow and gesture hands. The UI overload
        /// of StartAnimation clears it and sets m_GUIObjToFollow instead, a UI transform whose
        /// world position the hand copies.
        /// </summary>
        Transform m_ObjToFollow;
        Transform m_GUIObjToFollow;

        /// <summary>
        /// Gesture path in canvas units, relative to the followed object's point, or absolute when
        /// nothing is followed. m_CurrentPoint is the index of the last point reached.
        /// </summary>
        List<Vector2> m_PointsToUse;
        int m_CurrentPoint;

        /// <summary>
        /// The hand being moved, either m_Single's or m_Double's RectTransform, as chosen by
        /// SetFingers. Every start call goes through InitAnimation before it writes positions.
        /// </summary>
        RectTransform m_RTransformToWork;

        ICanParentScale m_Parent;

        public void SetInitialState()
        {
            m_Single.SetActive(false);
            m_Double.SetActive(false);
        }

        /// <summary>
        /// Starts a looping gesture demo. It builds the path as fractions of the parent size,
        /// enables the gesture's image, puts the hand on the first point plus the followed point,
        /// and sizes the image. With an 800×600 parent, for example, the Tap point is (600, 450).
        /// TickLeft and Infinity build no new path here.
        /// </summary>
        public void StartAnimation(GameGestures.GestureType gesture, ICanParentScale parent, BaseObject enemy = null)
        {
            m_Parent = parent;
            float w = m_Parent.GetWidth();
            float h = m_Parent.GetHeight();

            m_GUIObjToFollow = null;

            // Only a non-null enemy replaces the followed object. StopAnimation is what clears it.
            if (enemy != null)
                m_ObjToFollow = enemy.m_Transform;

            // InitAnimation selects the hand and its circles, and the positioning after the switch
            // writes to the m_RTransformToWork it sets.
            InitAnimation(AnimationType.Gesture, gesture);
            switch(gesture)
            {
                case GameGestures.GestureType.Tap:
                    m_PointsToUse = new List<Vector2>();
                    m_CurrentPoint = 0;
                    m_PointsToUse.Add(new Vector2(w * 0.75f, h * 0.75f));
                    break;
                // The two placeholder points are replaced right away, so the stroke runs from the
                // player to the followed object.
                case GameGestures.GestureType.SwipeFromPerson:
                    {
                        m_PointsToUse = new List<Vector2>();
                        m_CurrentPoint = 0;
                        m_PointsToUse.Add(new Vector2(w * 0f, h * 0f));
                        m_PointsToUse.Add(new Vector2(w * 0.25f, h * 0.25f));
                        RecalculatePointsForSwipe();
                        m_Swipe.gameObject.SetActive(true);
                    }
                    break;
                // Short diagonal stroke up and to the right. With 800×600 it runs from (-80, -60)
                // to (40, 30) around the followed point.
                case GameGestures.GestureType.Swipe:
                    {
                        m_PointsToUse = new List<Vector2>();
                        m_CurrentPoint = 0;
                        m_PointsToUse.Add(new Vector2(-w * 0.1f, -h * 0.1f));
                        m_PointsToUse.Add(new Vector2(w * 0.05f, h * 0.05f));
                        m_Swipe.gameObject.SetActive(true);
                    }
                    break;
                // Inverted V: start down-left, rise to an apex at 0.2 of the height, then go
                // down-right.
                case GameGestures.GestureType.TickUp:
                    m_PointsToUse = new List<Vector2>();
                    m_CurrentPoint = 0;
                    m_PointsToUse.Add(new Vector2(-w * 0.1f, -h * 0.15f));
                    m_PointsToUse.Add(new Vector2(w * 0.0f, h * 0.2f));
                    m_PointsToUse.Add(new Vector2(w * 0.1f, -h * 0.15f));
                    m_TickUp.gameObject.SetActive(true);
                    break;
                // V shape, the vertical mirror of TickUp.
                case GameGestures.GestureType.TickDown:
                    m_PointsToUse = new List<Vector2>();
                    m_CurrentPoint = 0;
                    m_PointsToUse.Add(new Vector2(-w * 0.1f, h * 0.15f));
                    m_PointsToUse.Add(new Vector2(0.0f, -h * 0.2f));
                    m_PointsToUse.Add(new Vector2(w * 0.1f, h * 0.15f));
                    m_TickDown.gameObject.SetActive(true);
                    break;
                case GameGestures.GestureType.TickLeft:
                    break;
                case GameGestures.GestureType.Infinity:
                    break;
                // Two-finger tap at the object's projected point, or at the same fixed spot as Tap
                // when nothing is followed. PlayGestureAnimation later pins the hand to the
                // object.
                case GameGestures.GestureType.TapTwoFingers:
                    m_PointsToUse = new List<Vector2>();
                    m_CurrentPoint = 0;
                    if (m_ObjToFollow != null)
                        m_PointsToUse.Add(ConvertObjPositionToGUIPoint());
                    else
                       m_PointsToUse.Add(new Vector2(w * 0.75f, h * 0.75f));
                    break;
                // Right-pointing arrow: upper left, then the tip at right middle, then lower left.
                case GameGestures.GestureType.TickRight:
                    m_PointsToUse = new List<Vector2>();
                    m_CurrentPoint = 0;
                    m_PointsToUse.Add(new Vector2(-w * 0.1f, h * 0.15f));
                    m_PointsToUse.Add(new Vector2(w * 0.15f, 0.0f));
                    m_PointsToUse.Add(new Vector2(-w * 0.1f, -h * 0.15f));
                    m_TickRight.gameObject.SetActive(true);
                    break;
            }

            m_State = State.Appear;

            // off is the followed object's canvas point, and every path offset is added to it.
            Vector2 off = m_ObjToFollow != null ? ConvertObjPositionToGUIPoint() : Vector2.zero;

            if (m_PointsToUse != null && m_PointsToUse.Count > 0)
                m_RTransformToWork.anchoredPosition = m_PointsToUse[0] + off;

            m_Time = 0;

            // Sizing the image here makes it correct from the first frame, before Update runs.
            SetupGesturePicture(off);
        }

        /// <summary>
        /// Returns zero when nothing is followed, so path points then act as absolute canvas
        /// positions.
        /// </summary>
        Vector2 ConvertObjPositionToGUIPoint()
        {
            if (m_ObjToFollow == null)
                return Vector2.zero;

            return ConvertObjPositionToGUIPoint(m_ObjToFollow);
        }

        /// <summary>
        /// Projects a point 1.5 world units along the transform's up axis to screen pixels, then
        /// divides by the parent scale to get canvas units. Screen (960, 540) at scale 2, for
        /// example, gives (480, 270). The Vector2 conversion drops the depth component.
        /// </summary>
        Vector2 ConvertObjPositionToGUIPoint(Transform trm)
        {
            Vector2 pos = CameraTracker.m_Camera.WorldToScreenPoint(trm.position + trm.up * 1.5f);
            pos /= m_Parent.GetScale();

            return pos;
        }

        /// <summary>
        /// Among gestures only TapTwoFingers uses the two-finger hand, and only Tap and
        /// TapTwoFingers show circles. Outside gesture mode the single hand is used, and circles
        /// show only for AnimationType.Tap.
        /// </summary>
        void InitAnimation(AnimationType type, GameGestures.GestureType gtype)
        {
            m_AnimType = type;
            m_Animate = true;
            m_GestureType = gtype;

            bool useCircle = false;

            if (type == AnimationType.Gesture)
            {
                useCircle = gtype == GameGestures.GestureType.Tap || gtype == GameGestures.GestureType.TapTwoFingers;
                SetFingers(!(gtype == GameGestures.GestureType.TapTwoFingers), useCircle);
            }
            else
            {
                useCircle = type == AnimationType.Tap;
                SetFingers(true, useCircle);
            }
        }

        /// <summary>
        /// Activates exactly one hand and its circles. That hand's animator is enabled only when
        /// circles show, so the press animation runs only for taps.
        /// </summary>
        void SetFingers(bool one, bool useCircle = false)
        {
            m_Single.SetActive(one);
            m_SingleCircle.SetActive(one && useCircle);
            m_RTransformToWork = one ? m_Single.transform as RectTransform : m_Double.transform as RectTransform;

            m_Double.SetActive(!one);
            m_DoubleCircle1.SetActive(!one && useCircle);
            m_DoubleCircle2.SetActive(!one && useCircle);

            m_SingleAnimator.enabled = one && useCircle;
            m_DoubleAnimator.enabled = !one && useCircle;
        }

        /// <summary>
        /// Starts a non-gesture hand over a world object. A null transform returns early and leaves
        /// the current animation running.
        /// </summary>
        public void StartFollowAnimation(Transform trs, AnimationType type, ICanParentScale parent)
        {
            if (trs == null)
                return;

            m_Parent = parent;

            m_ObjToFollow = trs;
            m_GUIObjToFollow = null;
            InitAnimation(type, GameGestures.GestureType.None);

            m_RTransformToWork.anchoredPosition = ConvertObjPositionToGUIPoint();

            // Starting at c_TimeToPress delays the first press toggle by 0.5 s.
            m_Time = c_TimeToPress;
        }

        /// <summary>
        /// Starts a hand on a UI transform. For Drag it builds the cycle timeline from the
        /// displacement. Other types only set the follow target; with Tap, the hand then tracks the
        /// UI element.
        /// </summary>
        public void StartAnimation(Transform trs, Vector2 displacement, AnimationType type, ICanParentScale parent, float dragVelocityMultiplier = 1.0f)
        {
            m_Parent = parent;

            m_ObjToFollow = null;
            m_GUIObjToFollow = trs;
            InitAnimation(type, GameGestures.GestureType.None);

            if(type == AnimationType.Drag)
            {
                m_RTransformToWork.position = m_GUIObjToFollow.position;

                // Displacement (0.3, 0.4) has magnitude 0.5, so at multiplier 1 the move lasts 0.5
                // / 0.3 ≈ 1.67 s. A larger multiplier shortens it.
                m_DragTime = displacement.magnitude / (c_DragVelocity * dragVelocityMultiplier);
                m_Displacement = displacement;

                m_Time = 0;
                // For that move: it runs from 0.5 s to about 2.17 s, holds until about 2.37 s, and
                // restarts at about 2.67 s.
                m_TimeToStop = c_TimeToPress + m_DragTime;
                m_TimeToNormal = m_TimeToStop + c_WaitTapTime2;
                m_AnimateTime = m_TimeToNormal + c_DisappearTime;
                m_State = State.Appear;
            }
        }

        /// <summary>
        /// Circle, Tick, Swipe and None have no case here, so those types leave the hand still.
        /// </summary>
        void Update()
        {
            if (!m_Animate)
                return;

            switch(m_AnimType)
            {
                case AnimationType.Tap:
                    PlayTapAnimation();
                    break;
                case AnimationType.Drag:
                    PlayDragAnimation();
                    break;
                case AnimationType.Gesture:
                    PlayGestureAnimation();
                    break;
            }
        }

        /// <summary>
        /// Counts m_Time down by the fixed timestep on each call. When it runs out, m_IsPressed
        /// flips, reloading 0.5 s for pressed and 1.0 s for released. The hand is then moved onto
        /// the object's projected point, or onto the UI element's world position, so it keeps up
        /// with a moving target.
        /// </summary>
        void PlayTapAnimation()
        {
            if (m_Time > 0)
            {
                m_Time -= Time.fixedDeltaTime;
            }
            else
            {
                if (m_IsPressed)
                {
                    m_IsPressed = false;
                    m_Time = c_TimeToNormal;
                }
                else
                {
                    m_IsPressed = true;
                    m_Time = c_TimeToPress;
                }
            }

            if (m_ObjToFollow != null)
                m_RTransformToWork.anchoredPosition = ConvertObjPositionToGUIPoint();
            else if (m_GUIObjToFollow != null)
                m_RTransformToWork.position = m_GUIObjToFollow.position;
        }

        /// <summary>
        /// Each state checks m_Time against a time measured from the cycle start: appear until 0.3
        /// s, wait until 0.5 s, move until m_TimeToStop, hold until m_TimeToNormal, and hide until
        /// m_AnimateTime. The hand then resets and the cycle loops.
        /// </summary>
        void PlayDragAnimation()
        {
            if(m_State == State.Appear)
            {
                if (m_Time >= c_AppearTime)
                    m_State = State.WaitTapped1;
            }
            else if (m_State == State.WaitTapped1)
            {
                if (m_Time >= c_TimeToPress)
                    m_State = State.Drag;
            }
            else if (m_State == State.Drag)
            {
                // Fraction of the move done, from 0 at 0.5 s to 1 at m_TimeToStop. With the 1.67 s
                // move above, it is 0.5 at about 1.33 s. Vector3.Lerp clamps it to the range 0 to
                // 1.
                float velMultiplier = (m_Time - c_TimeToPress) / (m_TimeToStop - c_TimeToPress);

                // The target turns screen fractions into screen units through parent size and
                // scale, and keeps the hand's own z. The start point is re-read each frame, so the
                // stroke moves with the UI element.
                m_RTransformToWork.position = Vector3.Lerp(m_GUIObjToFollow == null ? Vector3.zero : m_GUIObjToFollow.position, new Vector3(m_Displacement.x * m_Parent.GetWidth() * m_Parent.GetScale(), m_Displacement.y * m_Parent.GetHeight() * m_Parent.GetScale(), m_RTransformToWork.position.z), velMultiplier);
                if (m_Time >= m_TimeToStop)
                    m_State = State.WaitTapped2;
            }
            else if (m_State == State.WaitTapped2)
            {
                if (m_Time >= m_TimeToNormal)
                    m_State = State.Disappear;
            }
            else
            {
                if (m_Time >= m_AnimateTime)
                {
                    m_Time = 0;
                    m_RTransformToWork.position = m_GUIObjToFollow == null ? Vector3.zero : m_GUIObjToFollow.position;
                    m_State = State.Appear;
                    // Returning skips the increment below, so the next cycle starts at exactly 0.
                    return;
                }
            }

            m_Time += Time.fixedDeltaTime;
        }

        /// <summary>
        /// Unit vector from the first gesture point to the last. A one-point path gives a zero
        /// vector. The list is indexed directly, so a gesture must have been started.
        /// </summary>
        public Vector2 GetLineDirection()
        {
            return (m_PointsToUse[m_PointsToUse.Count - 1] - m_PointsToUse[0]).normalized;
        }

        /// <summary>
        /// The first point becomes the player's canvas point minus the followed point, and the
        /// second becomes zero. After off is added, the stroke goes from the player to the object.
        /// The list needs at least two entries.
        /// </summary>
        void RecalculatePointsForSwipe()
        {
            Vector2 off = ConvertObjPositionToGUIPoint();
            Vector2 playerPos = ConvertObjPositionToGUIPoint(GameManager.GetGameManager().m_MyPlayer.m_Transform);

            m_PointsToUse[0] = playerPos - off;
            m_PointsToUse[1] = Vector2.zero;
        }

        /// <summary>
        /// The follow offset and the swipe points are recomputed each frame, so the path moves with
        /// both objects. The Drag state has no timer and ends when the last point is reached.
        /// </summary>
        void PlayGestureAnimation()
        {
            if(m_PointsToUse != null)
            {
                Vector2 off = m_ObjToFollow != null ? ConvertObjPositionToGUIPoint() : Vector2.zero;

                if (m_GestureType == GameGestures.GestureType.SwipeFromPerson)
                    RecalculatePointsForSwipe();

                if(m_State == State.Drag)
                {
                    // A one-point path such as Tap goes straight to WaitTapped2.
                    if(m_CurrentPoint >= m_PointsToUse.Count - 1)
                    {
                        m_State = State.WaitTapped2;
                        m_CurrentPoint = 0;
                    }
                    else
                    {
                        Vector2 dir = (m_PointsToUse[m_CurrentPoint + 1] + off) - m_RTransformToWork.anchoredPosition;
                        // Step length is speed times frame time, for example 240 units/s at 60 fps
                        // gives 4 units. When the next point is closer than one step, the hand
                        // snaps onto it and the index advances, so the hand never overshoots.
                        float toStep = c_DragVelocity * Time.deltaTime * m_Parent.GetWidth();
                        float mag = dir.magnitude;
                        if (mag < toStep)
                        {
                            m_RTransformToWork.anchoredPosition = m_PointsToUse[m_CurrentPoint + 1] + off;
                            m_CurrentPoint++;
                        }
                        else
                        {
                            m_RTransformToWork.anchoredPosition += dir / mag * toStep;
                        }
                    }
                }
                else if(m_State == State.Appear)
                {
                    if (m_Time >= c_AppearTime)
                    {
                        m_Time = 0;
                        m_State = State.WaitTapped1;
                    }
                }
                else if(m_State == State.WaitTapped1)
                {
                    if (m_Time >= c_WaitTapTime1)
                    {
                        m_State = State.Drag;
                        m_Time = 0;
                    }
                }
                else if(m_State == State.WaitTapped2)
                {
                    if (m_Time >= c_WaitTapTime2)
                    {
                        m_State = State.Disappear;
                        m_Time = 0;
                    }
                }
                else if (m_State == State.Disappear)
                {
                    if (m_Time >= c_DisappearTime)
                    {
                        m_Time = 0;
                        // The hand returns to the first point before Appear starts the next loop.
                        m_RTransformToWork.anchoredPosition = m_PointsToUse[0] + off;
                        m_State = State.Appear;
                    }
                }

                m_Time += Time.deltaTime;

                // A followed two-finger tap pins the hand to the object's current point instead of
                // the path.
                if (m_ObjToFollow != null && m_GestureType == GameGestures.GestureType.TapTwoFingers && m_PointsToUse.Count == 1)
                {
                    m_RTransformToWork.anchoredPosition = off;
                }

                // Redrawn every frame because off and the swipe points can change.
                SetupGesturePicture(off);
            }
        }

        /// <summary>
        /// Fits the active gesture's image to the box around its path, shifted by translate, and
        /// sets anchoredPosition to the box centre.
        /// </summary>
        void SetupGesturePicture(Vector2 translate)
        {
            if (m_PointsToUse == null || m_PointsToUse.Count == 0)
                return;

            switch (m_GestureType)
            {
                case GameGestures.GestureType.TickRight:
                    if (m_PointsToUse.Count >= 3)
                    {
                        // Width runs from the left points to the tip, and height from the lowest
                        // point to the highest. With 800×600 the size is 200×180 and the centre is
                        // (20, 0) before translate.
                        float w = m_PointsToUse[1].x - m_PointsToUse[0].x;
                        float h = m_PointsToUse[0].y - m_PointsToUse[2].y;

                        m_TickRight.sizeDelta = new Vector2(w, h);

                        float x = m_PointsToUse[2].x + translate.x + w / 2.0f;
                        float y = m_PointsToUse[2].y + translate.y + h / 2.0f;

                        m_TickRight.anchoredPosition = new Vector2(x, y);
                    }
                    break;

                case GameGestures.GestureType.TickUp:
                    if (m_PointsToUse.Count >= 3)
                    {
                        // With 800×600 the points are (-80, -90), (0, 120) and (80, -90). That
                        // gives a 160×210 size and a centre of (0, 15) before translate.
                        float w = m_PointsToUse[2].x - m_PointsToUse[0].x;
                        float h = m_PointsToUse[1].y - m_PointsToUse[0].y;

                        m_TickUp.sizeDelta = new Vector2(w, h);

                        float x = m_PointsToUse[0].x + translate.x + w / 2.0f;
                        float y = m_PointsToUse[0].y + translate.y + h / 2.0f;

                        m_TickUp.anchoredPosition = new Vector2(x, y);
                    }
                    break;
                case GameGestures.GestureType.TickDown:
                    if (m_PointsToUse.Count >= 3)
                    {
                        float w = m_PointsToUse[2].x - m_PointsToUse[0].x;
                        // The height is taken as an absolute value because the first point is the
                        // top, so the centre lies half the height below it. With 800×600 the size
                        // is 160×210 and the centre is (0, -15).
                        float h = Mathf.Abs(m_PointsToUse[1].y - m_PointsToUse[0].y);

                        m_TickDown.sizeDelta = new Vector2(w, h);

                        float x = m_PointsToUse[0].x + translate.x + w / 2.0f;
                        float y = m_PointsToUse[0].y + translate.y - h / 2.0f;

                        m_TickDown.anchoredPosition = new Vector2(x, y);
                    }
                    break;

                case GameGestures.GestureType.Swipe:
                    if(m_PointsToUse.Count >= 2)
                    {
                        // The image sits at the stroke's midpoint, is stretched along its y axis
                        // to the stroke length, and is turned so its up axis follows the stroke.
                        // For (-80, -60) to (40, 30) the length is 150, so a 50-unit-tall image
                        // gets yScale 3. The angle from up is about 53.13°, negated to clockwise
                        // because the stroke goes right.
                        m_Swipe.anchoredPosition = m_PointsToUse[0] + (m_PointsToUse[1] - m_PointsToUse[0]) / 2.0f + translate;

                        Vector2 dir = m_PointsToUse[1] - m_PointsToUse[0];
                        float yScale = dir.magnitude / m_Swipe.sizeDelta.y;
                        dir.Normalize();

                        m_Swipe.localEulerAngles = new Vector3(0, 0, -Mathf.Sign(Vector3.Dot(Vector3.right, dir)) * Vector3.Angle(Vector3.up, dir));
                        m_Swipe.localScale = new Vector3(1.0f, yScale, 1.0f);
                    }
                    break;

                // Same fitting as Swipe, applied to the recalculated player-to-object points.
                case GameGestures.GestureType.SwipeFromPerson:
                    if (m_PointsToUse.Count >= 2)
                    {
                        m_Swipe.anchoredPosition = m_PointsToUse[0] + (m_PointsToUse[1] - m_PointsToUse[0]) / 2.0f + translate;

                        Vector2 dir = m_PointsToUse[1] - m_PointsToUse[0];
                        float yScale = dir.magnitude / m_Swipe.sizeDelta.y;
                        dir.Normalize();

                        m_Swipe.localEulerAngles = new Vector3(0, 0, -Mathf.Sign(Vector3.Dot(Vector3.right, dir)) * Vector3.Angle(Vector3.up, dir));
                        m_Swipe.localScale = new Vector3(1.0f, yScale, 1.0f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Halts Update work, clears both follow targets and hides the gesture images and hands.
        /// m_State and m_PointsToUse are not cleared here.
        /// </summary>
        public void StopAnimation()
        {
            m_Time = 0;
            m_DragTime = 0;
            m_IsPressed = false;
            m_Animate = false;
            m_AnimType = AnimationType.None;
            m_GestureType = GameGestures.GestureType.None;
            m_ObjToFollow = null;
            m_GUIObjToFollow = null;
            m_TickUp.gameObject.SetActive(false);
            m_TickDown.gameObject.SetActive(false);
            m_Swipe.gameObject.SetActive(false);
            m_TickRight.gameObject.SetActive(false);

            SetInitialState();
        }
    }
}
