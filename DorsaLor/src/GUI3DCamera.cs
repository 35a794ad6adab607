/*
 * Holds fog near and far distances and a field of view as inspector-set values.
 */
using UnityEngine;

public class GUI3DCamera : MonoBehaviour
{ 
	public float m_FogCloseDistance;
	public float m_FogFarDistance;
	public float m_FieldOfView;
}
