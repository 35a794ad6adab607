/*
 * Places an arrow on a flat ring around this object, on the side facing a target. Each frame it
 * turns the arrow back toward the centre.
 */
using UnityEngine;

namespace FENNOVO
{
  public class PingArrow : MonoBehaviour
  {
    public Transform m_Arrow;
    public float m_Radius;

    private Transform m_Target;

    private Vector3 norm;
    private Vector3 tempPos;

    public void SetTarget(Transform transform)
    {
      m_Target = transform;
    }

    void Awake()
    {
    }

    void Update()
    {
      if(m_Target == null)
        return;

      // Height is dropped so the arrow stays level. With the target due east and radius 2, the
      // arrow sits 2 units east and 0.1 above this object.
      norm = (m_Target.position - transform.position).normalized;
      norm.y = 0;

      tempPos = transform.position - norm * -1f * m_Radius;
      tempPos.y += 0.1f;

      m_Arrow.position = tempPos;

      m_Arrow.forward = -1f * norm;
    }

    void OnDisable()
    {
      // Clearing the target on disable keeps a re-enabled arrow still until SetTarget is called
      // again.
      m_Target = null;
    }
  }
}
