/*
 * Makes a crystal pulse by driving its material's "_ColorScale" on a sine between 2 and 5 over a
 * 4-second period. The timing uses real time, so it ignores the game's time scale.
 */
using UnityEngine;

public class CrystalAnimation : MonoBehaviour {

	private Material  m_Material;
	const  float 	  m_Period = 4f;
	
	//=====================================================================
	void Start () {
		
		// Renderer.material creates a copy of the material for this renderer, so other crystals
		// are not affected.
		m_Material = GetComponent<Renderer>().material;
	}

	//=====================================================================
	void Update () {
		
		m_Material.SetFloat("_ColorScale", 3.5f + 1.5f * Mathf.Sin(Time.realtimeSinceStartup / m_Period * Mathf.PI * 2));
	}
}
