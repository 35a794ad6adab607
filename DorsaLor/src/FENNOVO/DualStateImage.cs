using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Представление любого предмета, имеющего вид активированного и деактивированного состояния
    /// </summary>
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public sealed class DualStateImage : MonoBehaviour
    {
        /// <summary>
        /// Изображение, сигнализирующее о том, состояние активировано
        /// </summary>
        public Sprite m_Active;

        /// <summary>
        /// Изображение, сигнализирующее о том, состояние деактивировано
        /// </summary>
        public Sprite m_Passive;

        private Image m_Image;

#region Calculations

        /// <summary>
        /// Создание
        /// </summary>
        public void Awake()
        {
            // With ExecuteInEditMode this also runs in the editor.
            m_Image = GetComponent<Image>();

            // Awake always resets to the passive sprite, so a state set before Awake is
            // overwritten.
            SetActive(false);
        }

        #endregion

        /// <summary>
        /// Функция задает по какому изображению будет ориентироваться представление
        /// </summary>
        public void SetActive(bool active)
        {
            // данный объект может быть удален в редакторе
            if (m_Image == null)
                m_Image = GetComponent<Image>();

            // A null sprite in the chosen field leaves the Image without a sprite.
            m_Image.sprite = active ? m_Active : m_Passive;
        }
    }
}
