using UnityEngine;

namespace FENNOVO
{
    /// <summary>
    /// Hot key that runs an action: while active, each frame a press of one of its keys calls
    /// OnKeyDown and a release calls OnKeyUp. IsWindowOpen tells the actions which window is on top.
    /// </summary>
    public abstract class ActionHotKeyInfo : HotKeyInfo
    {
        protected virtual void Update()
        {
            if (!IsActive)
                return;

            for (int i = 0; i < m_KeyCodes.Count; i++)
            {
                if (Input.GetKeyDown(m_KeyCodes[i]))
                    OnKeyDown(m_KeyCodes[i]);

                if (Input.GetKeyUp(m_KeyCodes[i]))
                    OnKeyUp(m_KeyCodes[i]);
            }
        }

        protected abstract void OnKeyDown(KeyCode keyCode);

        protected abstract void OnKeyUp(KeyCode keyCode);

        /// <summary>
        /// True when the current window is of this type.
        /// </summary>
        protected bool IsWindowOpen(GUICanvasWindow.WindowType wtype)
        {
            GUICanvasWindow curr = GUIManager.m_Instance != null ? GUIManager.m_Instance.GetCurrWindow() : null;
            return curr != null && curr.m_WType == wtype;
        }
    }
}
