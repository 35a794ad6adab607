/*
 * Sizes a cage's trigger sphere and its warning ring to one radius, scaling the ring uniformly by
 * that value.
 */
using UnityEngine;

public class ElectricCageAnimation : MonoBehaviour
{
    public Transform m_WarningRing;
    public SphereCollider m_Collider;

    public void PrepareAnimation(float radius)
    {
        m_Collider.radius = radius;
        m_WarningRing.localScale = Vector3.one * radius;
    }
}
