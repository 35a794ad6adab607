/*
 * One achievement star: GiveData sets its lit or unlit image and stores whether it is a claim
 * star. The animation waits for the next OnEnable, which plays Bounce for claim stars and Close
 * otherwise, once per GiveData call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	[RequireComponent(typeof(Animator))]
	[ExecuteInEditMode]
    public class StarInfo : MonoBehaviour
    {
        public DualStateImage m_DualStateImage;
        public Animator m_Animator;

        private bool m_IsEnabled;
        private bool m_IsClaim;
        private bool m_NeedToShow;

        public void Awake()
        {
            m_Animator = GetComponent<Animator>();
        }        

        public void GiveData(bool isEnabled, bool isClaim)
        {
            m_IsEnabled = isEnabled;
            m_IsClaim = isClaim;
            m_NeedToShow = true;
            m_DualStateImage.SetActive(isEnabled);
        }

        private void OnEnable()
        {
            if (m_NeedToShow == false)
                return;

            m_Animator.SetTrigger(m_IsClaim ? GUIAnimation.c_Bounce : GUIAnimation.c_Close);
            m_NeedToShow = false;
        }
    }
}
