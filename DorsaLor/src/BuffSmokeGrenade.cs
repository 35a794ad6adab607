/*
 * A mesh-hiding buff with a set duration that shows its icon.
 */
using UnityEngine;

public class BuffSmokeGrenade : BuffHideMesh {
	
	public BuffSmokeGrenade (float duration) {
		SetDuration (duration);
		m_ShowIcon = true;
	}

}
