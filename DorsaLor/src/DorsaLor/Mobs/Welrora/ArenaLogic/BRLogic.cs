/*
 * ArenaLogic variant that adds following, item-searching and dying-ally strategies, substitutes
 * its own random-move strategy, and starts in the waiting strategy. It keeps a leader chosen among
 * living allies by comparing character IDs. The leader is recomputed at construction, whenever the
 * vision sensor reports a change in players, and lazily in GetLeader.
 */
using System;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;
using UnityEngine;
using UnityEngine.Events;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class BRLogic : ArenaLogic
    {
        private GamePlayer m_Leader;

        public BRLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            m_Strategies.Add(WaitingStrategy.Name, new WaitingBRStrategy(this));
            m_Strategies.Add(FollowPlayerStrategy.Name, new FollowPlayerStrategy(this));
            m_Strategies.Add(SearchingItemStrategy.Name, new SearchingItemStrategy(this));
            m_Strategies.Add(FollowDyingAllyStrategy.Name, new FollowDyingAllyStrategy(this));
            // Replaces the random-move entry the base constructor added; Add would throw on the
            // existing key.
            m_Strategies[RandomGPMoveStrategy.Name] = new RandomBRGPMoveStrategy(this);
            
            // The leader is known before the listener is attached and before the first strategy
            // starts.
            FindTheLeader();
            visionSensor.AddOnPlayersChangesListener(OnPlayerChanged);

            SwitchStrategy(WaitingStrategy.Name);
        }

        private void OnPlayerChanged()
        {
            FindTheLeader();
        }

        /// <summary>
        /// Dead allies are skipped. The first living ally is compared with the bot's own ID and the
        /// ordinally greater one leads: with bot ID "m" and ally "q", "m" sorts first, so the ally
        /// leads. After that, a bot ally never displaces a non-bot leader, and any other ally
        /// displaces the leader only if its ID sorts after the leader's.
        /// </summary>
        public void FindTheLeader()
        {
            m_Leader = null;
            List<GamePlayer> players = m_VisionSensor.GetAllies();
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].IsDead())
                {
                    continue;
                }
                if (m_Leader == null) {
                    m_Leader = string.Compare(GetBot().GetBotId(), players[i].m_CharacterId, StringComparison.Ordinal) < 0
                        ? players[i]
                        : (GamePlayer)GetBot();
                }
                else if(!m_Leader.m_IsBot && players[i].m_IsBot)
                {
                    continue;
                }
                else if (string.Compare(m_Leader.m_CharacterId, players[i].m_CharacterId, StringComparison.Ordinal) < 0)
                {
                    m_Leader = players[i];
                }
            }
            // With no living allies, the bot leads itself.
            if (m_Leader == null)
            {
                m_Leader = (GamePlayer)GetBot();
            }
        }

        public bool AmITheLeader()
        {
            // A missing leader also counts as this bot leading.
            return m_Leader == null || m_Leader == (GamePlayer)GetBot();
        }

        public GamePlayer GetLeader()
        {
            // Recomputes when there is no leader, the leader has died, or the bot itself leads, so
            // while the bot leads every call runs a new search.
            if (m_Leader == null || m_Leader.IsDead() || m_Leader == (GamePlayer)GetBot())
            {
                m_Leader = null;
                FindTheLeader();
            }
            return m_Leader;
        }

        public override bool FixedUpdateObject(float deltaTime)
        {
            if (base.FixedUpdateObject(deltaTime))
            {
                return true;
            }

            return false;
        }
    }
}
