/*
 * A Unity UI Button whose input is gated by two flags, m_Locked (switched off) and
 * m_BlockForTutorial, which the BtnState setter folds into one ButtonState. A state assigned
 * before Awake is parked in m_TmpBtnState and applied in Awake. A state change reaches
 * UpdateButton, which stays inert until the first GiveData and then turns raycasts on or off and
 * calls UpdateVisual. Pointer events track pressed and inside flags to drive the scale animation
 * through GUIManager, while subclasses fill the virtual hooks (SetInfo, UpdateVisual,
 * SwitchPressed, SwitchHighlight, DoLogicAfterClick, RestoreView).
 */
namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// Base button, the twin of ComplexToggle. Its state (BtnState) combines a switch-off and a
    /// tutorial block; a click runs onClick, m_OnBtnClickClbck and DoLogicAfterClick.
    /// </summary>
    public class ComplexButton : Button, ITutorialBlocker, FENNOVO.IUpdateble, ISwitchable, FENNOVO.ILocalizable, FENNOVO.IBufferable, iDatable
    {
        /// <summary>
        /// None means no state yet, either before Awake or after ClearForBuffer; of the other
        /// states only Normal turns raycasts on.
        /// </summary>
        protected enum ButtonState
        {
            None,
            Normal,
            SwitchedOff,
            BlockedForTutorial,
            SwitchedAndBlocked
        }
        public Transform m_TrsBack;
        [Header("Raycasts")]
        public Graphic m_Center;
        public Graphic[] m_Raycasts;
        protected ButtonState m_BtnState;
        /// <summary>
        /// Holds the last state assigned before Awake; Awake applies it, or Normal if nothing was
        /// assigned.
        /// </summary>
        protected ButtonState m_TmpBtnState;

        public bool m_ScaleAnim = true;

        public UnityEngine.Events.UnityAction<ComplexButton> m_OnBtnClickClbck;

        /// <summary>
        /// Both are set only for the left button. m_IsPressed stays true while the pointer leaves,
        /// so coming back in can replay the pressed animation.
        /// </summary>
        protected bool m_IsPressed, m_IsInside;
        /// <summary>
        /// m_Locked is written only by SwitchButton. m_Visible follows OnEnable and OnDisable, and
        /// m_Started is set in Start.
        /// </summary>
        protected bool m_Locked, m_Visible, m_Started;

        protected RectTransform _RTransform;

        protected bool m_Awaken;
        /// <summary>
        /// Keeps UpdateButton from touching input or visuals before any data has been given.
        /// </summary>
        bool m_InitialDataGiven;
        protected bool m_BlockForTutorial;

        [System.NonSerialized]
        public bool m_Hidden;

        protected ButtonState BtnState
        {
            get
            {
                return m_BtnState;
            }
            // Setting the current value again does nothing. Trace: when the state is SwitchedOff
            // and BlockForTutorial(true) assigns BlockedForTutorial, the result is
            // SwitchedAndBlocked. A later BlockForTutorial(false) assigns Normal, and because
            // m_Locked is still true the result is SwitchedOff.
            set
            {
                if(!m_Awaken)
                {
                    m_TmpBtnState = value;
                    return;
                }
                if(m_BtnState != value)
                {
                    ButtonState _state = ButtonState.None;
                    // A switch-off and a tutorial block held at the same time combine into
                    // SwitchedAndBlocked; leaving it through Normal keeps the one still held.
                    switch(m_BtnState)
                    {
                        case ButtonState.SwitchedOff:
                            if(value == ButtonState.BlockedForTutorial)
                            {
                                _state = ButtonState.SwitchedAndBlocked;
                            }
                            else
                            {
                                _state = value;
                            }
                        break;
                        case ButtonState.BlockedForTutorial:
                            if(value == ButtonState.SwitchedOff)
                            {
                                _state = ButtonState.SwitchedAndBlocked;
                            }
                            else
                            {
                                _state = value;
                            }
                        break;
                        case ButtonState.SwitchedAndBlocked:
                            if(value == ButtonState.Normal)
                            {
                                _state = ButtonState.Normal;
                                if(m_Locked) _state = ButtonState.SwitchedOff;
                                // m_BlockForTutorial is checked last, so it wins if both flags are
                                // still set. That is why callers update their flag before
                                // assigning Normal.
                                if(m_BlockForTutorial) _state = ButtonState.BlockedForTutorial;
                            }
                            else
                            {
                                _state = value;
                            }
                        break;
                        default:
                        _state = value;
                        break;
                    }

                    // The resolved state can equal the current one, and then UpdateButton is
                    // skipped.
                    if(m_BtnState != _state)
                    {
                        m_BtnState = _state;
                        UpdateButton();
                    }
                }
            }
        }
        void OnBtnClick()
        {
            if(m_OnBtnClickClbck != null) m_OnBtnClickClbck(this);
        }

        public RectTransform m_RTransform
        {
            get
            {
                // Cached on first use; stays null when the transform is not a RectTransform.
                if(_RTransform == null) _RTransform = transform as RectTransform;
                return _RTransform;
            }
            protected set
            {
                _RTransform = value;
            }
        }
        protected override void Awake()
        {
            base.Awake();
            // PreAwake runs while m_Awaken is still false, so any BtnState it assigns is only
            // buffered.
            PreAwake();
            m_Awaken = true;
            if(_RTransform == null) _RTransform = transform as RectTransform;
            if(m_TmpBtnState != ButtonState.None)
            {
                // Goes through the setter, so UpdateButton runs. That does real work only if
                // GiveData was already called.
                BtnState = m_TmpBtnState;
                m_TmpBtnState = ButtonState.None;
            }
            else
            {
                BtnState = ButtonState.Normal;
            }
        }
        protected virtual void PreAwake()
        {

        }
        /// <summary>
        /// Only marks the button as started; isUpdateAllowed needs this and OnEnable.
        /// </summary>
        protected override void Start()
        {
            m_Started = true;
        }
        public virtual void Localize()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
            m_Visible = true;
        }

        void UpdateButton()
        {
            // Inert until the first GiveData.
            if(!m_InitialDataGiven) return;
            // Input is set before UpdateVisual, so a subclass sees raycasts and interactable
            // already matching the new state.
            UpdateInput();
            UpdateVisual();
        }

        void UpdateInput()
        {
            switch(m_BtnState)
            {
                case ButtonState.None:
                // None leaves raycasts and interactable exactly as they are.
                break;
                case ButtonState.Normal:
                SetRaycasts(true);
                break;
                case ButtonState.SwitchedOff:
                case ButtonState.BlockedForTutorial:
                case ButtonState.SwitchedAndBlocked:
                SetRaycasts(false);
                break;
            }
        }
        void SetRaycasts(bool on)
        {
            // Clearing interactable and raycastTarget together makes the graphics ignore pointer
            // hits as well as disabling the Selectable.
            interactable = on;
            if(m_Center != null) m_Center.raycastTarget = on;
            if(m_Raycasts != null)
            {
                for(int i = 0; i < m_Raycasts.Length; i++)
                {
                    m_Raycasts[i].raycastTarget = on;
                }
            }
        }
        protected virtual void UpdateVisual()
        {
        }

        /// <summary>
        /// SetInfo runs first so the visual update reads fresh data. Input is set up once, on the
        /// first call after Awake.
        /// </summary>
        public virtual void GiveData(params object[] obj)
        {
            SetInfo(obj);
            if(m_Awaken)
            {
                if(!m_InitialDataGiven) UpdateInput();
                UpdateVisual();
            }
            // Also set when GiveData runs before Awake. In that case only SetInfo ran, and Awake's
            // BtnState assignment later performs the full UpdateInput and UpdateVisual.
            m_InitialDataGiven = true;
        }
        protected virtual void SetInfo(params object[] obj)
        {
        }
        public virtual bool isInitialized()
        {
            return m_Started;
        }
        public virtual bool isUpdateAllowed()
        {
            // False once OnDisable has run, and again true after OnEnable, but never before Start.
            return isInitialized() && m_Visible;
        }
        public virtual void UpdateObject(float time)
        {
        }

        /// <summary>
        /// A left click on an interactable button runs onClick, the sound, m_OnBtnClickClbck and
        /// then DoLogicAfterClick. A button switched off or blocked for the tutorial does nothing.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if(eventData.button != PointerEventData.InputButton.Left) return;
            if(!IsActive() || !IsInteractable()) return;
            // The flags are checked directly, because SwitchButton_Old and
            // TurnOffRaycastForTutorial change raycasts without changing BtnState, and an override
            // could turn interactable back on.
            if(m_Locked || m_BlockForTutorial) return;
            base.OnPointerClick(eventData);
            MakeSound();
            OnBtnClick();
            DoLogicAfterClick();
        }

        protected virtual void DoLogicAfterClick()
        {

        }

        protected virtual void MakeSound()
        {
            PlanetAmbientSounds.PlayButtonClick();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if(eventData.button != PointerEventData.InputButton.Left) return;
            m_IsPressed = false;
            // m_IsPressed is already false here, so this plays the release animation, and only
            // when the pointer is still over the button.
            if(m_IsInside && m_ScaleAnim) FENNOVO.GUIManager.m_Instance.PlayPressedAnimation(m_TrsBack, m_IsPressed);
            SwitchPressed(false);
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if(eventData.button != PointerEventData.InputButton.Left) return;
            m_IsPressed = true; m_IsInside = true;
            if(m_ScaleAnim) FENNOVO.GUIManager.m_Instance.PlayPressedAnimation(m_TrsBack, m_IsPressed);
            SwitchPressed(true);
        }
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Replays the pressed animation only when the pointer comes back in while still held
            // down.
            if(m_IsPressed && !m_IsInside && m_ScaleAnim) FENNOVO.GUIManager.m_Instance.PlayPressedAnimation(m_TrsBack, m_IsPressed);
            m_IsInside = true;
            SwitchHighlight(true);
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            // Plays the release animation but keeps m_IsPressed, so a later enter can press it
            // again.
            if(m_IsPressed && m_ScaleAnim) FENNOVO.GUIManager.m_Instance.PlayPressedAnimation(m_TrsBack, false);
            m_IsInside = false;
            SwitchHighlight(false);
        }
        protected virtual void SwitchPressed(bool pressed)
        {
        }
        /// <summary>
        /// Subclasses recolour only when this returns true: not while switched off.
        /// </summary>
        protected virtual bool SwitchHighlight(bool on)
        {
            return !m_Locked;
        }
        public virtual void SwitchElement(bool off, bool force = false)
        {
            // Runs first, so m_Locked already holds the new value when the setter resolves
            // SwitchedAndBlocked through Normal.
            SwitchButton(off, force);
            BtnState = (off)?(ButtonState.SwitchedOff):(ButtonState.Normal);
        }
        public virtual bool SwitchButton(bool off, bool force = false)
        {
            // Without force, switching to the state it is already in changes nothing and returns
            // false. Called alone, it never touches BtnState.
            if(m_Locked == off && !force) return false;
            m_Locked = off;
            SwitchButton_Old(off);
            return true;
        }
        protected virtual void SwitchButton_Old(bool off)
        {
            SetRaycasts(!off);
            // A tutorial block keeps the button non-interactive even when it is switched on.
            if(m_BlockForTutorial) SetRaycasts(false);
        }
        protected virtual void RestoreView()
        {

        }
        public virtual void BlockForTutorial(bool off)
        {
            // Set before BtnState so the setter's resolution sees the new tutorial flag.
            m_BlockForTutorial = off;
            BtnState = (off)?(ButtonState.BlockedForTutorial):(ButtonState.Normal);
            TurnOffRaycastForTutorial(off);
        }
        protected virtual void TurnOffRaycastForTutorial(bool off)
        {
            SetRaycasts(!off);
            // A switched-off button stays non-interactive when the tutorial block is lifted.
            if(m_Locked) SetRaycasts(false);
        }
        public virtual void Hide(bool hide = true)
        {
            m_Hidden = hide;
            // Deactivating the GameObject triggers OnDisable, which runs RestoreView and clears
            // m_Visible.
            gameObject.SetActive(!hide);
        }

        /// <summary>
        /// Resets the button for the pool. m_BtnState is written directly so no UpdateButton runs,
        /// and the callback is dropped so a reused button does not reach its previous owner.
        /// </summary>
        public virtual void ClearForBuffer()
        {
            m_BtnState = ButtonState.None;
            m_OnBtnClickClbck = null;
            if(_RTransform != null)
            {
                // Position and rotation are reset in world space, and scale locally.
                _RTransform.position = Vector3.zero;
                _RTransform.localScale = Vector3.one;
                _RTransform.rotation = Quaternion.identity;
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // RestoreView runs on every disable, including Hide, before m_Visible makes
            // isUpdateAllowed false.
            RestoreView();
            m_Visible = false;
        }
    }
}
