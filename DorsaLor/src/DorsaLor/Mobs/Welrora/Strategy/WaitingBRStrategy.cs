/*
 * Picks the bot's next activity each step while it waits in battle-royale play. First it schedules
 * an end-of-frame attempt to place a building item when the inventory is full. Then it drains the
 * team message queue, marking items that teammates claimed as untouchable. After that it tries, in
 * order: fighting a visible enemy (on 3 of 4 steps), following a dying ally, and fetching the
 * nearest item while announcing the claim. Failing all of these, it follows the leader or moves
 * randomly when there is no leader or the bot is the leader itself.
 */
using System.Collections;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Messages;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingBRStrategy : WaitingStrategy
    {
        public WaitingBRStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public static string Name => typeof(WaitingBRStrategy).Name;

        public override string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Runs after the frame ends. A free slot is any null entry; with none free, each Building
        /// item is tried at the bot's own graph point, then at each fully walkable related point.
        /// The first success ends the coroutine, so at most one building is activated per run.
        /// </summary>
        IEnumerator TryAtTheEndOfFrame()
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            var hasSlot = false;
            var items = GetBot().GetItems();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] == null)
                {
                    hasSlot = true;
                    break;
                }
            }
            //если нет пустых слотов, то активируем все постройки
            if (!hasSlot)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].m_Item.GetItemType() == ItemNew.ItemNewType.Building)
                    {
                        var gp = GetMoveSensor().GetGPSensor().FindMyGP();
                        if (gp != null)
                        {
                            var error = GetBot().ActivateSlotItem(i, gp.GetKey(), 0);
                            if (error == InstanceErrors.NONE)
                            {
                                yield break;
                            }
                            var relations = gp.GetRelations();
                            for (int j = 0; j < relations.Count; j++)
                            {
                                if (relations[j].IsFullyWalkable())
                                {
                                    error = GetBot().ActivateSlotItem(i, relations[j].GetKey(), 0);
                                    if (error == InstanceErrors.NONE)
                                    {
                                        yield break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void TryToActivateItem()
        {
            // The coroutine runs on the game manager, not on this strategy, and a new one is
            // started on every step that reaches this call.
            GetBot().GetGameManager().StartCoroutine(TryAtTheEndOfFrame());
        }
        
        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }
            var arena = (BRLogic)m_Logic;
            TryToActivateItem(); //вызвать проверку активации предметов
            var visionSensor = (BRVisionSensor)GetVisionSensor();
            BotMessageManager.BotQueue queue = null;
            var messageManager = GetMessageManager();
            if (messageManager != null)
            {
                queue = messageManager.GetQueueInfo((int)GetBot().GetMobTag(), GetBot().GetBotId());
                List<BotMessage> messages = null;
                if (queue != null)
                {
                    // Copies the shared list and clears it, so each message is handled once; types
                    // other than TakingItem are dropped.
                    var reference = queue.GetMessages();
                    if (reference.Count > 0)
                    {
                        messages = new List<BotMessage>();
                        for (int i = 0; i < reference.Count; i++)
                        {
                            messages.Add(reference[i]);
                        }
                        reference.Clear();
                    }
                }

                if (messages != null && messages.Count > 0)
                {
                    var messageCount = messages.Count;
                    // Walks backwards so RemoveAt(i) does not shift entries that are still to be
                    // visited.
                    for (int i = messageCount - 1; i >= 0; i--)
                    {
                        var messageType = messages[i].GetMessageType();
                        switch (messageType)
                        {
                            case BotMessage.MessageType.TakingItem:
                                var takingItemMessage = (TakingItemBotMessage) messages[i];
                                visionSensor.AddUntouchableItem(new UntouchableItem(takingItemMessage.GetItem(),
                                    UntouchableItem.UntouchabilityType.TeammateTaking, takingItemMessage.GetTime()));
                                messages.RemoveAt(i);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            //определение ближайшей цели - игрока или предмета.
            if (Random.Range(0, 4) < 3)
            {
                var nearestEnemy = GetVisionSensor().GetNearestEnemyPrioritizePlayers();
                if (nearestEnemy != null)
                {
                    // Switches to fighting only if the cast against obstacles reports no hit.
                    // Either way the step ends, so an enemy behind cover keeps the bot waiting.
                    var Raycast = VisionSensor.CastAgainstAllObstacles(GetBot().GetMyLocalPosition(), nearestEnemy.GetLocalPosition () - GetBot().GetMyLocalPosition(), GetBot().GetMobTag(), GetBot().GetGameManager());
                    if (!Raycast)
                    {
                        SwitchStrategy(FightStrategy.Name).SetTarget(nearestEnemy);
                    }
                    return true;
                }
            }

            // 900f is passed unchanged to the vision sensor as its search limit.
            var deadAlly = GetVisionSensor().GetVisibleDyingAlly(900f);
            if (deadAlly != null)
            {
                SwitchStrategy(FollowDyingAllyStrategy.Name).SetTarget(deadAlly);
                return true;
            }

            //в батле ориентируемся на первого игрока
            var leader = arena.GetLeader();
            // The leader is passed as a reference point only when it is another player; when the
            // bot leads, null is passed.
            var item = visionSensor.GetNearestItem(GetMoveSensor().GetGPSensor().FindMyGP() as HexGraphPoint,
                leader == GetBot() as GamePlayer ? null : leader);
            
            if (item != null)
            {
                //сообщить команде, через сообщения, что мы взяли предмет - чтобы они не мешали и в следующем же кадре они не поменяли инфу
                if (messageManager != null && queue != null)
                {
                    messageManager.SendMessage(GetBot().GetMobTag(), new TakingItemBotMessage(BotMessage.MessageType.TakingItem, GetBot().GetBotId(), item));
                }
                SwitchStrategy(SearchingItemStrategy.Name).SetTarget(item);
                return true;
            }

            //идем за лидером или случайно перемещаемся
            if (leader == null || leader == GetBot() as GamePlayer)
            {
                // No leader, or the bot is the leader itself, means random movement.
                SwitchStrategy(RandomGPMoveStrategy.Name);
            }
            else
            {
                SwitchStrategy(FollowPlayerStrategy.Name).SetTarget(leader);
            }

            return false;
        }
    }
}
