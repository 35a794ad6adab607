/*
 * Colors a respawn point by its parent's tag: magic color for "RespawnTeam1", gold for
 * "RespawnTeam2", and no change for any other tag or when there is no parent.
 */
using UnityEngine;

public class RespawnPointAnimation : ChangingGlowColorAnimation
{
	protected override void Start ()
	{
		base.Start ();
		if(m_Transform.parent != null && m_Transform.parent.tag.Contains("RespawnTeam"))
		{
			switch(m_Transform.parent.tag)
			{
				case "RespawnTeam1":
					ChangeColor (PrefabManager.MagicColor);
					break;
				case "RespawnTeam2":
					ChangeColor (PrefabManager.GoldColor);
					break;
				default: break;
			}
		}
	}

}
