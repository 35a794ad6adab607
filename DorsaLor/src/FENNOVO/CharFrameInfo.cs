/*
 * Shows a hero's localized type name and hands a transform to an optional RotationFrame,
 * forwarding per-frame updates to it. Updates pass through only after Unity has run Start and
 * while the object is enabled, because OnEnable and OnDisable toggle the visibility flag; a
 * disabled frame therefore stops driving its rotation.
 */
using DorsaLor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class CharFrameInfo : MonoBehaviour, IUpdateble
    {
        public RotationFrame m_RotationFrame;
        public Text m_HeroType;
        public RectTransform m_RTransform;

        private bool m_Started = false;
        private bool m_Visible = false;

        private void Start() { m_Started = true; }
        private void OnEnable() { m_Visible = true; }

        public void SetInfo(HeroType ht, Transform trs)
        {
            m_HeroType.text = LocalizationManager.GetHeroLocalization(ht);

            if (m_RotationFrame != null)
                m_RotationFrame.SetRotatingTransform(trs);
        }

        public void ClearInfo()
        {
            // Clearing sets the text to null and detaches the rotating transform, so the rotation
            // frame stops following the previous hero.
            m_HeroType.text = null;

            if (m_RotationFrame != null)
                m_RotationFrame.SetRotatingTransform(null);
        }

        #region IUpdateble implemintation

        public bool isInitialized() { return m_Started; }
        public bool isUpdateAllowed() { return isInitialized() && m_Visible; }
        public void UpdateObject(float time)
        {
            if (!isUpdateAllowed())
                return;

            if (m_RotationFrame != null)
                m_RotationFrame.UpdateObject(time);
        }

        #endregion

        private void OnDisable() { m_Visible = false; }
    }
}
