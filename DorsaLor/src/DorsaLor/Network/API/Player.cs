/*
 * Holds a player's login, name, context, version, last-player value and list of characters.
 * UpdateChar matches incoming character JSON by "id": an unknown id adds a new full Character, and
 * a known one is updated in place. GetCharacters returns the live list, so changes made by callers
 * affect it.
 */
using System.Collections.Generic;
using SimpleJSONExt;

namespace DorsaLor.Network.API
{
	public class Player
	{
		private readonly string m_Login;
		private int m_Version;
		private string m_Context;
		private string m_Name;
		private string m_LastPlayer;
		private readonly List<Character> m_Characters = new List<Character> ();

		public Player(string login, string name, string context, int version)
		{
			m_Login = login;
			m_Context = context;
			m_Version = version;
			m_Name = name;
		}

		public string GetLogin()
		{
			return m_Login;
		}

		public int GetVersion()
		{
			return m_Version;
		}

		public string GetContext()
		{
			return m_Context;
		}

		public string GetName()
		{
			return m_Name;
		}

		public List<Character> GetCharacters()
		{
			return m_Characters;
		}
		public string LastPlayer
		{
			get
			{
				return this.m_LastPlayer;
			}
			set
			{
				this.m_LastPlayer = value;
			}
		}

		public void UpdateChar(JSONClass data)
		{
			// Find returns the first match, so if ids are duplicated only the first character is
			// updated.
			Character c = m_Characters.Find(delegate(Character ch)
				{
					return ch.Id.Equals((string)data["id"]);
				}
			);

			if (c == null)
				m_Characters.Add(new Character(data, true));
			else
				c.Update(data);
		}

		public void UpdateContext(string context)
		{
			m_Context = context;
		}
	}
}
