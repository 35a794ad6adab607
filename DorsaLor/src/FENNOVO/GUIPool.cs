/*
 * Serves UI sprites by name lookup. Most getters turn an enum, number or string into a child name,
 * find that child under one of the container transforms assigned in the Inspector, and cache its
 * Image component in a per-category dictionary, so later calls skip the search. Awake builds these
 * dictionaries and publishes the component as the static m_Instance, so every cached getter must
 * run after Awake. A few getters instead return fixed serialized sprites through switch statements
 * or substring checks. GetSpriteFromBundle loads and caches all sprites of an asset bundle fetched
 * through GameHelper.
 */
namespace FENNOVO
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DorsaLor.Network.API;

	public class GUIPool : MonoBehaviour 
	{
		[HeaderAttribute("For mail")]
		public Sprite m_IcoBuilder;
		public Sprite m_IcoChest;
		
		[HeaderAttribute("For talent window")]
		public Image m_ArrOrange;
		public Image m_ArrBlue;
		public Image m_LineOrange;
		public Image m_LineBlue;

		/// <summary>
		/// Read directly by GetStorePurchaseImage, together with the resource, chest and bundle
		/// images below.
		/// </summary>
		[HeaderAttribute("Inapps - crystal packs")]
		public Image m_ImgPack1;
		public Image m_ImgPack2;
		public Image m_ImgPack3;
		public Image m_ImgPack4;
		public Image m_ImgPack5;
		
		[HeaderAttribute ("Resources")]
		public Image m_ImgAqv1;
		public Image m_ImgAqv2;
		public Image m_ImgAqv3;
		
		
		[HeaderAttribute ("Chests")]
		public Image m_ImgChest1;
		public Image m_ImgChest2;
		public Image m_ImgChest3;
		public Image m_ImgChest4;
		public Image m_ImgChest5;
		public Image m_ImgChest6;
		
        [HeaderAttribute("Discount bundles")]
        public Image m_ImgBundlePack1;
        public Image m_ImgBundlePack2;

		/// <summary>
		/// Containers whose children are looked up by name, so a child's name must equal the name
		/// the matching getter builds.
		/// </summary>
		[HeaderAttribute("Transforms")]
		public Transform m_TrsElemIcons;
		public Transform m_TrsMobIcons;
		public Transform m_TrsGestureIcons;
		public Transform m_TrsResourceIcons;
		public Transform m_TrsBuildActionIcons;
		public Transform m_TrsBuildBarIcons;
		public Transform m_TrsServerIcons;
		public Transform m_TrsLeagueImages;
		public Transform m_TrsLeagueIcons;
		public Transform m_TrsArenaMapCharIcons;
		public Transform m_TrsArenaMapDefenseIcons;
		public Transform m_TrsTickIcons;
		public Transform m_TrsHeroFaceIcons;
		public Transform m_TrsQuestHeroFaceIcons;
		public Transform m_TrsBldImages;
		public Transform m_TrsTinyLeagueChest;
		public Transform m_TrsAchievementImages;
		public Transform m_TrsEmojiIcons;
		public Transform m_TrsScrollIcons;
		public Transform m_TrsGuildRanks;
		public Transform m_TrsCharacteristicsIcons;
		public Transform m_TrsMapBuffsIcons;
		public Transform m_TrsMapSpellIcons;
		public Transform m_BindType;
		public Transform m_PlanetSkinButtonsIcon;
		public Transform m_TrsPlanetSkinIcons;
		public Transform m_SpellPrices;
		
		/// <summary>
		/// Returned by GetArenaImage: the full images by default, and the icons below when small is
		/// true.
		/// </summary>
		[HeaderAttribute("Arena images")]
		public Sprite m_ImgArTrain;
		public Sprite m_ImgArMoba;
		public Sprite m_ImgArFlags;
		public Sprite m_ImgArRandom;
		
		[HeaderAttribute("Arena icons")]
		public Sprite m_IcoArTrain;
		public Sprite m_IcoArMoba;
		public Sprite m_IcoArFlags;
		public Sprite m_IcoArRandom;
		
		[HeaderAttribute("Circles")]
		public Sprite m_IcoCircleOrange;
		public Sprite m_IcoCircleGreen;
		
		/// <summary>
		/// Set by Awake to the most recently awakened instance and null until then.
		/// </summary>
		[NonSerialized]
		public static GUIPool m_Instance = null;
		
		/// <summary>
		/// Per-category caches from lookup key to the found Image. A key is added only after its
		/// child was found. The stored Image may be null when that child has no Image component,
		/// and the getter then keeps returning null without searching again.
		/// </summary>
		private Dictionary<PrefabUnsorted   , Image> m_ElemIcons;
		private Dictionary<MobType          , Image> m_MobIcons;
		private Dictionary<GameGestures.GestureType           , Image> m_GestureIcons;
		private Dictionary<string    , Image> m_ResourceIcons;
		private Dictionary<BuildingType     , Image> m_BuildActionIcons;
		private Dictionary<BuildingBarInfo.BarType      , Image> m_BuildBarIcons;
		private Dictionary<string           , Image> m_ServerIcons;
		private Dictionary<string           , Image> m_AchievementImages;
		private Dictionary<string			, Image> m_LeagueImages;
		private Dictionary<string			, Image> m_LeagueIcons;
		private Dictionary<string			, Image> m_ArMapCharIcons;
		private Dictionary<string			, Image> m_ArMapDefenseIcons;
		private Dictionary<string 			, Image> m_TickIcons;
		private Dictionary<string			, Image> m_HeroFaceIcons;
		private Dictionary<string			, Image> m_QuestHeroFaceIcons;
		private Dictionary<string			, Image> m_BldImages;
		private Dictionary<string			, Image> m_TinyLeagueChests;
		private Dictionary<string			, Image> m_EmojiIcons;
		private Dictionary<string			, Image> m_ScrollsIcons;
		private Dictionary<string			, Image> m_GuildRanks;
		private Dictionary<string			, Image> m_CharacteristicsIcons;
		private Dictionary<string			, Image> m_BindTypeIcons;
		/// <summary>
		/// Two-level cache: planet skin name, then grid type name, to Image.
		/// </summary>
		private Dictionary<string			, Dictionary<string, Image>> m_PlanetSkinTextureIcons;
		private Dictionary<string			, Image> m_PlanetSkinButtonsIcons;
		private Dictionary<string			, Image> m_SpellPricesIcons;
		private Dictionary<string           , Image> m_MapBuffsIcons;
		private Dictionary<string           , Image> m_MapSpellIcons;
		
		/// <summary>
		/// Sprites already loaded from each asset bundle, keyed by bundle name and then sprite
		/// name. Unlike the caches above, it is created at construction rather than in Awake.
		/// </summary>
		private Dictionary<string			, Dictionary<string, Sprite>> m_Sprites = new Dictionary<string, Dictionary<string, Sprite>>();
				
		public const string At_Stn = "Atlas_stone";
		public const string At_Stn1 = "Atlas_stone1"; 
		
		/// <summary>
		/// Prefixes and suffixes that are joined onto keys to form child names in the icon
		/// containers.
		/// </summary>
		private const string Prefix_Bck			= "Bck";
		private const string Prefix_Ico			= "Ico";
		private const string Pfx_IcoAch			= "IcoAch";
		private const string Suff_TickOn 		= "TickOn";
		private const string Suff_TickOff 		= "TickOff";
		
		private static Dictionary<string,int> akt;
		
		/// <summary>
		/// Creates every cache before publishing m_Instance, so callers reaching the component
		/// through m_Instance find the dictionaries ready. A getter called on an instance before
		/// its Awake runs hits a null dictionary.
		/// </summary>
		private void Awake()
		{
			m_ElemIcons = new Dictionary<PrefabUnsorted, Image>();
			m_MobIcons = new Dictionary<MobType, Image>();
			m_GestureIcons = new Dictionary<GameGestures.GestureType, Image>();
			m_ResourceIcons = new Dictionary<string, Image>();
			m_BuildActionIcons = new Dictionary<BuildingType, Image>();
			m_BuildBarIcons = new Dictionary<BuildingBarInfo.BarType, Image>();
			m_ServerIcons = new Dictionary<string, Image>();
			m_LeagueImages = new Dictionary<string, Image>();
			m_LeagueIcons = new Dictionary<string, Image>();
			m_ArMapCharIcons = new Dictionary<string, Image>();
			m_ArMapDefenseIcons = new Dictionary<string, Image>();
			m_TickIcons = new Dictionary<string, Image>();
			m_HeroFaceIcons = new Dictionary<string, Image>();
			m_QuestHeroFaceIcons = new Dictionary<string, Image>();
			m_BldImages = new Dictionary<string, Image>();
			m_TinyLeagueChests = new Dictionary<string, Image>();
			m_AchievementImages = new Dictionary<string, Image>();
			m_BindTypeIcons = new Dictionary<string, Image>();
			m_EmojiIcons = new Dictionary<string, Image>();
			m_ScrollsIcons = new Dictionary<string, Image>();
			m_GuildRanks = new Dictionary<string, Image>();
			m_CharacteristicsIcons = new Dictionary<string, Image>();
			m_PlanetSkinTextureIcons = new Dictionary<string, Dictionary<string, Image>>();
			m_PlanetSkinButtonsIcons = new Dictionary<string, Image>();
			m_SpellPricesIcons = new Dictionary<string, Image>();
			m_MapBuffsIcons = new Dictionary<string, Image>();
			m_MapSpellIcons = new Dictionary<string, Image>();
			
			m_Instance = this;
		}
		
		public Sprite GetElemImage(PrefabUnsorted itype)
		{
			// None has no icon and is answered without touching the cache.
			if (itype == PrefabUnsorted.None)
			{
				return null;
			}
			// Cache miss: the enum's name is used unchanged as the child name under
			// m_TrsElemIcons.
			if (!m_ElemIcons.ContainsKey(itype))
			{
				Transform tr = m_TrsElemIcons.Find(itype.ToString());
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					// A missing child is not cached, so the next call searches again.
					return null;
				}
				m_ElemIcons.Add(itype, img);
			}
			// A cached entry can be null when the child lacked an Image component.
			return m_ElemIcons[itype] == null ? null : m_ElemIcons[itype].sprite;
		}
		
		/// <summary>
		/// Only another entry to GetHeroFaceIcon, sharing its cache.
		/// </summary>
		public Sprite GetFHeroIconImage(HeroType htype)
		{
			return GetHeroFaceIcon(htype);
		}
		
		/// <summary>
		/// Hero houses have one image per level, and their key combines the type name with the
		/// level. All other buildings use the bare type name, whatever the level.
		/// </summary>
		public string GetBuildingImgKey (BuildingType btype, int level = 0)
		{
			string key = null;
			if (BuildingManager.IsHeroHouse(btype))
			{
				// Level 0 is treated as level 1, so a call with the default level gets the
				// first-level image.
				if (level == 0)
				{
					level ++;
				}
				key = StringBuffer.GetConcatString(btype.ToString(), level);
			}
			else
			{
				key = btype.ToString();
			}
			return key;
		}
		
		/// <summary>
		/// The key is built by GetBuildingImgKey and resolved by the string overload, which shares
		/// the m_BldImages cache with callers passing ready-made keys.
		/// </summary>
		public Sprite GetBuildingImg(BuildingType btype, int level = 0)
		{
			string key = GetBuildingImgKey(btype, level);
			return GetBuildingImg(key);
		}
		
		public Sprite GetBuildingImg(string key)
		{
			// Null or empty keys are rejected before the dictionary, whose lookups throw on a null
			// key.
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			if (!m_BldImages.ContainsKey(key))
			{
				Transform tr = m_TrsBldImages.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_BldImages.Add(key, img);
			}
			return m_BldImages[key] == null ? null : m_BldImages[key].sprite;
		}

		/// <summary>
		/// Uses the league name as the child name under m_TrsLeagueImages. GetLeagueIcon below does
		/// the same under a separate container and cache, so a league can have both a large image
		/// and a small icon.
		/// </summary>
		public Sprite GetLeagueImage(DorsaLor.League.League lt)
		{
			var key = lt.ToString();
			if (!m_LeagueImages.ContainsKey(key))
			{	
				var tr = m_TrsLeagueImages.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_LeagueImages.Add(key, img);
			}
			return m_LeagueImages[key] == null ? null : m_LeagueImages[key].sprite;
		}
		
		public Sprite GetLeagueIcon(DorsaLor.League.League lt)
		{
			string key = lt.ToString();
			if (!m_LeagueIcons.ContainsKey(key))
			{
				Transform tr = m_TrsLeagueIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_LeagueIcons.Add(key, img);
			}
			return m_LeagueIcons[key] == null ? null : m_LeagueIcons[key].sprite;
		}
		
		/// <summary>
		/// back selects the Bck-prefixed background variant instead of the Ico-prefixed icon, so
		/// each building type can have two cached entries.
		/// </summary>
		public Sprite GetArenaMapDefenseIcon (BuildingType bt, bool back)
		{
			string key = StringBuffer.GetConcatString(back ? Prefix_Bck : Prefix_Ico, bt.ToString());
			if (!m_ArMapDefenseIcons.ContainsKey(key))
			{
				Transform tr = m_TrsArenaMapDefenseIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_ArMapDefenseIcons.Add(key, img);
			}
			return m_ArMapDefenseIcons[key] == null ? null : m_ArMapDefenseIcons[key].sprite;
		}
		
		/// <summary>
		/// Only two keys exist, the on and off tick, built from Ico and the TickOn or TickOff
		/// suffix.
		/// </summary>
		public Sprite GetTickIcon(bool on)
		{
			string key = StringBuffer.GetConcatString(Prefix_Ico, on ? Suff_TickOn : Suff_TickOff);
			if (!m_TickIcons.ContainsKey(key))
			{
				Transform tr = m_TrsTickIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_TickIcons.Add(key, img);
			}
			return m_TickIcons[key] == null ? null : m_TickIcons[key].sprite;
		}
		
		/// <summary>
		/// The child name is built from Ico and the hero type's string from
		/// StringBuffer.GetStringFromEnum.
		/// </summary>
		public Sprite GetHeroFaceIcon(HeroType htype)
		{
			string key = StringBuffer.GetConcatString(Prefix_Ico, StringBuffer.GetStringFromEnum(htype));
			if (!m_HeroFaceIcons.ContainsKey(key))
			{
				Transform tr = m_TrsHeroFaceIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_HeroFaceIcons.Add(key, img);
			}
			return m_HeroFaceIcons[key] == null ? null : m_HeroFaceIcons[key].sprite;
		}
		
		/// <summary>
		/// Same naming as GetHeroFaceIcon, but for planet characters, searched under its own
		/// container and cache.
		/// </summary>
		public Sprite GetQuestHeroFaceIcon(PrefabPlanetCharacters htype)
		{
			string key = StringBuffer.GetConcatString(Prefix_Ico, StringBuffer.GetStringFromEnum(htype));
			if (!m_QuestHeroFaceIcons.ContainsKey(key))
			{
				var tr = m_TrsQuestHeroFaceIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_QuestHeroFaceIcons.Add(key, img);
			}
			var res = m_QuestHeroFaceIcons[key] == null ? null : m_QuestHeroFaceIcons[key].sprite;
			return res;
		}
		
		/// <summary>
		/// The key is used unchanged as the child name, and null or empty is answered with null.
		/// </summary>
		public Sprite GetLeagueChestIcon(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			if (!m_TinyLeagueChests.ContainsKey(key))
			{
				Transform tr = m_TrsTinyLeagueChest.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_TinyLeagueChests.Add(key, img);
			}
			return m_TinyLeagueChests[key] == null ? null : m_TinyLeagueChests[key].sprite;
		}

		/// <summary>
		/// Forwards the enum name to the string overload, so both overloads share one cache.
		/// </summary>
		public Sprite GetBindTypeIcons(DorsaLor.Network.API.BindType type)
		{
			return GetBindTypeIcons(type.ToString());
		}

		public Sprite GetBindTypeIcons(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			if (!m_BindTypeIcons.ContainsKey(key))
			{
				Transform tr = m_BindType.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_BindTypeIcons.Add(key, img);
			}
			return m_BindTypeIcons[key] == null ? null : m_BindTypeIcons[key].sprite;
		}
		
		/// <summary>
		/// Looks for the child of m_PlanetSkinButtonsIcon named exactly by the key.
		/// </summary>
		public Sprite GetPlanetSkinButtonsIcon(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			if (!m_PlanetSkinButtonsIcons.ContainsKey(key))
			{
				Transform tr = m_PlanetSkinButtonsIcon.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_PlanetSkinButtonsIcons.Add(key, img);
			}
			return m_PlanetSkinButtonsIcons[key] == null ? null : m_PlanetSkinButtonsIcons[key].sprite;
		}
		
		/// <summary>
		/// Unlike GetHeroFaceIcon, the bare hero type name is the child name, without the Ico
		/// prefix.
		/// </summary>
		public Sprite GetArenaMapCharIcon(HeroType htype)
		{
			string key = htype.ToString();
			if (!m_ArMapCharIcons.ContainsKey(key))
			{
				Transform tr = m_TrsArenaMapCharIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_ArMapCharIcons.Add(key, img);
			}
			return m_ArMapCharIcons[key] == null ? null : m_ArMapCharIcons[key].sprite;
		}
		
		/// <summary>
		/// Maps store purchase ids to fixed serialized images, and several ids share one image. Ids
		/// not listed, including null, fall through to null. Nothing is cached, since each case
		/// reads a field directly.
		/// </summary>
		public Sprite GetStorePurchaseImage(string purchaseId)
		{
			switch (purchaseId)
			{
				case "Crystals_Pack1":				return m_ImgPack1.sprite;
				case "Crystals_Pack1_firsttime":	return m_ImgPack1.sprite;
				case "Crystals_Pack2":				return m_ImgPack2.sprite;
				case "Crystals_Pack3":				return m_ImgPack3.sprite;
				case "Crystals_Pack4":				return m_ImgPack4.sprite;
				case "Crystals_Pack5":				return m_ImgPack5.sprite;
				
				case "FillStorage1":				return m_ImgAqv1.sprite;
				case "FillStorage2":				return m_ImgAqv2.sprite;
				case "FillStorage3":				return m_ImgAqv3.sprite;
					
				case "Chest_1":						return m_ImgChest1.sprite;
				case "Chest_2":						return m_ImgChest2.sprite;
				case "Chest_3":						return m_ImgChest3.sprite;
				case "Chest_4":						return m_ImgChest4.sprite;
				case "Chest_5":						return m_ImgChest5.sprite;
				case "Chest_6":						return m_ImgChest6.sprite;
				
				case "BestDeal":					return m_ImgPack3.sprite;
				
				// Each bundle image answers to three ids, so all three must stay in the same case
				// group.
				case "Holiday_Pack1":
				case "com.dorsalor.holiday.pack1" :
				case "com.dorsalor.holiday.pack1.android":
					return m_ImgBundlePack1.sprite;
				case "Holiday_Pack2":
				case "com.dorsalor.holiday.pack2" :
				case "com.dorsalor.holiday.pack2.android":
					return m_ImgBundlePack2.sprite;
			}
			return null;
		}
		
		/// <summary>
		/// Loads every sprite of a bundle on first use and serves later requests from m_Sprites by
		/// sprite name.
		/// </summary>
		public Sprite GetSpriteFromBundle(string bundleName, string spriteName)
		{
			if (string.IsNullOrEmpty(bundleName) || string.IsNullOrEmpty(spriteName))
			{
				return null;
			}
			if (!m_Sprites.ContainsKey(bundleName))
			{
				// The bundle comes from GameHelper.m_Instance. When it is unavailable or holds no
				// sprites, nothing is cached and the next call tries again.
				var ab = GameHelper.m_Instance.GetAssetBundle(bundleName);
				if (ab == null)
				{
					return null;
				}
				var sprites = ab.LoadAllAssets<Sprite>();
				if (sprites == null || sprites.Length == 0)
				{
					return null;
				}
				// Sprite names must be unique within a bundle, because Add throws on a repeated
				// name and the bundle then stays uncached.
				var newDic = new Dictionary<string, Sprite>();
				foreach(var s in sprites)
				{
					newDic.Add(s.name, s);
				}
				m_Sprites.Add(bundleName, newDic);
			}
			// A known bundle without the requested sprite gives null, and the missing name is not
			// remembered.
			if(!m_Sprites[bundleName].ContainsKey(spriteName))
			{
				return null;
			}
			
			return m_Sprites[bundleName][spriteName];
		}
		
		public Sprite GetMobImage(MobType type)
		{
			if (!m_MobIcons.ContainsKey(type))
			{
				// The child name is IcoMob plus the mob type name.
				Transform tr = m_TrsMobIcons.Find(string.Concat("IcoMob", type.ToString()));
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_MobIcons.Add(type, img);
			}
			return m_MobIcons[type] == null ? null : m_MobIcons[type].sprite;
		}
		
		public Sprite GetGestureImage(GameGestures.GestureType gtype)
		{
			if (!m_GestureIcons.ContainsKey(gtype))
			{
				
				// The child name is Ico plus the gesture name, while the cache is keyed by the
				// enum value itself.
				string sname = string.Concat(Prefix_Ico, gtype.ToString());
				Transform tr = m_TrsGestureIcons.Find(sname);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_GestureIcons.Add(gtype, img);
			}
			return m_GestureIcons[gtype] == null ? null : m_GestureIcons[gtype].sprite;
		}
		
		public Sprite GetResourceImage(PriceType ptype)
		{
			// Stones are told apart only by an id, which this overload lacks, so it returns null
			// for them.
			if (ptype == PriceType.Stone)
			{
				return null;
			}
			string key = ptype.ToString();
			return GetResourceImage(key);
		}
		
		public Sprite GetResourceImage(Price.OnePrice price)
		{
			// For a stone price, m_Id is read as a StoneType and that type's name becomes the key.
			// Other prices use their price type name.
			string key = price.m_Type == PriceType.Stone ? ((StoneType)price.m_Id).ToString() : price.m_Type.ToString();
			return GetResourceImage(key);
		}
		
        /// <summary>
        /// Caches under the bare key but searches for Ico plus the key, so both public resource
        /// overloads share entries.
        /// </summary>
        private Sprite GetResourceImage(string key)
        {
			if (!m_ResourceIcons.ContainsKey(key))
			{
				Transform tr = m_TrsResourceIcons.Find(Prefix_Ico + key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_ResourceIcons.Add(key, img);
			}
			return m_ResourceIcons[key] == null ? null : m_ResourceIcons[key].sprite;
		}
		
		public Sprite GetBuildActionIcon(BuildingType btype)
		{
			if (!m_BuildActionIcons.ContainsKey(btype))
			{
				// The child name is IcoBldAct plus the building type string.
				Transform tr = m_TrsBuildActionIcons.Find("IcoBldAct" + StringBuffer.GetStringFromEnum(btype));
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					// Types without their own icon fall back to the child named for
					// BuildingType.Count. That fallback is cached under the requested type, so no
					// later call searches for the specific child again.
					tr = m_TrsBuildActionIcons.Find("IcoBldAct" + StringBuffer.GetStringFromEnum(BuildingType.Count));
					if (tr != null)
					{
						img = tr.GetComponent<Image>();
					}
					else
					{
						return null;
					}
				}
				
				m_BuildActionIcons.Add(btype, img);
			}
			return m_BuildActionIcons[btype] == null ? null : m_BuildActionIcons[btype].sprite;
		}
		
		/// <summary>
		/// Returns one of four serialized talent-window arrow or line sprites; any other arrow type
		/// gives null.
		/// </summary>
		public Sprite GetArrowImage(TalArrow.ArrowType atype)
		{
			switch (atype)
			{
				case TalArrow.ArrowType.ArrowBlue:				return m_ArrBlue.sprite;
				case TalArrow.ArrowType.ArrowOrange:			return m_ArrOrange.sprite;
				case TalArrow.ArrowType.LineBlue:				return m_LineBlue.sprite;
				case TalArrow.ArrowType.LineOrange:				return m_LineOrange.sprite;
			}
			return null;
		}
		
		public Sprite GetBuildBarIcon(BuildingBarInfo.BarType btype)
		{
			if (!m_BuildBarIcons.ContainsKey(btype))
			{
				// The child name is IcoBuildBar plus the bar type name.
				Transform tr = m_TrsBuildBarIcons.Find(string.Concat("IcoBuildBar", btype.ToString()));
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_BuildBarIcons.Add(btype, img);
			}
			return m_BuildBarIcons[btype] == null ? null : m_BuildBarIcons[btype].sprite;
		}
		
		public Sprite GetServerIcon(string name)
		{
			// name keys the cache and, with the Ico prefix, names the child. A null name makes
			// ContainsKey throw.
			if (!m_ServerIcons.ContainsKey(name))
			{
				Transform tr = m_TrsServerIcons.Find(Prefix_Ico + name.ToString());
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_ServerIcons.Add(name, img);
			}
			return m_ServerIcons[name] == null ? null : m_ServerIcons[name].sprite;
		}
		
		public Sprite GetAchievementImage(int achLvl)
		{
			// The child name is built by StringBuffer.GetConcatString from IcoAch and the level's
			// decimal text.
			var imgKey = StringBuffer.GetConcatString(Pfx_IcoAch, achLvl.ToString());
			if (!m_AchievementImages.ContainsKey(imgKey))
			{
				var tr = m_TrsAchievementImages.Find(imgKey);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_AchievementImages.Add(imgKey, img);
			}
			var res = m_AchievementImages[imgKey] == null ? null : m_AchievementImages[imgKey].sprite;
			return res;
		}
		
		public Sprite GetEmojiIcon(byte emoji)
		{
			// The byte's decimal text is both the cache key and the child name, so emoji 7 looks
			// for a child named 7.
			var key = emoji.ToString();
			if (!m_EmojiIcons.ContainsKey(key.ToString()))
			{
				var tr = m_TrsEmojiIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_EmojiIcons.Add(emoji.ToString(), img);
			}
			return m_EmojiIcons[key] == null ? null : m_EmojiIcons[key].sprite;
		}
		
		public Sprite GetScrollIcon(ScrollRarity rarity)
		{
			// The rarity name is both the cache key and the child name.
			var key = rarity.ToString();
			if (!m_ScrollsIcons.ContainsKey(key.ToString()))
			{
				var tr = m_TrsScrollIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_ScrollsIcons.Add(rarity.ToString(), img);
			}
			return m_ScrollsIcons[key] == null ? null : m_ScrollsIcons[key].sprite;
		}
		
		public Sprite GetGuildRankIcon(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
		{
			// The rank name is the child name under m_TrsGuildRanks.
			var key = rank.ToString();
			if (!m_GuildRanks.ContainsKey(key))
			{
				var tr = m_TrsGuildRanks.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_GuildRanks.Add(key, img);
			}
			return m_GuildRanks[key] == null ? null : m_GuildRanks[key].sprite;
		}
		
		public Sprite GetCharacteristicsIcon(CharacteristicType type)
		{
			// Converts the characteristic to a CharacteristicInfo.ParamType first. Characteristic
			// types that convert to the same parameter therefore share one icon and one cache
			// entry.
			CharacteristicInfo.ParamType paramType = CharacteristicInfo.ConvertTypes (type);
			return GetCharacteristicsIcon (paramType);
		}
		
		public Sprite GetCharacteristicsIcon(CharacteristicInfo.ParamType type)
		{
			var key = type.ToString();
			if (!m_CharacteristicsIcons.ContainsKey(key.ToString()))
			{
				var tr = m_TrsCharacteristicsIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				m_CharacteristicsIcons.Add(key.ToString(), img);
			}
			return m_CharacteristicsIcons[key] == null ? null : m_CharacteristicsIcons[key].sprite;
		}
		
		/// <summary>
		/// Two-level lookup: the skin name selects a child of m_TrsPlanetSkinIcons, and the grid
		/// type name selects a child inside it.
		/// </summary>
		public Sprite GetPlanetTextureIcon(HexGridSphere.GridType gridType, string planetSkin)
		{
			Dictionary<string, Image> images = null;
			Transform tr = null;
			// The skin's inner cache is created as soon as the skin child exists, even if the
			// requested grid child later turns out to be missing.
			if (!m_PlanetSkinTextureIcons.ContainsKey(planetSkin))
			{	
				tr = m_TrsPlanetSkinIcons.Find (planetSkin);
				if (tr != null)
				{
					images = new Dictionary<string, Image> ();
					m_PlanetSkinTextureIcons.Add (planetSkin, images);
				}
				else
				{
					return null;
				}
			}
			images = m_PlanetSkinTextureIcons [planetSkin];
			
			string key = gridType.ToString();
			if (!images.ContainsKey(key))
			{
				Image img = null;
				// The skin transform is found again on each inner miss, because only Images are
				// cached, not the skin transform.
				tr = m_TrsPlanetSkinIcons.Find (planetSkin);
				if (tr != null)
				{
					Transform iconTR = tr.Find (key);
					if (iconTR != null)
					{
						img = iconTR.GetComponent<Image> ();
						images.Add (key, img);
					}
					else
					{
						// A missing grid child is not cached, so it is searched for again on the
						// next call.
						return null;
					}
				}
				else
				{
					return null;
				}
			}
			if(images[key] != null)
			{
				return images [key].sprite;
			}
			return null;
		}
		
		public Sprite GetSpellPriceIcon(SpellPriceType pType)
		{
			// The spell price type name is the child name under m_SpellPrices.
			string key = pType.ToString();
			if (!m_SpellPricesIcons.ContainsKey(key))
			{
				Transform tr = m_SpellPrices.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_SpellPricesIcons.Add(key, img);
			}
			return m_SpellPricesIcons[key] == null ? null : m_SpellPricesIcons[key].sprite;
		}
		
		public Sprite GetMapBuffIcon(string key)
		{
			// Buff and spell icons take the key as given. Unlike the other string getters, they do
			// not reject null, so a null key makes ContainsKey throw.
			if (!m_MapBuffsIcons.ContainsKey(key))
			{
				Transform tr = m_TrsMapBuffsIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_MapBuffsIcons.Add(key, img);
			}
			return m_MapBuffsIcons[key] == null ? null : m_MapBuffsIcons[key].sprite;
		}
		
		public Sprite GetMapSpellIcon(string key)
		{
			if (!m_MapSpellIcons.ContainsKey(key))
			{
				Transform tr = m_TrsMapSpellIcons.Find(key);
				Image img = null;
				if (tr != null)
				{
					img = tr.GetComponent<Image>();
				}
				else
				{
					return null;
				}
				
				m_MapSpellIcons.Add(key, img);
			}
			return m_MapSpellIcons[key] == null ? null : m_MapSpellIcons[key].sprite;
		}
		
		public Sprite GetArenaImage(string arenaName, bool small = false)
		{
			// Matches by substring in a fixed order, so a name containing more than one marker
			// gets the sprite of the first match. Nothing here is cached.
			if (arenaName.Contains("New_GoblinArena"))
			{
				return small ? m_IcoArMoba : m_ImgArMoba;
			}
			if (arenaName.Contains("New_TrainArena"))
			{
				return small ? m_IcoArTrain : m_ImgArTrain;
			}
			if (arenaName.Contains("New_FlagArena"))
			{
				return small ? m_IcoArFlags : m_ImgArFlags;
			}
			if (arenaName.Contains("RandomArena"))
			{
				return small ? m_IcoArRandom : m_ImgArRandom;
			}
			
			// Any name without one of the four markers gets no sprite.
			return null;
		}
	}
}
