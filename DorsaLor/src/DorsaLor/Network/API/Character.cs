/*
 * Builds a character from a server JSON object. It reads the id and an optional buildings array,
 * plus the level, name and hero type from the "public" object when they are present. HasHeroType
 * records whether a hero type was given. A full character also gets its last online time and items
 * through Update, which Player calls again later to refresh it.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.API
{
	public class Character
	{
		private string m_Id;
		private HeroType m_HeroType;
		private bool m_Full;
		private string m_Name;
		private long m_LastOnline;
		private JSONClass m_Items;
		private int m_Level;
		private bool m_HasHeroType;

		private JSONArray m_Buildings;

		public Character(JSONClass data, bool full)
		{
			m_HasHeroType = false;
			m_Full = full;
			m_Id = (string)data["id"];
			if ( data.ContainsKey("buildings") ) {
				m_Buildings = data["buildings"].AsArray;
			}
			if ( data["public"].AsObject.ContainsKey("l") ) {
				m_Level = data["public"]["l"].AsInt;
			}
			if ( data["public"].AsObject.ContainsKey("name") ) {
				m_Name = (string)data["public"]["name"];
			}
			if ( data["public"].AsObject.ContainsKey("herotype") ) {
				// The herotype string must parse as a HeroType value.
				m_HeroType = EnumHelper.ParseEnum<HeroType>(((string)data["public"]["herotype"]));
				m_HasHeroType = true;
			}
			if (full)
				Update(data);
		}

		public bool HasHeroType{
			get{ return m_HasHeroType;}
		}

		public HeroType GetHeroType()
		{
			return m_HeroType;
		}

		public string Id
		{
			get { return m_Id; }
		}

		public bool Full
		{
			get { return m_Full; }
		}

		public string Name
		{
			get { return m_Name; }
		}

		public long LastOnline
		{
			get { return m_LastOnline; }
		}

		public JSONClass Items
		{
			get { return m_Items; }
		}

		public int Level
		{
			get { return m_Level; }
		}

		/// <summary>
		/// Unlike the constructor, this reads name, last_online, items and l without ContainsKey
		/// checks, overwrites earlier values, and marks the character as full.
		/// </summary>
		public void Update(JSONClass data)
		{
			m_Name = ((string)data["public"]["name"]);
			m_LastOnline = data["public"]["last_online"].AsLong;
			m_Items = data["public"]["items"].AsObject;
			m_Level = data["public"]["l"].AsInt;
			m_Full = true;
		}

		public JSONArray GetBuildings()
		{
			return m_Buildings;
		}
	}
}
