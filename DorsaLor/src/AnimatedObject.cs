/*
 * Plays a one-shot pulse on the object's scale. After ResetAnimation, each Update sets the scale
 * along a sine arch from c_ScaleMin up to c_ScaleMax and back over c_AnimationTime seconds, then
 * calls OnDisable to snap it back and stop.
 */
using UnityEngine;

public class AnimatedObject : MonoBehaviour {
    private Transform m_Transform;

    public float c_AnimationTime = 0.5f;
    public Vector2 c_ScaleMin = Vector2.one;
    public Vector2 c_ScaleMax = Vector2.one * 2;
    private float m_AnimationTime;
    private Vector2 m_Scale;
    private bool m_ResetAnimation;

    void Awake() {
        m_Transform = transform;
    }

    void Update() {
        if (m_ResetAnimation == false) {
            return;
        }

        if (m_AnimationTime < c_AnimationTime) {
            float a = m_AnimationTime / c_AnimationTime;
            float b = Mathf.Sin(a * Mathf.PI);

            // At half the time, a is 0.5 and the sine gives 1, so the scale peaks at c_ScaleMax.
            // The Vector2 converts to localScale with z set to 0.
            m_Scale = c_ScaleMin + (c_ScaleMax - c_ScaleMin) * b;

            m_Transform.localScale = m_Scale;

            m_AnimationTime += Time.deltaTime;
        }
        else {
            OnDisable();
        }
    }

    public void ResetAnimation() {
        m_ResetAnimation = true;
    }

    void OnDisable() {
        m_Transform.localScale = c_ScaleMin;
        m_AnimationTime = 0;
        m_ResetAnimation = false;
    }
}
