/*
 * Keeps a player's scrolls in a dictionary keyed by id, plus an ordered list of active ids.
 * ParseScrolls loads both and Serialize writes them in the same shape: a "scrolls" object keyed by
 * id and an "active" array. Active ids are not checked against the dictionary. Listeners added
 * with AddObserver run only when OnChanged is called, and none of the methods here call it.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Events;

namespace DorsaLor.Info
{
	/// <summary> Информация о свитках. </summary>
	public class ScrollsInfo
	{
		private UnityAction m_OnChanged;
		private readonly Dictionary<string, Scroll> m_Scrolls = new Dictionary<string, Scroll>();
		private readonly List<string> m_ActiveScrolls = new List<string>();

		public void AddObserver(UnityAction listener)
		{
			// Listeners are chained into one delegate, so adding the same listener twice makes it
			// run twice.
			m_OnChanged = (UnityAction) System.Delegate.Combine(m_OnChanged, listener);
		}

		public void OnChanged()
		{
			if (m_OnChanged != null)
			{
				m_OnChanged.Invoke();
			}
		}

		public Dictionary<string, Scroll> GetScrolls()
		{
			return m_Scrolls;
		}

		public bool IsKnownScroll(string id)
		{
			return m_Scrolls.ContainsKey(id);
		}

		/// <summary> Добавить новые свитки или обновить существующие. </summary>
		public void AddScrolls(Dictionary<string, Scroll> scrolls)
		{
			foreach (var pair in scrolls)
			{
				if  (!m_Scrolls.ContainsKey(pair.Key))
				{
					// A new id stores the passed Scroll object itself. A known id copies count and
					// level into the existing object, so references held elsewhere see the change.
					m_Scrolls.Add(pair.Key, pair.Value);
				}
				else
				{
					m_Scrolls[pair.Key].Update(pair.Value);
				}

			}
		}

		/// <summary> Деактивировать свиток.</summary>
		public void DeactivateScroll(string id)
		{
			int activeScrollsCount = m_ActiveScrolls.Count;
			for (int i = 0; i < activeScrollsCount; i++)
			{
				if (string.Equals(m_ActiveScrolls[i], id))
				{
					// Only the first matching entry is removed.
					m_ActiveScrolls.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary> Добавить новый свиток. </summary>
		public Scroll AddScroll(string id, int count, int level)
		{
			Scroll scroll;
			if (!m_Scrolls.ContainsKey(id))
			{
				scroll = new Scroll(id, count, level);
				m_Scrolls.Add(id, scroll);
			}
			else
			{
				scroll = m_Scrolls[id];
				// A duplicate id is logged and the existing scroll is returned unchanged, ignoring
				// the given count and level.
				Debug.LogErrorFormat("AddScroll: already has scroll {0} with level {1} and count {2}", id, scroll.GetLevel(), scroll.GetCount());
			}

			return scroll;
		}

		/// <summary> Активировать свиток.</summary>
		public void ActivateScroll(string id)
		{
			// Activation skips ids already listed, but ParseScrolls adds the array as given,
			// duplicates included.
			if (!m_ActiveScrolls.Contains(id))
			{
				m_ActiveScrolls.Add(id);
			}
		}

		/// <summary> Разобрать список свитков из JSON. </summary>
		public void ParseScrolls(JSONClass data)
		{
			// Parsing replaces all state: both collections are emptied first, so missing keys
			// leave them empty.
			m_Scrolls.Clear();
			m_ActiveScrolls.Clear();

			if (data.ContainsKey("scrolls"))
			{
				Dictionary<string, JSONNode> scrolls = data["scrolls"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, JSONNode> pair in scrolls)
				{
					Scroll scroll = new Scroll(pair.Key, pair.Value.AsObject);
					m_Scrolls.Add(pair.Key, scroll);
				}
			}

			if (data.ContainsKey("active"))
			{
				JSONArray active = data["active"].AsArray;
				for (int i = 0; i < active.Count; i++)
				{
					m_ActiveScrolls.Add(active[i]);
				}
			}
		}

		/// <summary> Свиток по Id. </summary>
		public Scroll GetScroll(string id)
		{
			return m_Scrolls.ContainsKey(id) ? m_Scrolls[id] : null;
		}

		/// <summary> Находится ли свиток в активном списке. </summary>
		public bool IsScrollActive(string id)
		{
			int activeScrollsCount = m_ActiveScrolls.Count;
			for (int i = 0; i < activeScrollsCount; i++)
			{
				if (string.Equals(m_ActiveScrolls[i], id))
				{
					return true;
				}
			}

			return false;
		}

		public JSONClass Serialize()
		{
			JSONClass jsonClass = new JSONClass();
            
			JSONClass scrolls = new JSONClass();
			foreach (var pair in m_Scrolls)
			{
				scrolls[pair.Key] = pair.Value.Serialize();
			}

			jsonClass["scrolls"] = scrolls;

			JSONArray activeScrolls = new JSONArray();
			int activeScrollsCount = m_ActiveScrolls.Count;
			for (int i = 0; i < activeScrollsCount; i++)
			{
				activeScrolls[i] = m_ActiveScrolls[i];
			}

			jsonClass["active"] = activeScrolls;

			return jsonClass;
		}
	}
}
