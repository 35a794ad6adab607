/*
 * An active spell built in code from damage and cooldown with power scale 0. It adds no behaviour
 * of its own.
 */
using UnityEngine;

public class SpellTowerDamage : ActiveSpell
{
	public SpellTowerDamage(int damage, float cooldown)	: base(damage, cooldown, 0)
	{

	}
}
