/*
 * Holds the game's server-supplied configuration and answers lookups against it. PrepareParameters
 * parses one JSON tree into a fresh singleton of nested info objects, plus static JSON nodes for
 * buffs and static speed-hack and ping settings. The static getters then read from that singleton.
 * Asset version tables are loaded separately by PrepareAssetsVersion, which must run after
 * PrepareParameters: it evicts cached bundles whose version changed and loads a bundled
 * per-platform table that GetAssetVersion falls back to. Most nested classes take a node shaped as
 * "params" and "childs" in their constructor and then expose read-only lookups, with enum-keyed
 * lookups stored under int keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AssetBundles;

using UnityEngine;

using DorsaLor;
using DorsaLor.Info;
using DorsaLor.League;
using DorsaLor.Quests.Info.ScrollTask;

public class CommonParameters
{
	/// <summary>
	/// Combined with the platform name in GetLocalAssetsVersions to form the Resources name of the
	/// bundled local version table.
	/// </summary>
	private const string Local_Assets_Version = "Assets_Version";

	/// <summary>
	/// Builds the Resources name of the bundled version table, for example
	/// "Assets_Version_&lt;platform&gt;", where the suffix is whatever
	/// Utility.GetPlatformNameForAssets returns.
	/// </summary>
	public static string GetLocalAssetsVersions()
	{
		return $"{Local_Assets_Version}_{Utility.GetPlatformNameForAssets()}";
	}

	public const float TimeToRememberASpell = 3f;
	/// <summary>
	/// Key under each asset entry that holds its checksum, as read by GetAssetCRC.
	/// </summary>
	public const string CRC_string = "crc";
	/// <summary>
	/// Key under each asset entry that holds its integer version. PrepareAssetsVersion compares
	/// this value between the old and new tables to decide which bundles to evict.
	/// </summary>
	public const string Version_string = "v";

	/// <summary>
	/// Raw per-hero "params" nodes. PrepareParameters fills this only for heroes whose
	/// "Char_&lt;name&gt;" section exists, and the Get*(HeroType) readers index it directly, so a
	/// hero without a section throws KeyNotFoundException.
	/// </summary>
	private Dictionary<HeroType, SimpleJSONExt.JSONNode> m_CharsInfo = new Dictionary<HeroType, SimpleJSONExt.JSONNode>();

	private ChatInfo m_ChatInfo;
	private PlanetEditor m_PlanetEditor;
	private StatisticsInfo m_StatisticsInfo;
	private TransferInfo m_TransferInfo;
	private CustomMatchInfo m_CustomMatchInfo;
	private ScrollsInfo m_ScrollsInfo;
	private FriendsInfo m_FriendsInfo;
	private BonusesInfo m_BonusesInfo;
	/// <summary>
	/// Static rather than per-instance, like m_PingsParameters and the buff nodes below.
	/// PrepareParameters overwrites it on each call, and it stays null until the first call.
	/// </summary>
	private static SpeedHack m_SpeedHack;
	private ChatMessageColors m_ChatMessageColors;
	private PlanetAttack m_PlanetAttack;
	/// <summary>
	/// Threshold in seconds used by GetPriceForTime: at or below it, tutorial players speed up for
	/// free.
	/// </summary>
	private static int c_TenMinutes = 600;
	private SpeedUpPrice m_SpeedUpPrice;
	private SpeedUpPrice m_RocketSpeedUpPrice;
	private ResourcesPrice m_ResourcesPrice;
	private Subscription m_Subscription;
	private ItemsParameters m_ItemsParameters;
	private Energy m_Energy;
	private WinRateSettings m_WinRateSettings;
	private WinInfromationLinks m_WinInfromationLinks;
	/// <summary>
	/// Raw "Assets" params node. GetAssetsPath reads "path" from it and GetListOfMainAssets reads
	/// the comma-separated "assets" list.
	/// </summary>
	private SimpleJSONExt.JSONClass m_AssetsInfo;
	/// <summary>
	/// Remote asset version table set by PrepareAssetsVersion and keyed by asset name plus quality
	/// suffix. It is null on every new instance until that call.
	/// </summary>
	private SimpleJSONExt.JSONClass m_AssetsVersion;
	/// <summary>
	/// Bundled version table loaded from Resources in PrepareAssetsVersion. GetLocalAssetVersion
	/// falls back to it, and it is null when the resource is missing.
	/// </summary>
	public SimpleJSONExt.JSONClass m_LocalAssetsVersion;
	private BuildersInfo m_BuildersInfo;
	private MobParams m_MobParams;
	private TestParams m_TestParams;
	private ArenaInfo m_ArenaInfo;
	private CharacterParams m_CharParams;
	/// <summary>
	/// Singleton that PrepareParameters replaces on every call. Nearly every static getter
	/// dereferences it, so they throw NullReferenceException until the first call has run.
	/// </summary>
	public static CommonParameters m_Instance;
	private GuildsInfo m_GuildsInfo;
	private QuestsInfo m_QuestsInfo;
	private LeguesInfo m_LeguesInfo;
	private SeasonRewardInfo m_SeasonRewardInfo;
	private BotsInfo m_BotsInfo;
	private ChestsInfo m_ChestsInfo;
	private TopInLeagueDivisionRewardsInfo m_TopInLeagueDivisionRewardsInfo;
	private TimingsInfo m_TimingsInfo;
	private RegionsInfo m_RegionsInfo;
	private CheckVersionInfo m_CheckVersionInfo;
	private InitParams m_InitParams;
	private RequestsTime m_RequestsTime;
	private BagInfo m_BagInfo;
	private static PingsParameters m_PingsParameters;
	private Emoji m_Emoji;
	private NameChange m_NameChange;
	private CharsInfo m_ChsInfo;
	private MOBABuff m_MOBABuff;

	public static ChatInfo GetChatInfo()
	{
		return m_Instance.m_ChatInfo;
	}

	public static PlanetEditor GetPlanetEditorInfo()
	{
		return m_Instance.m_PlanetEditor;
	}

	public static StatisticsInfo GetStatisticsInfo()
	{
		return m_Instance.m_StatisticsInfo;
	}

	public static TransferInfo GetTransferInfo()
	{
		return m_Instance.m_TransferInfo;
	}

	public static CustomMatchInfo GetCustomMatchInfo()
	{
		return m_Instance.m_CustomMatchInfo;
	}

	public static ScrollsInfo GetScrollsInfo()
	{
		return m_Instance.m_ScrollsInfo;
	}

	public static FriendsInfo GetFriendsInfo()
	{
		return m_Instance.m_FriendsInfo;
	}

	public static BonusesInfo GetBonusesInfo()
	{
		return m_Instance.m_BonusesInfo;
	}

	/// <summary>
	/// Remaining ran-away penalty: the configured duration minus the time elapsed since last,
	/// measured with ServerTime. Example: duration 300, last 1000, now 1100 gives 200. The result
	/// goes negative once the penalty has expired, so callers compare it with zero.
	/// </summary>
	public static long GetPenaltyTimeLeft(long last)
	{
		return GetArenaRanAwayPenaltyDuration() - (ServerTime.GetServerTime() - last);
	}

	public static float GetSpeedHackPunishmentDuration()
	{
		return m_SpeedHack.m_PunishmentDuration;
	}

	public static float GetSpeedHackSpeedover()
	{
		return m_SpeedHack.m_AllowedSpeedover;
	}

	public static int GetEnergyProductionRate()
	{
		return m_Instance.m_Energy.m_ProductionRate;
	}

	public static int GetEnergyCapacity()
	{
		return m_Instance.m_Energy.m_Capacity;
	}

	/// <summary>
	/// A positive time up to one minute costs a full minute. Longer times scale linearly per
	/// second, using integer division. Example with priceMinute 4: 30 s gives 4, 150 s gives
	/// 150*4/60 = 10, and 0 or negative gives 0.
	/// </summary>
	public static int GetEnergySpeedUpPrice(int sec)
	{
		if (sec <= 0)
		{
			return 0;
		}
		if (sec <= 60)
		{
			return m_Instance.m_Energy.m_PriceMinute;
		}
		return sec * m_Instance.m_Energy.m_PriceMinute / 60;
	}

	public static ChatMessageColors GetChatMessageColors()
	{
		return m_Instance.m_ChatMessageColors;
	}

	/// <summary>
	/// Returns null when the "WinInformationLinks" section or its childs were missing, because
	/// WinInfromationLinks then never creates its list.
	/// </summary>
	public static List<WinInfromationLink> GetWinInfromationLinks()
	{
		return m_Instance.m_WinInfromationLinks.InfromationLinks;
	}

	public static int GetWinsToShowRateWindow()
	{
		return m_Instance.m_WinRateSettings.m_WinsCountToShow;
	}

	public static int GetGamesToShowRateWindow()
	{
		return m_Instance.m_WinRateSettings.m_GamesCountToShow;
	}

	public static PlanetAttack GetPlanetAttackInfo()
	{
		return m_Instance.m_PlanetAttack;
	}

	public static BuildersInfo GetBuildersInfo()
	{
		return m_Instance.m_BuildersInfo;
	}

	public static ArenaInfo GetArenaInfo()
	{
		return m_Instance.m_ArenaInfo;
	}

	public static int GetLoseStonesCount()
	{
		return m_Instance.m_ArenaInfo.m_StoneForLose;
	}

	/// <summary>
	/// Returns the maximum victory stones when SunnyRandom.GetRandom(seed) is at least 0.5 and the
	/// minimum otherwise, so the choice depends only on the value GetRandom gives for this seed.
	/// </summary>
	public static int GetWinStonesCount(int seed)
	{
		return (SunnyRandom.GetRandom(seed) >= 0.5f) ? m_Instance.m_ArenaInfo.m_MaxStoneForVictory : m_Instance.m_ArenaInfo.m_MinStoneForVictory;
	}

	public static int GetStreakPeriod()
	{
		return m_Instance.m_ArenaInfo.m_StreakPeriod;
	}

	public static int GetDominatingKills()
	{
		return m_Instance.m_ArenaInfo.m_DominatingKills;
	}

	public static int GetUnstopableKills()
	{
		return m_Instance.m_ArenaInfo.m_UnstopableKills;
	}

	public static int GetUnnyGodKills()
	{
		return m_Instance.m_ArenaInfo.m_UnnyGodKills;
	}

	/// <summary>
	/// The percentage comes from "hitpoints" and was truncated to a byte in ArenaInfo, so
	/// configured values above 255 wrap around.
	/// </summary>
	public static byte GetResurrectionHitpoints()
	{
		return m_Instance.m_ArenaInfo.m_ResurrectionPercentage;
	}

	public static int GetArenaRanAwayPenaltyDuration()
	{
		return m_Instance.m_ArenaInfo.m_RanAwayPenaltyDuration;
	}

	public static float GetBotsRatingScale()
	{
		return m_Instance.m_ArenaInfo.m_BotsScale;
	}

	public static int GetDamageTime()
	{
		return m_Instance.m_ArenaInfo.m_DamageTime;
	}

	public static int GetTestLevel()
	{
		return m_Instance.m_TestParams.m_TestLevel;
	}

	public static string GetRegularName()
	{
		return m_Instance.m_CharParams.m_RegularName;
	}

	public static float GetDefaultBallFlightDistance()
	{
		return m_Instance.m_CharParams.m_DefaultBallFlightDistance;
	}

	public static float GetAutoAttackDistance()
	{
		return m_Instance.m_CharParams.m_AutoAttackDistance;
	}

	/// <summary>
	/// The square was computed once in CharacterParams, so callers can compare it with squared
	/// distances without taking a root.
	/// </summary>
	public static float GetAutoAttackDistanceSqr()
	{
		return m_Instance.m_CharParams.m_AutoAttackDistanceSqr;
	}

	public static float GetCharVisionRadius()
	{
		return m_Instance.m_CharParams.m_VisionRadius;
	}

	public static float GetCharVisionCastRadius()
	{
		return m_Instance.m_CharParams.m_VisionCastRadius;
	}

	/// <summary>
	/// Accepts only ASCII A–Z, a–z, 0–9, space and underscore; any other character, including
	/// accented letters and the hyphen, fails. An empty string passes because the loop never runs,
	/// and null throws NullReferenceException at name.Length. Example: "Ann_2" gives true and
	/// "Ann-2" gives false.
	/// </summary>
	public static bool IsNameNormal(string name)
	{
		for (int i = 0; i < name.Length; i++)
		{
			if ((name[i] < 'A' || name[i] > 'Z') && (name[i] < 'a' || name[i] > 'z') && (name[i] < '0' || name[i] > '9') && name[i] != ' ' && name[i] != '_')
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Same character rule as IsNameNormal but also allows the hyphen. Example: "SPRING-24" is
	/// accepted and "code!" is rejected; an empty string passes.
	/// </summary>
	public static bool IsPromoCodeOk(string code)
	{
		for (int i = 0; i < code.Length; i++)
		{
			if ((code[i] < 'A' || code[i] > 'Z') && (code[i] < 'a' || code[i] > 'z') && (code[i] < '0' || code[i] > '9') && code[i] != ' ' && code[i] != '_' && code[i] != '-')
			{
				return false;
			}
		}
		return true;
	}

	public static float GetMobBallVelocityScale()
	{
		return m_Instance.m_MobParams.m_BallsVelocityScale;
	}

	/// <summary>
	/// Indexes the three-slot price array by period, so only Day, Week and Month have prices;
	/// passing Count indexes past the end of the array.
	/// </summary>
	public static int GetSubsPrice(SubsPeriod period)
	{
		return m_Instance.m_Subscription.GetPrice(period);
	}

	/// <summary>
	/// Returns lengths in seconds: 86400 is one day, 604800 is seven days and 2592000 is thirty
	/// days. Count and any other value give 0.
	/// </summary>
	public static int GetSubsDuration(SubsPeriod period)
	{
		switch (period)
		{
		case SubsPeriod.Day:
			return 86400;
		case SubsPeriod.Week:
			return 604800;
		case SubsPeriod.Month:
			return 2592000;
		default:
			return 0;
		}
	}

	public static int GetPriceForResources(int resources)
	{
		return m_Instance.m_ResourcesPrice.GetPriceForResources(resources);
	}

	/// <summary>
	/// Converts experience into an equivalent resource count using the guild bonus-exp coefficient,
	/// then prices it on the resource curve. Example: coefficient 2 and exp 1000 are priced as 2000
	/// resources. The float product is truncated toward zero before pricing.
	/// </summary>
	public static int GetPriceForExperience(int exp)
	{
		return m_Instance.m_ResourcesPrice.GetPriceForResources((int)((float)exp * GetGuildsInfo().GetCommonInfo().GetBonusExpPriceCoef()));
	}

	public static int GetBoostDuration()
	{
		return m_Instance.m_ResourcesPrice.m_BoostDuration;
	}

	public static float GetBoostScale()
	{
		return m_Instance.m_ResourcesPrice.m_BoostScale;
	}

	/// <summary>
	/// Uses the game manager's landlord player for the tutorial check in the overload below.
	/// </summary>
	public static int GetPriceForTime(int time)
	{
		GameManager gameManager = GameManager.GetGameManager();
		return GetPriceForTime(time, gameManager.m_LandLord);
	}

	/// <summary>
	/// Times above c_TenMinutes are always charged. Shorter ones are free while the player's
	/// statistics report the tutorial and are charged on the same curve otherwise. Example: 300 s
	/// during the tutorial gives 0, while 900 s during the tutorial gives the full curve price.
	/// </summary>
	public static int GetPriceForTime(int time, PlayerInfo playerInfo)
	{
		if (time > c_TenMinutes)
		{
			return m_Instance.m_SpeedUpPrice.GetPriceForTime(time);
		}
		if (playerInfo.PlayerStatistics.IsTutorial())
		{
			return 0;
		}
		return m_Instance.m_SpeedUpPrice.GetPriceForTime(time);
	}

	/// <summary>
	/// Uses the same piecewise curve as general speed-ups, but with the separately configured
	/// "RocketSpeedUpPrice" anchor prices and no tutorial exemption.
	/// </summary>
	public static int GetPriceForRocketTime(int time)
	{
		return m_Instance.m_RocketSpeedUpPrice.GetPriceForTime(time);
	}

	/// <summary>
	/// An instance method, although it only reads the singleton through the static GetBuildersInfo.
	/// </summary>
	public short GetMaxBuilderCount()
	{
		return GetBuildersInfo().GetMaxBuildersCount();
	}

	/// <summary>
	/// Falls back to a hard-coded default base path when the "path" key is absent.
	/// </summary>
	public static string GetAssetsPath()
	{
		if (m_Instance.m_AssetsInfo.ContainsKey("path"))
		{
			return (string)m_Instance.m_AssetsInfo["path"];
		}
		return "http://assets.example/public/Assets/";
	}

	/// <summary>
	/// Fallback used by GetAssetVersion for names missing from the remote table. When the bundled
	/// table is missing or lacks the name it logs an error and returns 1, so callers always get a
	/// usable version.
	/// </summary>
	private static int GetLocalAssetVersion(string name)
	{
		if (m_Instance != null && m_Instance.m_LocalAssetsVersion != null)
		{
			if (m_Instance.m_LocalAssetsVersion.ContainsKey(name))
			{
				return m_Instance.m_LocalAssetsVersion[name]["v"].AsInt;
			}
			Debug.LogError("No Local Asset with name : " + name);
		}
		else
		{
			Debug.LogError("Local Asset versions wasn't loaded");
		}
		return 1;
	}

	/// <summary>
	/// Appends the current quality suffix from PrefabManager before the lookup, so both the remote
	/// and local tables are keyed by "&lt;name&gt;&lt;suffix&gt;". A remote entry wins, otherwise
	/// the local table answers, and with no remote table at all it logs an error and returns 1.
	/// </summary>
	public static int GetAssetVersion(string name)
	{
		if (m_Instance != null && m_Instance.m_AssetsVersion != null)
		{
			name += PrefabManager.GetQualityString();
			if (m_Instance.m_AssetsVersion.ContainsKey(name))
			{
				return m_Instance.m_AssetsVersion[name]["v"].AsInt;
			}
			return GetLocalAssetVersion(name);
		}
		else
		{
			Debug.LogError("Asset versions wasn't loaded");
			return 1;
		}
	}

	/// <summary>
	/// Unlike GetAssetVersion, there is no local fallback here: a missing remote table or entry
	/// logs an error and returns 1u. The stored value is read as a long and cast to uint.
	/// </summary>
	public static uint GetAssetCRC(string name)
	{
		if (m_Instance != null && m_Instance.m_AssetsVersion != null)
		{
			name += PrefabManager.GetQualityString();
			if (m_Instance.m_AssetsVersion.ContainsKey(name))
			{
				return (uint)m_Instance.m_AssetsVersion[name]["crc"].AsLong;
			}
			Debug.LogError("No Asset with name : " + name);
			return 1u;
		}
		else
		{
			Debug.LogError("Asset versions wasn't loaded");
			return 1u;
		}
	}

	/// <summary>
	/// Writes to m_Instance, so it must follow PrepareParameters. Before replacing the remote
	/// table, it walks the previous one and asks GameHelper to remove each bundle whose name is
	/// missing from the new table or whose "v" differs, so stale cached bundles do not outlive a
	/// version change. It then reloads the bundled local table for the current platform.
	/// </summary>
	public static void PrepareAssetsVersion(SimpleJSONExt.JSONClass json)
	{
		Debug.Log(">>AssetsVersions " + json);
		// On a fresh instance from PrepareParameters this field is null, so the first call after
		// each re-preparation removes no bundles.
		if (m_Instance.m_AssetsVersion != null)
		{
			// Example: old table {a: v3, b: v1} and new table {a: v4} remove both a, whose version
			// changed, and b, which is gone.
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> item in m_Instance.m_AssetsVersion.GetDictionary())
			{
				if (!json.ContainsKey(item.Key) || json[item.Key][Version_string].AsInt != item.Value[Version_string].AsInt)
				{
					GameHelper.m_Instance.RemoveBundle(item.Key);
				}
			}
		}
		m_Instance.m_AssetsVersion = json;
		TextAsset textAsset = Resources.Load<TextAsset>(GetLocalAssetsVersions());
		// The casts route the comparison through UnityEngine.Object equality, which also treats a
		// destroyed asset as null.
		if ((UnityEngine.Object)textAsset != (UnityEngine.Object)null)
		{
			// The resource text is compressed base64; a root that is not an object leaves the
			// field null through the as cast.
			m_Instance.m_LocalAssetsVersion = (SimpleJSONExt.JSONNode.LoadFromCompressedBase64(textAsset.text) as SimpleJSONExt.JSONClass);
		}
		else
		{
			m_Instance.m_LocalAssetsVersion = null;
		}
	}

	/// <summary>
	/// Splits on commas only, with no trimming, so any spaces after the commas remain part of the
	/// asset names.
	/// </summary>
	public static string[] GetListOfMainAssets()
	{
		return ((string)m_Instance.m_AssetsInfo["assets"]).Split(',');
	}

	public static int GetDefaultItemSlots()
	{
		return m_Instance.m_ItemsParameters.DefaultItemsCount;
	}

	/// <summary>
	/// Unity's integer Random.Range excludes its maximum, so the +1 makes the offset inclusive.
	/// Example: base 10, MinLevel 0, MaxLevel 2 gives 10, 11 or 12. The sum is cast to ushort.
	/// </summary>
	public static ushort GetRandomItemLevel(int baseLevel)
	{
		return (ushort)(baseLevel + UnityEngine.Random.Range(m_Instance.m_ItemsParameters.MinLevel, m_Instance.m_ItemsParameters.MaxLevel + 1));
	}

	public static int GetArmorBase()
	{
		return m_Instance.m_ItemsParameters.Armor_Base;
	}

	public static int GetArmorPerLevel()
	{
		return m_Instance.m_ItemsParameters.Armor_PerLevel;
	}

	public static int GetResistanceBase()
	{
		return m_Instance.m_ItemsParameters.Resistance_Base;
	}

	public static int GetResistancePerLevel()
	{
		return m_Instance.m_ItemsParameters.Resistance_PerLevel;
	}

	public static int GetCritBase()
	{
		return m_Instance.m_ItemsParameters.CritHaste_Base;
	}

	public static int GetCritPerLevel()
	{
		return m_Instance.m_ItemsParameters.CritHaste_PerLevel;
	}

	public static int GetPenetrationBase()
	{
		return m_Instance.m_ItemsParameters.Penetration_Base;
	}

	public static int GetPenetrationPerLevel()
	{
		return m_Instance.m_ItemsParameters.Penetration_PerLevel;
	}

	public static int GetHitPointsPerStamina()
	{
		return m_Instance.m_ItemsParameters.HitPointsPerStamina;
	}

	public static float GetMineResourcesToSteal()
	{
		return m_Instance.m_PlanetAttack.m_MineResources;
	}

	/// <summary>
	/// Shield lengths exist for 1 to 3 stars; any other star count, including 0, gives no shield.
	/// </summary>
	public static int GetShieldDuration(int stars)
	{
		switch (stars)
		{
		case 1:
			return m_Instance.m_PlanetAttack.m_Shield1Star;
		case 2:
			return m_Instance.m_PlanetAttack.m_Shield2Stars;
		case 3:
			return m_Instance.m_PlanetAttack.m_Shield3Stars;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Linear price: the base plus one per-level step for each level above the first. Example: base
	/// 100, per-level 20 and level 4 give 160, and level 1 gives the base.
	/// </summary>
	public static int GetPriceToLookForApponent(int mainHouseLevel)
	{
		return m_Instance.m_PlanetAttack.m_PriceBaseValue + (mainHouseLevel - 1) * m_Instance.m_PlanetAttack.m_PricePerLevelValue;
	}

	public static float GetStorageResourcesToSteal()
	{
		return m_Instance.m_PlanetAttack.m_StorageResources;
	}

	public static int GetPlanetAttackDuration()
	{
		return m_Instance.m_PlanetAttack.m_Duration;
	}

	/// <summary>
	/// The configured duration minus the elapsed server time, plus 10. Example: duration 180,
	/// battle start 1000 and now 1100 give 90. The elapsed difference is cast to int before the
	/// subtraction.
	/// </summary>
	public static long GetPlanetAttackApproximateTimeLeft(long startBattle)
	{
		return m_Instance.m_PlanetAttack.m_Duration - (int)(ServerTime.GetServerTime() - startBattle) + 10;
	}

	public static float GetPlanetAttackReturningTime()
	{
		return m_Instance.m_PlanetAttack.m_ReturningTime;
	}

	/// <summary>
	/// The value is fixed at 99.9 in the PlanetAttack constructor and truncated here to 99.
	/// </summary>
	public static int GetPlanetAttackMinValueForWin()
	{
		return (int)m_Instance.m_PlanetAttack.m_MinValueForWin;
	}

	public static int GetPlanetAttackSelectionTime()
	{
		return (int)m_Instance.m_PlanetAttack.m_TargetSelectionTime;
	}

	/// <summary>
	/// Unity's Random.value lies in [0, 1], and the roll succeeds when it does not exceed
	/// m_DropChance, so a chance of 1 always drops.
	/// </summary>
	public static bool CanDropItem()
	{
		return UnityEngine.Random.value <= m_Instance.m_PlanetAttack.m_DropChance;
	}

	public static float GetFirstPercent()
	{
		return m_Instance.m_PlanetAttack.m_FirstPercent;
	}

	public static float GetSecondPercent()
	{
		return m_Instance.m_PlanetAttack.m_SecondPercent;
	}

	public static float GetThirdPercent()
	{
		return m_Instance.m_PlanetAttack.m_ThirdPercent;
	}

	public static GuildsInfo GetGuildsInfo()
	{
		return m_Instance.m_GuildsInfo;
	}

	public static Price GetPriceForGuildCreation()
	{
		return m_Instance.m_GuildsInfo.GetCommonInfo().GetCreationPrice();
	}

	public static QuestsInfo GetQuestsInfo()
	{
		return m_Instance.m_QuestsInfo;
	}

    public static LeguesInfo GetLeaguesInfo()
	{
		return m_Instance.m_LeguesInfo;
	}

	public static SeasonRewardInfo GetSeasonRewardInfo()
	{
		return m_Instance.m_SeasonRewardInfo;
	}

	public static BotsInfo GetBotsInfo()
	{
		return m_Instance.m_BotsInfo;
	}

	public static TopInLeagueDivisionRewardsInfo GetCrystalsRewardForTops()
	{
		return m_Instance.m_TopInLeagueDivisionRewardsInfo;
	}

	public static ChestsInfo GetChestsInfo()
	{
		return m_Instance.m_ChestsInfo;
	}

	public static TimingsInfo GetTimingsInfo()
	{
		return m_Instance.m_TimingsInfo;
	}

	public static RegionsInfo GetRegionsInfo()
	{
		return m_Instance.m_RegionsInfo;
	}

	public static CheckVersionInfo GetCheckVersionInfo()
	{
		return m_Instance.m_CheckVersionInfo;
	}

	public static InitParams GetInitParams()
	{
		return m_Instance.m_InitParams;
	}

	public static int GetWaitingArenaTime()
	{
		return m_Instance.m_RequestsTime.m_WaitingArena;
	}

	public static int GetWaitingGuildTime()
	{
		return m_Instance.m_RequestsTime.m_WaitingGuild;
	}

	public static int GetWaitingPlanetAttackTime()
	{
		return m_Instance.m_RequestsTime.m_WaitingPlanetAttack;
	}

	public static int GetFirstBagPrice()
	{
		return m_Instance.m_BagInfo.m_FirstBagPrice;
	}

	public static int GetSecondBagPrice()
	{
		return m_Instance.m_BagInfo.m_SecondBagPrice;
	}

	public static float GetEmojiCooldownShort()
	{
		return m_Instance.m_Emoji.m_EmoCooldownShort;
	}

	public static float GetEmojiCooldownLong()
	{
		return m_Instance.m_Emoji.m_EmoCooldownLong;
	}

	public static float GetEmojiInterval()
	{
		return m_Instance.m_Emoji.m_EmojiInterval;
	}

	/// <summary>
	/// These three read the static m_PingsParameters rather than a field of the instance.
	/// </summary>
	public static float GetPingsTimeOnMap()
	{
		return CommonParameters.m_PingsParameters.m_TimeOnMap;
	}

	public static float GetPingsColldown()
	{
		return CommonParameters.m_PingsParameters.m_Cooldown;
	}

	public static float GetMapDamageCirclesTime()
	{
		return CommonParameters.m_PingsParameters.m_DamageTime;
	}

	public static int GetNameChangePrice()
	{
		return m_Instance.m_NameChange.m_Price;
	}

	public static CharsInfo GetCharsInfo()
	{
		return m_Instance.m_ChsInfo;
	}

	/// <summary>
	/// The per-hero readers below index the raw JSON directly, and each throws KeyNotFoundException
	/// for a hero with no "Char_" section.
	/// </summary>
	public static float GetCharSpeed(HeroType hero)
	{
		return m_Instance.m_CharsInfo[hero]["speed"].AsFloat;
	}

	public static int GetCharHouseLevelOffset(HeroType hero)
	{
		return (int)m_Instance.m_CharsInfo[hero]["lfrom"].AsInt;
	}

	/// <summary>
	/// The "lfrom" level times four; for example, lfrom 3 gives 12.
	/// </summary>
	public static int GetCharPriceOffset(HeroType hero)
	{
		return m_Instance.m_CharsInfo[hero]["lfrom"].AsInt * 4;
	}

	public static int GetBaseHitpoints(HeroType hero)
	{
		return m_Instance.m_CharsInfo[hero]["hitpoints"].AsInt;
	}

	/// <summary>
	/// Armor, resistance, both penetrations and cast slowdown are stored as integer percents and
	/// scaled by 0.01, so 25 becomes 0.25.
	/// </summary>
	public static float GetBaseArmor(HeroType hero)
	{
		return (float)m_Instance.m_CharsInfo[hero]["armor"].AsInt * 0.01f;
	}

	public static float GetBaseResistance(HeroType hero)
	{
		return (float)m_Instance.m_CharsInfo[hero]["resistance"].AsInt * 0.01f;
	}

	public static float GetBaseArmorPenetration(HeroType hero)
	{
		// The key names come from JSONConstants.Characteristic rather than string literals, so
		// renaming entries there changes which JSON keys are read.
		return (float)m_Instance.m_CharsInfo[hero][JSONConstants.Characteristic[5]].AsInt * 0.01f;
	}

	public static float GetBaseSpellPenetration(HeroType hero)
	{
		return (float)m_Instance.m_CharsInfo[hero][JSONConstants.Characteristic[6]].AsInt * 0.01f;
	}

	public static float GetCastSlowdown(HeroType hero)
	{
		return (float)m_Instance.m_CharsInfo[hero]["cast_slow"].AsInt * 0.01f;
	}

	public static float GetCastSlowdownDuration(HeroType hero)
	{
		return m_Instance.m_CharsInfo[hero]["duration"].AsFloat;
	}

	/// <summary>
	/// "shadow" is optional; a hero without it gets a scale of 1.
	/// </summary>
	public static float GetShadowScale(HeroType hero)
	{
		SimpleJSONExt.JSONClass jSONClass = m_Instance.m_CharsInfo[hero].AsObject;
		if (jSONClass.ContainsKey("shadow"))
		{
			return jSONClass["shadow"].AsFloat;
		}
		return 1f;
	}

	public static int GetMobaBuffStacksCount()
	{
		return m_Instance.m_MOBABuff.m_MaxStacks;
	}

	public static int GetMobaBuffStackForKill()
	{
		return m_Instance.m_MOBABuff.m_StacksForPVPKill;
	}

	/// <summary>
	/// "effectvalue" is an integer percent per stack, so 5 gives 0.05.
	/// </summary>
	public static float GetMobaBuffBonus()
	{
		return (float)m_Instance.m_MOBABuff.m_BonusFromOneStack * 0.01f;
	}

	/// <summary>
	/// The base time plus the per-buff time multiplied by the count. Example: base 5, per-buff 1.5
	/// and 4 buffs give 11.
	/// </summary>
	public static float GetRessurectionTime(int buffsCount)
	{
		return m_Instance.m_MOBABuff.m_TimeBase + m_Instance.m_MOBABuff.m_TimePerBuff * (float)buffsCount;
	}

	/// <summary>
	/// Maps eight hero types to their on-hit debuff; Archer maps to DebuffShadow. Any other hero
	/// returns null, so callers must check for it. Each call builds a fresh debuff object.
	/// </summary>
	public static BuffBase GetDebuffForHero(HeroType ht)
	{
		switch (ht)
		{
		case HeroType.Destruction:
			return GetDebuffBurn();
		case HeroType.Monk:
			return GetDebuffWet();
		case HeroType.Mage:
			return GetDebuffSand();
		case HeroType.Ninja:
			return GetDebuffNinja();
		case HeroType.Frost:
			return GetDebuffFrost();
		case HeroType.Electric:
			return GetDebuffElectric();
		case HeroType.Archer:
			return GetDebuffArcher();
		case HeroType.Blood:
			return GetDebuffBlood();
		default:
			return null;
		}
	}

	/// <summary>
	/// The debuff and map-buff factories read static nodes set by PrepareParameters and throw
	/// NullReferenceException before it runs. Each call returns a new object, so instances are
	/// never shared between targets.
	/// </summary>
	public static DebuffExplode GetExplodeDebuff()
	{
		return new DebuffExplode(m_DebuffExplode["duration"].AsFloat, m_DebuffExplode["effectvalue"].AsFloat, m_DebuffExplode["count"].AsInt);
	}

	public static DebuffBurn GetDebuffBurn()
	{
		return new DebuffBurn(m_BuffBurn["damage"].AsInt, m_BuffBurn["duration"].AsFloat, m_BuffBurn["count"].AsInt);
	}

	public static DebuffWet GetDebuffWet()
	{
		return new DebuffWet(m_BuffWet["duration"].AsFloat, m_BuffWet["effectvalue"].AsFloat, m_BuffWet["count"].AsInt);
	}

	public static DebuffSand GetDebuffSand()
	{
		return new DebuffSand(m_BuffSand["duration"].AsFloat, m_BuffSand["effectvalue"].AsFloat, m_BuffSand["count"].AsInt);
	}

	public static DebuffNinjaEffect GetDebuffNinja()
	{
		return new DebuffNinjaEffect(m_BuffNinja["damage"].AsInt, m_BuffNinja["duration"].AsFloat, m_BuffNinja["effectvalue"].AsFloat, m_BuffNinja["count"].AsInt);
	}

	public static DebuffFrost GetDebuffFrost()
	{
		return new DebuffFrost(m_BuffFrost["duration"].AsFloat, m_BuffFrost["effectvalue"].AsFloat, m_BuffFrost["count"].AsInt);
	}

	public static DebuffElectric GetDebuffElectric()
	{
		return new DebuffElectric(m_BuffElectric["duration"].AsFloat, m_BuffElectric["damage"].AsInt, m_BuffElectric["damage2"].AsInt, m_BuffElectric["count"].AsInt);
	}

	public static DebuffShadow GetDebuffArcher()
	{
		return new DebuffShadow(m_BuffArcher["damage"].AsInt, m_BuffArcher["duration"].AsFloat, m_BuffArcher["count"].AsInt);
	}

	public static DebuffBlood GetDebuffBlood()
	{
		return new DebuffBlood(m_BuffBlood["duration"].AsFloat, m_BuffBlood["effectvalue"].AsFloat, m_BuffBlood["count"].AsInt);
	}

	public static BuffBase GetMapBuff_Armor()
	{
		return new MapBuff_Armor(m_MapBuff_Armor["duration"].AsFloat, m_MapBuff_Armor["effectvalue"].AsFloat);
	}

	public static BuffBase GetMapBuff_Damage()
	{
		return new MapBuff_Damage(m_MapBuff_Damage["duration"].AsFloat, m_MapBuff_Damage["effectvalue"].AsFloat);
	}

	public static BuffBase GetMapBuff_Speed()
	{
		return new MapBuff_Speed(m_MapBuff_Speed["duration"].AsFloat, m_MapBuff_Speed["effectvalue"].AsFloat);
	}

	/// <summary>
	/// Passes a literal 50 as the second argument; the configured "effectvalue" is exposed
	/// separately by GetMapBuff_RenewEffectValue.
	/// </summary>
	public static BuffBase GetMapBuff_Renew()
	{
		return new MapBuff_Renew(m_MapBuff_Renew["duration"].AsFloat, 50);
	}

	public static float GetMapBuff_RenewEffectValue()
	{
		return m_MapBuff_Renew["effectvalue"].AsFloat;
	}

	/// <summary>
	/// Parses the whole configuration into a new instance and replaces the old one, so info objects
	/// that callers fetched earlier keep pointing at the old data. Sections read through ["params"]
	/// or AsObject are expected to exist. Timings, Friends and WinInformationLinks are optional and
	/// passed as null when absent. The static buff nodes and the speed-hack and ping settings are
	/// overwritten as well.
	/// </summary>
	public static void PrepareParameters(SimpleJSONExt.JSONClass json)
	{
		m_Instance = new CommonParameters();
		m_Instance.m_PlanetAttack = new PlanetAttack(json["PlanetAttack"]["params"]);
		m_Instance.m_SpeedUpPrice = new SpeedUpPrice(json["SpeedUpPrice"]["params"].AsObject);
		m_Instance.m_RocketSpeedUpPrice = new SpeedUpPrice(json["RocketSpeedUpPrice"]["params"].AsObject);
		m_Instance.m_ResourcesPrice = new ResourcesPrice(json["ResourcesPrice"]["params"].AsObject);
		m_Instance.m_MobParams = new MobParams(json["MobParameters"]["params"]);
		m_Instance.m_BuildersInfo = new BuildersInfo(json["BuildersPrice"]["params"].AsObject);
		m_Instance.m_Subscription = new Subscription(json["Subscription"]["params"].AsObject);
		m_Instance.m_ItemsParameters = new ItemsParameters(json["Items"]["params"].AsObject);
		m_Instance.m_CheckVersionInfo = new CheckVersionInfo(json["CheckVersion"].AsObject);
		m_Instance.m_RegionsInfo = new RegionsInfo((SimpleJSONExt.JSONClass)json["Regions"]["params"]);
		m_Instance.m_TimingsInfo = new TimingsInfo(json.ContainsKey("Timings") ? (SimpleJSONExt.JSONClass)json["Timings"] : null);
		m_Instance.m_FriendsInfo = new FriendsInfo(json.ContainsKey("Friends") ? (SimpleJSONExt.JSONClass)json["Friends"] : null);
		m_Instance.m_BotsInfo = new BotsInfo((SimpleJSONExt.JSONClass)json["Bots"]["params"]);
		// ChestsInfo, TopInLeagueDivisionRewardsInfo, LeguesInfo and CharsInfo take the root node
		// and locate their own sections.
		m_Instance.m_ChestsInfo = new ChestsInfo(json);
		m_Instance.m_TopInLeagueDivisionRewardsInfo = new TopInLeagueDivisionRewardsInfo(json);
		m_Instance.m_LeguesInfo = new LeguesInfo(json);
		m_Instance.m_SeasonRewardInfo = new SeasonRewardInfo(json["SeasonReward"].AsObject);
		m_Instance.m_CustomMatchInfo = new CustomMatchInfo(json["CustomMatch"].AsObject);
		m_Instance.m_TransferInfo = new TransferInfo(json["Transfer"].AsObject);
		m_Instance.m_StatisticsInfo = new StatisticsInfo(json["Statistics"].AsObject);
		m_Instance.m_ChatInfo = new ChatInfo(json["Chat"].AsObject);
		m_Instance.m_ChatMessageColors = new ChatMessageColors(json["ChatMessageColors"].AsObject);
		m_Instance.m_QuestsInfo = new QuestsInfo((SimpleJSONExt.JSONClass)json["Quests"]);
		m_Instance.m_TestParams = new TestParams(json["Test"]["params"]);
		m_Instance.m_AssetsInfo = json["Assets"]["params"].AsObject;
		m_Instance.m_RequestsTime = new RequestsTime(json["RequestsTime"]["params"]);
		m_Instance.m_GuildsInfo = new GuildsInfo(json["Guilds"]);
		m_Instance.m_BonusesInfo = new BonusesInfo(json["Bonuses"].AsObject);
		m_Instance.m_ScrollsInfo = new ScrollsInfo(json["Scrolls_Info"].AsObject);
		m_Instance.m_ArenaInfo = new ArenaInfo(json["Arena"]["params"]);
		m_Instance.m_BagInfo = new BagInfo(json["BagsPrice"]["params"]);
		m_Instance.m_Emoji = new Emoji(json["Emoji"]["params"]);
		m_Instance.m_NameChange = new NameChange(json["NameChange"]["params"]);
		m_Instance.m_InitParams = new InitParams(json["Init"]["params"].AsObject);
		m_Instance.m_CharParams = new CharacterParams(json["Character"]["params"].AsObject);
		// Tries the first 15 HeroType values by enum name; a value without a name is stringified
		// as its number. Only heroes whose sections are present are stored.
		for (int i = 0; i < 15; i++)
		{
			HeroType heroType = (HeroType)i;
			string key = "Char_" + heroType;
			if (json.ContainsKey(key))
			{
				m_Instance.m_CharsInfo.Add(heroType, json[key]["params"]);
			}
		}
		m_Instance.m_ChsInfo = new CharsInfo(json);
		m_Instance.m_Energy = new Energy(json["Energy"]["params"].AsObject);
		m_Instance.m_WinRateSettings = new WinRateSettings(json["WinRateSettings"]["params"].AsObject);
		m_Instance.m_WinInfromationLinks = new WinInfromationLinks(json.ContainsKey("WinInformationLinks") ? (SimpleJSONExt.JSONClass)json["WinInformationLinks"] : null);
		m_Instance.m_MOBABuff = new MOBABuff(json["Moba_Buff"]["params"]);
		m_BuffBurn = json["Buff_Burn"]["params"].AsObject;
		m_BuffNinja = json["Buff_Ninja"]["params"].AsObject;
		m_BuffWet = json["Buff_Wet"]["params"].AsObject;
		m_BuffSand = json["Buff_Sand"]["params"].AsObject;
		m_BuffFrost = json["Buff_Frost"]["params"].AsObject;
		m_BuffElectric = json["Buff_Electric"]["params"].AsObject;
		m_BuffArcher = json["Buff_Archer"]["params"].AsObject;
		m_BuffBlood = json["Buff_Blood"]["params"].AsObject;
		m_DebuffExplode = json["Debuff_Explode"]["params"].AsObject;
		m_MapBuff_Armor = json["MapBuff_Armor"]["params"].AsObject;
		m_MapBuff_Damage = json["MapBuff_Damage"]["params"].AsObject;
		m_MapBuff_Renew = json["MapBuff_Renew"]["params"].AsObject;
		m_MapBuff_Speed = json["MapBuff_Speed"]["params"].AsObject;
		m_Instance.m_PlanetEditor = new PlanetEditor(json["PlanetEditor"]["params"].AsObject);
		m_SpeedHack = new SpeedHack(json["SpeedHack"]["params"]);
		m_PingsParameters = new PingsParameters(json["Pings"]["params"]);
		// While GameHelper is checking for updates, the asset version list is not queued from
		// here.
		if (!GameHelper.m_Instance.m_CheckingUpdates)
		{
			GameHelper.m_Instance.AddListTypeToLoad(GameHelper.ListType.AssetsVersions);
		}
	}

	private static SimpleJSONExt.JSONClass m_BuffBurn;

	private static SimpleJSONExt.JSONClass m_BuffWet;

	private static SimpleJSONExt.JSONClass m_BuffSand;

	private static SimpleJSONExt.JSONClass m_BuffNinja;

	private static SimpleJSONExt.JSONClass m_BuffFrost;

	private static SimpleJSONExt.JSONClass m_BuffElectric;

	private static SimpleJSONExt.JSONClass m_BuffArcher;

	private static SimpleJSONExt.JSONClass m_BuffBlood;

	private static SimpleJSONExt.JSONClass m_DebuffExplode;

	private static SimpleJSONExt.JSONClass m_MapBuff_Armor;

	private static SimpleJSONExt.JSONClass m_MapBuff_Damage;

	private static SimpleJSONExt.JSONClass m_MapBuff_Renew;

	private static SimpleJSONExt.JSONClass m_MapBuff_Speed;

	/// <summary>
	/// Count is not a real period: GetSubsDuration returns 0 for it and Subscription has no price
	/// slot for it.
	/// </summary>
	public enum SubsPeriod
	{
		Day,
		Week,
		Month,
		Count
	}

	/// <summary>
	/// Parses the chat room definitions under childs.rooms.childs, keeping only the rooms whose
	/// enable flag is set, and reads the message cooldown from params.cd.
	/// </summary>
	public class ChatInfo
	{
		public ChatInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"]["rooms"]["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONNode value = enumVal.Value;
				ChatRoomInfo chatRoomInfo = new ChatRoomInfo(value.AsObject);
				if (chatRoomInfo.IsEnable())
				{
					m_Rooms.Add(chatRoomInfo);
				}
			}
			m_MessageCooldown = data["params"]["cd"].AsFloat;
		}

		public float GetMessageCooldown()
		{
			return m_MessageCooldown;
		}

		public List<ChatRoomInfo> GetRooms()
		{
			return m_Rooms;
		}

		/// <summary>
		/// A linear search by exact, case-sensitive name; returns null when no enabled room
		/// matches.
		/// </summary>
		public ChatRoomInfo GetRoomsInfo(string name)
		{
			for (int i = 0; i < m_Rooms.Count; i++)
			{
				if (string.Equals(name, m_Rooms[i].GetName()))
				{
					return m_Rooms[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the language sub-rooms of every enabled room in order and returns the first
		/// whose id matches, or null.
		/// </summary>
		public ChatLanguageRoomInfo GetInfoById(string id)
		{
			for (int i = 0; i < m_Rooms.Count; i++)
			{
				ChatLanguageRoomInfo chatById = m_Rooms[i].GetChatById(id);
				if (chatById != null)
				{
					return chatById;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first enabled room flagged as default, or null when none is flagged.
		/// </summary>
		public ChatRoomInfo GetDefaultChat()
		{
			return m_Rooms.FirstOrDefault((ChatRoomInfo room) => room.IsDefault());
		}

		private readonly List<ChatRoomInfo> m_Rooms = new List<ChatRoomInfo>();
		private float m_MessageCooldown;
	}

	public class PlanetEditor
	{
		/// <summary>
		/// "price" sets the crystals charged per energy; the three counts come from "pe_invasion",
		/// "pe_login" and "pe_varena".
		/// </summary>
		public PlanetEditor(SimpleJSONExt.JSONClass data)
		{
			m_PricePerEnergy = data["price"].AsInt;
			m_ShowelForInvasion = data["pe_invasion"].AsInt;
			m_ShowelForLogin = data["pe_login"].AsInt;
			m_ShowelForArena = data["pe_varena"].AsInt;
		}

		/// <summary>
		/// Charges crystals at energy times the per-energy price; for example, 5 energy at 3 each
		/// gives 15 crystals.
		/// </summary>
		public Price GetPriceForEnergy(int energy)
		{
			return new Price(PriceType.Crystals, energy * m_PricePerEnergy);
		}

		public int GetShowelForInvasion()
		{
			return m_ShowelForInvasion;
		}

		public int GetShowelForLogin()
		{
			return m_ShowelForLogin;
		}

		public int GetShowelForArena()
		{
			return m_ShowelForArena;
		}

		private int m_PricePerEnergy;

		private int m_ShowelForInvasion;

		private int m_ShowelForLogin;

		private int m_ShowelForArena;
	}

	public class ChatRoomInfo
	{
		/// <summary>
		/// Flags are true only when the key is present and equals 1. The minimum status is parsed
		/// from its enum name. Language sub-rooms are keyed by their JSON key and tagged with this
		/// room's name.
		/// </summary>
		public ChatRoomInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_Name = (string)jSONClass["name"];
			m_LocalId = (string)jSONClass["text"];
			m_ShortName = (string)jSONClass["textsecond"];
			m_MinStatus = EnumHelper.ParseEnum<DorsaLor.Info.PlayerPrivileges.Status>((string)jSONClass["playerprivilegestatus"]);
			m_Default = (jSONClass.ContainsKey("default") && jSONClass["default"].AsInt == 1);
			m_Enabled = (jSONClass.ContainsKey("enable") && jSONClass["enable"].AsInt == 1);
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"]["rooms"]["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONClass value = enumVal.Value.AsObject;
				string key = enumVal.Key;
				m_Rooms.Add(new ChatLanguageRoomInfo(m_Name, key, value));
			}
		}

		public DorsaLor.Info.PlayerPrivileges.Status MinStatus
		{
			get
			{
				return m_MinStatus;
			}
		}

		public ChatLanguageRoomInfo GetChatById(string id)
		{
			return m_Rooms.FirstOrDefault((ChatLanguageRoomInfo room) => string.Equals(room.GetId(), id));
		}

		public override string ToString()
		{
			return string.Format("ChatRoom(Enable={0} Name={1} LocalId={2} Status={3} ShortName={4})", new object[]
			{
				m_Enabled,
				m_Name,
				m_LocalId,
				m_MinStatus,
				m_ShortName
			});
		}

		public bool IsDefault()
		{
			return m_Default;
		}

		public List<ChatLanguageRoomInfo> GetRooms()
		{
			return m_Rooms;
		}

		public bool IsEnable()
		{
			return m_Enabled;
		}

		public string GetName()
		{
			return m_Name;
		}

		public string GetLocalId()
		{
			return m_LocalId;
		}

		public string GetShorName()
		{
			return m_ShortName;
		}

		private readonly bool m_Enabled;
		private readonly string m_Name;
		private readonly string m_LocalId;
		private readonly string m_ShortName;
		private readonly DorsaLor.Info.PlayerPrivileges.Status m_MinStatus;
		private readonly List<ChatLanguageRoomInfo> m_Rooms = new List<ChatLanguageRoomInfo>();
		private bool m_Default;
	}

	public class ChatLanguageRoomInfo
	{
		public ChatLanguageRoomInfo(string name, string key, SimpleJSONExt.JSONClass data)
		{
			m_Id = key;
			m_Name = name;
		}

		public string GetId()
		{
			return m_Id;
		}

		public string GetName()
		{
			return m_Name;
		}

		private readonly string m_Id;
		private readonly string m_Name;
	}

	public class StatisticsInfo
	{
		/// <summary>
		/// The base path is joined to the general and personal suffixes later. Only enabled stat
		/// types are kept, in JSON order.
		/// </summary>
		public StatisticsInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_Path = (string)jSONClass["path"];
			m_General = (string)jSONClass["general"];
			m_Personal = (string)jSONClass["personal"];
			m_Coolddown = jSONClass["cd"].AsInt;
			m_Stats = new List<StatisticsTypeInfo>();
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				StatisticsTypeInfo statisticsTypeInfo = new StatisticsTypeInfo(enumVal.Value.AsObject);
				if (statisticsTypeInfo.IsEnable())
				{
					m_Stats.Add(statisticsTypeInfo);
				}
			}
		}

		/// <summary>
		/// Plain concatenation, so the prefix must carry any separator; for example, "stats/" plus
		/// "general" gives "stats/general".
		/// </summary>
		public string GetGeneralPath()
		{
			return m_Path + m_General;
		}

		public string GetPersonalPath()
		{
			return m_Path + m_Personal;
		}

		public int GetCooldown()
		{
			return m_Coolddown;
		}

		public List<StatisticsTypeInfo> GetStatisticsTypeInfos()
		{
			return m_Stats;
		}

		private readonly string m_Path;
		private readonly string m_Personal;
		private readonly string m_General;
		private readonly int m_Coolddown;
		private readonly List<StatisticsTypeInfo> m_Stats;

		public enum StatisticType
		{
			Heroes,
			Arenas,
			DamageType,
			Position
		}

		public enum StatisticDamageType
		{
			DamagePlayers,
			DamageMobs,
			DamageBuildings
		}
	}

	public class StatisticsTypeInfo
	{
		public StatisticsTypeInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_Path = (string)jSONClass["path"];
			m_TitleLocal = (string)jSONClass["name"];
			m_ButtonLocal = (string)jSONClass["text"];
			m_DescriptionLocal = (string)jSONClass["description"];
			// As elsewhere, "total" and "enable" count as true only when present and equal to 1.
			m_Total = (jSONClass.ContainsKey("total") && jSONClass["total"].AsInt == 1);
			m_Enable = (jSONClass.ContainsKey("enable") && jSONClass["enable"].AsInt == 1);
			m_StatType = EnumHelper.ParseEnum<StatisticsInfo.StatisticType>((string)jSONClass["stat_type"]);
		}

		public string GetPath()
		{
			return m_Path;
		}

		public string GetTitleLocal()
		{
			return m_TitleLocal;
		}

		public string GetButtonLocal()
		{
			return m_ButtonLocal;
		}

		public string GetDescriptionLocal()
		{
			return m_DescriptionLocal;
		}

		public bool IsTotal()
		{
			return m_Total;
		}

		public bool IsEnable()
		{
			return m_Enable;
		}

		public StatisticsInfo.StatisticType GetStatType()
		{
			return m_StatType;
		}

		public override string ToString()
		{
			return string.Format("StatisticsTypeInfo(m_Path={0} m_TitleLocal={1} m_ButtonLocal={2} m_Total={3} m_StatType={4})", new object[]
			{
				m_Path,
				m_TitleLocal,
				m_ButtonLocal,
				m_Total,
				m_StatType
			});
		}

		private readonly string m_Path;
		private readonly string m_TitleLocal;
		private readonly string m_ButtonLocal;
		private readonly string m_DescriptionLocal;
		private readonly bool m_Total;
		private readonly bool m_Enable;
		private readonly StatisticsInfo.StatisticType m_StatType;
	}

	public class TransferInfo
	{
		/// <summary>
		/// "count" sets the number of free transfers, "cd" the cooldown and childs.price.params the
		/// price for further transfers.
		/// </summary>
		public TransferInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_FreeTransfers = jSONClass["count"].AsInt;
			m_Cooldown = jSONClass["cd"].AsInt;
			m_Price = Price.PriceFromJson(data["childs"]["price"]["params"].AsObject);
			m_MinStatus = EnumHelper.ParseEnum<DorsaLor.Info.PlayerPrivileges.Status>((string)jSONClass["playerprivilegestatus"]);
		}

		public int GetCooldown()
		{
			return m_Cooldown;
		}

		public int GetFreeTransfersCount()
		{
			return m_FreeTransfers;
		}

		public Price GetPrice()
		{
			return m_Price;
		}

		public DorsaLor.Info.PlayerPrivileges.Status GetMinStatus()
		{
			return m_MinStatus;
		}

		private readonly int m_Cooldown;

		private readonly Price m_Price;

		private readonly int m_FreeTransfers;

		private readonly DorsaLor.Info.PlayerPrivileges.Status m_MinStatus;
	}

	public class CustomMatchInfo
	{
		/// <summary>
		/// "l" is the minimum main house level. Each price child is keyed by a PriceType name
		/// parsed into the enum.
		/// </summary>
		public CustomMatchInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_MinMainHouseLevel = jSONClass["l"].AsInt;
			m_Fee = jSONClass["fee"].AsFloat;
			m_Steps = jSONClass["steps"].AsInt;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"]["price"]["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONClass value = enumVal.Value.AsObject;
				string key = enumVal.Key;
				PriceType priceType = EnumHelper.ParseEnum<PriceType>(key);
				m_Prices.Add((int)priceType, new CustomMatchPriceInfo(priceType, value));
			}
		}

		public int GetStepsCount()
		{
			return m_Steps;
		}

		public int GetMinMainHouse()
		{
			return m_MinMainHouseLevel;
		}

		public float GetFee()
		{
			return m_Fee;
		}

		/// <summary>
		/// The winner gets both bets minus the fee fraction, truncated. Example: bet 100 with fee
		/// 0.1 gives (int)(200 * 0.9) = 180. The doubling happens in int before the float
		/// conversion.
		/// </summary>
		public int GetRewardAmount(int bet)
		{
			return (int)((float)(bet * 2) * (1f - m_Fee));
		}

		/// <summary>
		/// Returns null for currencies that have no price section.
		/// </summary>
		public CustomMatchPriceInfo GetPriceInfo(PriceType type)
		{
			int key = (int)type;
			if (m_Prices.ContainsKey(key))
			{
				return m_Prices[key];
			}
			return null;
		}

		private int m_MinMainHouseLevel;

		private float m_Fee;

		private int m_Steps;

		private Dictionary<int, CustomMatchPriceInfo> m_Prices = new Dictionary<int, CustomMatchPriceInfo>();
	}

	public class CustomMatchPriceInfo
	{
		/// <summary>
		/// Builds a map from main house level to maximum bet. Level keys go through int.Parse, so a
		/// non-numeric key throws FormatException and a repeated level throws on Add.
		/// </summary>
		public CustomMatchPriceInfo(PriceType type, SimpleJSONExt.JSONClass data)
		{
			m_Price = type;
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_MainHouseMinLevel = jSONClass["l"].AsInt;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"]["bet"]["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				int asInt = enumVal.Value["params"]["count"].AsInt;
				int key = int.Parse(enumVal.Key);
				m_MaxBet.Add(key, asInt);
			}
		}

		/// <summary>
		/// Levels without an entry give a maximum bet of 0; there is no interpolation between
		/// configured levels.
		/// </summary>
		public int GetMaxBet(int level)
		{
			if (!m_MaxBet.ContainsKey(level))
			{
				return 0;
			}
			return m_MaxBet[level];
		}

		public int GetMainHouseMinLevel()
		{
			return m_MainHouseMinLevel;
		}

		public PriceType GetPriceType()
		{
			return m_Price;
		}

		private readonly PriceType m_Price;

		private readonly int m_MainHouseMinLevel;

		private readonly Dictionary<int, int> m_MaxBet = new Dictionary<int, int>();
	}

	public class ScrollsInfo
	{
		/// <summary>
		/// Each of the ten sub-tables is looked up through the Dictionary indexer, so a missing
		/// child key throws KeyNotFoundException.
		/// </summary>
		public ScrollsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			m_UpgradeScrollsInfo = new UpgradeScrollsInfo(dictionary["upgradescrollprice"].AsObject);
			m_BuildingTalentLevelsInfo = new BuildingTalentLevelsInfo(dictionary["buildingtalentlevel"].AsObject);
			m_ChanceByHeroInfo = new ChanceByHeroInfo(dictionary["chancebyhero"].AsObject);
			m_CoinsDropInfo = new CoinsDropInfo(dictionary["coinsdrop"].AsObject);
			m_MagicFroBattleInfo = new MagicForBattlesInfo(dictionary["magicforbattle"].AsObject);
			m_ChanceByRarityInfo = new ChanceByRarityInfo(dictionary["chancebytype"].AsObject);
			m_ScrollsInChestInfo = new ScrollsInChestInfo(dictionary["scrollsinchest"].AsObject);
			m_DifScrollsChanceInfo = new DifScrollsChanceInfo(dictionary["chancedifscrolls"].AsObject);
			m_CrystalsInChestsInfo = new CrystalsInChestsInfo(dictionary["crystalsinchest"].AsObject);
			m_BattleRoyaleRewardInfo = new BattleRoyaleRewardInfo(dictionary["battleroyalereward"].AsObject);
		}

		public DifScrollsChanceInfo GetDifScrollsChanceInfo()
		{
			return m_DifScrollsChanceInfo;
		}

		public CrystalsInChestsInfo GetCrystalsInChestsInfo()
		{
			return m_CrystalsInChestsInfo;
		}

		public ScrollsInChestInfo GetScrollsInChestInfo()
		{
			return m_ScrollsInChestInfo;
		}

		public ChanceByRarityInfo GetChanceByRarityInfo()
		{
			return m_ChanceByRarityInfo;
		}

		public UpgradeScrollsInfo GetUpgradeScrollsInfo()
		{
			return m_UpgradeScrollsInfo;
		}

		public BuildingTalentLevelsInfo GetBuildingTalentLevelsInfo()
		{
			return m_BuildingTalentLevelsInfo;
		}

		public MagicForBattlesInfo GetMagicFroBattlesInfo()
		{
			return m_MagicFroBattleInfo;
		}

		public BattleRoyaleRewardInfo GetBattleRoyaleRewardInfo()
		{
			return m_BattleRoyaleRewardInfo;
		}

		public ChanceByHeroInfo GetChanceByHero()
		{
			return m_ChanceByHeroInfo;
		}

		public CoinsDropInfo GetCoinsDropInfo()
		{
			return m_CoinsDropInfo;
		}

		/// <summary>
		/// Matches the four known words case-insensitively and treats "usual" as Common; any other
		/// text is passed unchanged to EnumHelper.ParseEnum.
		/// </summary>
		public static ScrollRarity GetScrollRarity(string rarity)
		{
			switch (rarity.ToLower())
			{
			case "usual":
			case "common":
				return ScrollRarity.Common;
			case "rare":
				return ScrollRarity.Rare;
			case "epic":
				return ScrollRarity.Epic;
			case "legendary":
				return ScrollRarity.Legendary;
			default:
				return EnumHelper.ParseEnum<ScrollRarity>(rarity);
			}
		}

		private readonly UpgradeScrollsInfo m_UpgradeScrollsInfo;
		private readonly BuildingTalentLevelsInfo m_BuildingTalentLevelsInfo;
		private readonly ChanceByHeroInfo m_ChanceByHeroInfo;
		private readonly CoinsDropInfo m_CoinsDropInfo;
		private readonly MagicForBattlesInfo m_MagicFroBattleInfo;
		private readonly ChanceByRarityInfo m_ChanceByRarityInfo;
		private readonly ScrollsInChestInfo m_ScrollsInChestInfo;
		private readonly DifScrollsChanceInfo m_DifScrollsChanceInfo;
		private readonly CrystalsInChestsInfo m_CrystalsInChestsInfo;
		private readonly BattleRoyaleRewardInfo m_BattleRoyaleRewardInfo;
	}

	public class BattleRoyaleRewardInfo
	{
		public BattleRoyaleRewardInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONNode value = enumVal.Value;
				m_Info.Add(new BattleRoyaleRewardGroupInfo(value.AsObject));
			}
		}

		/// <summary>
		/// Ranges are inclusive at both ends and scanned in JSON order, so with overlapping ranges
		/// the first match wins; returns null when none match.
		/// </summary>
		public BattleRoyaleRewardGroupInfo GetReward(int position)
		{
			for (int i = 0; i < m_Info.Count; i++)
			{
				if (m_Info[i].GetFrom() <= position && m_Info[i].GetTo() >= position)
				{
					return m_Info[i];
				}
			}
			return null;
		}

		public List<BattleRoyaleRewardGroupInfo> GetRewards()
		{
			return m_Info;
		}

		private readonly List<BattleRoyaleRewardGroupInfo> m_Info = new List<BattleRoyaleRewardGroupInfo>();
	}

	public class BattleRoyaleRewardGroupInfo
	{
		public BattleRoyaleRewardGroupInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_From = jSONClass["posfrom"].AsInt;
			m_To = jSONClass["posto"].AsInt;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"]["Reward"]["childs"].AsObject.GetDictionary();
			m_Magic = dictionary["magic"]["params"]["count"].AsInt;
			m_Unics = dictionary["unicoins"]["params"]["count"].AsInt;
		}

		public int GetFrom()
		{
			return m_From;
		}

		public int GetTo()
		{
			return m_To;
		}

		public int GetMagicReward()
		{
			return m_Magic;
		}

		public int GetUnicsReward()
		{
			return m_Unics;
		}

		private readonly int m_From;

		private readonly int m_To;

		private readonly int m_Magic;

		private readonly int m_Unics;
	}

	public class DifScrollsChanceInfo
	{
		public DifScrollsChanceInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONNode value = enumVal.Value;
				m_Info.Add(new DifScrollsRangeChanceInfo(value.AsObject));
			}
		}

		/// <summary>
		/// Picks the range group for a scroll count the same way: inclusive bounds, first match in
		/// JSON order, null when none.
		/// </summary>
		public DifScrollsRangeChanceInfo GetChancesInfo(int scrollsCount)
		{
			for (int i = 0; i < m_Info.Count; i++)
			{
				if (m_Info[i].GetFrom() <= scrollsCount && m_Info[i].GetTo() >= scrollsCount)
				{
					return m_Info[i];
				}
			}
			return null;
		}

		private readonly List<DifScrollsRangeChanceInfo> m_Info = new List<DifScrollsRangeChanceInfo>();
	}

	public class DifScrollsRangeChanceInfo
	{
		public DifScrollsRangeChanceInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			// A missing bound opens the range: no "sfrom" gives int.MinValue and no "sto" gives
			// int.MaxValue.
			m_From = ((!jSONClass.ContainsKey("sfrom")) ? int.MinValue : jSONClass["sfrom"].AsInt);
			m_To = ((!jSONClass.ContainsKey("sto")) ? int.MaxValue : jSONClass["sto"].AsInt);
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONClass jSONClass2 = enumVal.Value["params"].AsObject;
				m_Info.Add(new ScrollsCountChanceInfo(jSONClass2["count"].AsInt, jSONClass2["chance"].AsFloat));
			}
		}

		public List<ScrollsCountChanceInfo> GetChances()
		{
			return m_Info;
		}

		public int GetFrom()
		{
			return m_From;
		}

		public int GetTo()
		{
			return m_To;
		}

		private readonly int m_From;

		private readonly int m_To;

		private readonly List<ScrollsCountChanceInfo> m_Info = new List<ScrollsCountChanceInfo>();
	}

	public class ScrollsCountChanceInfo
	{
		public ScrollsCountChanceInfo(int count, float chance)
		{
			m_Count = count;
			m_Chance = chance;
		}

		public int GetCount()
		{
			return m_Count;
		}

		public float GetChance()
		{
			return m_Chance;
		}

		private readonly int m_Count;

		private readonly float m_Chance;
	}

	public class CrystalsInChestsInfo
	{
		public CrystalsInChestsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				string key = enumVal.Key;
				m_Info.Add(key, new CrystalsInChestInfo(enumVal.Value.AsObject));
			}
		}

		/// <summary>
		/// Returns null for chest names without a section.
		/// </summary>
		public CrystalsInChestInfo GetCrystalsInChestInfo(string chest)
		{
			if (!m_Info.ContainsKey(chest))
			{
				return null;
			}
			return m_Info[chest];
		}

		private readonly Dictionary<string, CrystalsInChestInfo> m_Info = new Dictionary<string, CrystalsInChestInfo>();
	}

	public class CrystalsInChestInfo
	{
		public CrystalsInChestInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONClass jSONClass = enumVal.Value["params"].AsObject;
				// Missing rating bounds open the range the same way as in
				// DifScrollsRangeChanceInfo.
				int from = (!jSONClass.ContainsKey("rfrom")) ? int.MinValue : jSONClass["rfrom"].AsInt;
				int to = (!jSONClass.ContainsKey("rto")) ? int.MaxValue : jSONClass["rto"].AsInt;
				int crFrom = jSONClass["crFrom"].AsInt;
				int crTo = jSONClass["crTo"].AsInt;
				m_Info.Add(new CrystalsInChestByRatingInfo(from, to, crFrom, crTo));
			}
		}

		/// <summary>
		/// The argument is compared with the rfrom/rto bounds, with the lower bound exclusive and
		/// the upper inclusive: with rfrom 100 and rto 200, the value 100 misses and 101 to 200
		/// match. Returns null when no range matches.
		/// </summary>
		public CrystalsInChestByRatingInfo GetInfo(int crystals)
		{
			for (int i = 0; i < m_Info.Count; i++)
			{
				if (m_Info[i].GetFrom() < crystals && m_Info[i].GetTo() >= crystals)
				{
					return m_Info[i];
				}
			}
			return null;
		}

		private readonly List<CrystalsInChestByRatingInfo> m_Info = new List<CrystalsInChestByRatingInfo>();
	}

	public class CrystalsInChestByRatingInfo
	{
		public CrystalsInChestByRatingInfo(int from, int to, int crFrom, int crTo)
		{
			m_From = from;
			m_To = to;
			m_CrFrom = crFrom;
			m_CrTo = crTo;
		}

		public int GetFrom()
		{
			return m_From;
		}

		public int GetTo()
		{
			return m_To;
		}

		public int GetCrystalsFrom()
		{
			return m_CrFrom;
		}

		public int GetCrystalsTo()
		{
			return m_CrTo;
		}

		private readonly int m_From;

		private readonly int m_To;

		private readonly int m_CrFrom;

		private readonly int m_CrTo;
	}

	public class ScrollsInChestInfo
	{
		public ScrollsInChestInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				// Child keys are League enum names; a repeated league would throw on Add.
				int key = (int)EnumHelper.ParseEnum<DorsaLor.League.League>(enumVal.Key);
				m_Info.Add(key, new ScrollsInChestForLeagueInfo(enumVal.Value.AsObject));
			}
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for a league with no entry, where most lookups
		/// in this file return null or 0.
		/// </summary>
		public ScrollsInChestForLeagueInfo GetScrollsInChestForLeague(DorsaLor.League.League league)
		{
			return m_Info[(int)league];
		}

		private readonly Dictionary<int, ScrollsInChestForLeagueInfo> m_Info = new Dictionary<int, ScrollsInChestForLeagueInfo>();
	}

	public class ScrollsInChestForLeagueInfo
	{
		/// <summary>
		/// Reads the league-up and standing scroll counts from the nested "up" and "stand"
		/// children, the default drop chance from params, and per-chest scroll counts keyed by
		/// chest name from "common".
		/// </summary>
		public ScrollsInChestForLeagueInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
			SimpleJSONExt.JSONClass jSONClass2 = jSONClass["common"].AsObject;
			SimpleJSONExt.JSONClass jSONClass3 = jSONClass["up"].AsObject;
			SimpleJSONExt.JSONClass jSONClass4 = jSONClass["stand"].AsObject;
			m_LagueUpScrolls = jSONClass3["childs"]["up"]["params"]["count"].AsInt;
			m_LagueStandScrolls = jSONClass4["childs"]["stand"]["params"]["count"].AsInt;
			m_DefaultDropChance = data["params"]["default_chance"].AsFloat;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = jSONClass2["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				string key = enumVal.Key;
				int asInt = enumVal.Value["params"]["count"].AsInt;
				m_CommonInfo.Add(key, asInt);
			}
		}

		public int GetScrollsForStanding()
		{
			return m_LagueStandScrolls;
		}

		/// <summary>
		/// Returns 0 for chest names that are not configured.
		/// </summary>
		public int GetScrollsForChest(string chestName)
		{
			if (!m_CommonInfo.ContainsKey(chestName))
			{
				return 0;
			}
			return m_CommonInfo[chestName];
		}

		public int GetScrollsForUp()
		{
			return m_LagueUpScrolls;
		}

		public float GetDefaultDropChance()
		{
			return m_DefaultDropChance;
		}

		public Dictionary<string, int> GetChestInfo()
		{
			return m_CommonInfo;
		}

		private readonly int m_LagueUpScrolls;

		private readonly int m_LagueStandScrolls;

		private readonly float m_DefaultDropChance;

		private readonly Dictionary<string, int> m_CommonInfo = new Dictionary<string, int>();
	}

	public class ChanceByRarityInfo
	{
		public ChanceByRarityInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				// Rarity keys pass through GetScrollRarity, so "usual" and "common" both land on
				// Common; having both would make Add throw ArgumentException.
				ScrollRarity scrollRarity = ScrollsInfo.GetScrollRarity(enumVal.Key);
				SimpleJSONExt.JSONNode value = enumVal.Value;
				m_Info.Add((int)scrollRarity, new RarityChanceInfo(value.AsObject));
			}
		}

		public RarityChanceInfo GetRarityChanceInfo(ScrollRarity rarity)
		{
			int key = (int)rarity;
			if (!m_Info.ContainsKey(key))
			{
				return null;
			}
			return m_Info[key];
		}

		private readonly Dictionary<int, RarityChanceInfo> m_Info = new Dictionary<int, RarityChanceInfo>();
	}

	public class RarityChanceInfo
	{
		public RarityChanceInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
			SimpleJSONExt.JSONClass jSONClass2 = jSONClass["common"].AsObject;
			SimpleJSONExt.JSONClass jSONClass3 = jSONClass["up"].AsObject;
			SimpleJSONExt.JSONClass jSONClass4 = jSONClass["stand"].AsObject;
			m_LagueUpChance = jSONClass3["childs"]["up"]["params"]["chance"].AsFloat;
			m_LagueStandChance = jSONClass4["childs"]["stand"]["params"]["chance"].AsFloat;
			m_LagueUpGuaranteeChance = jSONClass3["childs"]["up"]["params"]["guarantee_chance"].AsFloat;
			m_LagueStandGuaranteeChance = jSONClass4["childs"]["stand"]["params"]["guarantee_chance"].AsFloat;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = jSONClass2["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				string key = enumVal.Key;
				SimpleJSONExt.JSONClass jSONClass5 = enumVal.Value["params"].AsObject;
				float asFloat = jSONClass5["chance"].AsFloat;
				// The guarantee chance is optional for common chests and defaults to 0, whereas
				// the "up" and "stand" values are read without a check.
				float num = (!jSONClass5.ContainsKey("guarantee_chance")) ? 0f : jSONClass5["guarantee_chance"].AsFloat;
				m_ChanceInfo.Add(key, asFloat);
				m_GuaranteeChanceInfo.Add(key, num);
			}
		}

		public float GetChanceForStanding()
		{
			return m_LagueStandChance;
		}

		public float GetChanceForChest(string chestName)
		{
			if (!m_ChanceInfo.ContainsKey(chestName))
			{
				return 0f;
			}
			return m_ChanceInfo[chestName];
		}

		public float GetGuaranteeChanceForStanding()
		{
			return m_LagueStandGuaranteeChance;
		}

		public float GetGuaranteeChanceForChest(string chestName)
		{
			if (!m_GuaranteeChanceInfo.ContainsKey(chestName))
			{
				return 0f;
			}
			return m_GuaranteeChanceInfo[chestName];
		}

		public float GetChanceForUp()
		{
			return m_LagueUpChance;
		}

		public float GetGuaranteeChanceForUp()
		{
			return m_LagueUpGuaranteeChance;
		}

		private readonly float m_LagueUpChance;

		private readonly float m_LagueStandChance;

		private readonly float m_LagueUpGuaranteeChance;

		private readonly float m_LagueStandGuaranteeChance;

		private readonly Dictionary<string, float> m_ChanceInfo = new Dictionary<string, float>();

		private readonly Dictionary<string, float> m_GuaranteeChanceInfo = new Dictionary<string, float>();
	}

	public class MagicForBattlesInfo
	{
		public MagicForBattlesInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				int key = (int)EnumHelper.ParseEnum<DorsaLor.League.League>(enumVal.Key);
				m_Info.Add(key, new MagicForBattleInfo(enumVal.Value["params"].AsObject));
			}
		}

		public MagicForBattleInfo GetRewardForBattleInfo(DorsaLor.League.League league)
		{
			int key = (int)league;
			if (!m_Info.ContainsKey(key))
			{
				return null;
			}
			return m_Info[key];
		}

		private readonly Dictionary<int, MagicForBattleInfo> m_Info = new Dictionary<int, MagicForBattleInfo>();
	}

	public class MagicForBattleInfo
	{
		/// <summary>
		/// The three coefficients are read directly from the league's params node.
		/// </summary>
		public MagicForBattleInfo(SimpleJSONExt.JSONClass data)
		{
			m_Heal = data["coef_heal"].AsFloat;
			m_Damage = data["coef_damage"].AsFloat;
			m_Kills = data["coef_kills"].AsFloat;
		}

		public float GetCoefForKills()
		{
			return m_Kills;
		}

		public float GetCoefForDamage()
		{
			return m_Damage;
		}

		public float GetCoefForHeal()
		{
			return m_Heal;
		}

		private readonly float m_Heal;

		private readonly float m_Damage;

		private readonly float m_Kills;
	}

	public class CoinsDropInfo
	{
		public CoinsDropInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
			m_ShareCoinsInfo = new ShareCoinsInfo(jSONClass["share"].AsObject);
			m_PartyCoinsInfo = new PartyCoinsInfo(jSONClass["partybonus"].AsObject);
			m_MaxCoinsFromChestsInfo = new MaxCoinsFromChestsInfo(jSONClass["coinfromchest"].AsObject);
		}

		public ShareCoinsInfo GetShareInfo()
		{
			return m_ShareCoinsInfo;
		}

		public PartyCoinsInfo GetPartyInfo()
		{
			return m_PartyCoinsInfo;
		}

		public MaxCoinsFromChestsInfo GetMaxCoinsFromChestInfo()
		{
			return m_MaxCoinsFromChestsInfo;
		}

		private readonly ShareCoinsInfo m_ShareCoinsInfo;

		private readonly PartyCoinsInfo m_PartyCoinsInfo;

		private readonly MaxCoinsFromChestsInfo m_MaxCoinsFromChestsInfo;
	}

	public class MaxCoinsFromChestsInfo
	{
		public MaxCoinsFromChestsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				int key = (int)EnumHelper.ParseEnum<DorsaLor.League.League>(enumVal.Key);
				m_Info.Add(key, new CoinsFromLeagueChestInfo(enumVal.Value.AsObject));
			}
		}

		public CoinsFromLeagueChestInfo GetMaxCoinsFromChestInfo(DorsaLor.League.League league)
		{
			int key = (int)league;
			if (!m_Info.ContainsKey(key))
			{
				return null;
			}
			return m_Info[key];
		}

		private readonly Dictionary<int, CoinsFromLeagueChestInfo> m_Info = new Dictionary<int, CoinsFromLeagueChestInfo>(8);
	}

	public class CoinsFromLeagueChestRangeInfo
	{
		public CoinsFromLeagueChestRangeInfo(int from, int to)
		{
			m_From = from;
			m_To = to;
		}

		public int GetCoinsFrom()
		{
			return m_From;
		}

		public int GetCoinsTo()
		{
			return m_To;
		}

		private readonly int m_From;

		private readonly int m_To;
	}

	public class CoinsFromLeagueChestInfo
	{
		public CoinsFromLeagueChestInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
			SimpleJSONExt.JSONClass jSONClass2 = jSONClass["common"].AsObject;
			SimpleJSONExt.JSONClass jSONClass3 = jSONClass["up"].AsObject;
			SimpleJSONExt.JSONClass jSONClass4 = jSONClass["stand"].AsObject;
			m_LagueUpCoins = jSONClass3["childs"]["up"]["params"]["count"].AsInt;
			m_LagueStandCoins = jSONClass4["childs"]["stand"]["params"]["count"].AsInt;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = jSONClass2["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				string key = enumVal.Key;
				int asInt = enumVal.Value["params"]["ufrom"].AsInt;
				int asInt2 = enumVal.Value["params"]["uto"].AsInt;
				m_CommonInfo.Add(key, new CoinsFromLeagueChestRangeInfo(asInt, asInt2));
			}
		}

		public int GetMaxCoinsFromChestForStand()
		{
			return m_LagueStandCoins;
		}

		public int GetMaxCoinsFromChestForUp()
		{
			return m_LagueUpCoins;
		}

		public CoinsFromLeagueChestRangeInfo GetCoinsRange(string chestName)
		{
			if (!m_CommonInfo.ContainsKey(chestName))
			{
				return null;
			}
			return m_CommonInfo[chestName];
		}

		private readonly int m_LagueUpCoins;

		private readonly int m_LagueStandCoins;

		private readonly Dictionary<string, CoinsFromLeagueChestRangeInfo> m_CommonInfo = new Dictionary<string, CoinsFromLeagueChestRangeInfo>();
	}

	public class PartyCoinsInfo
	{
		public PartyCoinsInfo(SimpleJSONExt.JSONClass data)
		{
			// "childs" is an array here, and position i becomes key i.
			SimpleJSONExt.JSONArray asArray = data["childs"].AsArray;
			for (int i = 0; i < asArray.Count; i++)
			{
				int key = i;
				int asInt = asArray[i]["params"]["unicoins"].AsInt;
				m_Info.Add(key, asInt);
			}
		}

		/// <summary>
		/// Array entry i answers for exactly i members; counts past the end of the array give 0.
		/// Example: with four entries, members 0 to 3 have values and 5 gives 0.
		/// </summary>
		public int GetCoinsForParty(int members)
		{
			if (!m_Info.ContainsKey(members))
			{
				return 0;
			}
			return m_Info[members];
		}

		private readonly Dictionary<int, int> m_Info = new Dictionary<int, int>();
	}

	public class ShareCoinsInfo
	{
		/// <summary>
		/// Maps each scroll rarity to the unicoins granted for a share; rarities without an entry
		/// give 0.
		/// </summary>
		public ShareCoinsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				ScrollRarity scrollRarity = ScrollsInfo.GetScrollRarity(enumVal.Key);
				int asInt = enumVal.Value["params"]["unicoins"].AsInt;
				m_Info.Add((int)scrollRarity, asInt);
			}
		}

		public int GetCoinsForShare(ScrollRarity rarity)
		{
			int key = (int)rarity;
			if (!m_Info.ContainsKey(key))
			{
				return 0;
			}
			return m_Info[key];
		}

		private readonly Dictionary<int, int> m_Info = new Dictionary<int, int>();
	}

	public class ChanceByHeroInfo
	{
		/// <summary>
		/// Reads two chances from the "closed" group and two from the "opened" group, each under
		/// params.chance of its child.
		/// </summary>
		public ChanceByHeroInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
			SimpleJSONExt.JSONClass jSONClass2 = jSONClass["closed"]["childs"].AsObject;
			m_ChanceNoHeroNoScrolls = jSONClass2["unknown_no_scrolls"]["params"]["chance"].AsFloat;
			m_ChanceNoHeroHasScrolls = jSONClass2["unknown_has_scrolls"]["params"]["chance"].AsFloat;
			SimpleJSONExt.JSONClass jSONClass3 = jSONClass["opened"]["childs"].AsObject;
			m_ChanceHasHeroKnownScroll = jSONClass3["known"]["params"]["chance"].AsFloat;
			m_ChanceHasHeroUnnownScroll = jSONClass3["unknown"]["params"]["chance"].AsFloat;
		}

		public float GetChanceForKnownScrollWithNoHero()
		{
			return m_ChanceNoHeroHasScrolls;
		}

		public float GetChanceForUnknownScrollWithNoHero()
		{
			return m_ChanceNoHeroNoScrolls;
		}

		public float GetChanceForKnownScrollWithHero()
		{
			return m_ChanceHasHeroKnownScroll;
		}

		public float GetChanceForUnknownScrollWithHero()
		{
			return m_ChanceHasHeroUnnownScroll;
		}

		public float GetChanceForKnownHero()
		{
			return m_ChanceHasHeroKnownScroll;
		}

		public float GetChanceForUnknownHero()
		{
			return m_ChanceNoHeroHasScrolls;
		}

		private readonly float m_ChanceHasHeroKnownScroll;

		private readonly float m_ChanceHasHeroUnnownScroll;

		private readonly float m_ChanceNoHeroNoScrolls;

		private readonly float m_ChanceNoHeroHasScrolls;
	}

	public class BuildingTalentLevelsInfo
	{
		/// <summary>
		/// For each rarity, builds a list of building levels, sorts it by level and then fills
		/// gaps, so that consecutive positions hold consecutive levels.
		/// </summary>
		public BuildingTalentLevelsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> kvp in dictionary)
			{
				string key = kvp.Key;
				ScrollRarity scrollRarity = ScrollsInfo.GetScrollRarity(key);
				int key2 = (int)scrollRarity;
				if (!m_Info.ContainsKey(key2))
				{
					m_Info.Add(key2, new List<BuildingTalentLevelInfo>());
				}
				List<BuildingTalentLevelInfo> buildingLevels = m_Info[key2];
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary2 = kvp.Value["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> kvp2 in dictionary2)
				{
					int level = int.Parse(kvp2.Key);
					buildingLevels.Add(new BuildingTalentLevelInfo(level, kvp2.Value["params"].AsObject));
				}
				// Level keys are strings, so their order in the JSON is not guaranteed to be
				// numeric; sorting makes position track level.
				buildingLevels.Sort(delegate(BuildingTalentLevelInfo x, BuildingTalentLevelInfo y)
				{
					int level2 = x.GetLevel();
					return level2.CompareTo(y.GetLevel());
				});
				// Example: levels 1, 2, 5 insert level 3 as a copy of level 2's bounds and then
				// level 4 as a copy of level 3. The loop re-reads Count, so it also visits the
				// inserted entries.
				for (int i = 1; i < buildingLevels.Count; i++)
				{
					if (buildingLevels[i].GetLevel() - buildingLevels[i - 1].GetLevel() != 1)
					{
						BuildingTalentLevelInfo buildingTalentLevelInfo = buildingLevels[i - 1];
						buildingLevels.Insert(i, new BuildingTalentLevelInfo(buildingTalentLevelInfo.GetLevel() + 1, buildingLevels[i - 1]));
					}
				}
			}
		}

		/// <summary>
		/// Returns the position plus one of the first building entry whose upper talent bound
		/// reaches talentLevel, which equals the building level when the lowest configured level is
		/// 1. Example: upper bounds 5, 10, 15 give 2 for talent 7 and 0 for talent 16. Invalid
		/// input logs an error and returns 0.
		/// </summary>
		public int GetNeededBuildingLevel(ScrollRarity rarity, int talentLevel)
		{
			if (talentLevel < 1)
			{
				Debug.LogErrorFormat("GetNeededBuildingLevel: incorrect level => {0}", new object[]
				{
					talentLevel
				});
				return 0;
			}
			int key = (int)rarity;
			if (!m_Info.ContainsKey(key))
			{
				Debug.LogErrorFormat("GetNeededBuildingLevel: incorrect rarity => {0}", new object[]
				{
					rarity.ToString()
				});
				return 0;
			}
			List<BuildingTalentLevelInfo> list = m_Info[key];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].GetTo() >= talentLevel)
				{
					return i + 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Uses a 1-based position into the gap-filled list. Example: upper bounds 5, 10 give 10
		/// for building level 2. Levels past the end log an error and return 0.
		/// </summary>
		public int GetMaxTalentLevel(ScrollRarity rarity, int buildingLevel)
		{
			if (buildingLevel < 1)
			{
				Debug.LogErrorFormat("GetMaxTalentLevelForBuilding: incorrect level => {0}", new object[]
				{
					buildingLevel
				});
				return 0;
			}
			int key = (int)rarity;
			if (!m_Info.ContainsKey(key))
			{
				Debug.LogErrorFormat("GetMaxTalentLevelForBuilding: incorrect rarity => {0}", new object[]
				{
					rarity.ToString()
				});
				return 0;
			}
			List<BuildingTalentLevelInfo> list = m_Info[key];
			if (buildingLevel > list.Count)
			{
				Debug.LogErrorFormat("GetMaxTalentLevelForBuilding: no info for level {0}", new object[]
				{
					buildingLevel
				});
				return 0;
			}
			return list[buildingLevel - 1].GetTo();
		}

		private readonly Dictionary<int, List<BuildingTalentLevelInfo>> m_Info = new Dictionary<int, List<BuildingTalentLevelInfo>>();
	}

	public class BuildingTalentLevelInfo
	{
		public BuildingTalentLevelInfo(int level, SimpleJSONExt.JSONClass data)
		{
			m_From = data["tlevelfrom"].AsInt;
			m_Level = level;
			m_To = data["tlevelto"].AsInt;
		}

		/// <summary>
		/// Copy constructor used by the gap filling: a new level number with the previous entry's
		/// talent bounds.
		/// </summary>
		public BuildingTalentLevelInfo(int level, BuildingTalentLevelInfo info)
		{
			m_From = info.GetFrom();
			m_Level = level;
			m_To = info.GetTo();
		}

		public int GetFrom()
		{
			return m_From;
		}

		public int GetTo()
		{
			return m_To;
		}

		public int GetLevel()
		{
			return m_Level;
		}

		private readonly int m_From;

		private readonly int m_To;

		private readonly int m_Level;
	}

	public class UpgradeScrollsInfo
	{
		/// <summary>
		/// Sorts each rarity's upgrade levels by level but, unlike BuildingTalentLevelsInfo, does
		/// not fill gaps.
		/// </summary>
		public UpgradeScrollsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> kvp in dictionary)
			{
				string key = kvp.Key;
				ScrollRarity scrollRarity = ScrollsInfo.GetScrollRarity(key);
				int key2 = (int)scrollRarity;
				if (!m_Info.ContainsKey(key2))
				{
					m_Info.Add(key2, new List<UpgradeScrollInfo>());
				}
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary2 = kvp.Value["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> kvp2 in dictionary2)
				{
					int level = int.Parse(kvp2.Key);
					m_Info[key2].Add(new UpgradeScrollInfo(level, kvp2.Value["params"].AsObject));
				}
				m_Info[key2].Sort(delegate(UpgradeScrollInfo x, UpgradeScrollInfo y)
				{
					int level2 = x.GetLevel();
					return level2.CompareTo(y.GetLevel());
				});
			}
		}

		/// <summary>
		/// Counts the configured levels for the rarity; the indexer throws KeyNotFoundException for
		/// a rarity without an entry.
		/// </summary>
		public int GetMaxUpgradeLevel(ScrollRarity rarity)
		{
			return m_Info[(int)rarity].Count;
		}

		/// <summary>
		/// Asks for curLevel + 1, so at the top level GetScrollInfo logs an error and returns null.
		/// </summary>
		public UpgradeScrollInfo GetScrollInfoForNextLevel(ScrollRarity rarity, int curLevel)
		{
			return GetScrollInfo(rarity, curLevel + 1);
		}

		/// <summary>
		/// The 1-based list position, not the stored level number, selects the entry. Example with
		/// three entries: levels 1 to 3 are found, while 0 and 4 log an error and return null.
		/// </summary>
		public UpgradeScrollInfo GetScrollInfo(ScrollRarity rarity, int curLevel)
		{
			if (curLevel < 1)
			{
				Debug.LogErrorFormat("GetScrollInfo: incorrect level => {0}", new object[]
				{
					curLevel
				});
				return null;
			}
			int key = (int)rarity;
			if (!m_Info.ContainsKey(key))
			{
				Debug.LogErrorFormat("GetScrollInfo: incorrect rarity => {0}", new object[]
				{
					rarity.ToString()
				});
				return null;
			}
			List<UpgradeScrollInfo> list = m_Info[key];
			if (curLevel > list.Count)
			{
				Debug.LogErrorFormat("GetScrollInfo: no info for level {0}", new object[]
				{
					curLevel
				});
				return null;
			}
			return list[curLevel - 1];
		}

		private readonly Dictionary<int, List<UpgradeScrollInfo>> m_Info = new Dictionary<int, List<UpgradeScrollInfo>>();
	}

	public class UpgradeScrollInfo
	{
		public UpgradeScrollInfo(int level, SimpleJSONExt.JSONClass data)
		{
			m_Time = data["time"].AsInt;
			m_Level = level;
			// The price is parsed from the same params node that holds "time" and "scrollscount".
			m_Price = Price.PriceFromJson(data);
			m_Scrolls = data["scrollscount"].AsInt;
		}

		public Price GetPrice()
		{
			return m_Price;
		}

		public int GetTime()
		{
			return m_Time;
		}

		public int GetScrolls()
		{
			return m_Scrolls;
		}

		public int GetLevel()
		{
			return m_Level;
		}

		private readonly Price m_Price;

		private readonly int m_Time;

		private readonly int m_Scrolls;

		private readonly int m_Level;
	}

	public class FriendsInfo
	{
		/// <summary>
		/// With null data or missing keys, the field initializers keep the defaults of 100 friends
		/// and 20 requests.
		/// </summary>
		public FriendsInfo(SimpleJSONExt.JSONClass data)
		{
			if (data == null)
			{
				return;
			}
			if (data.ContainsKey("max_friends"))
			{
				m_MaxFriends = data["max_friends"].AsInt;
			}
			if (data.ContainsKey("max_friend_req"))
			{
				m_MaxFriendRequests = data["max_friend_req"].AsInt;
			}
		}

		public int GetMaxFriendsCount()
		{
			return m_MaxFriends;
		}

		public int GetMaxFriendRequestsCount()
		{
			return m_MaxFriendRequests;
		}

		private const int DEF_MAX_FRIENDS = 100;

		private const int DEF_MAX_FRIEND_REQUESTS = 20;

		private readonly int m_MaxFriends = DEF_MAX_FRIENDS;

		private readonly int m_MaxFriendRequests = DEF_MAX_FRIEND_REQUESTS;
	}

	public class BonusesInfo
	{
		public BonusesInfo(SimpleJSONExt.JSONClass data)
		{
			// Missing sections still produce a FirstHerosWinBonusInfo, whose reward is zero Unics,
			// so callers never receive null.
			m_DailyBonusesInfo = new DailyBonusesInfo((data == null || !data["childs"].AsObject.ContainsKey("DailyBonuses")) ? null : data["childs"]["DailyBonuses"].AsObject);
		}

		public DailyBonusesInfo GetDailyBonusesInfo()
		{
			return m_DailyBonusesInfo;
		}

		private readonly DailyBonusesInfo m_DailyBonusesInfo;

		public class DailyBonusesInfo
		{
			public DailyBonusesInfo(SimpleJSONExt.JSONClass data)
			{
				m_FirstHerosWinBonusInfo = new FirstHerosWinBonusInfo((data == null || !data["childs"].AsObject.ContainsKey("FirstHeroWin")) ? null : data["childs"]["FirstHeroWin"].AsObject);
			}

			public FirstHerosWinBonusInfo GetFirstHerosWinBonusInfo()
			{
				return m_FirstHerosWinBonusInfo;
			}

			private readonly FirstHerosWinBonusInfo m_FirstHerosWinBonusInfo;

			public class FirstHerosWinBonusInfo
			{
				public FirstHerosWinBonusInfo(SimpleJSONExt.JSONClass data)
				{
					if (data == null)
					{
						m_Price = new Price(PriceType.Unics, 0);
					}
					else
					{
						m_Price = Price.PriceFromJson(data["childs"]["reward"]["params"].AsObject);
					}
				}

				public Price GetReward()
				{
					return m_Price;
				}

				private readonly Price m_Price;
			}
		}
	}

	public class GuildsInfo
	{
        /// <summary>
        /// Ranks are sorted by experience to the next rank, in ascending order.
        /// </summary>
        public GuildsInfo(SimpleJSONExt.JSONNode json)
		{
			SimpleJSONExt.JSONClass jSONClass = json["childs"].AsObject;
			m_Common = new CommonGuildInfo(jSONClass["common"]);
			m_LevelUpsInfo = new GuildLevelUpsInfo(jSONClass["Levelups"]);
			m_Bonuses = new GuildBonusesInfo(jSONClass["Bonuses"]);
			m_RanksInfo = new List<GuildRankInfo>();
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = jSONClass["Ranks"]["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				GuildRankInfo guildRankInfo = new GuildRankInfo(enumVal.Key, enumVal.Value["params"]);
				m_RanksInfo.Add(guildRankInfo);
			}
			m_RanksInfo.Sort(delegate(GuildRankInfo x, GuildRankInfo y)
			{
				int expToNextRank = x.GetExpToNextRank();
				return expToNextRank.CompareTo(y.GetExpToNextRank());
			});
		}

		/// <summary>
		/// Advances by one enum step; Commander, the last value, maps to itself. This relies on the
		/// enum values running 0 to count-1 without gaps, as the Rank enum does.
		/// </summary>
		public GuildRankInfo.Rank GetNextRank(GuildRankInfo.Rank rank)
		{
			if ((int)rank == Enum.GetNames(typeof(GuildRankInfo.Rank)).Length - 1)
			{
				return rank;
			}
			return (GuildRankInfo.Rank)((int)rank + 1);
		}

		public GuildBonusesInfo GetBonusesInfo()
		{
			return m_Bonuses;
		}

		public CommonGuildInfo GetCommonInfo()
		{
			return m_Common;
		}

		public GuildLevelUpsInfo GetLevelUpsInfo()
		{
			return m_LevelUpsInfo;
		}

		public List<GuildRankInfo> GetRanks()
		{
			return m_RanksInfo;
		}

		/// <summary>
		/// A linear search; returns null when the rank has no configured entry.
		/// </summary>
		public GuildRankInfo GetRank(GuildRankInfo.Rank rank)
		{
			for (int i = 0; i < m_RanksInfo.Count; i++)
			{
				if (m_RanksInfo[i].GetRank() == rank)
				{
					return m_RanksInfo[i];
				}
			}
			return null;
		}

		private readonly CommonGuildInfo m_Common;

		private readonly List<GuildRankInfo> m_RanksInfo;

		private readonly GuildLevelUpsInfo m_LevelUpsInfo;

		private readonly GuildBonusesInfo m_Bonuses;

		public class CommonGuildInfo
		{
            /// <summary>
            /// The creation price is parsed from the common params node itself, alongside the
            /// member and coefficient values.
            /// </summary>
            public CommonGuildInfo(SimpleJSONExt.JSONNode json)
			{
				m_LeaguePoints = new Dictionary<int, Dictionary<int, int>>();
				m_PostionCoef = new List<PositionInfo>();
				SimpleJSONExt.JSONClass jSONClass = json["params"].AsObject;
				m_CreationPrice = Price.PriceFromJson(jSONClass);
				m_MaxMembers = jSONClass["max_members"].AsInt;
				m_BonusExpPriceCoef = jSONClass["bonus_exp_price_coef"].AsFloat;
				m_LevelCoef = jSONClass["levelcoef"].AsFloat;
				m_ArenaInfo = new CommonGuildArenaInfo(json["childs"]["arena"]);
				m_PlanetAttackInfo = new CommonGuildPlanetAttackInfo(json["childs"]["planetattack"]);
				m_PartyBonusInfo = new PartyBonusInfo(json["childs"]["partybonus"]);
				SimpleJSONExt.JSONClass jSONClass2 = json["childs"]["leaguepoints"]["childs"].AsObject;
				// Every League enum value is looked up by name; a missing league is logged and
				// skipped, so GetLeaguePoints returns 0 for it. Division keys are parsed as ints,
				// and a repeated key overwrites the earlier one through the indexer.
				foreach (League league in Enum.GetValues(typeof(League)))
				{
					string text = league.ToString();
					int num = (int)league;
					if (jSONClass2.ContainsKey(text))
					{
						Dictionary<string, SimpleJSONExt.JSONNode> dictionary = jSONClass2[text]["childs"].AsObject.GetDictionary();
						foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
						{
							int key = int.Parse(enumVal.Key);
							int asInt = enumVal.Value["params"]["leaguepoints"].AsInt;
							if (!m_LeaguePoints.ContainsKey(num))
							{
								m_LeaguePoints.Add(num, new Dictionary<int, int>());
							}
							m_LeaguePoints[num][key] = asInt;
						}
					}
					else
					{
						Debug.LogErrorFormat("CommonGuildInfo: no league {0} ", new object[]
						{
							text
						});
					}
				}
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary2 = json["childs"]["positionpoints"]["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal2 in dictionary2)
				{
					SimpleJSONExt.JSONClass jSONClass3 = enumVal2.Value["params"].AsObject;
					int asInt2 = jSONClass3["posfrom"].AsInt;
					int asInt3 = jSONClass3["posto"].AsInt;
					float asFloat = jSONClass3["coefficient"].AsFloat;
					m_PostionCoef.Add(new PositionInfo(asInt2, asInt3, asFloat));
				}
			}

			public List<PositionInfo> GetPositionsCoef()
			{
				return m_PostionCoef;
			}

			/// <summary>
			/// Returns the coefficient of the first inclusive position range containing pos, or 0
			/// when none does.
			/// </summary>
			public float GetPositionCoef(int pos)
			{
				for (int i = 0; i < m_PostionCoef.Count; i++)
				{
					if (pos >= m_PostionCoef[i].GetFrom() && pos <= m_PostionCoef[i].GetTo())
					{
						return m_PostionCoef[i].GetCoefficient();
					}
				}
				return 0f;
			}

			/// <summary>
			/// Returns 0 when either the league or the division has no entry.
			/// </summary>
			public int GetLeaguePoints(League league, int division)
			{
				int key = (int)league;
				if (!m_LeaguePoints.ContainsKey(key))
				{
					return 0;
				}
				if (!m_LeaguePoints[key].ContainsKey(division))
				{
					return 0;
				}
				return m_LeaguePoints[key][division];
			}

			public float GetLevelCoefficient()
			{
				return m_LevelCoef;
			}

			/// <summary>
			/// Level 0 returns the base limit. Otherwise the summed MembersLimit bonuses of levels
			/// 1 to guildLevel are added, read through the static singleton. Example: base 20 with
			/// bonuses 0, 5, 5 gives 30 at level 3. A level beyond the configured ones adds
			/// nothing.
			/// </summary>
			public int GetMaxMembersCount(int guildLevel = 0)
			{
				int num = m_MaxMembers;
				if (guildLevel != 0)
				{
					num += GetGuildsInfo().GetBonusesInfo().GetSummaryBonus(GuildBonusesInfo.GuildBonusInfo.GuildBonus.MembersLimit, guildLevel);
				}
				return num;
			}

			public float GetBonusExpPriceCoef()
			{
				return m_BonusExpPriceCoef;
			}

			public Price GetCreationPrice()
			{
				return m_CreationPrice;
			}

			public CommonGuildArenaInfo GetArenaInfo()
			{
				return m_ArenaInfo;
			}

			public CommonGuildPlanetAttackInfo GetPlanetAttackInfo()
			{
				return m_PlanetAttackInfo;
			}

			public PartyBonusInfo GetPartyBonusInfo()
			{
				return m_PartyBonusInfo;
			}

			private readonly Price m_CreationPrice;

			private readonly CommonGuildArenaInfo m_ArenaInfo;

			private readonly CommonGuildPlanetAttackInfo m_PlanetAttackInfo;

			private readonly PartyBonusInfo m_PartyBonusInfo;

			private readonly int m_MaxMembers;

			private readonly float m_LevelCoef;

			private readonly float m_BonusExpPriceCoef;

			private readonly Dictionary<int, Dictionary<int, int>> m_LeaguePoints;

			private readonly List<PositionInfo> m_PostionCoef;

			public class PositionInfo
			{
				public PositionInfo(int from, int to, float coef)
				{
					m_From = from;
					m_To = to;
					m_Coef = coef;
				}

				public float GetCoefficient()
				{
					return m_Coef;
				}

				public int GetFrom()
				{
					return m_From;
				}

				public int GetTo()
				{
					return m_To;
				}

				private readonly int m_From;

				private readonly int m_To;

				private readonly float m_Coef;
			}

			public class PartyBonusInfo
			{
				/// <summary>
				/// The entry for one member is preset to 1, so a JSON key "1" would make Add throw
				/// ArgumentException.
				/// </summary>
				public PartyBonusInfo(SimpleJSONExt.JSONNode data)
				{
					m_Bonus = new Dictionary<int, float>();
					m_Bonus.Add(1, 1f);
					Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
					foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
					{
						m_Bonus.Add(int.Parse(enumVal.Key), enumVal.Value["params"]["coefficient"].AsFloat);
					}
				}

				/// <summary>
				/// Member counts without an entry get 1, a neutral multiplier.
				/// </summary>
				public float GetBonus(int count)
				{
					return m_Bonus.ContainsKey(count) ? m_Bonus[count] : 1f;
				}

				private readonly Dictionary<int, float> m_Bonus;
			}

			public class CommonGuildArenaInfo
			{
                public CommonGuildArenaInfo(SimpleJSONExt.JSONNode json)
				{
					SimpleJSONExt.JSONClass jSONClass = json["params"].AsObject;
					m_ExpWin = jSONClass["exp_win"].AsInt;
					m_ExpLose = jSONClass["exp_lose"].AsInt;
					m_ExpDraw = jSONClass["exp_draw"].AsInt;
				}

				public int GetExpForWin()
				{
					return m_ExpWin;
				}

				public int GetExpForLose()
				{
					return m_ExpLose;
				}

				public int GetExpForDraw()
				{
					return m_ExpDraw;
				}

				private readonly int m_ExpWin;

				private readonly int m_ExpLose;

				private readonly int m_ExpDraw;
			}

            public class CommonGuildPlanetAttackInfo
			{
                public CommonGuildPlanetAttackInfo(SimpleJSONExt.JSONNode json)
				{
					SimpleJSONExt.JSONClass jSONClass = json["params"].AsObject;
					m_ExpWin = jSONClass["exp_win"].AsInt;
					m_ExpLose = jSONClass["exp_lose"].AsInt;
				}

				public int GetExpForWin()
				{
					return m_ExpWin;
				}

				public int GetExpForLose()
				{
					return m_ExpLose;
				}

				private readonly int m_ExpWin;

				private readonly int m_ExpLose;
			}
		}

		public class GuildBonusesInfo
		{
			/// <summary>
			/// Sorted by level so that position i holds level i+1, which GetSummaryBonus and
			/// GetBonuses(int) rely on.
			/// </summary>
			public GuildBonusesInfo(SimpleJSONExt.JSONNode data)
			{
				m_Info = new List<GuildLevelBonusInfo>();
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
				{
					m_Info.Add(new GuildLevelBonusInfo(int.Parse(enumVal.Key), enumVal.Value.AsObject));
				}
				m_Info.Sort(delegate(GuildLevelBonusInfo x, GuildLevelBonusInfo y)
				{
					int level = x.GetLevel();
					return level.CompareTo(y.GetLevel());
				});
			}

			/// <summary>
			/// Sums, over the first `level` entries, the first matching value in each level.
			/// ScrollTaskTimeLeft is excluded because it needs a group. Example: MembersLimit
			/// values 3 and 4 at levels 1 and 2 give 7 at level 2. Level 0 or a level beyond the
			/// list gives 0.
			/// </summary>
			public int GetSummaryBonus(GuildBonusInfo.GuildBonus bonus, int level)
			{
				if (bonus == GuildBonusInfo.GuildBonus.ScrollTaskTimeLeft)
				{
					return 0;
				}
				if (level > m_Info.Count || level == 0)
				{
					return 0;
				}
				int num = 0;
				for (int i = 0; i < level; i++)
				{
					num += m_Info[i].GetBonusValue(bonus);
				}
				return num;
			}

			/// <summary>
			/// Handles only ScrollTaskTimeLeft and sums every matching entry of the requested group
			/// in levels 1 to `level`. Entries that are not GuildTimeLeftBonusInfo are logged and
			/// skipped.
			/// </summary>
			public int GetSummaryBonus(GuildBonusInfo.GuildBonus bonus, int level, ScrollTaskGroup group)
			{
				if (bonus != GuildBonusInfo.GuildBonus.ScrollTaskTimeLeft)
				{
					return 0;
				}
				if (level > m_Info.Count || level == 0)
				{
					return 0;
				}
				int num = 0;
				for (int i = 0; i < level; i++)
				{
					List<GuildBonusInfo> info = m_Info[i].GetInfo();
					for (int j = 0; j < info.Count; j++)
					{
						if (info[j].GetBonus() == bonus)
						{
							GuildTimeLeftBonusInfo guildTimeLeftBonusInfo = info[j] as GuildTimeLeftBonusInfo;
							if (guildTimeLeftBonusInfo == null)
							{
								Debug.LogErrorFormat("GetSummaryBonus: null time left bonus for level {0} and group {1}", new object[]
								{
									level,
									group.ToString()
								});
							}
							else
							{
								if (guildTimeLeftBonusInfo.GetGroup() != group)
								{
									continue;
								}
								num += guildTimeLeftBonusInfo.GetValue();
							}
						}
					}
				}
				return num;
			}

			public List<GuildLevelBonusInfo> GetBonuses()
			{
				return m_Info;
			}

			/// <summary>
			/// Uses a 1-based level; 0 or a level beyond the list returns null.
			/// </summary>
			public GuildLevelBonusInfo GetBonuses(int level)
			{
				if (level > m_Info.Count || level == 0)
				{
					return null;
				}
				return m_Info[level - 1];
			}

			private readonly List<GuildLevelBonusInfo> m_Info;

			public class GuildLevelBonusInfo
			{
				/// <summary>
				/// ScrollTaskTimeLeft entries become GuildTimeLeftBonusInfo so that they carry
				/// their task group; all others use the base class. A level without children gets
				/// an empty list.
				/// </summary>
				public GuildLevelBonusInfo(int lvl, SimpleJSONExt.JSONClass levelInfo)
				{
					m_Info = new List<GuildBonusInfo>();
					m_Level = lvl;
					if (levelInfo.ContainsKey("childs") && levelInfo["childs"].Count > 0)
					{
						Dictionary<string, SimpleJSONExt.JSONNode> dictionary = levelInfo["childs"].AsObject.GetDictionary();
						foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
						{
							GuildBonusInfo.GuildBonus guildBonus = EnumHelper.ParseEnum<GuildBonusInfo.GuildBonus>((string)enumVal.Value["params"]["guildbonus"]);
							if (guildBonus != GuildBonusInfo.GuildBonus.ScrollTaskTimeLeft)
							{
								m_Info.Add(new GuildBonusInfo(enumVal.Value["params"].AsObject));
								continue;
							}
							m_Info.Add(new GuildTimeLeftBonusInfo(enumVal.Value["params"].AsObject));
							continue;
						}
					}
				}

				/// <summary>
				/// Only the first entry with this bonus type in the level counts.
				/// </summary>
				public int GetBonusValue(GuildBonusInfo.GuildBonus bonus)
				{
					for (int i = 0; i < m_Info.Count; i++)
					{
						if (m_Info[i].GetBonus() == bonus)
						{
							return m_Info[i].GetValue();
						}
					}
					return 0;
				}

				public int GetLevel()
				{
					return m_Level;
				}

				public List<GuildBonusInfo> GetInfo()
				{
					return m_Info;
				}

				private readonly int m_Level;

				private readonly List<GuildBonusInfo> m_Info;
			}

			public class GuildBonusInfo
			{
				public GuildBonusInfo(SimpleJSONExt.JSONClass ps)
				{
					m_Value = ps["guildbonusvalue"].AsInt;
					m_Bonus = EnumHelper.ParseEnum<GuildBonus>(ps["guildbonus"]);
				}

				public int GetValue()
				{
					return m_Value;
				}

				public GuildBonus GetBonus()
				{
					return m_Bonus;
				}

				private readonly int m_Value;

				private readonly GuildBonus m_Bonus;

				public enum GuildBonus
				{
					CoreMiningSpeed,
					CoreStorageSize,
					ArenaChest,
					MembersLimit,
					PlanetMovementSpeed,
					ScrollTaskTimeLeft
				}
			}

			public class GuildTimeLeftBonusInfo : GuildBonusInfo
			{
				public GuildTimeLeftBonusInfo(SimpleJSONExt.JSONClass ps) : base(ps)
				{
					m_Group = EnumHelper.ParseEnum<ScrollTaskGroup>(ps["scroll_task_group"]);
				}

				public ScrollTaskGroup GetGroup()
				{
					return m_Group;
				}

				private readonly ScrollTaskGroup m_Group;
			}
		}

		public class GuildLevelUpsInfo
		{
			/// <summary>
			/// After sorting, each level's cumulative experience is the previous level's total plus
			/// the experience that level needs. Example: needs of 100, 200, 300 for levels 1 to 3
			/// give totals 0, 100, 300.
			/// </summary>
			public GuildLevelUpsInfo(SimpleJSONExt.JSONNode data)
			{
				m_Info = new List<GuildLevelUpInfo>();
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
				{
					m_Info.Add(new GuildLevelUpInfo(int.Parse(enumVal.Key), enumVal.Value["params"]));
				}
				m_Info.Sort(delegate(GuildLevelUpInfo x, GuildLevelUpInfo y)
				{
					int level = x.GetLevel();
					return level.CompareTo(y.GetLevel());
				});
				for (int i = 1; i < m_Info.Count; i++)
				{
					m_Info[i].SetSummaryExpToThisLevel(m_Info[i - 1].GetSummaryExpToThisLevel() + m_Info[i - 1].GetExpNeededForNextLevel());
				}
			}

			/// <summary>
			/// A level of 0 or less is clamped to the first entry; a level beyond the list returns
			/// null.
			/// </summary>
			public GuildLevelUpInfo GetLevelUpInfo(int level)
			{
				if (m_Info.Count < level)
				{
					return null;
				}
				return m_Info[Mathf.Max(level - 1, 0)];
			}

			private readonly List<GuildLevelUpInfo> m_Info;

			public class GuildLevelUpInfo
			{
				public GuildLevelUpInfo(int lvl, SimpleJSONExt.JSONNode ps)
				{
					m_Level = lvl;
					m_ExpToNextLevel = ps["count"].AsInt;
					// Zero until the cumulative pass in GuildLevelUpsInfo sets it; it is the only
					// mutable field here.
					m_SummaryExpToThisLevel = 0;
				}

				public void SetSummaryExpToThisLevel(int exp)
				{
					m_SummaryExpToThisLevel = exp;
				}

				public int GetLevel()
				{
					return m_Level;
				}

				public int GetExpNeededForNextLevel()
				{
					return m_ExpToNextLevel;
				}

				public int GetSummaryExpToThisLevel()
				{
					return m_SummaryExpToThisLevel;
				}

				private readonly int m_Level;

				private readonly int m_ExpToNextLevel;

				private int m_SummaryExpToThisLevel;
			}
		}

		public class GuildRankInfo
		{
			public GuildRankInfo(string name, SimpleJSONExt.JSONNode ps)
			{
				m_Name = name;
				m_Coefficient = ps["coefficient"].AsFloat;
				m_MaxExpBuy = ps["max_buy_exp"].AsInt;
				m_MaxExpGive = ps["max_give_exp"].AsInt;
				m_Rank = EnumHelper.ParseEnum<Rank>(ps["rank"]);
				m_ExpToNextRank = ps["exp"].AsInt;
				m_BonusExp = ps["bonus_exp"].AsInt;
			}

			public Rank GetRank()
			{
				return m_Rank;
			}

			public string GetName()
			{
				return m_Name;
			}

			public float GetCoefficient()
			{
				return m_Coefficient;
			}

			public int GetExpToNextRank()
			{
				return m_ExpToNextRank;
			}

			public int GetMaxExpGivePerDay()
			{
				return m_MaxExpGive;
			}

			public int GetBonusExp()
			{
				return m_BonusExp;
			}

			public int GetMaxExpToBuyPerDay()
			{
				return m_MaxExpBuy;
			}

			private readonly string m_Name;

			private readonly float m_Coefficient;

			private readonly int m_MaxExpGive;

			private readonly int m_MaxExpBuy;

			private readonly Rank m_Rank;

			private readonly int m_ExpToNextRank;

			private readonly int m_BonusExp;

			public static Rank DEFAULT_RANK = Rank.Novice;

			public enum Rank
			{
				Novice,
				Private,
				Corporal,
				Sergeant,
				FirstLieutenan,
				Captain,
				Major,
				Colonel,
				General,
				Commander
			}
		}
	}

	public class PlanetAttack
	{
		/// <summary>
		/// "first", "second" and "third" are integer percents divided by 100, so 30 becomes 0.3.
		/// The win threshold is fixed at 99.9 rather than read from JSON, and "duration" is read as
		/// a float and truncated.
		/// </summary>
		public PlanetAttack(SimpleJSONExt.JSONNode json)
		{
			m_MineResources = json["mineresource"].AsFloat;
			m_StorageResources = json["storageresources"].AsFloat;
			m_Duration = (int)json["duration"].AsFloat;
			m_ReturningTime = json["time"].AsFloat;
			m_MinValueForWin = 99.9f;
			m_TargetSelectionTime = json["cd"].AsFloat;
			m_Shield1Star = json["shield_1star"].AsInt;
			m_Shield2Stars = json["shield_2stars"].AsInt;
			m_Shield3Stars = json["shield_3stars"].AsInt;
			m_RevengeDays = json["revengeDays"].AsInt;
			m_MainHouseLvlToAttack = json["levelrequired"].AsInt;
			m_PriceBaseValue = json["basevalue"].AsInt;
			m_PricePerLevelValue = json["perlevelvalue"].AsInt;
			m_DropChance = json["drop"].AsFloat;
			m_FirstPercent = (float)json["first"].AsInt / 100f;
			m_SecondPercent = (float)json["second"].AsInt / 100f;
			m_ThirdPercent = (float)json["third"].AsInt / 100f;
		}

		public int GetRevengeDays()
		{
			return m_RevengeDays;
		}

		public int GetMainHouseLvlToAttack()
		{
			return m_MainHouseLvlToAttack;
		}

		/// <summary>
		/// The initializers are replaced by the constructor's assignments.
		/// </summary>
		public float m_MineResources = 0.5f;
		public float m_StorageResources = 0.2f;
		public int m_Duration;
		public float m_ReturningTime;
		public float m_MinValueForWin;
		public float m_TargetSelectionTime;
		public int m_Shield1Star;
		public int m_Shield2Stars;
		public int m_Shield3Stars;
		public int m_PriceBaseValue;
		public int m_PricePerLevelValue;
		public float m_DropChance;
		public float m_FirstPercent;
		public float m_SecondPercent;
		public float m_ThirdPercent;
		private int m_RevengeDays;
		private int m_MainHouseLvlToAttack;
	}

	private class ResourcesPrice
	{
		public ResourcesPrice(SimpleJSONExt.JSONNode json)
		{
			m_A = json["effectvalue"].AsFloat;
			m_N = json["powerscale"].AsFloat;
			m_180 = json["first"].AsInt;
			m_600 = json["second"].AsInt;
			m_1200 = json["third"].AsInt;
			m_BoostDuration = json["duration"].AsInt;
			m_BoostScale = json["boost"].AsFloat;
		}

		/// <summary>
		/// A piecewise curve: a power curve below m_180, then a linear segment reaching 600 at
		/// m_600, then a linear segment reaching 1200 at m_1200 and continuing beyond it. The
		/// segments meet: m_180 prices at 180 and m_600 at 600. Example with the initializer
		/// values: 6000 gives 420/8000*4000 + 180 = 390, and 20000 gives 600/20000*10000 + 600 =
		/// 900.
		/// </summary>
		public int GetPriceForResources(int count)
		{
			if (count >= m_600)
			{
				return (int)(600f / (float)(m_1200 - m_600) * (float)(count - m_600) + 600f);
			}
			if (count >= m_180)
			{
				return (int)(420f / (float)(m_600 - m_180) * (float)(count - m_180) + 180f);
			}
			// The 1.1 floor truncates to 1, so small counts, including 0, cost at least 1.
			return (int)Mathf.Max(1.1f, Mathf.Pow((float)count / m_A, 1f / m_N));
		}

		public float m_A = 1.39f;

		public float m_N = 1.4f;

		public int m_180 = 2000;

		public int m_600 = 10000;

		public int m_1200 = 30000;

		public int m_BoostDuration = 86400;

		public float m_BoostScale = 2f;
	}

	private class SpeedUpPrice
	{
		public SpeedUpPrice(SimpleJSONExt.JSONNode json)
		{
			m_MinutePrice = json["priceminute"].AsInt;
			m_HourPrice = json["pricehour"].AsInt;
			m_DayPrice = json["priceday"].AsInt;
			m_WeekPrice = json["priceweek"].AsInt;
		}

		/// <summary>
		/// A piecewise linear curve through the configured minute, hour, day and week prices: under
		/// 60 s it charges the flat minute price, then interpolates over 3540 s (60 to 3600), 82800
		/// s (3600 to 86400) and 518400 s (86400 to 604800), continuing on the last slope past a
		/// week. Integer math truncates. Example with the initializer values: 1830 s gives
		/// 19*1770/3540 + 1 = 10.
		/// </summary>
		public int GetPriceForTime(int time)
		{
			if (time <= 0)
			{
				return 0;
			}
			if (time < 60)
			{
				return m_MinutePrice;
			}
			if (time < 3600)
			{
				return (m_HourPrice - m_MinutePrice) * (time - 60) / 3540 + m_MinutePrice;
			}
			if (time < 86400)
			{
				return (m_DayPrice - m_HourPrice) * (time - 3600) / 82800 + m_HourPrice;
			}
			return (m_WeekPrice - m_DayPrice) * (time - 86400) / 518400 + m_DayPrice;
		}

		public int m_MinutePrice = 1;

		public int m_HourPrice = 20;

		public int m_DayPrice = 260;

		public int m_WeekPrice = 1000;
	}

	private class SpeedHack
	{
		public SpeedHack(SimpleJSONExt.JSONNode json)
		{
			m_PunishmentDuration = json["duration"].AsFloat;
			m_AllowedSpeedover = json["effectvalue"].AsFloat;
		}

		public float m_PunishmentDuration;

		public float m_AllowedSpeedover;
	}

	private class Subscription
	{
		/// <summary>
		/// The slot order matches SubsPeriod: Day, Week, Month.
		/// </summary>
		public Subscription(SimpleJSONExt.JSONClass json)
		{
			m_Price = new int[3];
			m_Price[0] = json["priceday"].AsInt;
			m_Price[1] = json["priceweek"].AsInt;
			m_Price[2] = json["pricemonth"].AsInt;
		}

		public int GetPrice(SubsPeriod period)
		{
			return m_Price[(int)period];
		}

		public int[] m_Price;
	}

	private class ItemsParameters
	{
		/// <summary>
		/// Short keys map to fields: "_pl" keys are per-level increments, "pntr" is penetration,
		/// "min_l"/"max_l" bound the random level offset and "slot" is the default item slot count.
		/// </summary>
		public ItemsParameters(SimpleJSONExt.JSONClass json)
		{
			Armor_Base = json["armor"].AsInt;
			Armor_PerLevel = json["armor_pl"].AsInt;
			Resistance_Base = json["resistance"].AsInt;
			Resistance_PerLevel = json["resistance_pl"].AsInt;
			CritHaste_Base = json["crit"].AsInt;
			CritHaste_PerLevel = json["critper_pl"].AsInt;
			Penetration_Base = json["pntr"].AsInt;
			Penetration_PerLevel = json["pntr_pl"].AsInt;
			HitPointsPerStamina = json["stamina"].AsInt;
			MinLevel = json["min_l"].AsInt;
			MaxLevel = json["max_l"].AsInt;
			DefaultItemsCount = json["slot"].AsInt;
		}

		public int MinLevel;

		public int Armor_Base = 50;

		public int Armor_PerLevel = 20;

		public int Resistance_Base = 100;

		public int Resistance_PerLevel = 40;

		public int CritHaste_Base = 150;

		public int CritHaste_PerLevel = 60;

		public int Penetration_Base = 100;

		public int Penetration_PerLevel = 40;

		public int HitPointsPerStamina = 5;

		public int MaxLevel = 2;

		public int DefaultItemsCount = 2;
	}

	private class CharacterParams
	{
		/// <summary>
		/// Reads the regular name, ball flight distance, auto-attack distance ("base"), vision
		/// radius and cast vision radius ("cdist").
		/// </summary>
		public CharacterParams(SimpleJSONExt.JSONClass json)
		{
			m_RegularName = (string)json["name"];
			m_DefaultBallFlightDistance = json["distance"].AsFloat;
			m_AutoAttackDistance = json["base"].AsFloat;
			m_AutoAttackDistanceSqr = m_AutoAttackDistance * m_AutoAttackDistance;
			m_VisionRadius = json["vision"].AsFloat;
			m_VisionCastRadius = json["cdist"].AsFloat;
		}

		public string m_RegularName;

		public float m_DefaultBallFlightDistance;

		public float m_AutoAttackDistance;

		public float m_AutoAttackDistanceSqr;

		public float m_VisionRadius;

		public float m_VisionCastRadius;
	}

	private class Energy
	{
		public Energy(SimpleJSONExt.JSONNode json)
		{
			m_ProductionRate = json["productionrate"].AsInt;
			m_Capacity = json["capacity"].AsInt;
			m_PriceMinute = json["priceminute"].AsInt;
		}

		public int m_ProductionRate;

		public int m_Capacity;

		public int m_PriceMinute;
	}

	private class WinRateSettings
	{
		public WinRateSettings(SimpleJSONExt.JSONNode json)
		{
			m_WinsCountToShow = json["first"].AsInt;
			m_GamesCountToShow = json["second"].AsInt;
		}

		public int m_WinsCountToShow;

		public int m_GamesCountToShow;
	}

	public class ChatMessageColor
	{
		/// <summary>
		/// The name color comes from "color" and the background from "text". The optional
		/// "textsecond" falls back to the first background color.
		/// </summary>
		public ChatMessageColor(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_NameColor = ((string)jSONClass["color"]).FromHex();
			m_BgColorFirst = ((string)jSONClass["text"]).FromHex();
			m_BgColorSecond = ((!jSONClass.ContainsKey("textsecond")) ? m_BgColorFirst : ((string)jSONClass["textsecond"]).FromHex());
		}

		public readonly Color m_NameColor;
		public readonly Color m_BgColorFirst;
		public readonly Color m_BgColorSecond;
	}

	public class ChatMessageColors
	{
		/// <summary>
		/// The default color comes from this section's own params, and child entries override it
		/// per privilege status. A repeated status overwrites the earlier one through the indexer.
		/// </summary>
		public ChatMessageColors(SimpleJSONExt.JSONClass data)
		{
			m_ChatMessageColors = new Dictionary<PlayerPrivileges.Status, ChatMessageColor>();
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"].AsObject.GetDictionary();
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			m_MyNameColor = ((string)jSONClass["textthird"]).FromHex();
			m_MyCoGuildNameColor = ((string)jSONClass["textfourth"]).FromHex();
			m_DefaultChatMessageColor = new ChatMessageColor(data);
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				SimpleJSONExt.JSONClass jSONClass2 = enumVal.Value["params"].AsObject;
				PlayerPrivileges.Status key = EnumHelper.ParseEnum<PlayerPrivileges.Status>((string)jSONClass2["playerprivilegestatus"]);
				ChatMessageColor value = new ChatMessageColor(enumVal.Value.AsObject);
				m_ChatMessageColors[key] = value;
			}
		}

		/// <summary>
		/// Statuses without an override get the default color.
		/// </summary>
		public ChatMessageColor GetChatMessageColor(PlayerPrivileges.Status status)
		{
			return (!m_ChatMessageColors.ContainsKey(status)) ? m_DefaultChatMessageColor : m_ChatMessageColors[status];
		}

		public ChatMessageColor GetDefaultChatMessageColor()
		{
			return m_DefaultChatMessageColor;
		}

		private readonly ChatMessageColor m_DefaultChatMessageColor;
		private readonly Dictionary<PlayerPrivileges.Status, ChatMessageColor> m_ChatMessageColors;
		public readonly Color m_MyNameColor;
		public readonly Color m_MyCoGuildNameColor;
	}

	public class WinInfromationLink : IComparable<WinInfromationLink>
	{
		public WinInfromationLink(SimpleJSONExt.JSONNode json)
		{
			SimpleJSONExt.JSONClass jSONClass = json["params"].AsObject;
			m_Enable = jSONClass["enable"].AsBool;
			m_SortId = jSONClass["id"].AsInt;
			m_SocialNetId = jSONClass["first"].AsInt;
			m_TextLocal = (string)jSONClass["name"];
			m_Link = (string)jSONClass["text"];
			// "default" is optional; without it the link is not treated as a rate link.
			m_IsRate = jSONClass.ContainsKey("default") ? jSONClass["default"].AsBool : false;
		}

		/// <summary>
		/// Orders links by m_SortId; any instance sorts after null.
		/// </summary>
		public int CompareTo(WinInfromationLink other)
		{
			if (other == null)
			{
				return 1;
			}
			return m_SortId.CompareTo(other.m_SortId);
		}

		public override string ToString()
		{
			return string.Format("WinInfromationLink(Enable={0} Sortid={1} SocialNet={2} TextLocal={3} Link={4})", new object[]
			{
				m_Enable,
				m_SortId,
				m_SocialNetId,
				m_TextLocal,
				m_Link
			});
		}

		public readonly int m_SocialNetId;
		public readonly bool m_Enable;
		public readonly string m_TextLocal;
		public readonly int m_SortId;
		public readonly string m_Link;
		public readonly bool m_IsRate;
	}

	private class WinInfromationLinks
	{
		/// <summary>
		/// With null input or no childs, the list stays null. Otherwise disabled entries are
		/// dropped and the rest are kept in JSON order, without sorting.
		/// </summary>
		public WinInfromationLinks(SimpleJSONExt.JSONClass json)
		{
			if (json == null || !json.ContainsKey("childs"))
			{
				return;
			}
			m_InfromationLinks = new List<WinInfromationLink>();
			SimpleJSONExt.JSONClass jSONClass = json["childs"].AsObject;
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in jSONClass.GetDictionary())
			{
				if (enumVal.Value != null)
				{
					WinInfromationLink winInfromationLink = new WinInfromationLink(enumVal.Value);
					if (winInfromationLink.m_Enable)
					{
						m_InfromationLinks.Add(winInfromationLink);
					}
				}
			}
		}

		public List<WinInfromationLink> InfromationLinks
		{
			get
			{
				return m_InfromationLinks;
			}
		}

		private readonly List<WinInfromationLink> m_InfromationLinks;
	}

	public class BuildersInfo
	{
		/// <summary>
		/// Position 0 holds 0 for the first builder, and positions 1 to 4 hold "second" to "fifth",
		/// each truncated to ushort.
		/// </summary>
		public BuildersInfo(SimpleJSONExt.JSONClass data)
		{
			m_MaxBuildersCount = (short)data["count"].AsInt;
			m_Price.Add(0);
			m_Price.Add((ushort)data["second"].AsInt);
			m_Price.Add((ushort)data["third"].AsInt);
			m_Price.Add((ushort)data["fourth"].AsInt);
			m_Price.Add((ushort)data["fifth"].AsInt);
		}

		public short GetMaxBuildersCount()
		{
			return m_MaxBuildersCount;
		}

		/// <summary>
		/// number is a 1-based builder index. Example with a maximum of 4: GetPrice(3) returns the
		/// "third" price, while 1, 5 and 6 return 0.
		/// </summary>
		public ushort GetPrice(int number)
		{
			if (number <= 1 || number > 5 || number > (int)m_MaxBuildersCount)
			{
				return 0;
			}
			return m_Price[number - 1];
		}

		private short m_MaxBuildersCount;

		private List<ushort> m_Price = new List<ushort>();
	}

	private class MobParams
	{
		public MobParams(SimpleJSONExt.JSONNode json)
		{
			m_BallsVelocityScale = json["effectvalue"].AsFloat;
			m_PlayersBasicVelocity = json["velocity"].AsFloat;
		}

		public float m_BallsVelocityScale;

		public float m_PlayersBasicVelocity = 5f;
	}

	private class TestParams
	{
		public TestParams(SimpleJSONExt.JSONNode json)
		{
			m_TestLevel = json["l"].AsInt;
		}

		public int m_TestLevel;
	}

	public class ArenaInfo
	{
		/// <summary>
		/// The generic keys map as follows: "first", "second" and "third" are kill-streak
		/// thresholds; "win" and "min" are the maximum and minimum victory stones; "lose" is the
		/// stones for a loss; "hitpoints" is truncated to a byte.
		/// </summary>
		public ArenaInfo(SimpleJSONExt.JSONNode json)
		{
			m_StreakPeriod = json["streak"].AsInt;
			m_PriceBase = json["price"].AsInt;
			m_PricePerLevel = json["price_pl"].AsInt;
			m_RanAwayPenaltyDuration = json["ranaway"].AsInt;
			m_BotsScale = json["scale"].AsFloat;
			m_DamageTime = json["damage_time"].AsInt;
			m_StoneForLose = json["lose"].AsInt;
			m_MinStoneForVictory = json["min"].AsInt;
			m_MaxStoneForVictory = json["win"].AsInt;
			m_DominatingKills = json["first"].AsInt;
			m_UnstopableKills = json["second"].AsInt;
			m_UnnyGodKills = json["third"].AsInt;
			m_BonusUnicoinsForRandomArena = json["unicoinsForRandom"].AsInt;
			m_ResurrectionPercentage = (byte)json["hitpoints"].AsInt;
		}

		public int GetBonusUnicoinsForRandomArena()
		{
			return m_BonusUnicoinsForRandomArena;
		}

		/// <summary>
		/// The base plus level times the per-level price, with no offset for the first level.
		/// Example: base 50, per-level 10 and level 3 give 80.
		/// </summary>
		public int GetPriceForLevel(int level)
		{
			return m_PriceBase + level * m_PricePerLevel;
		}

		public int m_StreakPeriod;

		private int m_PriceBase;

		private int m_PricePerLevel;

		public int m_RanAwayPenaltyDuration;

		public float m_BotsScale;

		public int m_DamageTime;

		public int m_StoneForLose;

		public int m_MinStoneForVictory;

		public int m_MaxStoneForVictory;

		public int m_DominatingKills;

		public int m_UnstopableKills;

		public int m_UnnyGodKills;

		public int m_BonusUnicoinsForRandomArena;

		public byte m_ResurrectionPercentage;
	}

	public class QuestsInfo
	{
		/// <summary>
		/// The active-quest limit comes from params.maxactiveq; the "Tasks" child is optional.
		/// </summary>
		public QuestsInfo(SimpleJSONExt.JSONClass data)
		{
			SimpleJSONExt.JSONNode jSONNode = data["params"];
			MaxActiveQuests = jSONNode["maxactiveq"].AsInt;
			SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
			m_TasksInfo = new TasksInfo((jSONClass == null || !jSONClass.ContainsKey("Tasks")) ? null : jSONClass["Tasks"].AsObject);
		}

		public int MaxActiveQuests { get; private set; }

		public TasksInfo GetTasksInfo()
		{
			return m_TasksInfo;
		}

		private readonly TasksInfo m_TasksInfo;

		public class TasksInfo
		{
			/// <summary>
			/// Without data, the reset price list is empty and the maximum number of resets stays
			/// 0.
			/// </summary>
			public TasksInfo(SimpleJSONExt.JSONClass data)
			{
				if (data == null)
				{
					m_ResetPrice = new List<Price>();
					return;
				}
				SimpleJSONExt.JSONClass jSONClass = data["childs"].AsObject;
				SimpleJSONExt.JSONClass jSONClass2 = jSONClass["Reset"].AsObject;
				SimpleJSONExt.JSONClass jSONClass3 = jSONClass2["params"].AsObject;
				m_MaxResetsPerdayPerTask = jSONClass3["max"].AsInt;
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary = jSONClass2["childs"].AsObject.GetDictionary();
				// The list is pre-sized to the child count and filled by 1-based keys, so the keys
				// must be 1 to count; any other key throws ArgumentOutOfRangeException.
				m_ResetPrice = new List<Price>(new Price[dictionary.Count]);
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
				{
					m_ResetPrice[int.Parse(enumVal.Key) - 1] = Price.PriceFromJson(enumVal.Value["params"].AsObject);
				}
			}

			public int GetMaxResetsPerDayPerTask()
			{
				return m_MaxResetsPerdayPerTask;
			}

			/// <summary>
			/// Attempts are 1-based; an attempt at or beyond the list length gets the last price.
			/// Example with three prices: attempt 2 gives the second, and attempts 3 or 7 give the
			/// third.
			/// </summary>
			public Price GetPriceForReset(int attempt)
			{
				if (m_ResetPrice.Count <= attempt)
				{
					return m_ResetPrice[m_ResetPrice.Count - 1];
				}
				return m_ResetPrice[attempt - 1];
			}

			private readonly int m_MaxResetsPerdayPerTask;

			private readonly List<Price> m_ResetPrice;
		}
	}

    public class LeguesInfo
	{
		/// <summary>
		/// Builds one LeagueInfo per League enum value from its "League_&lt;name&gt;" section, and
		/// reads the update weekday from LeagueUpdate.params.
		/// </summary>
		public LeguesInfo(SimpleJSONExt.JSONClass json)
		{
			m_LeaguesInfo = new Dictionary<int, LeagueInfo>();
			foreach (object obj in Enum.GetValues(typeof(League)))
			{
				League league = (League)obj;
				LeagueInfo leagueInfo = new LeagueInfo((SimpleJSONExt.JSONClass)json[string.Concat("League_", league.ToString())]);
				m_LeaguesInfo.Add((int)league, leagueInfo);
			}
			SimpleJSONExt.JSONClass jSONClass = (SimpleJSONExt.JSONClass)json["LeagueUpdate"]["params"];
			m_WeekDay = jSONClass["weekday"].AsInt;
		}

		/// <summary>
		/// From division 2 or higher, promotion stays within the league and uses the threshold of
		/// division-1. From division 1, it moves into the next league and uses that league's
		/// last-division threshold, with no next league giving false. A zero threshold means no
		/// instant promotion. Example: division 3 with 50 marks, where division 2 needs 40, gives
		/// true.
		/// </summary>
		public bool CanInstantUp(League league, int division, int marks)
		{
			if (division - 1 > 0)
			{
				LeagueInfo leagueInfo = m_LeaguesInfo[(int)league];
				int marksForUp = leagueInfo.GetMarksForUp(division - 1);
				return marksForUp != 0 && marksForUp <= marks;
			}
			// Enum arithmetic gives the next league value, and IsDefined confirms that it exists.
			if (!Enum.IsDefined(typeof(League), (int)(league + 1)))
			{
				return false;
			}
			LeagueInfo leagueInfo2 = m_LeaguesInfo[(int)league + 1];
			int marksForUp2 = leagueInfo2.GetMarksForUp();
			return marksForUp2 != 0 && marksForUp2 <= marks;
		}

		/// <summary>
		/// Chooses the threshold by the same rules as CanInstantUp and returns it, or 0 when no
		/// instant promotion applies.
		/// </summary>
		public int GetMarksForInstantUp(League league, int division)
		{
			if (division - 1 > 0)
			{
				LeagueInfo leagueInfo = m_LeaguesInfo[(int)league];
				int marksForUp = leagueInfo.GetMarksForUp(division - 1);
				if (marksForUp == 0)
				{
					return 0;
				}
				return marksForUp;
			}
			else
			{
				if (!Enum.IsDefined(typeof(League), (int)(league + 1)))
				{
					return 0;
				}
				LeagueInfo leagueInfo2 = m_LeaguesInfo[(int)league + 1];
				int marksForUp2 = leagueInfo2.GetMarksForUp();
				if (marksForUp2 == 0)
				{
					return 0;
				}
				return marksForUp2;
			}
		}

		public LeagueInfo GetInfo(League league)
		{
			return m_LeaguesInfo[(int)league];
		}

		public int GetUpdateWeekDay()
		{
			return m_WeekDay;
		}

		public const int c_TotalDivisions = 3;
		private readonly int m_WeekDay;
		private readonly Dictionary<int, LeagueInfo> m_LeaguesInfo;
	}

	public class SeasonRewardInfo
	{
		/// <summary>
		/// Season rewards are keyed by league name; a repeated league throws on Add.
		/// </summary>
		public SeasonRewardInfo(SimpleJSONExt.JSONClass json)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = json["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				string enumString = enumVal.Key;
				League league = EnumHelper.ParseEnum<League>(enumString);
				m_LeagueReward.Add((int)league, new SeasonLeagueRewardInfo(league, enumVal.Value.AsObject));
			}
		}

		public SeasonLeagueRewardInfo GetLeagueSeasonReward(League league)
		{
			// Throws KeyNotFoundException for a league without a season reward section.
			return m_LeagueReward[(int)league];
		}

		private readonly Dictionary<int, SeasonLeagueRewardInfo> m_LeagueReward = new Dictionary<int, SeasonLeagueRewardInfo>();

		public class SeasonLeagueRewardInfo
		{
			public SeasonLeagueRewardInfo(League league, SimpleJSONExt.JSONClass data)
			{
				m_League = league;
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["childs"]["Rewards"]["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
				{
					SimpleJSONExt.JSONNode jSONNode = enumVal.Value["params"];
					m_Rewards.Add(new SeasonLeagueReward(jSONNode.AsObject));
				}
			}

			public List<SeasonLeagueReward> GetRewards()
			{
				return m_Rewards;
			}

			public League GetLeague()
			{
				return m_League;
			}

			private readonly League m_League;

			private readonly List<SeasonLeagueReward> m_Rewards = new List<SeasonLeagueReward>();
		}

		public class SeasonLeagueReward
		{
			/// <summary>
			/// The stored value's type depends on the reward type: int for Crystals and Unics, a
			/// chest name string for Chest and a BuildingType for Building. None and Magic throw
			/// ArgumentException, which aborts the whole parse. Callers cast GetRewardValue
			/// according to GetRewardType.
			/// </summary>
			public SeasonLeagueReward(SimpleJSONExt.JSONClass pms)
			{
				string enumString = pms["SeasonRewardType"];
				m_RewardType = EnumHelper.ParseEnum<SeasonLeagueRewardType>(enumString);
				switch (m_RewardType)
				{
				case SeasonLeagueRewardType.None:
					throw new ArgumentException();
				case SeasonLeagueRewardType.Magic:
					throw new ArgumentException();
				case SeasonLeagueRewardType.Crystals:
				case SeasonLeagueRewardType.Unics:
					m_Value = pms["count"].AsInt;
					break;
				case SeasonLeagueRewardType.Chest:
					m_Value = (string)pms["name"];
					break;
				case SeasonLeagueRewardType.Building:
				{
					string enumString2 = pms["b_type"];
					m_Value = EnumHelper.ParseEnum<BuildingType>(enumString2);
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
				}
			}

			public SeasonLeagueRewardType GetRewardType()
			{
				return m_RewardType;
			}

			public object GetRewardValue()
			{
				return m_Value;
			}

			private readonly SeasonLeagueRewardType m_RewardType;
			private readonly object m_Value;
		}

		public enum SeasonLeagueRewardType
		{
			None,
			Magic,
			Crystals,
			Chest,
			Unics,
			Building
		}
	}

	public class LeagueInfo
	{
		/// <summary>
		/// The division count equals the number of InstantUp children, whose keys are 1-based and
		/// must run from 1 to count.
		/// </summary>
		public LeagueInfo(SimpleJSONExt.JSONClass json)
		{
			SimpleJSONExt.JSONNode jSONNode = json["params"];
			m_Promotion = jSONNode["promotion"].AsInt;
			m_Demotion = jSONNode["demotion"].AsInt;
			m_MarksForWin = jSONNode["marksForWin"].AsInt;
			m_MarksForLose = jSONNode["marksForLose"].AsInt;
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = json["childs"]["InstantUp"]["childs"].AsObject.GetDictionary();
			m_Divisions = dictionary.Count;
			m_InstantUpMarks = new List<int>(new int[m_Divisions]);
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				int key = int.Parse(enumVal.Key);
				int asInt = enumVal.Value["params"]["count"].AsInt;
				m_InstantUpMarks[key - 1] = asInt;
			}
		}

		public int GetDivisionsCount()
		{
			return m_Divisions;
		}

		/// <summary>
		/// Divisions beyond the list give 0. Example with three divisions: GetMarksForUp(4) returns
		/// 0.
		/// </summary>
		public int GetMarksForUp(int division)
		{
			return (m_InstantUpMarks.Count >= division) ? m_InstantUpMarks[division - 1] : 0;
		}

		/// <summary>
		/// Returns the last division's threshold; this is the entry used for promotion into this
		/// league from the league below.
		/// </summary>
		public int GetMarksForUp()
		{
			return m_InstantUpMarks[m_InstantUpMarks.Count - 1];
		}

		public int GetPromotionCount()
		{
			return m_Promotion;
		}

		public int GetDemotionCount()
		{
			return m_Demotion;
		}

		public int GetMarksForWinCount()
		{
			return m_MarksForWin;
		}

		public int GetMarksForLoseCount()
		{
			return m_MarksForLose;
		}

		private readonly int m_Promotion;

		private readonly int m_Demotion;

		private readonly int m_MarksForWin;

		private readonly int m_MarksForLose;

		private List<int> m_InstantUpMarks;

		private int m_Divisions;
	}

	public class BotsInfo
	{
		/// <summary>
		/// Reads the default radius, CS, AS and delay values, plus the rating added per spell.
		/// </summary>
		public BotsInfo(SimpleJSONExt.JSONClass data)
		{
			m_DeafultRadius = data["defaultradius"].AsFloat;
			m_DefaultCS = data["defaultcs"].AsFloat;
			m_DefaultAS = data["defaultas"].AsFloat;
			m_DefaultDelay = data["defaultdelay"].AsFloat;
			m_RatingPerSpell = data["ratingperspell"].AsInt;
		}

		public float GetDefaultRadius()
		{
			return m_DeafultRadius;
		}

		public int GetRatingPerSpell()
		{
			return m_RatingPerSpell;
		}

		public float GetDefaultCS()
		{
			return m_DefaultCS;
		}

		public float GetDefaultAS()
		{
			return m_DefaultAS;
		}

		public float GetDefaultDelay()
		{
			return m_DefaultDelay;
		}

		private readonly float m_DeafultRadius;

		private readonly float m_DefaultCS;

		private readonly float m_DefaultAS;

		private readonly float m_DefaultDelay;

		private readonly int m_RatingPerSpell;
	}

	public class ChestsInfo
	{
		public ChestsInfo(SimpleJSONExt.JSONClass json)
		{
			// Finds its own section under "Chests" in the root node; the three transfer
			// coefficients and the rare drop factor are read from its params.
			SimpleJSONExt.JSONClass jSONClass = (SimpleJSONExt.JSONClass)json["Chests"]["params"];
			m_TransferTimeCoef = jSONClass["stn_time"].AsInt;
			m_TransferDarkCoef = jSONClass["stn_dark"].AsInt;
			m_TransferPowerCoef = jSONClass["stn_power"].AsInt;
			m_RaresDropKoeff = jSONClass["drop"].AsFloat;
		}

		public float GetRaresDropCoef()
		{
			return m_RaresDropKoeff;
		}

		public int GetTransferTimeCoef()
		{
			return m_TransferTimeCoef;
		}

		public int GetTransferDarkCoef()
		{
			return m_TransferDarkCoef;
		}

		public int GetTransferPowerCoef()
		{
			return m_TransferPowerCoef;
		}

		private int m_TransferTimeCoef;

		private int m_TransferDarkCoef;

		private int m_TransferPowerCoef;

		private float m_RaresDropKoeff;
	}

	public class TopInLeagueDivisionRewardsInfo
	{
		/// <summary>
		/// Builds a map from league to division to position rewards. League keys are enum names and
		/// division keys are parsed ints; a repeated division within a league throws on Add.
		/// </summary>
		public TopInLeagueDivisionRewardsInfo(SimpleJSONExt.JSONClass data)
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictionary = data["TopInDivisionReward"]["childs"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in dictionary)
			{
				int league = (int)EnumHelper.ParseEnum<DorsaLor.League.League>(enumVal.Key);
				Dictionary<string, SimpleJSONExt.JSONNode> dictionary2 = enumVal.Value["childs"].AsObject.GetDictionary();
				foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal2 in dictionary2)
				{
					int division = int.Parse(enumVal2.Key);
					SimpleJSONExt.JSONClass jSONClass = enumVal2.Value["params"].AsObject;
					if (!m_Reward.ContainsKey(league))
					{
						m_Reward.Add(league, new Dictionary<int, TopeDivisionRewardsInfo>());
					}
					m_Reward[league].Add(division, new TopeDivisionRewardsInfo(jSONClass));
				}
			}
		}

		/// <summary>
		/// Returns 0 when the league, division or position has no entry.
		/// </summary>
		public int GetCrystalsReward(DorsaLor.League.League league, int division, int position)
		{
			int key = (int)league;
			if (!m_Reward.ContainsKey(key))
			{
				return 0;
			}
			return m_Reward[key].ContainsKey(division) ? m_Reward[key][division].GetCrystalsReward(position) : 0;
		}

		private Dictionary<int, Dictionary<int, TopeDivisionRewardsInfo>> m_Reward = new Dictionary<int, Dictionary<int, TopeDivisionRewardsInfo>>(4);
	}

	public class TopeDivisionRewardsInfo
	{
		/// <summary>
		/// Only positions 1 to 3 have rewards.
		/// </summary>
		public TopeDivisionRewardsInfo(SimpleJSONExt.JSONClass data)
		{
			int top1 = data["top1"].AsInt;
			int top2 = data["top2"].AsInt;
			int top3 = data["top3"].AsInt;
			m_Reward.Add(1, top1);
			m_Reward.Add(2, top2);
			m_Reward.Add(3, top3);
		}

		public int GetCrystalsReward(int position)
		{
			return m_Reward.ContainsKey(position) ? m_Reward[position] : 0;
		}

		private Dictionary<int, int> m_Reward = new Dictionary<int, int>(4);
	}

	public class LeagueChestsInfo
	{
		/// <summary>
		/// Champions gets a single division and every other league gets three; division numbers are
		/// 1-based.
		/// </summary>
		public LeagueChestsInfo(DorsaLor.League.League league)
		{
			League = league;
			if (league == DorsaLor.League.League.Champions)
			{
				m_Divisions = new DivisionChestInfo[]
				{
					new DivisionChestInfo(this, 1)
				};
			}
			else
			{
				m_Divisions = new DivisionChestInfo[]
				{
					new DivisionChestInfo(this, 1),
					new DivisionChestInfo(this, 2),
					new DivisionChestInfo(this, 3)
				};
			}
		}

		public DorsaLor.League.League League { get; private set; }

		/// <summary>
		/// The division must not exceed the array length; a larger value logs an error and changes
		/// nothing.
		/// </summary>
		public void UpdateDivisionRewardsForStanding(int division, int stand)
		{
			if (m_Divisions.Length >= division)
			{
				m_Divisions[division - 1].UpdateRewardForStanding(stand);
			}
			else
			{
				Debug.LogError("UpdateDivisionRewardsForStanding: " + division + " => " + m_Divisions.Length);
			}
		}

		public void UpdateDivisionRewardsForUp(int division, int up)
		{
			if (m_Divisions.Length >= division)
			{
				m_Divisions[division - 1].UpdateRewardForUp(up);
			}
			else
			{
				Debug.LogError("UpdateDivisionRewardsForUp: " + division + " => " + m_Divisions.Length);
			}
		}

		public DivisionChestInfo GetDivisionChestInfo(int division)
		{
			if (m_Divisions.Length >= division)
			{
				return m_Divisions[division - 1];
			}
			Debug.LogError("DivisionChestInfo: " + division + " => " + m_Divisions.Length);
			return null;
		}

		/// <summary>
		/// Uses Add, so a repeated chest name throws ArgumentException.
		/// </summary>
		public void UpdateCommon(string chestName, int val)
		{
			m_Common.Add(chestName, val);
		}

		public Dictionary<string, int> GetCommons()
		{
			return m_Common;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a missing name; call HasCommon first.
		/// </summary>
		public int GetCommon(string name)
		{
			return m_Common[name];
		}

		public bool HasCommon(string name)
		{
			return m_Common.ContainsKey(name);
		}

		/// <summary>
		/// Writes through Debug.LogError, so the dump appears as errors in the log.
		/// </summary>
		public void Print()
		{
			for (int i = 0; i < m_Divisions.Length; i++)
			{
				Debug.LogError(League.ToString() + "[" + (i + 1) + "]: " + m_Divisions[i].GetRewardForStanding() + " => " + m_Divisions[i].GetRewardForUp());
			}
			foreach (KeyValuePair<string, int> common in m_Common)
			{
				Debug.LogError(League.ToString() + ": " + common.Key + " => " + common.Value);
			}
		}

		private DivisionChestInfo[] m_Divisions;

		private Dictionary<string, int> m_Common = new Dictionary<string, int>();
	}

	public class DivisionChestInfo
	{
		public DivisionChestInfo(LeagueChestsInfo league, int division)
		{
		}

		/// <summary>
		/// The two rewards stay 0 until the LeagueChestsInfo update methods set them.
		/// </summary>
		public void UpdateRewardForStanding(int stand)
		{
			m_RewardForStanding = stand;
		}

		public void UpdateRewardForUp(int up)
		{
			m_RewardForUp = up;
		}

		public int GetRewardForUp()
		{
			return m_RewardForUp;
		}

		public int GetRewardForStanding()
		{
			return m_RewardForStanding;
		}

		private int m_RewardForUp;

		private int m_RewardForStanding;
	}

	public class TimingsInfo
	{
		/// <summary>
		/// Without the section or its childs, the map stays null and GetRefreshHour always returns
		/// DEFAULT_REFRESH_HOUR.
		/// </summary>
		public TimingsInfo(SimpleJSONExt.JSONClass timings)
		{
			if (timings == null || !timings.ContainsKey("childs"))
			{
				return;
			}
			m_RegionsRefreshHour = new Dictionary<string, int>();
			SimpleJSONExt.JSONClass jSONClass = timings["childs"].AsObject;
			SimpleJSONExt.JSONClass jSONClass2 = jSONClass["regions"]["childs"].AsObject;
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> enumVal in jSONClass2.GetDictionary())
			{
				string key = enumVal.Key;
				SimpleJSONExt.JSONClass jSONClass3 = enumVal.Value["params"].AsObject;
				// A region entry without "hour" gets DEFAULT_REFRESH_HOUR.
				int hour = jSONClass3.ContainsKey("hour") ? jSONClass3["hour"].AsInt : DEFAULT_REFRESH_HOUR;
				m_RegionsRefreshHour.Add(key, hour);
			}
		}

		/// <summary>
		/// The fallback order is: no map gives the default hour; an empty or null region uses the
		/// "default" entry if present; a known region uses its own hour; an unknown one uses the
		/// "default" entry, and otherwise the default hour.
		/// </summary>
		public int GetRefreshHour(string region)
		{
			if (m_RegionsRefreshHour == null)
			{
				return DEFAULT_REFRESH_HOUR;
			}
			if (string.IsNullOrEmpty(region))
			{
				if (m_RegionsRefreshHour.ContainsKey(DEFAULT_REGION))
				{
					return m_RegionsRefreshHour[DEFAULT_REGION];
				}
				return DEFAULT_REFRESH_HOUR;
			}
			if (m_RegionsRefreshHour.ContainsKey(region))
			{
				return m_RegionsRefreshHour[region];
			}
			if (m_RegionsRefreshHour.ContainsKey(DEFAULT_REGION))
			{
				return m_RegionsRefreshHour[DEFAULT_REGION];
			}
			return DEFAULT_REFRESH_HOUR;
		}

		private Dictionary<string, int> m_RegionsRefreshHour;

		private static int DEFAULT_REFRESH_HOUR = 15;

		private static string DEFAULT_REGION = "default";
	}

	public class RegionsInfo
	{
		/// <summary>
		/// Regions are kept in array order, and the ones that PlayerPrefsHelper.isGlobalRegion
		/// accepts are also copied into GlobalRegions. A missing key leaves both lists empty.
		/// </summary>
		public RegionsInfo(SimpleJSONExt.JSONClass regions)
		{
			Regions = new List<string>();
			GlobalRegions = new List<string>();
			if (regions.ContainsKey("regions"))
			{
				SimpleJSONExt.JSONArray asArray = regions["regions"].AsArray;
				for (int i = 0; i < asArray.Count; i++)
				{
					Regions.Add((string)asArray[i]);
					if (DorsaLor.Scripts.PlayerPrefsHelper.isGlobalRegion((string)asArray[i]))
					{
						GlobalRegions.Add((string)asArray[i]);
					}
				}
			}
		}

		public List<string> Regions { get; private set; }

		public List<string> GlobalRegions { get; private set; }
	}

	public class CheckVersionInfo
	{
		/// <summary>
		/// With null data both flags stay false; each flag is true only when present and equal to
		/// 1.
		/// </summary>
		public CheckVersionInfo(SimpleJSONExt.JSONClass data)
		{
			if (data == null)
			{
				return;
			}
			SimpleJSONExt.JSONClass jSONClass = data["params"].AsObject;
			ShowNews = jSONClass.ContainsKey("showNews") && jSONClass["showNews"].AsInt == 1;
			Enable = jSONClass.ContainsKey("enable") && jSONClass["enable"].AsInt == 1;
		}

		public bool ShowNews { get; private set; }

		public bool Enable { get; private set; }
	}

	public class InitParams
	{
		/// <summary>
		/// Magic defaults to DEF_MAGIC and the others to 0. The crystals key is spelled "Crystals",
		/// unlike the lowercase keys around it.
		/// </summary>
		public InitParams(SimpleJSONExt.JSONClass data)
		{
			Magic = data.ContainsKey("magic") ? data["magic"].AsInt : DEF_MAGIC;
			this.Energy = data.ContainsKey("energy") ? data["energy"].AsInt : 0;
			Crystals = data.ContainsKey("Crystals") ? data["Crystals"].AsInt : 0;
			Unicoins = data.ContainsKey("unicoins") ? data["unicoins"].AsInt : 0;
		}

		public int Magic { get; private set; }

		public int Energy { get; private set; }

		public int Crystals { get; private set; }

		public int Unicoins { get; private set; }

		private static int DEF_MAGIC = 250;
	}

	private class RequestsTime
	{
		public RequestsTime(SimpleJSONExt.JSONNode json)
		{
			m_WaitingArena = json["waiting_arena"].AsInt;
			m_WaitingGuild = json["waiting_guild"].AsInt;
			m_WaitingPlanetAttack = json["waiting_planet"].AsInt;
		}

		public int m_WaitingArena;

		public int m_WaitingGuild;

		public int m_WaitingPlanetAttack;
	}

	private class BagInfo
	{
		public BagInfo(SimpleJSONExt.JSONNode json)
		{
			m_FirstBagPrice = json["first"].AsInt;
			m_SecondBagPrice = json["second"].AsInt;
		}

		public int m_FirstBagPrice;

		public int m_SecondBagPrice;
	}

	private class Emoji
	{
		public Emoji(SimpleJSONExt.JSONNode json)
		{
			m_EmoCooldownShort = json["emoCoolShort"].AsFloat;
			m_EmoCooldownLong = json["emoCoolLong"].AsFloat;
			m_EmojiInterval = json["emoInterval"].AsFloat;
		}

		public float m_EmoCooldownShort;

		public float m_EmoCooldownLong;

		public float m_EmojiInterval;
	}

	private class PingsParameters
	{
		/// <summary>
		/// "time" sets how long a ping stays on the map, "count" the cooldown and "first" the
		/// damage-circle time.
		/// </summary>
		public PingsParameters(SimpleJSONExt.JSONNode json)
		{
			m_TimeOnMap = json["time"].AsFloat;
			m_Cooldown = json["count"].AsFloat;
			m_DamageTime = json["first"].AsFloat;
		}

		public readonly float m_TimeOnMap;
		public readonly float m_Cooldown;
		public readonly float m_DamageTime;
	}

	private class NameChange
	{
		public NameChange(SimpleJSONExt.JSONNode json)
		{
			m_Price = json["price"].AsInt;
		}

		public int m_Price;
	}

	public class CharsInfo
	{
		/// <summary>
		/// For each of the first 15 hero types that has a section, separate normal and instant
		/// prices are used when childs holds both PriceNormal and PriceInstant. Otherwise a single
		/// params price serves for both, through GetOldPrice.
		/// </summary>
		public CharsInfo(SimpleJSONExt.JSONClass json)
		{
			for (int i = 0; i < 15; i++)
			{
				HeroType heroType = (HeroType)i;
				string key = "Char_" + heroType;
				if (json.ContainsKey(key))
				{
					SimpleJSONExt.JSONClass jSONClass = json[key].AsObject;
					if (jSONClass.ContainsKey("childs"))
					{
						jSONClass = jSONClass["childs"].AsObject;
						if (jSONClass.ContainsKey("PriceNormal") && jSONClass.ContainsKey("PriceInstant"))
						{
							SimpleJSONExt.JSONClass asObject = jSONClass["PriceNormal"]["params"].AsObject;
							m_CharsPrice.Add((int)heroType, Price.PriceFromJson(asObject));
							asObject = jSONClass["PriceInstant"]["params"].AsObject;
							m_CharsInstantPrice.Add((int)heroType, Price.PriceFromJson(asObject));
						}
						else
						{
							// In this branch, params is read from inside childs, whereas the outer
							// else branch reads params from the hero section itself.
							SimpleJSONExt.JSONClass jSONClass2 = jSONClass["params"].AsObject;
							GetOldPrice(jSONClass2, heroType);
						}
					}
					else
					{
						SimpleJSONExt.JSONClass jSONClass3 = jSONClass["params"].AsObject;
						GetOldPrice(jSONClass3, heroType);
					}
				}
			}
		}

		/// <summary>
		/// A null params node stores no price, so GetPrice and GetInstantPrice later throw for that
		/// hero.
		/// </summary>
		private void GetOldPrice(SimpleJSONExt.JSONClass prms, HeroType hType)
		{
			if (prms == null)
			{
				return;
			}
			m_CharsPrice.Add((int)hType, Price.PriceFromJson(prms));
			m_CharsInstantPrice.Add((int)hType, Price.PriceFromJson(prms));
		}

		/// <summary>
		/// Throws KeyNotFoundException for heroes without a configured price.
		/// </summary>
		public Price GetPrice(HeroType type)
		{
			return m_CharsPrice[(int)type];
		}

		public Price GetInstantPrice(HeroType type)
		{
			return m_CharsInstantPrice[(int)type];
		}

		private Dictionary<int, Price> m_CharsPrice = new Dictionary<int, Price>();
		private Dictionary<int, Price> m_CharsInstantPrice = new Dictionary<int, Price>();
	}

	private class MOBABuff
	{
		/// <summary>
		/// "count" is the maximum stacks, "kill" the stacks granted per PvP kill, "effectvalue" the
		/// integer percent per stack, and "base" and "perlevelvalue" the resurrection time terms.
		/// </summary>
		public MOBABuff(SimpleJSONExt.JSONNode node)
		{
			m_MaxStacks = node["count"].AsInt;
			m_StacksForPVPKill = node["kill"].AsInt;
			m_BonusFromOneStack = node["effectvalue"].AsInt;
			m_TimeBase = node["base"].AsFloat;
			m_TimePerBuff = node["perlevelvalue"].AsFloat;
		}

		public int m_MaxStacks;

		public int m_StacksForPVPKill;

		public int m_BonusFromOneStack;

		public float m_TimeBase;

		public float m_TimePerBuff;
	}
}
