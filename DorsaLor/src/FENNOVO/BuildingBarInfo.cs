/*
 * Drives one stat bar of a building panel: a current fill, an upgraded fill, upgrade numbers and
 * an icon chosen by BarType. InitBar caches the Image and Text components from the assigned
 * objects. It must run before ResetParams or SetParams, which use only those cached references.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class BuildingBarInfo : MonoBehaviour
    {
        public enum BarType { Hitpoints, ProductionRate, MaxSize, Damage, CapacityMagic, CapacityCrystals }

        public GameObject m_ProgressCurr;
        public GameObject m_ProgressUp;
        public GameObject m_NumberUp;
        public GameObject m_NumberDown;
        public Image m_Icon;

        Image m_ProgressCurrScr;
        Image m_ProgressUpScr;
        Text m_NumberUpScr;
        Text m_NumberDownScr;

        public void InitBar()
        {
            m_ProgressCurrScr = m_ProgressCurr.GetComponent<Image>();
            m_ProgressUpScr = m_ProgressUp.GetComponent<Image>();
            m_NumberUpScr = m_NumberUp.GetComponent<Text>();
            m_NumberDownScr = m_NumberDown.GetComponent<Text>();
        }
        /// <summary>
        /// Clears both numbers and hides the icon, but leaves both fill amounts unchanged.
        /// </summary>
        public void ResetParams()
        {
            HideIcons();
            ClearNumbers();
        }

        void HideIcons()
        {
            m_Icon.gameObject.SetActive(false);
        }
        void ClearNumbers()
        {
            m_NumberUpScr.text = string.Empty;
            m_NumberDownScr.text = string.Empty;
        }

        /// <summary>
        /// The fills are Image.fillAmount values, which Unity clamps to 0 to 1. This overload
        /// leaves the lower number as it was, so ResetParams should run first if that number must
        /// be cleared.
        /// </summary>
        public void SetParams(float currProgress, float upProgress, string numberUp, BarType type)
        {
            m_ProgressCurrScr.fillAmount = currProgress;
            m_ProgressUpScr.fillAmount = upProgress;

            m_NumberUpScr.text = numberUp;
            m_Icon.sprite = GUIPool.m_Instance.GetBuildBarIcon(type);
            m_Icon.SetNativeSize();
            m_Icon.gameObject.SetActive(true);
        }
        public void SetParams(float currProgress, float upProgress, string numberUp, string numberDown, BarType type)
        {
            m_ProgressCurrScr.fillAmount = currProgress;
            m_ProgressUpScr.fillAmount = upProgress;

            m_NumberUpScr.text = numberUp;
            // The lower number always gets a leading plus; for example "15" becomes "+15".
            m_NumberDownScr.text = "+" + numberDown;

            m_Icon.sprite = GUIPool.m_Instance.GetBuildBarIcon(type);
            m_Icon.SetNativeSize();
            m_Icon.gameObject.SetActive(true);
        }
        public void Hide(bool hide)
        {
            gameObject.SetActive(!hide);
        }
    }
}
