/*
 * Messages that bots pass to teammates through BotMessageManager. Each carries a type, the
 * sender's id and its creation time in whole seconds. The two subclasses add either a capture
 * object with a distance or an item on the floor.
 */
using System;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Messages
{
    public class BotMessage
    {
        public enum MessageType
        {
            CapturingHouse,
            TakingItem
        }
        
        /// <summary>
        /// BotMessageManager.SendMessage skips the queue whose key equals this id.
        /// </summary>
        protected string m_Id;

        private readonly MessageType m_Type;
        private long m_Time;

        public BotMessage(MessageType type, string id)
        {
            m_Type = type;
            m_Id = id;
            // Read once here; BotQueue.GetMessages compares it with a fresh reading to expire old
            // messages.
            m_Time = Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow);
        }

        public MessageType GetMessageType()
        {
            return m_Type;
        }

        public string GetId()
        {
            return m_Id;
        }

        public long GetTime()
        {
            return m_Time;
        }
    }

    public class CapturingBotMessage : BotMessage
    {
        private object m_Obj;
        private float m_Distance;
        
        public CapturingBotMessage(MessageType type, string id, object obj, float distance) : base(type, id)
        {
            m_Obj = obj;
            m_Distance = distance;
        }

        public object GetObject()
        {
            return m_Obj;
        }

        public float GetDistance()
        {
            return m_Distance;
        }
    }
    
    public class TakingItemBotMessage : BotMessage
    {
        private ItemOnTheFloor m_Item;
        
        public TakingItemBotMessage(MessageType type, string id, ItemOnTheFloor item) : base(type, id)
        {
            m_Item = item;
        }

        public ItemOnTheFloor GetItem()
        {
            return m_Item;
        }
    }
}
