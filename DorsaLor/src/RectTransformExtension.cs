using UnityEngine;

/// <summary>
/// Shows or hides a UI element by switching its game object.
/// </summary>
public static class RectTransformExtension
{
    /// <summary>
    /// Does nothing when the element is already in that state, so it sends no extra
    /// OnEnable/OnDisable.
    /// </summary>
    public static void ShowElement(this Component element, bool show)
    {
        if (element == null)
            return;
        GameObject obj = element.gameObject;
        if (obj.activeSelf != show)
            obj.SetActive(show);
    }

    /// <summary>
    /// Moves the element under the parent with its local position, rotation and scale reset.
    /// </summary>
    public static void SetParentAndReset(this RectTransform element, Transform parent)
    {
        element.SetParent(parent, false);
        element.localPosition = Vector3.zero;
        element.localRotation = Quaternion.identity;
        element.localScale = Vector3.one;
    }
}
