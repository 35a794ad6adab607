namespace DorsaLor
{
    namespace AI
    {
        /// <summary>
        /// Library of predefined behaviours
        /// </summary>
        internal static class Library
        {
            /// <summary>
            /// Mob behaviour
            /// </summary>
            public static BehaviourTree CreateMobBehaviour()
            {
                /// 1.1) Walk to next lane point
                SimpleParallel walkParralel = new SimpleParallel();
                // Movement and the arrival check run side by side.
                walkParralel.Add(new DoMove()).Add(new WaitUntilLanePointReached());

                /// 1) Lane walking
                Sequence laneWalking = new Sequence();
                laneWalking.Add(new MoveToLanePoint()).Add(walkParralel).Add(new SelectNextLanePoint());

                /// 2.1.3.1) Try to target enemy mob or building
                Selector targetEnemy = new Selector();
                targetEnemy.Add(new TargetEnemyMobInRange()).Add(new TargetEnemyBuildingInRange());

                /// 2.1.3.2) Combat with target
                Sequence combat = new Sequence();
                // Order matters: the mob moves into range, checks it can attack, stops, attacks,
                // and clears the target last.
                combat.Add(new HasTarget()).Add(new InRangeFromLane()).Add(new MoveToTarget()).Add(new CanAttackTarget()).Add(new StopMove()).Add(new DoAttack()).Add(new ResetTarget());

                /// 2.1.3) Try to target enemy mob while in combat
                Sequence tryTargetEnemy = new Sequence();
                tryTargetEnemy.Add(targetEnemy).Add(combat);

                /// 2.1.2) Try to target enemy if not in combat
                RepeatUntilSuccess tryUntilTargetEnemy = new RepeatUntilSuccess();
                // The same targetEnemy instance is shared with tryTargetEnemy, so both branches
                // use one node.
                tryUntilTargetEnemy.Set(targetEnemy);

                /// 2.1.1) Negation of 2.1.2
                Inverter inverter = new Inverter();
                inverter.Set(tryUntilTargetEnemy);

                /// 2.1) Try not in combat and walk trough lane
                SimpleParallel tryUntilTargetAndWalk = new SimpleParallel();
                tryUntilTargetAndWalk.Add(inverter).Add(laneWalking);

                /// 2.2) Try to combat with target while combat available
                RepeatUntilFail repeatCombat = new RepeatUntilFail();
                repeatCombat.Set(tryTargetEnemy);

                /// 2) Combat or lane walking
                Selector selector = new Selector();
                selector.Add(tryUntilTargetAndWalk).Add(repeatCombat);

                /// 1.0) Repeat until combat is unavailable - no mob targets in range
                RepeatUntilFail repeatUntilNotPossibleToCombat = new RepeatUntilFail();
                repeatUntilNotPossibleToCombat.Set(selector);

                /// 0.0) Find nearest point and start TWC
                Sequence sequence2 = new Sequence();
                // Each call builds new node instances, so every mob gets its own tree.
                sequence2.Add(new FindNearestPointOnLane()).Add(repeatUntilNotPossibleToCombat);

                return new BehaviourTree(sequence2);
            }
 
        }
    }
}
