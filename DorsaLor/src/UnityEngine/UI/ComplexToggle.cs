/*
 * Extends Unity's Toggle with a small state machine for being switched off (locked) or blocked for
 * the tutorial, and adds buffer reuse, a press animation and click callbacks. Data arrives through
 * GiveData, which calls the subclass's SetInfo and then its visual hooks; after the first data,
 * every TglState change runs UpdateInput and UpdateVisual unless m_Old is set. With m_Old set,
 * SwitchToggle_Old and TurnOffRaycastForTutorial write interactable and raycast flags directly,
 * clicks on an already-on toggle are ignored and value changes call SetContent. Subclasses fill in
 * SetInfo, UpdateVisual, UpdateValueChange and SetContent.
 */
namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class ComplexToggle : Toggle, ITutorialBlocker, FENNOVO.IUpdateble, ISwitchable, FENNOVO.ILocalizable, FENNOVO.IBufferable, IBookmark, iDatable
    {
        /// <summary>
        /// SwitchedAndBlocked combines SwitchedOff and BlockedForTutorial; None means no state has
        /// been applied.
        /// </summary>
        protected enum ToggleState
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
        protected ToggleState m_TglState;
        /// <summary>
        /// Holds a state assigned before Awake so that Awake can apply it.
        /// </summary>
        protected ToggleState m_TmpBtnState;

        public bool m_Old = true;
        public bool m_ScaleAnim = true;

        public UnityEngine.Events.UnityAction<int> m_OnClickClbck;
        public UnityEngine.Events.UnityAction<ComplexToggle> m_OnToggleSwitchClbck;
        public UnityEngine.Events.UnityAction<ComplexToggle> m_OnClickClbck_New;

        protected bool m_IsPressed, m_IsInside;
        protected bool m_Locked, m_Visible, m_Started;
        protected int m_Idx;

        protected RectTransform _RTransform;

        protected bool m_Awaken;
        /// <summary>
        /// Last isOn seen by ValueChanged, used to drop repeated notifications in the new path.
        /// </summary>
        bool m_InternalOn;
        /// <summary>
        /// Set after the first GiveData; until then, state changes do not touch input or visuals.
        /// </summary>
        bool m_InitialDataGiven;
        protected bool m_BlockForTutorial;

        [System.NonSerialized]
        public bool m_Hidden;

        protected ToggleState TglState
        {
            get
            {
                return m_TglState;
            }
            set
            {
                // Before Awake the value is only remembered, and the last one assigned wins.
                if(!m_Awaken)
                {
                    m_TmpBtnState = value;
                    return;
                }
                if(m_TglState != value)
                {
                    // Merges the new value with the current one: switching off while blocked, or
                    // blocking while switched off, gives SwitchedAndBlocked. Example: current
                    // BlockedForTutorial and value SwitchedOff yield SwitchedAndBlocked.
                    ToggleState _state = ToggleState.None;
                    switch(m_TglState)
                    {
                        case ToggleState.SwitchedOff:
                            if(value == ToggleState.BlockedForTutorial)
                            {
                                _state = ToggleState.SwitchedAndBlocked;
                            }
                            else
                            {
                                _state = value;
                            }
                        break;
                        case ToggleState.BlockedForTutorial:
                            if(value == ToggleState.SwitchedOff)
                            {
                                _state = ToggleState.SwitchedAndBlocked;
                            }
                            else
                            {
                                _state = value;
                            }
                        break;
                        case ToggleState.SwitchedAndBlocked:
                            // Leaving the combined state for Normal falls back to whichever flag
                            // is still set, and the tutorial block takes precedence when both are.
                            // With neither set, the state becomes None, which UpdateInput leaves
                            // as it is. Example: BlockForTutorial(false) clears its flag before
                            // assigning Normal, so a still-locked toggle goes to SwitchedOff.
                            if(value == ToggleState.Normal)
                            {
                                if(m_Locked) _state = ToggleState.SwitchedOff;
                                if(m_BlockForTutorial) _state = ToggleState.BlockedForTutorial;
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

                    if(m_TglState != _state)
                    {
                        m_TglState = _state;
                        UpdateToggle();
                    }
                }
            }
        }
        void OnClick()
        {
            if(m_OnClickClbck != null) m_OnClickClbck(Idx);
        }
        void OnToggleSwitch()
        {
            if(m_OnToggleSwitchClbck != null) m_OnToggleSwitchClbck(this);
        }
        void OnClick_New()
        {
            if(m_OnClickClbck_New != null) m_OnClickClbck_New(this);
        }

        public int Idx
        {
            get
            {
                return m_Idx;
            }
            set
            {
                m_Idx = value;
            }
        }
        public RectTransform m_RTransform
        {
            get
            {
                // Cached on first use; ClearForBuffer resets position, scale and rotation through
                // this cache only if it has been filled.
                if(_RTransform == null) _RTransform = transform as RectTransform;
                return _RTransform;
            }
            protected set
            {
                _RTransform = value;
            }
        }
        public void SetBookmarkIndex(int index)
        {
            Idx = index;
        }
        protected override void Awake()
        {
            base.Awake();
            // PreAwake runs before m_Awaken is set, so subclasses can read their initial component
            // colours before any state update changes them.
            PreAwake();
            // Set before the state assignment below, so that the setter applies the state instead
            // of buffering it again.
            m_Awaken = true;
            if(_RTransform == null) _RTransform = transform as RectTransform;
            m_InternalOn = isOn;
            onValueChanged.AddListener(ValueChanged);
            // The starting state is the one buffered before Awake, or else Normal; from None,
            // either value passes through the setter unchanged.
            if(m_TmpBtnState != ToggleState.None)
            {
                TglState = m_TmpBtnState;
                m_TmpBtnState = ToggleState.None;
            }
            else
            {
                TglState = ToggleState.Normal;
            }
        }
        protected virtual void PreAwake()
        {

        }
        protected override void Start()
        {
            m_Started = true;
        }
        public virtual void Localize()
        {

        }
        public virtual void Init(int index)
        {
            m_Idx = index;
            SetContent();
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            m_Visible = true;
        }

        void UpdateToggle()
        {
            if(m_Old) return;
            if(!m_InitialDataGiven) return;
            UpdateInput();
            UpdateVisual();
        }

        void UpdateInput()
        {
            ToggleState state = m_TglState;
            switch(state)
            {
                case ToggleState.None:
                break;
                case ToggleState.Normal:
                interactable = true;
                if(m_Center != null) m_Center.raycastTarget = true;
                if(m_Raycasts != null)
                {
                    for(int i = 0; i < m_Raycasts.Length; i++)
                    {
                        m_Raycasts[i].raycastTarget = true;
                    }
                }
                break;
                case ToggleState.SwitchedOff:
                case ToggleState.BlockedForTutorial:
                case ToggleState.SwitchedAndBlocked:
                // Each non-Normal state disables interaction and raycasts on m_Center and on every
                // entry of m_Raycasts.
                interactable = false;
                if(m_Center != null) m_Center.raycastTarget = false;
                if(m_Raycasts != null)
                {
                    for(int i = 0; i < m_Raycasts.Length; i++)
                    {
                        m_Raycasts[i].raycastTarget = false;
                    }
                }
                break;
            }
        }
        protected virtual void UpdateVisual()
        {
        }

        protected virtual void UpdateValueChange()
        {
        }
        
        public void GiveData(params object[] obj)
        {
            SetInfo(obj);
            if(m_Awaken)
            {
                // Input is applied here only on the first data; later changes reach it through the
                // TglState setter.
                if(!m_InitialDataGiven) UpdateInput();
                UpdateVisual();
            }
            // UpdateValueChange runs whether or not Awake has happened. Because the data flag is
            // set last, the TglState setter starts forwarding changes only after this first pass.
            UpdateValueChange();
            m_InitialDataGiven = true;
        }
        protected virtual void SetInfo(params object[] obj)
        {
        }
        public virtual bool isInitialized()
        {
            return m_Started;
        }
        /// <summary>
        /// OnDisable clears m_Visible and OnEnable sets it, so per-frame updates run only after
        /// Start and while the toggle is enabled.
        /// </summary>
        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }
        public virtual void UpdateObject(float time)
        {
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if(m_Old)
            {
                // Old path: only left clicks on an off toggle pass, so clicking can switch the
                // toggle on but not off.
                if(eventData.button != PointerEventData.InputButton.Left) return;
                if(isOn) return;
                base.OnPointerClick(eventData);
                MakeSound();
                OnClick();
                OnClick_New();
            }
            else
            {
                // New path lets the base toggling switch it off as well, then notifies with the
                // toggle and runs the subclass hook.
                if(eventData.button != PointerEventData.InputButton.Left) return;
                base.OnPointerClick(eventData);
                MakeSound();
                OnClick_New();
                DoLogicAfterClick_New();
            }
        }

        protected virtual void DoLogicAfterClick_New()
        {

        }

        protected virtual void MakeSound()
        {
            PlanetAmbientSounds.PlayButtonClick();
        }
        protected virtual void ValueChanged(bool on)
        {
            if(m_Old)
            {
                SetContent();
            }
            else
            {
                // Fires UpdateValueChange and the switch callback once for each real change of
                // isOn.
                if(m_InternalOn != on)
                {
                    m_InternalOn = on;
                    UpdateValueChange();
                    OnToggleSwitch();
                }
            }
        }
        protected virtual void SetContent()
        {
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if(eventData.button != PointerEventData.InputButton.Left) return;
            m_IsPressed = false;
            // If the pointer left while pressed, OnPointerExit already played the release, so it
            // is not played again here.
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
            // Re-entering while still pressed replays the pressed animation.
            if(m_IsPressed && !m_IsInside && m_ScaleAnim) FENNOVO.GUIManager.m_Instance.PlayPressedAnimation(m_TrsBack, m_IsPressed);
            m_IsInside = true;
            SwitchHighlight(true);
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if(m_IsPressed && m_ScaleAnim) FENNOVO.GUIManager.m_Instance.PlayPressedAnimation(m_TrsBack, false);
            m_IsInside = false;
            SwitchHighlight(false);
        }
        protected virtual void SwitchPressed(bool pressed)
        {
        }
        protected virtual bool SwitchHighlight(bool on)
        {
            return false;
        }
        public virtual void SwitchElement(bool off, bool force)
        {
            SwitchToggle(off, force);
            // SwitchToggle runs first, so m_Locked already holds the new value when the setter
            // resolves a combined state.
            TglState = (off)?(ToggleState.SwitchedOff):(ToggleState.Normal);
        }
        public virtual bool SwitchToggle(bool off, bool force = false)
        {
            // Returns false and changes nothing when the lock state is unchanged, unless forced.
            if(m_Locked == off && !force) return false;
            m_Locked = off;
            SwitchToggle_Old(off);
            return true;
        }
        protected virtual void SwitchToggle_Old(bool off)
        {
            interactable = !off;
            if(m_Center != null) m_Center.raycastTarget = !off;
            if(m_Raycasts != null)
            {
                for(int i = 0; i < m_Raycasts.Length; i++)
                {
                    m_Raycasts[i].raycastTarget = !off;
                }
            }
            // Tutorial blocking wins: while it is set, the toggle stays non-interactive even when
            // unlocked.
            if(m_BlockForTutorial)
            {
                interactable = !m_BlockForTutorial;
                if(m_Center != null) m_Center.raycastTarget = !m_BlockForTutorial;
                if(m_Raycasts != null)
                {
                    for(int i = 0; i < m_Raycasts.Length; i++)
                    {
                        m_Raycasts[i].raycastTarget = !m_BlockForTutorial;
                    }
                }
            }
        }
        protected virtual void RestoreView()
        {
    
        }
        public virtual void BlockForTutorial(bool off)
        {
            // The flag is set before the state, so the setter sees it when leaving
            // SwitchedAndBlocked.
            m_BlockForTutorial = off;
            TglState = (off)?(ToggleState.BlockedForTutorial):(ToggleState.Normal);
            TurnOffRaycastForTutorial(off);
        }
        protected virtual void TurnOffRaycastForTutorial(bool off)
        {
            interactable = !off;
            if(m_Center != null) m_Center.raycastTarget = !off;
            if(m_Raycasts != null)
            {
                for(int i = 0; i < m_Raycasts.Length; i++)
                {
                    m_Raycasts[i].raycastTarget = !off;
                }
            }
            // In the same way, a locked toggle stays non-interactive when the tutorial block is
            // lifted.
            if(m_Locked)
            {
                interactable = !m_Locked;
                if(m_Center != null) m_Center.raycastTarget = !m_Locked;
                if(m_Raycasts != null)
                {
                    for(int i = 0; i < m_Raycasts.Length; i++)
                    {
                        m_Raycasts[i].raycastTarget = !m_Locked;
                    }
                }
            }
        }
        public virtual void Hide(bool hide)
        {
            m_Hidden = hide;
            gameObject.SetActive(!hide);
        }

        public virtual void ClearForBuffer()
        {
            // Written directly, bypassing the setter, so clearing triggers no input or visual
            // update; the next state assignment then starts from None.
            m_TglState = ToggleState.None;
            m_OnClickClbck = null;
            m_OnClickClbck_New = null;
            m_OnToggleSwitchClbck = null;
            if(_RTransform != null)
            {
                _RTransform.position = Vector3.zero;
                _RTransform.localScale = Vector3.one;
                _RTransform.rotation = Quaternion.identity;
            }
            // Detaches the toggle from any ToggleGroup so that a reused toggle does not stay in
            // its old group.
            group = null;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            RestoreView();
            // Stops per-frame updates while the toggle is disabled.
            m_Visible = false;
        }
    }
}
