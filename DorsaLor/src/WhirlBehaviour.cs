using UnityEngine;

public class WhirlBehaviour : MonoBehaviour
{
    public float m_angleRot;

    Transform m_Transform;

	void Start()
	{
        m_Transform = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
        // m_angleRot is degrees per frame, so spin speed follows the frame rate.
        m_Transform.Rotate(m_Transform.up, m_angleRot);
	}
}
