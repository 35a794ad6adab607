using System;
using System.Collections.Generic;
using DorsaLor.Network.Chat.Events;
using EventType = DorsaLor.Network.Chat.Events.EventType;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// The chat's subscribers: handlers by event type, called in the order they were added. A
    /// handler takes the sender and its own kind of event args, e.g.
    /// Subscribe&lt;OnLoginEventArgs&gt;(EventType.OnLogin, handler).
    /// </summary>
    public class ChatEvents
    {
        private readonly Dictionary<EventType, List<Action<object, EventArgs>>> m_Handlers =
            new Dictionary<EventType, List<Action<object, EventArgs>>>();

        public ChatEvents Subscribe<T>(EventType type, EventHandler<T> handler) where T : EventArgs
        {
            Add(type, (sender, args) => handler(sender, (T) args));
            return this;
        }

        private void Add(EventType type, Action<object, EventArgs> handler)
        {
            List<Action<object, EventArgs>> list;
            if (!m_Handlers.TryGetValue(type, out list))
            {
                list = new List<Action<object, EventArgs>>();
                m_Handlers.Add(type, list);
            }
            list.Add(handler);
        }

        public void FireEvent(EventType type, EventArgs args)
        {
            List<Action<object, EventArgs>> list;
            if (!m_Handlers.TryGetValue(type, out list))
            {
                return;
            }
            foreach (Action<object, EventArgs> handler in list.ToArray())
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Adds every handler of the other subscriber to these.
        /// </summary>
        public void AddAll(ChatEvents other)
        {
            foreach (KeyValuePair<EventType, List<Action<object, EventArgs>>> pair in other.m_Handlers)
            {
                foreach (Action<object, EventArgs> handler in pair.Value)
                {
                    Add(pair.Key, handler);
                }
            }
        }

        public void Clear()
        {
            m_Handlers.Clear();
        }
    }
}
