/*
 * Tints a UI Graphic with a chosen colour according to a Toggle's state, and restores the
 * Graphic's starting colour otherwise. Awake records that starting colour, subscribes to the
 * toggle and applies the current state once, so the tint is right before any change.
 */
namespace FENNOVO
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Toggle))]
    public class ColorToggleChanger : MonoBehaviour
    {
        public Graphic m_Graphic;
        public Toggle m_Toggle;
        public Color m_Color;
        private Color m_DefaultColor;
        public bool m_ChangeIfIsOn = true;

        private void Awake()
        {
            m_Toggle = GetComponent<Toggle>();
            if(m_Graphic == null)
            {
                m_Graphic = GetComponent<Graphic>();
            }
            m_DefaultColor = m_Graphic.color;
            m_Toggle.onValueChanged.AddListener(OnToggleStateChange);
            OnToggleStateChange(m_Toggle.isOn);
        }
        void OnToggleStateChange(bool state)
        {
            // With m_ChangeIfIsOn false the mapping flips, so m_Color shows while the toggle is
            // off.
            if(m_ChangeIfIsOn)
            {
                m_Graphic.color = (state) ? m_Color : m_DefaultColor;
            }
            else
            {
                m_Graphic.color = (!state) ? m_Color : m_DefaultColor;
            }
        }
    }
}
