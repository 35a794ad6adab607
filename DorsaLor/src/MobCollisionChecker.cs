/*
 * Raises m_MobEntered when a trigger collider belonging to an object tagged m_SearchTag enters;
 * with no subscribers the collider is never resolved.
 */
using UnityEngine;

public class MobCollisionChecker : MonoBehaviour 
{
    public BaseObject.MobTag m_SearchTag;

    public delegate void EventEnter(BaseObject mob, MobCollisionChecker collision);
    public event EventEnter m_MobEntered;

    void OnTriggerEnter(Collider collision)
    {
        if (m_MobEntered != null)
        {
            var objToAttack = CollidersLayerHelper.GetBaseObject(collision);
            if (objToAttack != null && objToAttack.mobTag == m_SearchTag)
                m_MobEntered(objToAttack, this);
        }
    }
}
