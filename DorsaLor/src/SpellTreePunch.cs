/*
 * Melee attack that adds nothing to SpellMeleeAttack beyond its own type.
 */
using SimpleJSONExt;

public sealed class SpellTreePunch : SpellMeleeAttack
{
    public SpellTreePunch(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {

    }
}
