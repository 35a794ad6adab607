/// The object that is destructable but isn't a minion, catapult or something similar.
using SimpleJSONExt;
using UnityEngine;

public class DestructableObject : BaseObject {
	public int m_HP = 100;
	
	public override bool InitObject () {
		if ( !base.InitObject() ) 
			return false;

		// Max hit points come from m_HP, so a loaded value must be set before InitObject runs.
		MaxHitPoints = m_HP;

		return true;
	}
	
	public override void LoadFromSceneLoader ( JSONClass node , SceneLoader loader ) {
		base.LoadFromSceneLoader ( node , loader );

		// Save and load must share the "hitpoints" key.
		m_HP = node["hitpoints"].AsInt;
	}

	public override JSONClass SaveToSceneLoader() {
		JSONClass node = base.SaveToSceneLoader ();

		node["hitpoints"].AsInt = m_HP;

		return node;
	}
}
