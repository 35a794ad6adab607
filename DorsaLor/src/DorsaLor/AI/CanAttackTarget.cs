/*
 * Condition node that succeeds only when the actor is an IAttacker with a target and
 * FindOptimalSpellForTarget returns a spell other than SpellType.None. Every other case fails, so
 * it never reports Running.
 */
namespace DorsaLor.AI
{
    [Node("CanAttackTarget")]
    public sealed class CanAttackTarget : Node
    {
        protected override void OnTick(IActor actor)
        {
            var attacker = actor as IAttacker;
            if (attacker != null && attacker.HasTarget)
            {
                var spellType = attacker.FindOptimalSpellForTarget();
                if (spellType != SpellType.None)
                {
                    this.Success();
                    return;
                }
            }

            Fail();
        }
    }
}
