/*
 * Capabilities an AI character can offer: IAttacker covers picking, clearing and hitting a target,
 * directly or by a SpellType, and IMoveable covers moving to a world position and stopping.
 */
using UnityEngine;

namespace DorsaLor.AI
{
    public interface IAttacker
    {
        float ArrgoRadius
        {
            get;
        }

        float WanderDistance
        {
            get;
        }

        bool HasTarget
        {
            get;
        }

        void AttackTarget(BaseObject target);

        void ResetTarget();

        /// <summary>
        /// The position comes back through the out parameter alongside a bool result.
        /// </summary>
        bool GetTargetPosition(out Vector3 position);

        void AttackTargetBySpell(SpellType spellType);

        bool IsTargetInSpellRange(SpellType spellType);

        SpellType FindOptimalSpellForTarget();
    }

    public interface IMoveable
    {
        bool IsMovingToTarget
        {
            get;
        }

        Vector3 CurrentPosition
        {
            get;
        }

        void MoveTo(Vector3 target, bool inFormation);

        void StopMove();
    }
}
