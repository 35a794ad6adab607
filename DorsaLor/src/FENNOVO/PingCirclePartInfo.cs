/*
 * One sector of the ping menu. It stores its starting color in Awake. SetSelected toggles its
 * arrow and switches between the DEFAULT color and that starting color. Localize shows the name of
 * its ping type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class PingCirclePartInfo : MonoBehaviour, ILocalizable
    {
        public Image m_Part;
        public RectTransform m_Arrow;
        public Text m_PingName;
        public ArenaManager.ClientArenaMessageType m_Type;
        Color m_StartColor;

        protected void Awake()
        {
            m_StartColor = m_Part.color;
        }

        public void SetSelected(bool state)
        {
            m_Arrow.gameObject.SetActive(state);
            m_Part.color = state ? GUIColors.DEFAULT : m_StartColor;
        }

        public void Localize()
        {
            m_PingName.text = LocalizationManager.GetPingLocal(m_Type);
        }
    }
}
