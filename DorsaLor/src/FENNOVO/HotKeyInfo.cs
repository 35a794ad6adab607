using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Utilities;

namespace FENNOVO
{
    /// <summary>
    /// Информация о кнопке, которая зависит от множества условий
    /// </summary>
    public class HotKeyInfo : MonoBehaviour 
    {
        #region Properties

        /// <summary>
        /// m_Hex is shown or hidden with the active state; m_HextText shows the caption of the
        /// first resolved key.
        /// </summary>
        [Header("UI")]

        /// <summary>
        /// Интерфейс клавиатурной кнопки
        /// </summary>
        public RectTransform m_Hex;

        /// <summary>
        /// Текст на клавиатурной кнопке
        /// </summary>
        public Text m_HextText;


        [Header("Keys")]

        /// <summary>
        /// Клавиши, которые необходимо проверять
        /// </summary>
        public List<string> m_Keys;

        /// <summary>
        /// Активна ли на данный момент
        /// </summary>
        private bool m_IsActive = true;

        /// <summary>
        /// Коды клавиш по списку m_Keys
        /// </summary>
        protected List<KeyCode> m_KeyCodes = new List<KeyCode>();
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Setting true rebuilds m_KeyCodes before UpdateUi, because the caption reads
        /// m_KeyCodes[0]. That needs at least one name in m_Keys to be found in HotKeysDataBase.
        /// </summary>
        protected bool IsActive 
        {
            get 
            {
                return m_IsActive;
            }
            set
            {
                m_IsActive = value;

                if (value)
                {
                    SetupKeyCodes();
                }

                // Runs for both values, so turning off hides m_Hex even when m_KeyCodes is empty.
                UpdateUi();
                // Also switches the Unity callbacks (Update) on or off. Enabling the component
                // again triggers OnEnable and so CheckIfWork.
                enabled = value;
            }
        }
        #endregion

        #region Unity Methods
        protected virtual void Awake() 
        {
            CheckIfWork();
        }

        private void OnEnable()
        {
            CheckIfWork();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Обновить пользовательский интерфейс
        /// </summary>
        private void UpdateUi() 
        {
            if (m_Hex != null)
            {
                m_Hex.gameObject.SetActive(m_IsActive);
            }

            if (m_IsActive && m_HextText != null)
            {
                 m_HextText.text = m_KeyCodes[0].KeyToCaption();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Проверить, нужно ли обрабатывать клавиши
        /// </summary>
        public void CheckIfWork() 
        {
            IsActive = false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Настройка списка клавиш
        /// </summary>
        private void SetupKeyCodes() 
        {
            // Cleared first so repeated activation does not add the same codes twice.
            m_KeyCodes.Clear();

            foreach ( var key in m_Keys)
            {
                bool isFound = false;
                KeyCode code = HotKeysDataBase.Instance.GetKeyByName(key, out isFound);
                // Names missing from the database are skipped. m_KeyCodes can be shorter than
                // m_Keys but keeps its order.
                if (isFound)
                {
                    m_KeyCodes.Add(code);
                }
            }
        }
        #endregion
    }
}
