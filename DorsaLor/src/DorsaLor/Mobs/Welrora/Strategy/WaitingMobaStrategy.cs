/*
 * Decision step for MOBA bots that chooses among pushing a tower, fighting, holding a capture
 * point, capturing, and following a teammate mob. The choice depends on intellect, nearby
 * objectives and team messages. Each call first drains this bot's message queue into a local list,
 * so each message is seen once. Low intellects are biased: they may walk to a tower at random and
 * always fight a visible enemy, and a Lardhead stops caring about objectives once its team holds
 * any. Objectives claimed by a closer teammate through CapturingHouse messages are skipped, and
 * the nearest remaining one is captured. With none left, the bot follows the nearest living
 * walking mob of its team.
 */
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingMobaStrategy : WaitingStrategy
    {
        public WaitingMobaStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingMobaStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var logic = ((MobaLogic) m_Logic);
            var pos = GetBot().GetMyLocalPosition();
            // The queue's own list is cleared after copying, so the next tick starts with only new
            // messages.
            var queueInfo = GetMessageManager().GetQueueInfo((int) GetBot().GetMobTag(), GetBot().GetBotId());
            List<global::DorsaLor.Mobs.Welrora.Messages.BotMessage> messages = null;
            if (queueInfo != null)
            {
                var messCount = queueInfo.GetMessages();
                if (messCount.Count != 0)
                {
                    messages = new List<global::DorsaLor.Mobs.Welrora.Messages.BotMessage>();
                    for (int i = 0; i < messCount.Count; ++i)
                    {
                        messages.Add(messCount[i]);
                    }

                    messCount.Clear();
                }
            }

            //Lardhead's target: (40% - tower) (60% - skulls)
            switch (logic.GetIntellect())
            {
                case Intellect.Lardhead:
                    // Random.Range(0, 10) yields 0 to 9, so lHead < 4 covers four of ten values;
                    // on the other six the bot continues to the checks below.
                    var lHead = Random.Range(0, 10);
                    if (lHead < 4)
                    {
                        var nearestTower = logic.GetNearestVisibleTower();
                        SwitchStrategy(WalkingAroundBuildingStrategy.Name).SetTarget(nearestTower);
                        return true;
                    }

                    break;
                //Imbecile's target: (70% - tower) (30% - skulls)
                case Intellect.Imbecile:
                    var imb = Random.Range(0, 10);
                    if (imb < 7)
                    {
                        var nearestTower = logic.GetNearestVisibleTower();
                        SwitchStrategy(WalkingAroundBuildingStrategy.Name).SetTarget(nearestTower);
                        return true;
                    }

                    break;
            }

            CapturingTarget existsHeadHere = null;
            var objs = logic.GetObjects();
            int objsCount = objs.Count;
            int capturedCount = 0;
            // Counts objectives held by the bot's team; only the Lardhead branches read this
            // count.
            for (int i = 0; i < objsCount; i++)
            {
                if (objs[i].IsCaptured() && objs[i].GetCurrentTeam() == GetBot().GetMobTag())
                    ++capturedCount;
            }

            // Picks the first active objective whose capture radius, widened by 20%, contains the
            // bot; a radius of 5 accepts distances up to 6.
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

            switch (logic.GetIntellect())
            {
                case Intellect.Lardhead:
                    // A Lardhead whose team holds at least one objective ignores the one it stands
                    // on.
                    if (capturedCount > 0)
                        existsHeadHere = null;
                    break;
            }

            var enemy = GetVisionSensor().GetNearestEnemyPrioritizePlayers();
            switch (logic.GetIntellect())
            {
                case Intellect.Lardhead:
                case Intellect.Imbecile:
                    // Low intellects attack any visible enemy at once, before considering the
                    // objective underfoot.
                    if (enemy != null)
                    {
                        SwitchStrategy(FightStrategy.Name)
                            .SetTarget(GetVisionSensor().GetNearestEnemyPrioritizePlayers());
                        return true;
                    }

                    break;
            }

            // Standing on an objective, the bot captures it when its team does not hold it and
            // protects it when enemies are visible; otherwise it idles there with
            // WaitingGoblinStrategy.
            if (existsHeadHere != null)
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
                else
                {
                    SwitchStrategy(WaitingGoblinStrategy.Name).SetTarget(existsHeadHere);
                    return true;
                }
            }

            var rnd = Random.Range(0, 2);
            // Half the time a visible enemy is engaged. The method returns true even when the cast
            // result prevents the switch, so no other branch runs this tick.
            if (enemy != null && rnd == 1)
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

            var objectsList = new List<CapturingTarget>();
            for (int i = 0; i < objsCount; i++)
            {
                // Candidates are objectives that are uncaptured or held by another team, whether
                // active or not.
                if (!objs[i].IsCaptured() || objs[i].GetCurrentTeam() != GetBot().GetMobTag())
                    objectsList.Add(objs[i]);
            }

            switch (logic.GetIntellect())
            {
                case Intellect.Lardhead:
                    // Emptying the list sends a Lardhead straight to following a teammate mob.
                    if (capturedCount > 0)
                        objectsList.Clear();
                    break;
            }

            if (objectsList.Count != 0)
            {
                if (messages != null && messages.Count != 0)
                {
                    int count = messages.Count;
                    // Walks the messages backwards so RemoveAt(i) does not shift entries still to
                    // be visited; each message removes at most one candidate.
                    for (int i = count - 1; i >= 0; --i)
                    {
                        var messType = messages[i].GetMessageType();
                        if (messType != global::DorsaLor.Mobs.Welrora.Messages.BotMessage.MessageType.CapturingHouse)
                            continue;
                        var capturingMessage = messages[i] as CapturingBotMessage;
                        var capritingPoint = (capturingMessage.GetObject() as CapturingTarget);
                        if (capritingPoint == null)
                            continue;
                        int objectsListCount = objectsList.Count;
                        for (int j = objectsListCount - 1; j >= 0; --j)
                        {
                            if (objectsList[j] == capritingPoint)
                            {
                                // A point is dropped only when the message's distance is not
                                // larger than this bot's own. A message of 8 against our 12
                                // removes it; one of 15 keeps it.
                                if (capturingMessage.GetDistance() >
                                    Vector3.Distance(GetBot().GetMyLocalPosition(), capritingPoint.GetLocalPosition()))
                                    continue;
                                objectsList.RemoveAt(j);
                                messages.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                if (objectsList.Count != 0)
                {
                    float dist = Vector3.Distance(GetBot().GetMyLocalPosition(), objectsList[0].GetLocalPosition());
                    var target = objectsList[0];
                    // Linear scan for the nearest remaining candidate; ties keep the earlier one
                    // because only a strictly smaller distance replaces it.
                    for (int i = 1; i < objectsList.Count; ++i)
                    {
                        float currrDist = Vector3.Distance(GetBot().GetMyLocalPosition(),
                            objectsList[i].GetLocalPosition());
                        if (currrDist < dist)
                        {
                            dist = currrDist;
                            target = objectsList[i];
                        }
                    }

                    SwitchStrategy(CaptureStrategy.Name).SetTarget(target);
                    return true;
                }
            }

            // Fallback: collect the living walking mobs of this bot's team as follow targets.
            var myMobs = GetBot().GetMobs();
            var gpList = new List<GameMobBase>();
            foreach (var mob in myMobs)
            {
                var walkingMob = mob.Value as MOBA_WalkingMob;
                if (walkingMob != null && !walkingMob.IsDead() &&
                    walkingMob.mobTag == GetBot().GetMobTag())
                {
                    gpList.Add(walkingMob);
                }
            }

            if (gpList.Count == 0)
            {
                // With no living teammate mob, no switch is made and false is returned.
                return false;
            }

            var target1 = gpList[0];
            var dist1 = Vector3.Distance(target1.GetLocalPosition(), pos);
            if (gpList.Count > 1)
            {
                int size = gpList.Count;
                for (int i = 1, s = size; i < s; ++i)
                {
                    float nd = Vector3.Distance(gpList[i].GetLocalPosition(), pos);
                    if (nd < dist1)
                    {
                        dist1 = nd;
                        target1 = gpList[i];
                    }
                }
            }

            // Follows the nearest teammate mob, with the strict comparison keeping the first on
            // ties; this path returns false even though it switched.
            SwitchStrategy(FollowGoblinStrategy.Name).SetTarget(target1);
            return false;
        }

        /// <summary>
        /// Adds no condition, so MOBA bots may switch to fight whenever the base allows it.
        /// </summary>
        protected override bool CanSwitchToFight()
        {
            return base.CanSwitchToFight();
        }
    }
}
