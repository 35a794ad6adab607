using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//Фасад- для контроллера

/// <summary>
/// Класс для перемещения камеры - может до двух аргументаов 
/// Отвечает то касания с уровня банка к уровню камеры - т.е. все
/// касания с экрана приходят сюда с координатами экрана 
/// </summary>
public class InputController : MonoBehaviour
{
    // множитель для окна перемещения геймджойстика
    private float c_JoysticHorizontalDistance = 0.2f;

    const float c_MinimumPixelsToMove = 1f; // минимальный сдвиг чтобы проигнорировать для перемещения миши по экрану

    /// <summary>
    /// Also the value that marks a free slot in m_GameTouches and a released stick in
    /// m_JoysticMove.
    /// </summary>
    public const int m_CustomTouchId = -1; // этот айдишник будем использовать когда ввод не из сенсорного экрана
        
    /// <summary>
    /// Marks m_JoysticMove as driven by the keyboard axes, so Update and ForceEndWSAD can tell it
    /// apart from a finger.
    /// </summary>
    public const int m_CustomTouchIdKeyboard = 99;

    public bool m_SpectatorMode; // Отключение джойстика - в гл меню любой эльф должен ходить

    /// <summary>
    /// One tracked finger. touchId -1 means the slot is free, and deltaMove is always measured from
    /// startTouch, not from the last frame.
    /// </summary>
    public class GameTouch
    {
        public int touchId; // идентификатор касания
        public Vector2 deltaMove; // смещение от начальной точки
        public Vector2 startTouch; // начальная точка касания
        public Vector2 lastTouch; // конечная точка касания
        public bool updated;
        public TouchPhase phase;
        public float startTouchTime;
        public bool isJoystic; // другие гестуры не обрабатываем как игроватое движение
        public Vector3 m_LastPoint; // для мышки - учитывать направление ТОЛЬКО при достаточном смещении

        public GameTouch()
        {
            touchId = -1;
            deltaMove = new Vector2(0.0f, 0.0f);
            isJoystic = false;
        }
    }

    /// <summary>
    /// A single reused tap gesture, sent when the joystick finger is released as a short tap. Its
    /// type is set once in Awake.
    /// </summary>
    private GameGestures.GestureTouch m_CheatTapTouch = new GameGestures.GestureTouch();

    /// <summary>
    /// Only this many fingers are tracked. A further simultaneous touch finds no free slot and is
    /// ignored.
    /// </summary>
    const int c_MaxGameTouches = 3;

    public GameTouch[] m_GameTouches;

    /// <summary>
    /// touchId is -1 when the stick is idle, m_CustomTouchIdKeyboard for the keyboard, or otherwise
    /// the owning finger id. After a move, deltaMove holds a unit direction.
    /// </summary>
    public GameTouch m_JoysticMove;

    /// <summary>
    /// The returned bool is passed on to GameGestures.ClearTouch.
    /// </summary>
    public delegate bool OnGestureRecognise(GameGestures.GestureTouch touch);

    public OnGestureRecognise m_OnGestureClbck;

    public UnityAction<GameGestures.GestureTouch> OnGesturEvent;    

    private void OnGestureRecogniseAction(GameGestures.GestureTouch touch)
    {
        if (OnGesturEvent != null) {
            OnGesturEvent(touch);
        }
    }

    bool m_TapCharged; // был ли начат клик по экрану

    // переменные для старого способа поворота камеры СТАРОЕ УПРАВЛЕНИЕ В ГЛОБАЛЕ
    bool m_IsRotating;
    public delegate void EventRotationHandler(float angle);
    private event EventRotationHandler m_CheckRotationCallback;

    bool m_Tap2Charged; // был ли начат клик по экрану
    Vector3 m_LastRotationPosition; // последнее положение курсора мыши для управления вращением камеры
    Vector3 m_Tap2Position; // положение клика второй кнопкой
    float m_Tap2Time; // время клика второй рукой


