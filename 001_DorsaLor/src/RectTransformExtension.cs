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
}
