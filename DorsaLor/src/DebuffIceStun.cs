/*
 * A DebuffStun with no behaviour of its own, giving this stun a distinct type.
 */
using UnityEngine;

public class DebuffIceStun : DebuffStun {
    public DebuffIceStun(float duration):base(duration) {
		
	}
}
