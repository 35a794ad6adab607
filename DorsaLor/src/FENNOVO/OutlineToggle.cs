/*
 * Shows a Toggle's Outline in its original effect colour while the toggle is on, and in the same
 * colour at zero alpha while it is off. Awake captures that colour, subscribes to value changes
 * and applies the current state at once.
 */
namespace FENNOVO
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Outline))]
    [RequireComponent(typeof(Toggle))]
    public class OutlineToggle : MonoBehaviour
    {
        public Outline m_Outline;
        public Toggle m_Toggle;
        private Color m_Color, m_AlphaColor;

        private void Awake()
        {
            m_Toggle = GetComponent<Toggle>();
            m_Outline = GetComponent<Outline>();
            m_Color = m_Outline.effectColor;
            m_AlphaColor = new Color(m_Color.r, m_Color.g, m_Color.b, 0f);
            m_Toggle.onValueChanged.AddListener(OnToggleStateChange);
            OnToggleStateChange(m_Toggle.isOn);
        }

        void OnToggleStateChange(bool state)
        {
            m_Outline.effectColor = (state) ? m_Color : m_AlphaColor;
        }
    }
}
