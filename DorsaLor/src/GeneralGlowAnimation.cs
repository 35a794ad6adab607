/*
 * Registers every MeshRenderer under this object with the GameManager's glow materials at Start,
 * and does nothing when there is no GameManager.
 */
using UnityEngine;

public class GeneralGlowAnimation : VisualAnimation
{
	protected override void Start ()
	{
		base.Start ();
		GameManager gm = GameManager.GetGameManager ();
		if(gm != null)
		{
			var materials = GetComponentsInChildren< MeshRenderer >();
			for(int i = 0; i < materials.Length; ++i)
			{
				gm.AddGlowMaterial (materials[i]);
			}
		}
	}

}
