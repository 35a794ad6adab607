/*
 * Base for a value stepped by a down and an up button. Awake hooks both buttons and runs
 * SetBorders before SetDefaultValue, so subclasses fix their range before picking a start value. A
 * click passes through GUIManager.ButtonClick, and ChangeValue runs only when its callback gets
 * true. Subclasses then redisplay the value and call TryToLockButtons, which uses CanGoDown and
 * CanGoUp to switch off a button at the end of the range.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Регулируюищий параметр
    /// </summary>
    public class AdjustedValue : MonoBehaviour, ILocalizable
    {
        public Text m_Header;
        public ComplexButton m_BtnDown;
        public ComplexButton m_BtnUp;
        
        /// <summary>
        /// Starts true, so a ForceHide before any Show changes nothing.
        /// </summary>
        bool m_Hidden = true;

        protected void Awake()
        {
            m_BtnDown.m_OnBtnClickClbck += GoDown;
            m_BtnUp.m_OnBtnClickClbck += GoUp;
            
            m_BtnDown.GiveData(null);
            m_BtnUp.GiveData(null);

            SetBorders();
            SetDefaultValue();
        }

        public virtual void Localize()
        {
            
        }

        /// <summary>
        /// Нажали на кнопку влево
        /// </summary>
        void GoDown(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                    ChangeValue(true);
            }, false);
        }
        /// <summary>
        /// Нажали на кнопку вправо
        /// </summary>
        void GoUp(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                    ChangeValue(false);
            }, false);
        }

        protected void TryToLockButtons()
        {
            // Passes true when that step is impossible; the base CanGoDown and CanGoUp return
            // false, so with them both buttons get true.
            m_BtnDown.SwitchElement(!CanGoDown(), true);
            m_BtnUp.SwitchElement(!CanGoUp(), true);
        }

        /// <summary>
        /// Можно вниз?
        /// </summary>
        protected virtual bool CanGoDown()
        {
            return false;
        }
        /// <summary>
        /// Можно вверх?
        /// </summary>
        protected virtual bool CanGoUp()
        {
            return false;
        }

        public void Show()
        {
            Hide(false);
        }

        public void ForceHide()
        {
            Hide(true);
        }

        void Hide(bool hide)
        {
            // The cached flag, not the object's real active state, decides whether SetActive runs.
            if (m_Hidden == hide)
                return;
            m_Hidden = hide;
            gameObject.SetActive(!m_Hidden);
        }
        /// <summary>
        /// Установить границы
        /// </summary>
        protected virtual void SetBorders() { }
        /// <summary>
        /// Дефолт
        /// </summary>
        public virtual void SetDefaultValue() { }

        /// <summary>
        /// Задать значение вручную
        /// </summary>
        protected virtual void ChangeValue(bool down) { }    
    }
}
