/*
 * Reads a shop event's name, enabled flag and active window from its "params" object. IsActive
 * compares that window with the server's UTC time.
 */
using SimpleJSONExt;
using System;
using System.Globalization;

namespace DorsaLor.Shop.Events
{
	public class EventInfo
	{
		private readonly string m_Name;
		private readonly DateTime m_From;
		private readonly DateTime m_To;
		private readonly bool m_Enable;

		public EventInfo(JSONClass data)
		{
			JSONClass parameters = data["params"].AsObject;
			m_Name = parameters["name"];
			int hour = parameters.ContainsKey("bfrom_hour") ? parameters["bfrom_hour"].AsInt : 0;
			m_From = DateTime.ParseExact(parameters["bfrom"], "dd.MM.yyyy", CultureInfo.InvariantCulture);
			// The parsed date has hour 0, so the start becomes the given hour minus 2. Example:
			// bfrom_hour 12 gives 10:00, and hour 0 gives 22:00 on the previous day.
			m_From = m_From.AddHours(-m_From.Hour + hour - 2);
			hour = parameters.ContainsKey("bto_hour") ? parameters["bto_hour"].AsInt : 0;
			m_To = DateTime.ParseExact(parameters["bto"], "dd.MM.yyyy", CultureInfo.InvariantCulture);
			// The end is shifted the other way, to the given hour plus 2, so bto_hour 0 gives
			// 02:00 on the bto day.
			m_To = m_To.AddHours(-m_To.Hour + hour + 2);
			m_Enable = parameters["enable"].AsInt == 1;
		}

		public string Name
		{
			get { return m_Name; }
		}

		public DateTime From
		{
			get { return m_From; }
		}

		public DateTime To
		{
			get { return m_To; }
		}

		public bool Enable
		{
			get { return m_Enable; }
		}

		public string GetLocalizacionName()
		{
			return "e_" + m_Name + "_name";
		}

		public bool IsActive()
		{
			DateTime now = ServerTime.GetUTCDate();
			// Both bounds are inclusive.
			return m_Enable && !(From > now || To < now);
		}

		public override string ToString()
		{
			return "EventInfo " + Name + " Enable " + Enable;
		}
	}
}
