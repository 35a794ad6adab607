/*
 * Turns on a spell's MeshCollider once a countdown set by AttachDelayedPhysics runs out, then
 * removes itself.
 */
using UnityEngine;

public class PhysicsDelayed : MonoBehaviour
{
    public float m_DelayedPhysics;

    private GameObject m_Spell;

    public void AttachDelayedPhysics(GameObject spell, float delayedPhysics)
    {
        m_Spell = spell;
        m_DelayedPhysics = delayedPhysics;
    }

    private void Update()
    {
        if (m_Spell != null)
        {
            m_DelayedPhysics -= Time.deltaTime;
            if (m_DelayedPhysics <= 0)
            {
                var collider = m_Spell.GetComponent<MeshCollider>();
                collider.enabled = true;
                // Destroy(this) removes only this component, not the spell's GameObject.
                Destroy(this);
            }
        }
    }
}
