/*
 * Holds inspector-assigned forehead, left-hand and right-hand transforms plus a UI scale, and
 * returns each transform through a plain getter.
 */
using UnityEngine;
using UnityEngine.UI;
using FENNOVO;


public class AttachUIToObjects : MonoBehaviour {

	public Transform m_Forehead;
	public Transform m_LeftHand;
	public Transform m_RightHand;
	public float m_UIScale = 1.0f;


	public Transform GetForehead()
	{
		return m_Forehead;
	}

	public Transform GetLeftHand()
	{
		return m_LeftHand;
	}

	public Transform GetRightHand()
	{
		return m_RightHand;
	}
}
