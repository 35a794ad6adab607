/*
 * Walks the bot to a chosen floor item and tries to pick it up, then returns to waiting. SetTarget
 * needs an ItemOnTheFloor and sets a point goal at its transform's local position. FixedUpdate
 * switches to waiting when the item or its contents are gone, or once movement completes within
 * the item's collider radius after a pickup attempt. OnStuck marks the item untouchable in the
 * vision sensor, which must be a BRVisionSensor, so the bot turns to other items.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using Facebook.Unity;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class SearchingItemStrategy : WaitingStrategy
    {
        public SearchingItemStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public static string Name => typeof(SearchingItemStrategy).Name;

        public override string GetName()
        {
            return Name;
        }

        protected override void OnStuck()
        {
            var currentItem = GetTarget() as ItemOnTheFloor;
            if (currentItem != null && currentItem.m_Item != null)
            {
                var visionSensor = (BRVisionSensor)GetVisionSensor();
                // Records the item as Stuck with a seconds timestamp taken from the current UTC
                // time.
                visionSensor.AddUntouchableItem(new UntouchableItem(currentItem,
                    UntouchableItem.UntouchabilityType.Stuck,
                    Facebook.Unity.Utilities.TotalSeconds(System.DateTime.UtcNow)));

                SwitchStrategy(WaitingStrategy.Name);
            }
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }
            var targetItem = GetTarget() as ItemOnTheFloor;
            if (targetItem == null || targetItem.m_Item == null)
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }
            if (GetMoveSensor().MovementCompleted(true, targetItem.GetColiderRadius()))
            {
                // The bot must be a GamePlayer for this cast. The pickup result is not checked;
                // the bot returns to waiting either way.
                targetItem.TryToPickItem((GamePlayer)GetBot(), null);
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }
            GetMoveSensor().FixedUpdateObject(deltaTime);
            return false;
        }

        public override void SetTarget(object target)
        {
            if (target != null)
            {
                // Any non-null target that is not an ItemOnTheFloor throws here.
                var interestedItem = (ItemOnTheFloor)target;
                base.SetTarget(interestedItem);
                this.GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(interestedItem.m_Transform.localPosition))
                    .FixedUpdateObject(0);
            }
            else
            {
                // A null target clears the target without setting a movement goal.
                base.SetTarget(null);
            }
        }
    }
}
