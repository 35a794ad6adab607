/*
 * Wraps a sender, an EventType and optional EventArgs, plus a metadata map read by key through
 * GetParam. The constants name keys for that map. EventObj keeps its own object-valued map:
 * GetEventParam returns raw values, and its GetParam override returns only string values. A
 * missing key yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorsaLor.Network.Chat.Events
{
    public class Event
    {
        public const string REASON = "reason";
        public const string ACH_ID = "ach_id";
        public const string ID = "id";
        public const string AFFILIATION = "affiliation";
        public const string LIST = "list";
        public const string PARTY_ID = "party_id";
        public const string GUILD_ID = "g_id";
        public const string TYPE = "type";
        public const string ROOM_NAME = "r_name";
        public const string JOINED = "j";
        public const string OWNER = "owner";
        public const string OBJECT = "object";

        public const string CODES = "codes";

        public EventArgs Args;
        public EventType Type;
        public object Sender;

        /// <summary>
        /// Starts empty, so events built with the first constructor return null from GetParam for
        /// any key.
        /// </summary>
        private IDictionary<string, string> mMeta = new Dictionary<string, string>();

        public Event(object sender, EventType type, EventArgs args = null)
        {
            Args = args;
            Sender = sender;
            Type = type;
        }

        public Event(object sender, EventType type, EventArgs args, Dictionary<string, string> meta)
        {
            Args = args;
            Sender = sender;
            Type = type;
            // Stores the caller's dictionary reference, so later changes the caller makes to it
            // are visible through GetParam.
            mMeta = meta;
        }

        /// <summary>
        /// Virtual so EventObj can send string lookups to its own object-valued map instead.
        /// </summary>
        public virtual string GetParam(string name)
        {
            if (mMeta.ContainsKey(name))
            {
                return mMeta[name];
            }

            return null;
        }
    }

    public class EventObj : Event
    {
        /// <summary>
        /// Separate from the base's private map. Every lookup on an EventObj reads this one.
        /// </summary>
        private IDictionary<string, object> mMeta = new Dictionary<string, object>();
        public EventObj(object sender, EventType type, EventArgs args) : base(sender, type, args)
        {
        }
        /// <summary>
        /// Passes null for the base map because the overridden GetParam never reads it.
        /// </summary>
        public EventObj(object sender, EventType type, EventArgs args, Dictionary<string, object> meta) : base(sender, type, args, null)
        {
            mMeta = meta;
        }

        /// <summary>
        /// Returns the stored value uncast, for values that are not strings.
        /// </summary>
        public object GetEventParam(string name)
        {
            if (mMeta.ContainsKey(name))
            {
                return mMeta[name];
            }
            return null;
        }

        public override string GetParam(string name)
        {
            if (mMeta.ContainsKey(name))
            {
                // The 'as' cast gives null for a non-string value, so a stored 5 returns null, the
                // same as a missing key.
                return mMeta[name] as string;
            }
            return null;
        }


    }
}
