/*
 * A BuffBase subclass that adds no behaviour; its constructor does nothing beyond the base
 * constructor.
 */
using UnityEngine;

public class BuffZeroPlayer : BuffBase {
	public BuffZeroPlayer() {
	}
}
