/*
 * Casts the spell chosen by FindOptimalSpellForTarget at the current target and then sets no
 * result, so it stays Running. It fails when there is no attacker, target or usable spell.
 */
namespace DorsaLor.AI
{
    [Node("DoAttack")]
    public sealed class DoAttack : Node
    {
        protected override void OnTick(IActor actor)
        {
            var attacker = actor as IAttacker;
            if (attacker != null && attacker.HasTarget)
            {
                var spellType = attacker.FindOptimalSpellForTarget();
                if (spellType != SpellType.None)
                {
                    attacker.AttackTargetBySpell(spellType);
                    return;
                }
            }

            Fail();
        }
    }
}
