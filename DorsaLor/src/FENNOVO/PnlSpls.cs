/*
 * Drives a Unity UI panel that shows the player's spell icons and a separate food button, on top
 * of PnlElements, whose m_Elements maps each element to its icon. Init wires the hint and food
 * buttons. Game events (ElemAdd, ElementUsed, SpellChargeChange, NotReady, Silence) look up the
 * element's icon and forward to it, and food events go to the food button instead. A newly added
 * spell can show a name banner that fades in, holds and fades out, advanced each frame by
 * UpdateObject through m_AnimationTime. One hint flag is applied to every icon and to the food
 * button, and button presses only take effect when GUIManager.ButtonClick allows them through its
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    /// <summary>
    /// The values in m_Elements are expected to be IcoSpell: each lookup casts with as and calls
    /// the result directly.
    /// </summary>
    public class PnlSpls : PnlElements
    {
#pragma warning disable 0649

        public Button m_BtnHint;
        public CommBarButton m_BtnFood;

        public Text m_SpellName;
        /// <summary>
        /// Seconds since the spell name banner started; reset to 0 when it is shown and advanced by
        /// Time.deltaTime in ShowSpellAnimation.
        /// </summary>
        private float m_AnimationTime;
        private RectTransform m_RTrsSpellName;

        /// <summary>
        /// These callbacks run before the click reaches GUIManager, so they fire even when the
        /// click is then refused.
        /// </summary>
        public UnityAction m_OnHintSwitchClbck;
        public UnityAction m_OnFoodClickClbck;

        /// <summary>
        /// Set to true on every PreShow, so hints are on each time the panel opens; SwitchHint
        /// toggles it.
        /// </summary>
        private bool m_ShowHint;
        private bool m_ShowSpellAnimation;

        /// <summary>
        /// The whole banner lasts 0.5 + 1 + 1 = 2.5 seconds.
        /// </summary>
        public const float c_AnimationAppearTime = 0.5f;
        public const float c_AnimWaitTime = 1f;
        public const float c_AnimMoveTime = 1f;
        /// <summary>
        /// Fraction of the parent's height at which the spell name banner is placed.
        /// </summary>
        private float m_Coeff = 0.61f;

        /// <summary>
        /// Captured in Init; banner colours copy it and change only alpha.
        /// </summary>
        private Color m_IniColor;
        private Color m_TempColor;
        private Vector2 m_VTemp;

#pragma warning restore 0649

        /// <summary>
        /// Hint button output
        /// </summary>
        private void OnHintSwitch()
        {
            if (m_OnHintSwitchClbck != null)
            {
                m_OnHintSwitchClbck();
            }
        }

        /// <summary>
        /// Food button output
        /// </summary>
        private void OnFoodClick()
        {
            if (m_OnFoodClickClbck != null)
            {
                m_OnFoodClickClbck();
            }
        }

        protected override void Init()
        {
            base.Init();
            // Init must run before HideSpellNameAnimation, which reads m_RTrsSpellName and
            // m_IniColor.
            m_RTrsSpellName = m_SpellName.transform as RectTransform;
            m_BtnHint.onClick.AddListener(SwitchHint);
            m_BtnFood.onClick.AddListener(Food);
            m_IniColor = m_SpellName.color;
        }

        protected override void PreShow()
        {
            m_ShowHint = true;
        }

        /// <summary>
        /// Add element. Animate it if needed
        /// </summary>
        /// <param name="el"></param>
        /// <param name="animate"></param>
        public override void ElemAdd(ElementBase el, bool animate = false)
        {
            // The base is always told not to animate, and this panel runs its own animation below;
            // the ContainsKey check covers the case where the base did not add the element.
            base.ElemAdd(el, false);
            if (m_Elements.ContainsKey(el))
            {
                IcoSpell spl = m_Elements[el] as IcoSpell;
                if (animate)
                {
                    StartCoroutine(Delayed(el, spl));
                }
                // A new icon takes the panel's current hint state.
                spl.SwitchHint(m_ShowHint, false);
                if (!el.IsSpellReady())
                {
                    spl.HideTimer(true);
                }
            }
        }

        private IEnumerator Delayed(ElementBase el, IcoSpell ispl)
        {
            // Waits to the end of the frame; if the panel was deactivated in the meantime, the
            // animation is dropped.
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            if (!gameObject.activeInHierarchy)
            {
                yield break;
            }

            HideSpellNameAnimation(true, el);
            ispl.SetMoveData(m_Parent, m_RTransform);

            ispl.HideMoveAnimation(true);
        }

        private void HideSpellNameAnimation(bool turnOn, ElementBase el)
        {
            m_ShowSpellAnimation = turnOn;
            if (m_ShowSpellAnimation)
            {
                m_VTemp = m_RTrsSpellName.anchoredPosition;
                // Example: parent height 1000 gives 1000 * 0.61 = 610, and a panel y of 100 puts
                // the banner at y = 510 in the panel's space, which is 61% of the parent's height.
                m_VTemp.y = m_Parent.GetHeight() * m_Coeff - m_RTransform.anchoredPosition.y;
                m_RTrsSpellName.anchoredPosition = m_VTemp;
                
                m_TempColor = m_IniColor;
                // The banner starts fully transparent and fades in from ShowSpellAnimation.
                m_TempColor.a = 0;
                m_SpellName.text = LocalizationManager.GetSpellLocalization(el.m_SpellType);
                m_SpellName.gameObject.SetActive(true);
                m_AnimationTime = 0;
            }
            else
            {
                m_TempColor = m_IniColor;
                // Restores full alpha so the stored colour is not left transparent.
                m_TempColor.a = 1;
                m_SpellName.gameObject.SetActive(false);
            }
            // The else branch never reads el, so callers pass null when switching off.
            m_SpellName.color = m_TempColor;
        }

        /// <summary>
        /// Set food icon
        /// </summary>
        /// <param name="food"></param>
        public void SetFood(ElementBase food)
        {
            m_BtnFood.SetEffect(food);
            m_BtnFood.SwitchHint(m_ShowHint, false);
        }

        /// <summary>
        /// Element is used
        /// Each element show`s new effect timer
        /// Show move animation if needed
        /// </summary>
        /// <param name="el"></param>
        public void ElementUsed(ElementBase el)
        {
            // Food is not in m_Elements; it goes to the food button.
            if (el.m_SpellType == SpellType.Food)
            {
                m_BtnFood.SwitchTimer(true);
                return;
            }

            if (!m_Elements.ContainsKey(el))//happens, when haste was active from charge
            {
                return;
            }

            IcoSpell spl = m_Elements[el] as IcoSpell;
            spl.HideTimer(true);
        }

        /// <summary>
        /// Element charge changed, so update capacity visual
        /// </summary>
        /// <param name="el"></param>
        public void SpellChargeChange(ElementBase el)
        {
            if (el.m_SpellType == SpellType.Food)
            {
                m_BtnFood.UpdateCounter();
                return;
            }

            if (!m_Elements.ContainsKey(el))//happens, when haste ended
            {
                return;
            }

            IcoSpell spl = m_Elements[el] as IcoSpell;
            spl.UpdateCapacity();
        }

        /// <summary>
        /// Element is not ready, show activation animation if needed
        /// </summary>
        /// <param name="el"></param>
        public void NotReady(ElementBase el)
        {
            if (!m_Elements.ContainsKey(el))//happens, when haste ended
            {
                return;
            }

            IcoSpell spl = m_Elements[el] as IcoSpell;
            spl.HideAnimation(true);
        }

        /// <summary>
        /// Player is stunned, hide all timers
        /// </summary>
        public void Silence()
        {
            // Deferred through the Wait coroutine.
            StartCoroutine(Wait());
        }

        public override void UpdateObject(float time)
        {
            base.UpdateObject(time);
            m_BtnFood.CalcLogic();
            // Runs every frame so the banner keeps advancing.
            ShowSpellAnimation();
        }

        /// <summary>
        /// Spell appear animation
        /// Show spell name on the right place
        /// fate it in-out
        /// </summary>
        private void ShowSpellAnimation()
        {
            if (m_ShowSpellAnimation)
            {
                float t = m_AnimationTime;
                // Example: at t = 0.25 the alpha is 0.25 / 0.5 = 0.5.
                if (t < c_AnimationAppearTime)//phase 1. appear
                {
                    m_TempColor.a = Mathf.Clamp01(t / c_AnimationAppearTime);
                    m_SpellName.color = m_TempColor;
                }
                else
                {
                    t -= c_AnimationAppearTime;
                    if (t < c_AnimWaitTime)//phase 2. wait
                    {

                    }
                    else//phase 3. fade
                    {
                        // Subtracts 1, the same as c_AnimWaitTime. Example: at 2.0 seconds, t =
                        // 2.0 - 0.5 - 1 = 1.0 - 0.5 = 0.5, so alpha is 0.5; from 2.5 seconds the
                        // banner is hidden.
                        t--;//wait time = 1
                        if (t < c_AnimMoveTime)
                        {
                            m_TempColor.a = Mathf.Clamp01(1 - (t / c_AnimMoveTime));
                            m_SpellName.color = m_TempColor;
                        }
                        else
                        {
                            HideSpellNameAnimation(false, null);
                        }
                    }
                }

                // Time is added after the phase check, so the first frame shows alpha 0.
                m_AnimationTime += Time.deltaTime;
            }
        }

        private IEnumerator Wait()
        {
            // Two end-of-frame waits pass before every icon and the food button get
            // HideTimer/SwitchTimer(true).
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

            Dictionary<ElementBase, IcoElem>.Enumerator iter = m_Elements.GetEnumerator();
            while (iter.MoveNext())
            {
                IcoSpell spl = iter.Current.Value as IcoSpell;
                spl.HideTimer(true);
            }

            m_BtnFood.SwitchTimer(true);
        }

        public void SwitchHint()
        {
            OnHintSwitch();
            // The hint state changes only if the callback gets allow as true.
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Toggled inside the callback, so a refused click leaves the hint state
                    // unchanged.
                    m_ShowHint = !m_ShowHint;
                    var iter = m_Elements.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        IcoSpell spl = iter.Current.Value as IcoSpell;
                        spl.SwitchHint(m_ShowHint, false);
                    }
                    m_BtnFood.SwitchHint(m_ShowHint, false);
                }
            }, false);
        }

        private void Food()
        {
            OnFoodClick();
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Eating is done through the player, reached via GUIManager's game manager.
                    GUIManager.m_MyGameManager.m_MyPlayer.EatFood();
                }
            }, true);
        }

        public override void Clear()
        {
            base.Clear();
            // Stops the banner and hides the name, so it does not resume with an old
            // m_AnimationTime.
            HideSpellNameAnimation(false, null);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The same reset on disable, because Delayed and ShowSpellAnimation stop running while
            // the object is inactive.
            HideSpellNameAnimation(false, null);
        }
    }
}
