/*
 * Marks the window as a background type and, when enabled, binds its canvas to the tracked camera
 * at a fixed plane distance.
 */
using UnityEngine;

namespace FENNOVO
{
    public class GUICanvasBackground : GUICanvasBaseWindow
    {
        public TileScale m_TileScale;

        protected override void Awake()
        {
            base.Awake();
            m_WType = GUICanvasWindow.WindowType.Background;
        }

        protected override void OnEnable()
        {
            Canvas canvas = GUIManager.m_Instance.GetCanvasByType(this.m_CanType);
            // A missing canvas for this type skips the camera binding.
            if (canvas != null)
            {
                canvas.worldCamera = CameraTracker.m_Camera;
                canvas.planeDistance = GUIManager.CamWin_Distance;
            }
        }

        protected override void ShowNotify()
        {
        }
    }
}
