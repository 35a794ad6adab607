/*
 * Holds one scroll's id, count and level. GiveScrolls and TakeScrolls change the count, Upgrade
 * raises the level, and Update copies both values from another Scroll.
 */
using System.Text;
using SimpleJSONExt;

namespace DorsaLor.Info
{
	/// <summary> Свиток. </summary>
	public class Scroll
	{
		private readonly string m_Id;
		private int m_Count;
		private int m_Level;

		public Scroll(string id, JSONClass data)
		{
			m_Id = id;
			// A missing count defaults to 0 and a missing level to 1.
			m_Count = data.ContainsKey("count") ? data["count"].AsInt : 0;
			m_Level = data.ContainsKey("l") ? data["l"].AsInt : 1;
		}

		public Scroll(string id, int count, int level)
		{
			m_Id = id;
			m_Count = count;
			m_Level = level;
		}

		/// <summary> Id. </summary>
		public string GetId()
		{
			return m_Id;
		}

		/// <summary> Количество свитков. </summary>
		public int GetCount()
		{
			return m_Count;
		}
		
		public void Update(Scroll scroll)
		{
			m_Count = scroll.GetCount();
			m_Level = scroll.GetLevel();
		}

		/// <summary> Текущий уровень свитка. </summary>
		public int GetLevel()
		{
			return m_Level;
		}

		/// <summary> Добавить свитков. </summary>
		public void GiveScrolls(int count)
		{
			m_Count += count;
		}

		/// <summary>
		/// Builds a JSON-style string that, unlike Serialize, includes the id.
		/// </summary>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder("{", 64);
			s.Append("\"").Append("id").Append("\":").Append("\"").Append(m_Id).Append("\",");
			s.Append("\"").Append("count").Append("\":").Append(m_Count).Append(",");
			s.Append("\"").Append("l").Append("\":").Append(m_Level);
			s.Append("}");

			return s.ToString();
		}

		/// <summary>
		/// The id is left out because ScrollsInfo writes each scroll under its id as the key.
		/// </summary>
		public JSONClass Serialize()
		{
			JSONClass obj = new JSONClass();
			obj["count"].AsInt = m_Count;
			obj["l"].AsInt = m_Level;
			return obj;
		}

		/// <summary> Открыть свитков. </summary>
		public void TakeScrolls(int price)
		{
			m_Count -= price;
		}

		/// <summary> Улучшить свиток. </summary>
		public void Upgrade()
		{
			m_Level++;
		}
	}
}
