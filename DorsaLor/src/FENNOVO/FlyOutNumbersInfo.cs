/*
 * Base for floating number labels. Setup writes the text, gives it the main color, and applies the
 * second color to every Shadow effect in m_Shadows, so the shadows match the label's palette.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class FlyOutNumbersInfo : MonoBehaviour
    {
        public RectTransform m_RectTransform;
        public Text m_Text;
        public Shadow[] m_Shadows;

        private void Awake()
        {
        }

        public void SetupFlyOutNumbersInfo(Color mainColor, Color seconColor, string text)
        {
            m_Text.text = text;
            m_Text.color = mainColor;
            SetupShadows(seconColor);
        }

        private void SetupShadows(Color color)
        {
            for (int i = 0; i < m_Shadows.Length; i++)
            {
                m_Shadows[i].effectColor = color;
            }
        }
    }
}
