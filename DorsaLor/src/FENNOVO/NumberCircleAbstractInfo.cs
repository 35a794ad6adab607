/*
 * A base for counter badges. Setting Number or DigitsCountCut rewrites the text and hides the
 * circle whenever the number is zero. Subclasses reload their data in UpdateInfo each time the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public abstract class NumberCircleAbstractInfo : MonoBehaviour
    {
        public RectTransform m_Circle = null;
        public Text m_Text = null;

        private int m_Number;
        private int m_DigitsCountCut = 1;

        protected abstract void UpdateInfo();

        protected virtual void Awake()
        {
        }

        public int Number
        {
            get { return m_Number; }
            set
            {
                // Negative values are clamped to 0, which hides the circle.
                m_Number = (value < 0) ? 0 : value;
                UpdateText();
            }
        }

        public int DigitsCountCut
        {
            get { return m_DigitsCountCut; }
            set
            {
                m_DigitsCountCut = value;
                UpdateText();
            }
        }

        void OnEnable()
        {
            UpdateInfo();
        }

        void UpdateText()
        {
            m_Circle.gameObject.SetActive(m_Number > 0);

            if (m_DigitsCountCut < 1)
            {
                m_Text.text = m_Number.ToString();
            }
            else
            {
                // With DigitsCountCut 2, 99 shows as "99" and 100 as "N". A cut below 1 shows
                // every number in full.
                m_Text.text = (m_Number < Mathf.Pow(10, m_DigitsCountCut)) ? m_Number.ToString() : "N";
            }
        }
    }
}
