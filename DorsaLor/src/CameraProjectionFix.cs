/*
 * Each frame after all updates, copies the game's shared projection matrix into the
 * "_MyProjMatrix" parameter of this renderer's shared material. Because the shared material is
 * used, every renderer with that material gets the same value. Start has to run before LateUpdate.
 */
using UnityEngine;

public class CameraProjectionFix : MonoBehaviour {

	private Material 		 mat;

	//=====================================================================
	protected virtual void Start() {

		MeshRenderer render = GetComponent<MeshRenderer>();
		
		mat = render.sharedMaterial;
	}

	//=====================================================================
	protected virtual void LateUpdate() {
		
		mat.SetMatrix("_MyProjMatrix", GameManager.m_ProjMatrix);
	}
}
