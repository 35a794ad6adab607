/*
 * Shows a stat's current value and its upgrade delta, colouring the delta by whether it is an
 * improvement.
 */
using UnityEngine.UI;
using UnityEngine;

namespace FENNOVO
{ 
    /// <summary>
    /// Параметр с текущим и прокачиваемым значениями
    /// </summary>
    public class Param : MonoBehaviour
    {
        /// <summary>
        /// Иконка
        /// </summary>
        public Image m_Icon;
        /// <summary>
        /// Текущий параметр
        /// </summary>
        public Text m_CurrTxt;
        /// <summary>
        /// Прокачиваемый
        /// </summary>
        public Text m_UpTxt;

        public void SetCurrParam(int value)
        {
            m_CurrTxt.text = value.ToString();
        }

        public void SetUpParam(int value, bool invert)
        {
            m_UpTxt.text = value.ToString();
            // Without invert the delta gets a plus sign and a positive value is green; with invert
            // a positive value is red. Zero and negative values take the opposite colour. Example:
            // 5 gives a green "+5", or a red "5" when inverted.
            if(!invert)
                m_UpTxt.text = "+" + m_UpTxt.text;
            if(value > 0)
            {
                if(invert)
                    m_UpTxt.color = GUIColors.RED_COLOR;
                else
                    m_UpTxt.color = GUIColors.GREEN_COLOR;
            }
            else
            {
                if(invert)
                    m_UpTxt.color = GUIColors.GREEN_COLOR;
                else
                    m_UpTxt.color = GUIColors.RED_COLOR;
            }
        }

        public void SetIcon(Image image)
        {
            // Does nothing if either image is missing; only the sprite is copied.
            if (m_Icon == null || image == null)
                return;
            m_Icon.sprite = image.sprite;
        }

        public void SwitchUpParam(bool isOn)
        {
            m_UpTxt.gameObject.SetActive(isOn);
        }
    }
}
