/*
 * Names seven tutorial entries, numbered 0 to 6 in declaration order.
 */
using UnityEngine;

#region Resources
public enum PrefabTutorial
{
	EvilRing,
	EvilBigBall,
	Evil_Ball_SpellEffect,
	Evil_Ring_SpellEffect,
	FairySpell,
	EvilBall_Hit,
	TutorialSounds,
}
#endregion
