/*
 * Shows one screen resolution as a selectable list entry: assigning Resolution stores it and
 * writes its label, a click on the inner ComplexButton is passed on as m_OnResolutionSelect(this),
 * and SetSelect toggles the selection marker.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ResolutionSelectButton : MonoBehaviour
    {
        public ComplexButton m_SelectButton;
        public Image m_SelectImage;
        public Text m_ResolutionName;

        /// <summary>
        /// When nothing is assigned here, the null check in OnResolutionSelect makes clicks do
        /// nothing.
        /// </summary>
        public UnityAction<ResolutionSelectButton> m_OnResolutionSelect;


        private Resolution m_Resolution;

        public Resolution Resolution
        {
            get
            {
                return m_Resolution;
            }

            set
            {
                SetInfo(value);
            }
        }

        public bool m_IsSelect;

        public void Awake()
        {
            m_SelectButton.m_OnBtnClickClbck += OnResolutionSelect;
        }

        private void OnResolutionSelect(ComplexButton complexButton)
        {
            if (m_OnResolutionSelect != null)
            {
                m_OnResolutionSelect(this);
            }
        }

        private void SetInfo(Resolution resolution)
        {
            m_Resolution = resolution;
            m_ResolutionName.text = resolution.ToString();
            // Keeps only the text before the first '@' in the resolution's string form.
            m_ResolutionName.text = m_ResolutionName.text.Remove(m_ResolutionName.text.IndexOf("@"));

            // The marker follows whatever m_IsSelect already holds, so assigning a resolution does
            // not change the selection.
            m_SelectImage.gameObject.SetActive(m_IsSelect);
        }

        public void SetSelect(bool state)
        {
            m_IsSelect = state;
            m_SelectImage.gameObject.SetActive(m_IsSelect);
        }
    }
}
