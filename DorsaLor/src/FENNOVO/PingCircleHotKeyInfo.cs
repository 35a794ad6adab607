using UnityEngine;

namespace FENNOVO
{
    /// <summary>
    /// Пинг кнопка, которая зависти от нажатийй горячих клавиш
    /// </summary>
    public class PingCircleHotKeyInfo : ActionHotKeyInfo
    {
        #region Fields

        /// <summary>
        /// Информация о панели пинг кнопки
        /// </summary>
        public PingCircleInfo m_PingCircleInfo;

        /// <summary>
        /// Код клавиши, при которой можно отображать пинг кнопку
        /// </summary>
        private KeyCode m_CodeFor;
        #endregion


        #region Unity Method
        /// <summary>
        /// Only the first name in m_Keys decides which held key lets a click open the ping circle,
        /// so m_Keys must not be empty.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            bool isFound = false;
            m_CodeFor = HotKeysDataBase.Instance.GetKeyByName(m_Keys[0], out isFound);
        }

        protected override void Update()
        {
            base.Update();
            // The mouse handling below runs only while the hotkey is active.
            if (!IsActive)
            { 
                return; 
            }

          
            // A press and a release in the same frame are handled in this order: the open check
            // first, then the close check.
            if (Input.GetMouseButtonDown(0))
            {
                MouseButton(true);
            }

            if (Input.GetMouseButtonUp(0))
            {
                MouseButton(false);
            }

            // закрыть кнопку, если произошло нажатие другой кнопки мыши
            if (Input.GetMouseButtonDown(1) && m_PingCircleInfo.IsOpen)
            {
                m_PingCircleInfo.CloseCircle(true);
            }
        }
        #endregion

        #region Protected Method
        /// <summary>
        /// Key events do nothing here. The key matters only while it is held during a left click.
        /// </summary>
        protected override void OnKeyDown(KeyCode keyCode)
        {
        }

        protected override void OnKeyUp(KeyCode keyCode)
        {
        }

        /// <summary>
        /// Нажатие кнопки мыши
        /// </summary>
        /// <param name="down">Нажать или отпустить</param>
        private void MouseButton(bool down)
        {
            // работает только при игре против игрока 
            if (!GUIManager.m_MyGameManager.IsArena())
            {
                return;
            }

            // проверка разрешения выбора пинга
            if (!m_PingCircleInfo.IsOpen && !IsWindowOpen(GUICanvasWindow.WindowType.Explore) && !IsWindowOpen(GUICanvasWindow.WindowType.Death))
            {
                return;
            }

            // открытие пинг кнопки при определенной клавише
            if (Input.GetKey(m_CodeFor) && !m_PingCircleInfo.IsOpen && down)
            {
                // The circle opens by activating its game object.
                m_PingCircleInfo.transform.gameObject.SetActive(true);
                return;
            }

            // закрытие пинг кнопки
            if (m_PingCircleInfo.IsOpen 
                && !down)
            {
                m_PingCircleInfo.CloseCircle(false);  
                return;
            }
        }
        #endregion
    }
}
