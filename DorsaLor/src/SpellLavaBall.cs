/*
 * A focus ball spell that reports a fixed spell penetration of 1.
 */
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellLavaBall : SpellBallBaseFocus
{
	public SpellLavaBall(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson){
	
	}

	public override float GetSpellPenetration()
	{
		return 1f;
	}
}
