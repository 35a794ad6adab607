/*
 * Decision step for bots on a train map, where each capture objective wraps a Train_Cart and
 * TrainLogic supplies the objectives and the station. It drains this bot's message queue, then
 * acts on an objective it stands on only while that cart is moving: capture if its team does not
 * hold it, protect if enemies are visible. With no candidate objectives it fights a visible enemy;
 * otherwise it captures a random candidate not claimed in a teammate's message. When nothing needs
 * capturing, it protects the nearest moving train or walks around the station.
 */
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingTrainStrategy : WaitingStrategy
    {
        public WaitingTrainStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingTrainStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var logic = ((TrainLogic) m_Logic);
            var pos = GetBot().GetMyLocalPosition();
            var queueInfo = GetMessageManager().GetQueueInfo((int) GetBot().GetMobTag(), GetBot().GetBotId());
            // A null queue counts as zero messages. When there are some, they are copied out and
            // the queue's list is cleared so each is handled once.
            int count = queueInfo?.GetMessages().Count ?? 0;
            List<global::DorsaLor.Mobs.Welrora.Messages.BotMessage> messages = null;
            if (count != 0)
            {
                messages = new List<global::DorsaLor.Mobs.Welrora.Messages.BotMessage>();
                for (int i = 0; i < count; ++i)
                {
                    messages.Add(queueInfo.GetMessages()[i]);
                }

                queueInfo.GetMessages().Clear();
            }

            CapturingTarget existsHeadHere = null;
            var objs = logic.GetObjects();
            int objsCount = objs.Count;
            // Picks the first active objective within 1.2 times its capture radius; for example, a
            // radius of 5 gives 6 units.
            for (int i = 0; i < objsCount; i++)
            {
                if (objs[i].IsActive() &&
                    Vector3.Distance(pos, objs[i].GetCapturingPointCenter()) <=
                    objs[i].GetCapturingPointRadius() * 1.2f)
                {
                    existsHeadHere = objs[i];
                    break;
                }
            }

            // A stopped cart underfoot is ignored here. A held, moving cart with no enemy in sight
            // also falls through to the checks below.
            if (existsHeadHere != null &&
                (existsHeadHere.GetTarget() as Train_Cart).GetStatus() == StationCenterLogic.TrainStatus.Moving)
            {
                if (!existsHeadHere.IsCaptured() ||
                    existsHeadHere.GetCurrentTeam() != GetBot().GetMobTag())
                {
                    SwitchStrategy(CaptureStrategy.Name).SetTarget(existsHeadHere);
                    return true;
                }
                else if (GetVisionSensor().HasVisibleEnemy())
                {
                    SwitchStrategy(ProtectStrategy.Name).SetTarget(existsHeadHere);
                    return true;
                }
            }

            var objectsList = new List<CapturingTarget>();
            for (int i = 0; i < objsCount; i++)
            {
                // Uncaptured objectives qualify whatever their cart's status; captured ones
                // qualify only when another team holds them and the cart is moving.
                if (!objs[i].IsCaptured() ||
                    (objs[i].GetCurrentTeam() != GetBot().GetMobTag() &&
                     (objs[i].GetTarget() as Train_Cart).GetStatus() == StationCenterLogic.TrainStatus.Moving))
                    objectsList.Add(objs[i]);
            }

            var enemy = GetVisionSensor().GetNearestEnemyPrioritizePlayers();
            // Fighting is considered only when nothing needs capturing; true is returned whether
            // or not the cast allows the switch.
            if (enemy != null && objectsList.Count == 0)
            {
                bool waStaight = VisionSensor.CastAgainstAllObstacles(
                    GetBot().GetMyLocalPosition(),
                    enemy.GetLocalPosition() - GetBot().GetMyLocalPosition(),
                    GetBot().GetMobTag(),
                    GetBot().GetGameManager());
                if (!waStaight)
                    SwitchStrategy(FightStrategy.Name).SetTarget(enemy);
                return true;
            }


            if (objectsList.Count != 0)
            {
                if (messages != null && messages.Count != 0)
                {
                    count = messages.Count;
                    // Any CapturingHouse message naming a candidate removes it, regardless of
                    // distance. Backward iteration keeps RemoveAt(i) from skipping entries.
                    for (int i = count - 1; i >= 0; --i)
                    {
                        var messType = messages[i].GetMessageType();
                        if (messType != global::DorsaLor.Mobs.Welrora.Messages.BotMessage.MessageType.CapturingHouse)
                            continue;
                        var capturingMessage = messages[i] as CapturingBotMessage;
                        var capritingPoint = (capturingMessage.GetObject() as CapturingTarget);
                        int objectsListCount = objectsList.Count;
                        for (int j = objectsListCount - 1; j >= 0; --j)
                        {
                            if (objectsList[j] == capritingPoint)
                            {
                                objectsList.RemoveAt(j);
                                messages.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                // If messages claimed every candidate, this block is skipped and the method falls
                // through to return false, because the else-if below is not reached.
                if (objectsList.Count != 0)
                {
                    // The remaining candidate is chosen uniformly at random, not by distance.
                    int rnd = Random.Range(0, objectsList.Count);
                    var target = objectsList[rnd];
                    SwitchStrategy(CaptureStrategy.Name).SetTarget(target);
                    return true;
                }
            }
            else if (objsCount > 0)
            {
                float dist = Vector3.Distance(pos, objs[0].GetLocalPosition());
                CapturingTarget nearestTrain = null;
                // The nearestTrain == null test makes the first moving cart the starting
                // candidate, whatever distance dist held from objs[0].
                for (int i = 0; i < objsCount; ++i)
                {
                    if ((objs[i].GetTarget() as Train_Cart).GetStatus() !=
                        StationCenterLogic.TrainStatus.Moving) //check if current train is moving now
                        continue;
                    float currrDist = Vector3.Distance(pos, objs[i].GetLocalPosition());
                    if (nearestTrain == null || currrDist < dist)
                    {
                        dist = currrDist;
                        nearestTrain = objs[i];
                    }
                }

                if (nearestTrain != null)
                {
                    SwitchStrategy(ProtectStrategy.Name).SetTarget(nearestTrain);
                }
                else
                {
                    // With no moving cart at all, the bot patrols the station from TrainLogic.
                    SwitchStrategy(WalkingAroundStationStrategy.Name).SetTarget(logic.GetStation());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds nothing to the base rule, so fighting is always allowed here.
        /// </summary>
        protected override bool CanSwitchToFight()
        {
            return base.CanSwitchToFight();
        }
    }
}
