/*
 * Routes bot messages to teammates. Each player has one queue, stored under its mob tag and then
 * its character id. SendMessage puts the same message object into every queue of a tag except the
 * sender's. Queues hold messages in arrival order, and GetMessages drops stale ones from the front
 * before returning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Messages
{
	public class BotMessageManager
	{
		public class BotQueue
		{
			/// <summary>
			/// Seconds a message stays readable through GetMessages.
			/// </summary>
			private static readonly float EXPIRY_TIME = 5f;

			private readonly GamePlayer m_Player;
			private readonly List<BotMessage> m_Messages;

			public BotQueue(GamePlayer player)
			{
				m_Player = player;
				m_Messages = new List<BotMessage>();
			}

			public GamePlayer GetPlayer()
			{
				return m_Player;
			}

			public void AddMessage(BotMessage msg)
			{
				m_Messages.Add(msg);
			}

			public bool HasMessages()
			{
				return m_Messages.Count > 0;
			}

			/// <summary>
			/// Removes messages from the front while they are more than 5 seconds old: a message
			/// stamped 100 is gone when read at 106 but stays at 105. Stops at the first fresh one,
			/// relying on arrival order matching time order, and returns the live list.
			/// </summary>
			public List<BotMessage> GetMessages()
			{
				long now = Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow);
				
				while (m_Messages.Count > 0 && now - m_Messages[0].GetTime() > EXPIRY_TIME)
				{
					m_Messages.RemoveAt(0);
				}

				return m_Messages;
			}

			/// <summary>
			/// Takes and removes the front message, which is the oldest one added, without the
			/// expiry check; returns null when the queue is empty.
			/// </summary>
			public BotMessage GetLastMessage()
			{
				if (m_Messages.Count > 0)
				{
					var result = m_Messages[0];
					m_Messages.RemoveAt(0);

					return result;
				}
				
				return null;
			}
		}

		private readonly Dictionary<int, Dictionary<string, BotQueue>> m_Players;
		
		public BotMessageManager()
		{
			m_Players = new Dictionary<int, Dictionary<string, BotQueue>>();
		}

		/// <summary>
		/// Calling again for the same player changes nothing.
		/// </summary>
		public void AddPlayer(GamePlayer player)
		{
			int key = (int) player.mobTag;
			if (!m_Players.ContainsKey(key))
			{
				m_Players.Add(key, new Dictionary<string, BotQueue>());
			}

			if (!m_Players[key].ContainsKey(player.m_CharacterId))
			{
				m_Players[key].Add(player.m_CharacterId, new BotQueue(player));
			}
		}
		
		/// <summary>
		/// Leaves the tag's dictionary in place even after its last queue is removed.
		/// </summary>
		public void RemovePlayer(GamePlayer player)
		{
			int key = (int) player.mobTag;
			if (m_Players.ContainsKey(key) && m_Players[key].ContainsKey(player.m_CharacterId))
			{
				m_Players[key].Remove(player.m_CharacterId);
			}
		}

		/// <summary>
		/// The tag must have been added through AddPlayer; otherwise it logs an error and drops the
		/// message.
		/// </summary>
		public void SendMessage(BaseObject.MobTag tag, BotMessage msg)
		{
			int key = (int) tag;
			if (!m_Players.ContainsKey(key))
			{
				Debug.LogError("no this mob tag: " + key);
				return;
			}

			Dictionary<string, BotQueue> queues = m_Players[key];
			foreach (var pair in queues)
			{
				if (string.Equals(pair.Key, msg.GetId())) continue;
				pair.Value.AddMessage(msg);
			}
		}

		public BotQueue GetQueueInfo(int mobTag, string id)
		{
			return m_Players.ContainsKey(mobTag) && m_Players[mobTag].ContainsKey(id) ? m_Players[mobTag][id] : null;
		}
	}
}
