/*
 * Forwards OnAppearEnd to the linked ProgressInfo, so that an appear animation on this object can
 * start its armed count.
 */
namespace FENNOVO
{
    using UnityEngine;
    using FENNOVO;

    public class ProgressInfoSlider : MonoBehaviour
    {
        public ProgressInfo m_ProgressInfo;

        void Start()
        {
        }

        public void OnAppearEnd()
        {
            m_ProgressInfo.OnAppearEnd();
        }
    }
}