    Vector3 m_Tap3Position; // положение клика второй кнопкой
    float m_Tap3Time; // время клика второй рукой

    // масштабирование
    Vector2 m_ZoomBounds = new Vector2(0.3f, 1.0f);

    public void AddRotationListener(EventRotationHandler ev)
    {
        m_CheckRotationCallback += ev;
    }

    /// <summary>
    /// Per-axis dead zone. A component smaller than this is zeroed before the direction is
    /// normalised.
    /// </summary>
    public const float c_ControllerSize = 0.03f;

    /// <summary>
    /// True between OnJoyStarted and OnJoyEnded, so a drag that runs over the GUI keeps the stick
    /// alive.
    /// </summary>
    bool m_IsJoyWorking = false;

    /// <summary>
    /// Получаем точку от которой рассчитывается смещение находится ли тач в левой или правой части экрана
    /// строго по центру джойстик невозможен - левый считается смещением влево, правый - смещением вправо
    /// </summary>
    /// <returns>The joystic center x.</returns>
    private float GetJoysticCenterX()
    {
        return FENNOVO.GUIManager.m_Instance.GetJoystickInitialPosition();
    }

    void Awake()
    {
        // The loop bound below must stay equal to c_MaxGameTouches, otherwise some slots stay null
        // and TouchBegan throws.
        m_GameTouches = new GameTouch[c_MaxGameTouches];
        for (int i = 0; i < c_MaxGameTouches; i++)
        {
            m_GameTouches[i] = new GameTouch();
        }

        m_JoysticMove = new GameTouch();
        m_CheatTapTouch.type = GameGestures.GestureType.Tap;
    }

    void Start()
    {
        // Turns the 0.2 fraction into pixels once. For example, 1920 px wide gives 384 px, so only
        // touches starting left of x = 384 can claim the stick.
        c_JoysticHorizontalDistance *= (float)Screen.width;
    }
    
