/*
 * Base for debuffs, which friends can dispel and enemies cannot. The duration may be given to the
 * constructor or set later.
 */
using UnityEngine;

public class DebuffBase : BuffBase {
    public DebuffBase() {       
    }

    public DebuffBase(float duration) {
        SetDuration(duration);
    }
	
	public override bool CanBeDispelledFromFriend() {
        return true;
	}
	
	public override bool CanBeDispelledFromEnemy() {
		return false;
	}
}
