/*
 * Keeps a static list of shop events loaded by Init, which keeps only enabled entries. Lookups
 * match names exactly, and GetEvent returns the first match.
 */
using SimpleJSONExt;
using System.Collections.Generic;
using System.Linq;

namespace DorsaLor.Shop.Events
{
	public static class EventsManager
	{
		private static List<EventInfo> s_Events;

		public static List<EventInfo> Events
		{
			get { return s_Events; }
		}

		public static void Init(JSONArray json)
		{
			s_Events = new List<EventInfo>();
			for (int i = 0; i < json.Count; i++)
			{
				var info = new EventInfo(json[i].AsObject);
				if (!info.Enable)
				{
					continue;
				}
				s_Events.Add(info);
			}
		}

		public static bool HasEvent(string name)
		{
			// Init must run first: before it the list is null and Any throws.
			return s_Events.Any(info => info.Name.Equals(name));
		}

		public static EventInfo GetEvent(string eventName)
		{
			return s_Events.FirstOrDefault(info => info.Name.Equals(eventName));
		}
	}
}