    /// <summary>
    /// Добавляем новый тач если есть возможность - Мы обрабатывает тачи равные или меньше 3
    /// для более чипрого обнаружения многопальчатых жестов
    /// </summary>
    /// <param name="touchId">Touch identifier.</param>
    /// <param name="touchPosition">Touch position.</param>
    public void TouchBegan( int touchId, Vector2 touchPosition )
    {
        // Takes the first slot that is free or already holds this id. If every slot is busy, the
        // touch is dropped.
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if ( gameTouch.touchId == -1 || gameTouch.touchId == touchId )
            {
                gameTouch.touchId = touchId;
                gameTouch.startTouch = gameTouch.lastTouch = touchPosition;
                gameTouch.deltaMove = new Vector2( 0, 0 );
                gameTouch.phase = TouchPhase.Began;
                gameTouch.updated = true;
                gameTouch.startTouchTime = Time.realtimeSinceStartup;
                gameTouch.isJoystic = false;
                break;
            }
        }
    }

    /// <summary>
    /// Обновляем положение текущего тача - если уже есть в массиве - то обновляем, иначе начинаем добавление нового
    /// </summary>
    /// <param name="touchId">Touch identifier.</param>
    /// <param name="touchPosition">Touch position.</param>
    public void TouchMoved( int touchId, Vector2 touchPosition )
    {
        // deltaMove is the total offset from startTouch. An id that is not yet tracked is started
        // here as Began in a free slot.
        bool added = false;
        for (int i = 0; i < m_GameTouches.Length; ++i) {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId == touchId) {
                var aPos = touchPosition;
                gameTouch.deltaMove = aPos - gameTouch.startTouch;
                gameTouch.updated = true;
                gameTouch.phase = TouchPhase.Moved;
                added = true;
                gameTouch.lastTouch = aPos;
                break;
            }
        }
        if (!added) {
            // add if there are gesture touch with this id - postmortem binding under web
            for (int i = 0; i < m_GameTouches.Length; ++i)
            {
                var gameTouch = m_GameTouches[i];
                if (gameTouch.touchId == -1)
                {
                    gameTouch.touchId = touchId;
                    gameTouch.startTouch = gameTouch.lastTouch = touchPosition;
                    gameTouch.deltaMove = new Vector2(0, 0);
                    gameTouch.phase = TouchPhase.Began;
                    gameTouch.updated = true;
                    gameTouch.startTouchTime = Time.realtimeSinceStartup;
                    gameTouch.isJoystic = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Обработка конца касания - убираем из массива касаний
    /// </summary>
    /// <param name="touchId">Touch identifier.</param>
    /// <param name="touchPosition">Touch position.</param>
    public void TouchEnded(int touchId, Vector2 touchPosition)
    {
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId == -1)
            {
                gameTouch.phase = TouchPhase.Ended;
                gameTouch.updated = true;
                break;
            }
        }
    }

    /// <summary>
    /// Обновление сенсорного пространства - пробегаем по массиву тачей - обновляем udted
    /// проходим по старым - которые не трогали = они закончились - приваниваем ended
    /// </summary>
    void UpdateTouches()
    {
        // Runs on Unity's raw touches before the slots are refreshed, independent of the gesture
        // pipeline.
        UpdateMultiTouchForRotation();

        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId != -1)
            {
                // Flags are cleared so that only touches reported this frame count as alive.
                gameTouch.updated = false;
            }
        }
        //NOTE: обновление тачей из самого ввода юнити
        int touchCnt = Input.touchCount;
        for (int i = 0; i < touchCnt; ++i)
        {
            var newTouch = Input.GetTouch(i);
            switch (newTouch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan(newTouch.fingerId, newTouch.position);
                break;
                
                case TouchPhase.Moved:
                // Stationary is routed as Moved so a finger held still keeps updated set and is
                // not ended below.
                case TouchPhase.Stationary:
                    TouchMoved(newTouch.fingerId, newTouch.position);
                break;
                
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    TouchEnded(newTouch.fingerId, newTouch.position);
                break;
            }
        }
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            // A tracked slot that no call refreshed this frame is treated as ended, so a finger
            // that vanishes without an Ended phase still gets closed.
            if (gameTouch.touchId != -1 && !gameTouch.updated)
            {
                gameTouch.phase = TouchPhase.Ended;
            }
        }
    }

    private void MoveDistance(float delta)
    {
        GameManager.GetGameManager().m_MyPlayer.m_CameraDistance = Mathf.Clamp(GameManager.GetGameManager().m_MyPlayer.m_CameraDistance + delta, m_ZoomBounds.x, m_ZoomBounds.y);
    } 

    /// <summary>
    /// Обработка поворота - если 2 пальца по разные стороны нижней трешки - работаем, иначе зум
    /// </summary>
    private void UpdateMultiTouchForRotation()
    {
        // Two fingers are needed, and the stick must be idle; a keyboard-held stick also blocks
        // this.
        if (Input.touchCount < 2 || m_JoysticMove.touchId != -1)
        {
            return;
        }
        //===================
        if (((Screen.width / 2 - Input.GetTouch(0).position.x) * (Screen.width / 2 - Input.GetTouch(1).position.x) >= 0
                || Mathf.Abs(Input.GetTouch(0).position.x - Input.GetTouch(1).position.x) < Screen.width / 5))
        {
            return;// zoom
        }
        Vector2 deltaPosition1 = Input.GetTouch(0).deltaPosition;
        Vector2 deltaPosition2 = Input.GetTouch(1).deltaPosition;
        // Fingers moving within about 60° of each other (cosine of at least 0.5) are neither a
        // twist nor a pinch. A zero delta normalises to zero and passes.
        if (Vector2.Dot(deltaPosition1.normalized, deltaPosition2.normalized) >= 0.5f)
        {
            return;
        }
        Vector2 dir1 = deltaPosition1;
        Vector2 dir2 = deltaPosition2;
        float magn1 = deltaPosition1.magnitude;
        float magn2 = deltaPosition2.magnitude;
        // Only deltas longer than 1 px are scaled to unit length, so tiny jitter gives small dot
        // products.
        if (magn1 > 1.0f)
        {
            dir1 /= magn1;
        }
        if (magn2 > 1.0f)
        {
            dir2 /= magn2;
        }
        Vector2 throatVector = Input.GetTouch(0).position - Input.GetTouch(1).position;

        // Since the earlier check left the dot below 0.5, this means the fingers move opposite
        // ways along the line between them (|cos| of at least 0.85), which counts as a pinch.
        if (Mathf.Abs(Vector2.Dot(dir1, dir2)) >= 0.5 && Mathf.Abs(Vector2.Dot(throatVector.normalized, dir1)) >= 0.85)
        {
            throatVector.Normalize();


            // throatVector points from finger 1 to finger 0, so each value is positive when that
            // finger moves away from the other.
            float distDelta1 = Vector2.Dot(throatVector, deltaPosition1);//note z - is 0, but z-axis is also in -throatVector direction
            float distDelta2 = Vector2.Dot(-throatVector, deltaPosition2);
            // Zoom applies only when both fingers spread or both close. Spreading 10 px each on a
            // 1000 px screen gives -20 / 1000 * 0.001 = -0.00002.
            if (distDelta1 * distDelta2 > 0)
            {
                MoveDistance(-(distDelta1 + distDelta2) / Screen.width * 0.001f);
            }
            return;
        }
        else
        {
            Vector3 dir3 = new Vector3(throatVector.x, throatVector.y, 0.0f) * 100.0f / Screen.height; //note z-Axis length, y-screen height are from old code 
            // Vector2 converts with z = 0, so only z of the cross products is non-zero. Opposite
            // motion of the two fingers adds up into one signed twist.
            Vector3 rotationVector = (Vector3.Cross(deltaPosition1, dir3) - Vector3.Cross(deltaPosition2, dir3)) / Screen.height;
            RotateCamera(rotationVector.z);
        }
    }

    //вращение камеры по оси y
    private void RotateCamera(float angle)
    {
        // A zero angle is not dispatched. Listeners receive the angle negated.
        if (angle != 0.0f && m_CheckRotationCallback != null)
        {
            m_CheckRotationCallback(-angle);
        }
    }

    void OnDisable() {
        // Closes the mouse gesture (id 1) and every non-joystick finger in GameGestures, so no
        // half-open touch is left there. Slots are freed.
        if (m_TapCharged) {
            // model shot and gesture - we send two messages to end one after or break on one
            GameGestures.m_Instance.TouchEnded( 1, m_JoysticMove.m_LastPoint );
            GameGestures.m_Instance.ClearTouch( 1, true );
            m_TapCharged = false;
        }

        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId != -1)
            {
                if (!gameTouch.isJoystic) // если не джостик - применяем игровые происшествия - такие как сонас або мешок
                {
                    Vector3 lastPoint = gameTouch.lastTouch;
                    GameGestures.m_Instance.TouchEnded(gameTouch.touchId, lastPoint);
                    GameGestures.m_Instance.ClearTouch(gameTouch.touchId, true);
                }
                gameTouch.touchId = -1;
            }
        }
    }

    public void ForceEndWSAD()
    {
        // Only a keyboard-held stick is released here. ForceJoyEnd then ends a finger stick that
        // is mid-move.
        if (m_JoysticMove.touchId == m_CustomTouchIdKeyboard && !m_InputStart)
        {
            m_JoysticMove.touchId = -1;
            m_InputStart = true;
        }
        ForceJoyEnd();
    }

    /// <summary>
    /// Обрабатывает все типы ввода - мышь или сенсорный экран
    /// </summary>
    private bool m_InputStart = true;

    void Update() {
        // стала ставиться пауза а этот контроллер не знал об этом
        if (GameManager.GetGameManager().m_Paused && !GameManager.GetGameManager().IsOnMyPlanet()) {
            return;
        }

        // если курсор мыши был в области гуи - то мы просто игнорируем следующий к курсору ввод
        if (!FENNOVO.GUIManager.m_Instance.isAllowedToRun() || FENNOVO.GUIManager.m_Instance.isWaitForEndOfConversation())
        {
            // The keyboard stick is released every frame while the GUI blocks input or a
            // conversation is open.
            ForceEndWSAD();
            return;
        }
      
        
        float vert = Input.GetAxis("Vertical");
        float hor = Input.GetAxis("Horizontal");
        // Axis values at or below 0.01 count as idle. Normalising keeps diagonals at unit length,
        // for example (1,1) becomes (0.707,0.707). This takes the stick even from a finger, whose
        // later moves then no longer match touchId.
        if (Mathf.Abs(vert) > 0.01f || Mathf.Abs(hor) > 0.01f)
        {
            m_JoysticMove.touchId = m_CustomTouchIdKeyboard;
            m_JoysticMove.deltaMove = new Vector2(hor, vert).normalized;
            if (m_InputStart)
            {
                m_InputStart = false;
            }
        }
        else if (m_JoysticMove.touchId == m_CustomTouchIdKeyboard)
        {
            m_JoysticMove.touchId = -1;
            if (!m_InputStart)
            {
                m_InputStart = true;
            }
        }
        //===========================
        // для мышки - симулируем тачи

        if (m_SpectatorMode)
            return;

        //=============================
        if (FENNOVO.GUIManager.m_Instance.isGUIPressed() && !m_IsJoyWorking)
        {
            //юзер нажал на UI - не обрабатываем.
            return;
        }

        // Mouse handling only runs when there are no real touches, so emulated clicks do not
        // double up with fingers.
        if ( Input.touchCount == 0 ) 
        { 
            // если есть тачи - мышка эмулируется в юнити - нет - отслеживаем вручную
            // клик второй кнопкой - зарядили - если клик на месте - дота жест - если передвинули - не доту только сброс
            if (Input.GetMouseButton(1))
            {
                if (!m_Tap2Charged)
                {
                    m_Tap2Charged = true;
                    m_Tap2Position = Input.mousePosition;
                    m_Tap2Time = Time.realtimeSinceStartup;
                }
            }
            else
            {
                if (m_Tap2Charged)
                { 
                    // отжали вторую кнопку
                    m_Tap2Charged = false;
                    // A right click held longer than 2 s produces nothing on release.
                    if ( Time.realtimeSinceStartup - m_Tap2Time <= 2f )
                    {
                        // если мы находились в перемещении и отжали кнопку на месте - то это не ап - перерисовка
                        if (m_TapCharged)
                        {
                            // A right click during a left-button drag cancels the mouse gesture
                            // instead of sending a two-finger tap.
                            GameGestures.m_Instance.TouchCancelled( 1 );
                        }
                        else
                        {
                            //дота жест - по виду похож на наш тап - вернувший координаты нажатия

                            //NOTE: это 2-пальцевый тап, который нужен для вызова разработки ментального тунца
                            // такого тапа нет в модели жестов для телефонов, так что никакой обработки этого события не нужно.
                            GameGestures.GestureTouch touch = new GameGestures.GestureTouch();
                            touch.type = GameGestures.GestureType.TapTwoFingers;
                            touch.m_CastPoint = m_Tap2Position;
                            touch.touchPoints.Add(m_Tap2Position);
                            // The GUI gets the gesture first, then game objects through
                            // OnCheckGesture.
                            GUIEventManager.OnGestureRecognitionClbck(touch); //NOTE: перщический опыт - для GUIEventmanager
                            OnCheckGesture( touch );//NOTE: используется для управления игровыми объектами.
                        }
                    }
                }
            }
            if (Input.GetKey(KeyCode.LeftShift))
            {
                // если зажат shift отмечаем начало движения и запоминаем текущее направление
                if (Input.GetMouseButton(0))
                {
                    if (!m_IsRotating)
                    {
                        m_IsRotating = true;
                        m_LastRotationPosition = Input.mousePosition;
                    }
                    else
                    {
                        // то просчитваем трешку для грани экрана
                        Vector3 deltaVector = Input.mousePosition - m_LastRotationPosition;
                        // 150 per screen width. On 1920 px, a 192 px drag gives 15.
                        RotateCamera(deltaVector.x * 150.0f / Screen.width);
                        m_LastRotationPosition = Input.mousePosition;
                    }
                }
                else
                {
                    m_IsRotating = false; 
                }
            }
            else
            {
                m_IsRotating = false;
                // иначе обрабатываем как простой клик единачной длины
                if (Input.GetMouseButton(0) && !Input.GetKey(KeyCode.LeftAlt))
                {
                    // отслеживаем потанцевый тач! - мышка мягко она детерминирована трешками
                    // если нажимаем - то как бы жест тач бэйган - количество попыток обработки такого жеста
                    // ограничио при закрытии и открытии обратно пушка - может стоять как Ю так и третий
                    // фиксированный - 
                    if (m_TapCharged)
                    {
                        // Moves of 1 px or less are not forwarded. m_LastPoint is the last
                        // forwarded point.
                        if (Vector3.Distance(m_JoysticMove.m_LastPoint, Input.mousePosition) > c_MinimumPixelsToMove)
                        {
                            m_JoysticMove.m_LastPoint = Input.mousePosition;
                            GameGestures.m_Instance.TouchMoved(1, m_JoysticMove.m_LastPoint);
                        }
                    }
                    else
                    {
                        m_TapCharged = true;
                        m_JoysticMove.m_LastPoint = Input.mousePosition;

                        GameGestures.m_Instance.TouchBegan(1, m_JoysticMove.m_LastPoint);
                    }
                    // The gesture is checked every frame while the button is held, not only after
                    // movement.
                    GameGestures.GestureTouch gestMouse = GameGestures.m_Instance.GetGesture(1);
                    if (gestMouse != null)
                    {
                        OnCheckGesture( gestMouse );
                    }
                }
                else
                {
                    // если уже зарядили 1-й клик и до сих пор его не удalяем - для мышки этот способ ничего не сраьатывает
                    // для структуры просто - ТАК КАК НЕТ ТИЧЕЙ
                    if (m_TapCharged)
                    {
                        GameGestures.m_Instance.TouchEnded(1, m_JoysticMove.m_LastPoint);
                        GameGestures.GestureTouch gestMouse = GameGestures.m_Instance.GetGesture(1);
                        // When nothing is recognised, ipso stays true for ClearTouch.
                        bool ipso = true;
                        if (gestMouse != null)
                        {
                            ipso = OnCheckGesture( gestMouse );
                        }
                        GameGestures.m_Instance.ClearTouch(1, ipso);
                        m_TapCharged = false;
                    }
                }
            }

            // масштаб перемещением колещика мыши
            var yawDelta = Input.GetAxis("Mouse ScrollWheel");
            if (yawDelta != 0.0f)
            {
                // Scrolling up (positive) moves the camera closer. A 0.1 scroll step changes the
                // distance by -0.01.
                MoveDistance(-yawDelta * 0.1f);
            }
        }

        //===========================
        UpdateTouches();

        //NOTE сия система была отловлена и используется ТОЛЬКО для джойста - все остальное надо перевести на модельную визуализацию головы и рук.
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId != -1) //когда проще сделать линейный поиск - чем вести кучу флагов
            {
                switch (gameTouch.phase)
                {
                    case TouchPhase.Began:
                        // если мы только предположительно нашли джойстик - если мы еще не начали и находимся в левой части
                        if (m_JoysticMove.touchId == -1 && gameTouch.startTouch.x < c_JoysticHorizontalDistance)
                        {
                            m_JoysticMove.touchId = gameTouch.touchId;
                            m_JoysticMove.startTouch = gameTouch.startTouch;
                            gameTouch.isJoystic = true;
                            m_JoysticMove.startTouchTime = gameTouch.startTouchTime;

                            // контроль разворота края геймджостика - положение начала вещей должно быть в левой части сцены - если нет - то под событием джостика - регистрируется трешка
                            // и смещение вправо
                            float joyCenterX = GetJoysticCenterX();
                            // A touch left of the stick centre is snapped to the centre, and the
                            // overshoot becomes an immediate leftward push. With the centre at 200
                            // and a touch at 150, the start becomes 200 and the delta (-50,0),
                            // which is (-1,0) after normalising.
                            if (m_JoysticMove.startTouch.x < joyCenterX)
                            {
                                m_JoysticMove.deltaMove = new Vector2(0.0f, 0.0f);
                                float resultX = m_JoysticMove.startTouch.x - joyCenterX;
                                // The slot's start is snapped too, so later Moved deltas are
                                // measured from the same centre.
                                m_JoysticMove.startTouch.x = gameTouch.startTouch.x = joyCenterX;

                                OnJoyStarted(m_JoysticMove.startTouch);
                                m_JoysticMove.deltaMove = new Vector2(resultX, 0.0f);
                                if (Mathf.Abs(m_JoysticMove.deltaMove.x) < c_ControllerSize)
                                {
                                    m_JoysticMove.deltaMove.x = 0.0f;
                                }
                                else
                                {
                                    // OnJoyMoved receives the raw pixel offset. The stored
                                    // deltaMove becomes a unit direction.
                                    OnJoyMoved(m_JoysticMove.deltaMove);
                                    m_JoysticMove.deltaMove.Normalize();
                                }
                            }
                            else
                            {
                                m_JoysticMove.deltaMove = new Vector2(0.0f, 0.0f);
                                OnJoyStarted(m_JoysticMove.startTouch);
                            }
                        }
                        break;
                    case TouchPhase.Moved:
                        if (m_JoysticMove.touchId == gameTouch.touchId)
                        {
                            // This is the total offset from the (possibly snapped) start, not the
                            // per-frame motion.
                            m_JoysticMove.deltaMove = gameTouch.deltaMove;
                            if (Mathf.Abs(m_JoysticMove.deltaMove.x) < c_ControllerSize)
                            {
                                m_JoysticMove.deltaMove.x = 0.0f;
                            }
                            if (Mathf.Abs(m_JoysticMove.deltaMove.y) < c_ControllerSize)
                            {
                                m_JoysticMove.deltaMove.y = 0.0f;
                            }

                            OnJoyMoved(m_JoysticMove.deltaMove);
                            m_JoysticMove.deltaMove.Normalize();
                        }
                        break;
                    case TouchPhase.Ended: 
                        if (m_JoysticMove.touchId == gameTouch.touchId)
                        {
                            m_JoysticMove.touchId = -1; // бодя на каждом кадре не перерисовывается - только один раз во время тогл
                            m_JoysticMove.lastTouch = gameTouch.lastTouch;

                            // проверяем самодур или нет - доходим сюда и ищем
                            if (  Time.realtimeSinceStartup - m_JoysticMove.startTouchTime <= 2f  &&
                                ( Mathf.Abs( m_JoysticMove.startTouch.x -  m_JoysticMove.lastTouch.x ) <= GameGestures.c_TapDistance ) &&
                                ( Mathf.Abs( m_JoysticMove.startTouch.y - m_JoysticMove.lastTouch.y ) < GameGestures.c_TapDistance ) 
                                )
                            {
                                    // The shared gesture object is reset before each use.
                                    m_CheatTapTouch.touchPoints.Clear();
                                    m_CheatTapTouch.touchPoints.Add(m_JoysticMove.startTouch);
                                    OnCheckGesture(m_CheatTapTouch);
                            }

                            OnJoyEnded(m_JoysticMove.lastTouch);
                        }
                        break;
                }
            }
        }


        // This runs after the joystick pass, so a finger claimed as the stick this frame is never
        // sent to GameGestures.
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId != -1 && !gameTouch.isJoystic )
            {
                switch (gameTouch.phase)
                {
                    case TouchPhase.Began:
                        GameGestures.m_Instance.TouchBegan(gameTouch.touchId, gameTouch.startTouch);
                        gameTouch.m_LastPoint = gameTouch.lastTouch;
                        break;
                    case TouchPhase.Moved:
                        // до 1-го пикселя продолжаем слать
                        if (Vector3.Distance(gameTouch.m_LastPoint, gameTouch.lastTouch) > c_MinimumPixelsToMove)
                        {
                            gameTouch.m_LastPoint = gameTouch.lastTouch;
                            GameGestures.m_Instance.TouchMoved(gameTouch.touchId, gameTouch.lastTouch);
                            GameGestures.GestureTouch gestMouse = GameGestures.m_Instance.GetGesture(gameTouch.touchId);
                            if (gestMouse != null)
                            {
                                OnCheckGesture(gestMouse);
                            }
                        }
                        break;
                    case TouchPhase.Ended:
                        // закрычашки обработаются ниже
                        break;
                }
            }
        }

        // Ended slots are closed last, after the Began and Moved handling above, and their ids are
        // freed for reuse.
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId != -1 && gameTouch.phase == TouchPhase.Ended)
            {
                if (!gameTouch.isJoystic) // если не джостик - применяем игровые происшествия - такие как сонас або мешок
                {
                    Vector3 lastPoint = gameTouch.lastTouch;
                    GameGestures.m_Instance.TouchEnded(gameTouch.touchId, lastPoint);
                    GameGestures.GestureTouch lastGes = GameGestures.m_Instance.GetGesture(gameTouch.touchId);
                    bool ipso = true;
                    if (lastGes != null)
                    {
                        ipso = OnCheckGesture(lastGes);
                    }
                    // ipso is true when no callback is set or the tutorial finds the gesture
                    // irrelevant; otherwise it is the callback's result.
                    GameGestures.m_Instance.ClearTouch(gameTouch.touchId, ipso);
                }
                gameTouch.touchId = -1;
            }
        }
    }

    /// <summary>
    /// Принудительно закрываем геймджой для клавы - так как алгоритм джостика не знал что эта клава - и может заработать глюк тапа и на клаве и на тапке одновременно
    /// </summary>
    private void ForceJoyEnd()
    {
        // OnJoyEnded fires once for every slot that is in the Moved phase, whichever finger owns
        // it.
        for (int i = 0; i < m_GameTouches.Length; ++i)
        {
            var gameTouch = m_GameTouches[i];
            if (gameTouch.touchId != -1 && gameTouch.phase == TouchPhase.Moved)
            {
                m_JoysticMove.touchId = -1; // бодя на каждом кадре не перерисовывается - только один раз во время тогл
                m_JoysticMove.lastTouch = gameTouch.lastTouch;
                OnJoyEnded(m_JoysticMove.lastTouch);
            }
        }      
    }

    /// <summary>
    /// All system gestures - tapCharhed/tap2Charged - not process.
    /// </summary>
    bool OnCheckGesture(GameGestures.GestureTouch touch) {
        // OnGesturEvent fires before m_OnGestureClbck, and only when the tutorial accepts the
        // gesture.
        if (m_OnGestureClbck != null)
        {
            if (FENNOVO.GUIManager.m_Instance.m_Tut.IsGestureRelevant(touch))
            {
                OnGestureRecogniseAction(touch);
                return m_OnGestureClbck(touch);
            }
        }
        return true;
    }

    void OnJoyStarted( Vector2 pos ) {
        m_IsJoyWorking = true;
        GUIEventManager.m_OnInputStart( pos );
    }

    void OnJoyMoved(Vector2 dir ) {
        GUIEventManager.m_OnInputMove(dir);
    }

    void OnJoyEnded(Vector2 pos ) {
        m_IsJoyWorking = false;
        GUIEventManager.m_OnInputEnd(pos);
    }
}
