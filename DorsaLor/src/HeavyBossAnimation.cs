/*
 * Each step shakes the camera at the boss, with m_Mass as power.
 */
using UnityEngine;

public class HeavyBossAnimation : VisualAnimation
{
    public float m_Mass = 10f;

    public void StepWasMade()
    {
        CameraShakeAnimation.ShakeWithPower(m_Mass, m_Transform.position);
    }
}
