/*
 * Parses a player's public profile JSON (hero type, scrolls, items with a version, and a skins
 * object), and Serialize writes these back under the same keys. Missing keys leave defaults: an
 * empty ScrollsInfo, no items, version -1 and an empty skins object.
 */
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Info
{
	/// <summary> Публичная информация об игроке. </summary>
	public class PublicInfo
	{
		private const int ITEMS_VERSION_DEF = -1;
		private ScrollsInfo m_ScrollsInfo;
		private JSONClass m_Skins;

		public PublicInfo(JSONClass data)
		{
			if (data.ContainsKey("herotype"))
			{
				HeroType = EnumHelper.ParseEnum<HeroType>(data["herotype"]);
			}

			m_ScrollsInfo = new ScrollsInfo();
			if (data.ContainsKey("scrolls"))
			{
				m_ScrollsInfo.ParseScrolls(data["scrolls"].AsObject);
			}

			// Version -1 means no version was sent, and Serialize then omits "items_v".
			ItemsVersion = data.ContainsKey("items_v") ? data["items_v"].AsInt : ITEMS_VERSION_DEF;
			if (data.ContainsKey("items"))
			{
				HasItems = true;
				Items = data["items"].AsObject;
			}
			else
			{
				HasItems = false;
			}

			Skins = data.ContainsKey("skins") ? data["skins"].AsObject : new JSONClass();
		}

		/// <summary> Герой. </summary>
		public HeroType HeroType { get; set; }

		public JSONClass Skins
		{
			// The stored object is the "skins" node from the data. This getter returns its nested
			// "skins" entry, while ActiveSkin reads "a_skin" from the stored object itself.
			get { return m_Skins["skins"].AsObject; }
			private set { m_Skins = value; }
		}

		/// <summary> Свитки. </summary>
		public ScrollsInfo GetScrollsInfo()
		{
			return m_ScrollsInfo;
		}

		public string ActiveSkin
		{
			get
			{
				return m_Skins["a_skin"];
			}
			set
			{
				m_Skins["a_skin"] = value;
			}
		}

		public JSONClass Items { get; set; }

		public bool HasItems { get; set; }

		public int ItemsVersion { get; set; }

		public static PublicInfo Parse(JSONClass data)
		{
			return new PublicInfo(data);
		}

		public bool DoIHaveSkin(string skinName)
		{
			return Skins != null && Skins.ContainsKey(skinName);
		}

		public JSONClass Serialize()
		{
			JSONClass obj = new JSONClass();
			obj["herotype"] = StringBuffer.GetStringFromEnum(HeroType);
			if (Skins != null)
			{
				// The whole stored object is written, including "a_skin", so both getters read the
				// same data after a reparse.
				obj["skins"] = m_Skins;
			}

			if (Items != null)
			{
				obj["items"] = Items;
			}

			obj["scrolls"] = m_ScrollsInfo.Serialize();

			if (ItemsVersion != ITEMS_VERSION_DEF)
			{
				obj["items_v"].AsInt = ItemsVersion;
			}

			return obj;
		}
	}
}
