/*
 * Holds the sphere object that SunnySkyBox.PrepareSkybox creates and assigns.
 */
using UnityEngine;
public class SkyBoxLogic : MonoBehaviour {
	public GameObject m_Child;	
}
