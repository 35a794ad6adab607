/*
 * Drives a cart progress indicator: it rotates an arrow around Y in proportion to progress and
 * tints the circle and line materials for a team.
 */
using UnityEngine;

public class CartProgressAnimation : VisualAnimation
{
    const float MaxAngle = 170f;
    public Transform m_CartArrow;
    public Renderer m_CartCircle;
    public Renderer m_CartLine;

    Material m_CartCircleMat;
    Material m_CartLineMat;

    protected override void Awake()
    {
        base.Awake();
        // Renderer.material returns a per-renderer instance, so tinting here does not change other
        // objects that share the material.
        m_CartCircleMat = m_CartCircle.material;
        m_CartLineMat = m_CartLine.material;
    }

    public void ChangeColorForTeam(Color mainColor, Color opositeColor)
    {
        // Both colours are halved, alpha included, before being set as the tint.
        m_CartCircleMat.SetColor(PrefabManager.TintColor, mainColor / 2f);
        m_CartLineMat.SetColor(PrefabManager.TintColor, opositeColor / 2f);
    }

    void OnEnable()
    {
        // Resets the arrow each time the object is enabled, so an old progress value is not shown.
        m_CartArrow.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Example: progress 0.5 with direction −1 gives a Y angle of −85 degrees; progress 1 reaches
    /// ±MaxAngle.
    /// </summary>
    public void ChangeProgress(float progress, int direction)
    {
        m_CartArrow.localEulerAngles = new Vector3(0, progress * MaxAngle * direction, 0);
    }
}
