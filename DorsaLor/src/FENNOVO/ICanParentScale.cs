/*
 * A canvas window parent that reports its size, scale and types, and registers IAttachable
 * children through AddAttachable and RemoveAttachable.
 */
using UnityEngine;

namespace FENNOVO
{
    public interface ICanParentScale
    {
        float GetWidth();

        float GetHeight();

        float GetScale();

        GUICanvasWindow.CanvasType GetCanvasType();

        GUICanvasWindow.WindowType GetWinType();

        bool isInCamera();

        bool isNew1kCanvas();

        RectTransform GetRTransform();

        void ScaleChange();

        void AddAttachable(IAttachable at);

        void RemoveAttachable(IAttachable at);
    }
}
