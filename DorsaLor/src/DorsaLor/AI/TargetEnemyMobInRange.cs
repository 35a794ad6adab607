/*
 * Finds the closest enemy mob within the attacker's ArrgoRadius of the actor's position, makes it
 * the attack target and succeeds. The actor must be a BaseObject, an IAttacker and an IMoveable;
 * otherwise, or with no mob in range, the node fails.
 */
namespace DorsaLor.AI
{
    [Node("TargetEnemyMobInRange")]
    public sealed class TargetEnemyMobInRange : Node
    {
        protected override void OnTick(IActor actor)
        {
            var baseObject = actor as BaseObject;
            var attacker = actor as IAttacker;
            var moveable = actor as IMoveable;
            if (baseObject != null && attacker != null && moveable != null)
            {
                var gameMobBase = SpellCastArea.GetClosestEnemyMobInRadius(baseObject, moveable.CurrentPosition, attacker.ArrgoRadius);
                if (gameMobBase != null)
                {
                    attacker.AttackTarget(gameMobBase);
                    this.Success();
                    return;
                }
            }

            this.Fail();
        }
    }
}
