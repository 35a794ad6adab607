/*
 * Shows an integer progress value against a maximum as a slider and "value/max" text, and can
 * animate a count from one value to another. SetProgress(value, max) sets the display at once.
 * SetProgress(from, to, max) shows the start value and arms a count. A downward count starts
 * immediately; an upward one waits for OnAppearEnd. The counting coroutines change the shown
 * integer frame by frame and throttle bounce triggers on the slider animator to m_AnimationTime.
 * They also switch the upgrade state (arrow shown, fill colour) as the value crosses max.
 * OnDisable stops a running count.
 */
namespace FENNOVO
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class ProgressInfo : MonoBehaviour
    {
        public Animator m_ArrowAnim;
        public Animator m_SliderAnim;
        public Text     m_Amount;
        public Slider   m_Slider;
        public Image    m_FillImage;

        public float m_CountTimeUp = 1f;
        public float m_CountTimeDown = 1f;
        public float m_AnimationTime = 0.1f;
        private int m_Value;
        private int m_From;
        /// <summary>
        /// Kept as float so that int / m_Max is a floating division: 3 / 10f gives 0.3 for the
        /// slider, where integer division would give 0.
        /// </summary>
        private float m_Max;

        private IEnumerator m_Coroutine;
        /// <summary>
        /// Armed by SetProgress(from, to, max) and cleared by StartCounting before the coroutine
        /// starts, so a second OnAppearEnd does not start another count. OnEnable reads it to
        /// decide whether to play the appear animation.
        /// </summary>
        private bool m_NeedToAnimate;
        public int Value { get { return m_Value; } }
        public UnityAction OnEndCountingUpAction;
        public UnityAction OnEndCountingDownAction;
        private void OnEndCountingUp()
        {
            if (OnEndCountingUpAction != null)
            {
                OnEndCountingUpAction();
            }
        }
        private void OnEndCountingDown()
        {
            if (OnEndCountingDownAction != null)
            {
                OnEndCountingDownAction();
            }
        }

        private void Start() { }

        public void SetProgress(int value, int max)
        {
            m_Value = value;
            m_Max = max;
            m_Amount.text = m_Value + "/" + max;
            // m_Value is int and m_Max float, so this is a floating ratio; a value above max gives
            // a ratio above 1.
            m_Slider.value = m_Value / m_Max;
            // Hiding and then showing clears m_NeedToAnimate and the up-callback. The deactivation
            // also runs OnDisable, which stops a running count, so an immediate set cancels any
            // count in progress.
            Hide(true);
            SetUpgradeAvailableState(value >= max);
            Hide(false);
        }

        public void SetProgress(int from, int to, int max)
        {
            m_Value = to;
            m_Max = max;
            m_From = from;
            // Display starts at the old value; m_Value already holds the target that the coroutine
            // counts toward.
            m_Slider.value = from / m_Max;
            m_Amount.text = from + "/" + m_Max;
            // The upgrade state reflects the starting value; the coroutines switch it when the
            // count crosses max.
            SetUpgradeAvailableState(m_From >= max);
            m_NeedToAnimate = true;
            if (m_From > m_Value)
            {
                // needs to be animated only when is direction down
                // because in other case it will be updated during appear anim
                StartCounting();
            }
        }

        private void StartCounting()
        {
            if (m_NeedToAnimate == false) return;
            m_NeedToAnimate = false;

            // Equal from and to selects CountingUp, which changes nothing visible but still runs
            // for m_CountTimeUp and then calls the up-callback.
            m_Coroutine = m_From <= m_Value ? CountingUp() : CountingDown();
            StartCoroutine(m_Coroutine);
        }
        public void OnAppearEnd()
        {
            StartCounting();
        }

        private IEnumerator CountingDown()
        {
            int value = m_From;
            float time = 0;
            float delay = m_AnimationTime;
            var prev = value;
            // time is increased before each value is computed, so the last pass has time past
            // m_CountTimeDown and would overshoot; the clamps below keep the value within
            // [m_Value, m_From].
            while (time <= m_CountTimeDown)
            {
                time += Time.deltaTime;
                delay += Time.deltaTime;
                // Example: from 10, to 4, time at half the duration gives 10 - 0.5 * 6 = 7. The
                // cast truncates toward zero.
                value = (int)(m_From - (time / m_CountTimeDown * (m_From - m_Value)));
                if (value > m_From)
                {
                    value = m_From;
                }
                if (value < m_Value)
                {
                    value = m_Value;
                }
                if (value != prev)
                {
                    prev = value;
                    m_Slider.value = prev / m_Max;
                    m_Amount.text = prev + "/" + m_Max;
                    // delay starts at m_AnimationTime, so the first change can bounce at once;
                    // later bounces need more than m_AnimationTime to pass since the last one.
                    if (delay > m_AnimationTime)
                    {
                        // Blue is used below max - 1, green from max - 1 upward. For max 10, 8
                        // bounces blue and 9 bounces green.
                        if (prev < m_Max - 1)
                        {
                            delay = 0;
                            m_SliderAnim.SetTrigger(GUIAnimation.c_BounceBlue);
                        }
                        else
                        {
                            delay = 0;
                            m_SliderAnim.SetTrigger(GUIAnimation.c_BounceGreen);
                        }
                    }
                    // The arrow's active state doubles as the current upgrade state. It is turned
                    // off once the count drops under max and turned on while the value is still at
                    // or above max.
                    if (m_ArrowAnim.gameObject.activeSelf)
                    {
                        if (prev < m_Max)
                        {
                            SetUpgradeAvailableState(false);
                        }
                    }
                    else
                    {
                        if (prev >= m_Max)
                        {
                            SetUpgradeAvailableState(true);
                        }
                    }
                }
                yield return null;
            }
            // Restates the final upgrade state after the loop, before the callback runs.
            if (prev >= m_Max)
            {
                SetUpgradeAvailableState(true);
            }
            OnEndCountingDown();
        }

        private IEnumerator CountingUp()
        {
            int value = m_From;
            float time = 0;
            float delay = m_AnimationTime;
            var prev = value;
            while (time <= m_CountTimeUp)
            {
                time += Time.deltaTime;
                delay += Time.deltaTime;
                value = (int)(m_From + (time / m_CountTimeUp * (m_Value - m_From)));
                // Values below 1 are raised to 1 before the upper clamp, so a count from 0 jumps
                // to 1 on its first frame. The upper clamp comes after, so a target of 0 still
                // wins.
                if (value < 1)
                {
                    value = 1;
                }
                if (value > m_Value)
                {
                    value = m_Value;
                }
                if (value != prev)
                {
                    prev = value;
                    m_Slider.value = prev / m_Max;
                    m_Amount.text = prev + "/" + m_Max;
                    if (delay > m_AnimationTime)
                    {
                        if (prev < m_Max - 1)
                        {
                            delay = 0;
                            m_SliderAnim.SetTrigger(GUIAnimation.c_BounceBlue);
                        }
                        else
                        {
                            delay = 0;
                            m_SliderAnim.SetTrigger(GUIAnimation.c_BounceGreen);
                        }
                    }
                    // Counting up only ever turns the upgrade state on; it never turns it off.
                    if (prev >= m_Max)
                    {
                        SetUpgradeAvailableState(true);
                    }
                }
                yield return null;
            }
            if (prev >= m_Max)
            {
                SetUpgradeAvailableState(true);
            }
            OnEndCountingUp();
        }

        /// <summary>
        /// Shows a full slider with localized text in place of numbers, with the upgrade arrow off.
        /// m_Value and m_Max are both set to 1.
        /// </summary>
        public void SetMaxProgress()
        {
            m_Value = 1;
            m_Max = 1;
            m_Amount.text = LocalizationManager.GetLocalization("win_lvl_mx");
            m_Slider.value = 1;
            SetUpgradeAvailableState(false);
        }

        /// <summary>
        /// true shows the arrow and the upgrade fill colour; false hides the arrow and restores the
        /// default colour.
        /// </summary>
        private void SetUpgradeAvailableState(bool state)
        {
            m_ArrowAnim.gameObject.SetActive(state);
            m_FillImage.color = state ? GUIColors.SPELL_BAR_UPGRADE : GUIColors.SPELL_BAR_DEFAULT;
        }

        /// <summary>
        /// Only the up-callback is cleared here; OnEndCountingDownAction survives disabling.
        /// </summary>
        private void OnDisable()
        {
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
            m_NeedToAnimate = false;
            OnEndCountingUpAction = null;
        }
        private void OnEnable()
        {
            if (m_NeedToAnimate)
            {
                // Plays the appear animation only when a count is armed.
                // ProgressInfoSlider.OnAppearEnd forwards to OnAppearEnd, which starts that count.
                m_SliderAnim.SetTrigger(GUIAnimation.c_Appear);
            }
        }

        public void Hide(bool hide)
        {
            // When showing, a leftover coroutine is stopped explicitly. When hiding, the
            // deactivation below runs OnDisable, which stops it.
            if (m_Coroutine != null && !hide)
            {
                StopCoroutine(m_Coroutine);
            }
            m_NeedToAnimate = false;
            OnEndCountingUpAction = null;
            gameObject.SetActive(!hide);
        }
    }
}
