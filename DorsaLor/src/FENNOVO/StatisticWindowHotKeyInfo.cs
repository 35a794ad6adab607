using UnityEngine;

namespace FENNOVO
{
    /// <summary>
    /// Нажатие клавищи для открытия окна статистики
    /// </summary>
    public class StatisticWindowHotKeyInfo : ActionHotKeyInfo
    {
        #region Fields
        /// <summary>
        /// Тип окна статики, окриваемого по клавище
        /// </summary>
        private GUICanvasWindow.WindowType m_OpenStatisticWindow = GUICanvasWindow.WindowType.Statistics;
        #endregion

        /// <summary>
        /// Opens statistics only over the Explore window and only if it is not already open, so
        /// holding the key cannot stack it.
        /// </summary>
        protected override void OnKeyDown(KeyCode keyCode)
        {
            // действие только во время сражения против игрока 
            if (!GUIManager.m_MyGameManager.IsArena())
            {
                return;
            }

            // нельзя открыть данное окно в тек. время 
            if (IsWindowOpen(m_OpenStatisticWindow)
                || !IsWindowOpen(GUICanvasWindow.WindowType.Explore))
            {
                return;
            }

            // открытие окна статистики
            GUIManager.m_Instance.OpenWindow(m_OpenStatisticWindow, false);
        }

        /// <summary>
        /// Releasing the key closes the window opened on key down.
        /// </summary>
        protected override void OnKeyUp(KeyCode keyCode)
        {
            // действие только во время сражения против игрока 
            if (!GUIManager.m_MyGameManager.IsArena())
            {
                return;
            }

            // проверка, окно уже закрыто
            if (!IsWindowOpen(m_OpenStatisticWindow))
            {
                return;
            }

            // закрытие окна статистики
            GUIManager.m_Instance.GetCurrWindow().CloseAndOpenPrev(false);
        }
    }
}
