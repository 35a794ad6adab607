/*
 * A tower attack that behaves exactly like SpellFireBall and is built from the same data.
 */
using UnityEngine;

public class SpellTower : SpellFireBall
{
	public SpellTower(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
	}
}
