/*
 * A BuffRemoveSlow with no changes of its own, giving that behaviour a distinct type.
 */
using UnityEngine;

public class BuffStealth2Active : BuffRemoveSlow {

	public BuffStealth2Active (float duration) : base(duration) {
	}
}
