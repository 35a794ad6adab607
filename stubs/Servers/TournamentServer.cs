// Stands in for the tournament site's sign-up (GUITournamentRegistration.URL: GET
// wp-json/tournament/reg?region=<Europe|America>&email=<mail>&playerid=<id>). Keeps each registration
// (its query fields) and answers {"error": 0}, which RegisterInTournament reads as registered.
using System;
using System.Collections.Generic;

namespace Servers
{
	public sealed class TournamentServer : IDisposable
	{
		private const string c_RegPath = "wp-json/tournament/reg";
		private readonly List<Dictionary<string, string>> m_Registrations = new List<Dictionary<string, string>>();
		private readonly HttpHost m_Host;

		public TournamentServer(int port = 0)
		{
			m_Host = new HttpHost("tournament", port, Handle);
		}

		// What the game's sign-up address (GUITournamentRegistration.URL, a format of region, email, playerid) is set to.
		public string RegistrationUrl
		{
			get { return m_Host.BaseUrl + c_RegPath + "?region={0}&email={1}&playerid={2}"; }
		}

		// The registrations kept, each its query fields (region, email, playerid).
		public List<Dictionary<string, string>> Registrations
		{
			get
			{
				lock (m_Registrations)
					return new List<Dictionary<string, string>>(m_Registrations);
			}
		}

		private HttpReply Handle(HttpRequest request)
		{
			if (request.Method != "GET" || request.Path != c_RegPath)
				return HttpReply.Text(404, "{}");
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in request.Query.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					fields[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			lock (m_Registrations)
				m_Registrations.Add(fields);
			return HttpReply.Text(200, "{\"error\": 0}");
		}

		public void Dispose()
		{
			m_Host.Dispose();
		}
	}
}
