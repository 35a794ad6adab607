/*
 * Finds the closest enemy building within the attacker's ArrgoRadius of the actor's position,
 * makes it the attack target and succeeds. The actor must be a BaseObject, an IMoveable and an
 * IAttacker; otherwise, or with no building in range, the node fails.
 */
namespace DorsaLor.AI
{
    [Node("TargetEnemyBuildingInRange")]
    public sealed class TargetEnemyBuildingInRange : Node
    {
        protected override void OnTick(IActor actor)
        {
            var baseObject = actor as BaseObject;
            var moveable = actor as IMoveable;
            var attacker = actor as IAttacker;
            if (baseObject != null && moveable != null && attacker != null)
            {
                var building = SpellCastArea.GetClosestBuildingEnemyInRadius(baseObject, moveable.CurrentPosition, attacker.ArrgoRadius);
                if (building != null)
                {
                    attacker.AttackTarget(building);
                    this.Success();
                    return;
                }
            }

            this.Fail();
        }
    }
}
