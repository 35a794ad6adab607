/*
 * Energy icon widget that caches its RectTransform and shows a localized time, empty when zero or
 * less, plus a background color chosen by a flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace FENNOVO
{
    public class IcoEnergy : MonoBehaviour
    {
        public Image m_Back;
        public Image m_Icon;
        public Image m_Slider;
        public Text m_Time;
        [NonSerialized]
        public RectTransform m_RTransform;

        private void Awake()
        {
            m_RTransform = transform as RectTransform;
        }

        public void SetTime(int time, float ratio, bool lc)
        {
            // Only positive times are converted to a single form; zero or negative shows empty
            // text.
            if (time > 0)
                time = SunnyFunctions.ConvertTimeToSingleForm(time);

            m_Time.text = time > 0 ? LocalizationManager.GetTimeLocalization(time) : string.Empty;
            // lc picks the interactable background color; otherwise the default color is used.
            m_Back.color = lc ? GUIColors.PA_INTERACTABLE : GUIColors.PA_DEFAULT;
        }
    }
}
