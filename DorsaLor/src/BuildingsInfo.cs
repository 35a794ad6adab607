/*
 * Loads per-level building parameters from JSON into static tables and applies them to live
 * buildings. PrepareBuildings fills m_BuildingsInfo with one list per BuildingType, records the
 * highest main house level and builds the shop tab lists. PrepareBuildingsPerLevel fills
 * m_BuildingsOnLevel, one row per main house level, holding per-type caps on count and level. The
 * lookups read these tables, so both Prepare methods must run first. ApplyParametersForBuilding
 * copies one level's stats onto a building, downcasting both the building and its info by type.
 */
using UnityEngine;
using System.Collections.Generic;

//это разделение основного списка на подсписки для GUI магазина.
public class BuildingsInfo
{
	/// <summary>
	/// PrepareBuildings reads this from the first stored level of each type to pick the shop list
	/// that the type goes into.
	/// </summary>
	public enum StoreType
	{
		None,			//не показывать в магазине
		Buildings,		//показывать в списке основных зданий
		Defence			//показывать в списке защитных сооружений
	}

	/// <summary>
	/// Holds one main house level's cap for one building type, filled from the "count" and "l"
	/// keys. A type absent from the per-level json keeps 0 for both fields.
	/// </summary>
	public struct AmmountAndLevelParameters
	{
		public int m_MaxLevel;			//максимально доступный уровень здания
		public int m_MaxAmmount;		//максимально доступное количество зданий
	}

	public struct BuildingsRequirements
	{
		/// <summary>
		/// The array is sized to BuildingType.Len and indexed by (int)BuildingType, with one entry
		/// per type for a single main house level.
		/// </summary>
		public AmmountAndLevelParameters[] m_AmmountOfBuildingsAvailable;
	}

	/// <summary>
	/// Holds the parameters shared by every building level. Each subclass constructor reads the
	/// extra fields of one building family on top of these.
	/// </summary>
	public class BuildingInfoCommon
	{
		/// <summary>
		/// This stays null when the level json is null, because the price is parsed only from a
		/// non-null level object.
		/// </summary>
		public Price m_Price;
		public int m_BuildTime;			//время на обновление/строительство
		/// <summary>
		/// PrepareBuildings sets this after construction to the 1-based position of the entry in
		/// the json "levels" array. It is not read from the json.
		/// </summary>
		public int m_Level;				//«уровень» здания (хранится просто для удобства в BuidingInfoTotal)
		public int m_HitPoints;			//сколько ХП у здания (сколько урона необходимо нанести ему до разрушения)(прочность)
		/// <summary>
		/// This is also assigned by PrepareBuildings after construction, so constructors see its
		/// default value.
		/// </summary>
		public BuildingType m_Type;		//тип здания
		public StoreType m_StoreType;	//в какой закладке магазина показывать здание
		/// <summary>
		/// Lower values sort earlier in m_ShopListBuildings.
		/// </summary>
		public int m_Priority;			//приоритет показа в магазине
		public float m_Armor;			//броня здания. Урон фиксированной величины.
		public float m_Resistance;				//сопротивление. Урон проценты.
		public short m_Weight;					//вес здания
		public int m_AcievementId;		//id ачивки
		public string m_EventName = string.Empty;

		/// <summary>
		/// Each key is looked up through ElementBase.GetValueForKey with both the level object and
		/// the type's shared "params" object. baseJson must not be null, since ContainsKey is
		/// called on it directly.
		/// </summary>
		public BuildingInfoCommon(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		{
			if (json != null)
				m_Price	= Price.PriceFromJson(json.AsObject, false);
			m_BuildTime			= ElementBase.GetValueForKey("time",		  json, baseJson).AsInt;
			m_HitPoints			= ElementBase.GetValueForKey("hitpoints",	  json, baseJson).AsInt;
			m_StoreType			= EnumHelper.ParseEnum<StoreType>(ElementBase.GetValueForKey("stype",	  json, baseJson));
			// Priority is read only from baseJson, so it is the same for every level of a type.
			// Without "p" the type gets int.MaxValue and sorts after every ranked type.
			if (baseJson.ContainsKey("p"))
			{
				m_Priority			= baseJson["p"].AsInt;
			}
			else
			{
				m_Priority = int.MaxValue;
			}
			// Armor and resistance arrive as whole numbers and are scaled by 0.01, so a value of
			// 25 becomes 0.25.
			m_Armor				= ElementBase.GetValueForKey("armor",		  json, baseJson).AsInt * 0.01f;
			m_Resistance		= ElementBase.GetValueForKey("resistance", json, baseJson).AsInt * 0.01f;

			// Weight is clamped to at least 1 before the cast to short, so 0 or a negative value
			// becomes 1.
			m_Weight			= (short)Mathf.Max(1, ElementBase.GetValueForKey("weight", json, baseJson).AsInt);
			m_EventName			= ElementBase.GetValueForKey("event_name",	  json, baseJson);
			m_AcievementId		= ElementBase.GetValueForKey("a_id",		  json, baseJson).AsInt;
		}

		public bool HasEvent()
		{
			return !string.IsNullOrEmpty(m_EventName);
		}

		public bool HasAchievement()
		{
			// An id of 0 means that the level has no achievement.
			return m_AcievementId != 0;
		}

		public int GetAchievementId()
		{
			return m_AcievementId;
		}
	}
	
	public class BuildingInfoObstacle : BuildingInfoCommon
	{
		public int m_ObstacleNumber;

		public BuildingInfoObstacle(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_ObstacleNumber = ElementBase.GetValueForKey("l", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoBasements : BuildingInfoCommon
	{
		public int m_TowersCount;

		public BuildingInfoBasements(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_TowersCount = ElementBase.GetValueForKey("count", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoStorage : BuildingInfoCommon
	{
		public int m_Capacity;	//бонус +5000 ресурсов в банке - за главный склад - не учитывается!
		/// <summary>
		/// Only BuildingInfoHouse fills this field. The other storage infos leave it at 0.
		/// </summary>
		public int m_MaxWeight;

		public BuildingInfoStorage(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Capacity = ElementBase.GetValueForKey("capacity", json, baseJson).AsInt;
		}
	}

	/// <summary>
	/// ApplyParametersForBuilding copies the inherited m_Capacity into the main house's
	/// m_MagicStorageCapacity.
	/// </summary>
	public class BuildingInfoMainHouse : BuildingInfoStorage
	{
		public int m_MaxEnergy;
		public int m_MaxWalls;
		public int m_MaxRoadDistance;

		public BuildingInfoMainHouse(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_MaxEnergy		 = ElementBase.GetValueForKey("energy", json, baseJson).AsInt;
			m_MaxWalls		 = ElementBase.GetValueForKey("walls", json, baseJson).AsInt;
			m_MaxRoadDistance = ElementBase.GetValueForKey("distance", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoHeroAltar : BuildingInfoStorage
	{
		public int m_MaxLevel;

		public BuildingInfoHeroAltar(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_MaxLevel  = ElementBase.GetValueForKey("l", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoHouse : BuildingInfoStorage
	{
		public int m_SlotsCount;
		public int[] m_Step;

		public BuildingInfoHouse(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_SlotsCount	= ElementBase.GetValueForKey("count", json, baseJson).AsInt;
			// "step" is a comma-separated list, so "10,20,30" gives {10, 20, 30}. Any piece that
			// is not an integer makes int.Parse throw.
			string[] output	= ElementBase.GetValueForKey("step", json, baseJson).Value.Split(',');
			var lenght		= output.Length;
			m_Step			= new int[lenght];
			for (int i = 0; i < lenght; i++)
				m_Step[i]   = int.Parse(output[i]);
			// The base constructor also reads "weight" into m_Weight, clamped to at least 1. Here
			// the same key is stored unclamped.
			m_MaxWeight		= ElementBase.GetValueForKey("weight", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoMine : BuildingInfoStorage
	{
		public float m_ProductionRate;	//количество ресурсов в день
		public int m_BoostPrice;		//стоимость кристалов для мгновенного заполнения хранилища на 1 уровне

		public BuildingInfoMine(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_ProductionRate = ElementBase.GetValueForKey("productionrate", json, baseJson).AsFloat;
			m_BoostPrice	 = ElementBase.GetValueForKey("boost", json, baseJson).AsInt;
		}

		/// <summary>
		/// For MagicMine the rate is rounded as it is. Every other type multiplies it by 24 first,
		/// so a rate of 12.5 is passed to RoundFloat as 300.
		/// </summary>
		public int GetProductionForGUI()
		{
			if (m_Type == BuildingType.MagicMine)
				return ElementBase.RoundFloat(m_ProductionRate);
			return ElementBase.RoundFloat(m_ProductionRate * 24);
		}
	}

	public class BuildingInfoTrapBase : BuildingInfoCommon
	{
		public int m_Damage;
		public float m_Delay;
		public float m_Radius;
		public Price m_MagicRecovery;

		public BuildingInfoTrapBase(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Damage		= ElementBase.GetValueForKey("damage", json, baseJson).AsInt;
			m_Delay			= ElementBase.GetValueForKey("delay", json, baseJson).AsFloat;
			m_Radius		= ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
			// The whole-number "magic_recovery" value is wrapped in a Price of type Magic.
			m_MagicRecovery = new Price(PriceType.Magic, ElementBase.GetValueForKey("magic_recovery", json, baseJson).AsInt);
		}
	}
	
	public class BuildingInfoTrapSpikesBase : BuildingInfoTrapBase
	{
		public float m_Time;		//время активации
		public float m_Period;
		public int  m_HitsCount;	
		
		public BuildingInfoTrapSpikesBase(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			// The key "duration" is stored in m_Time for spike traps.
			m_Time		= ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
			m_Period	= ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
			m_HitsCount	= ElementBase.GetValueForKey("count", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoTrapTrampolineBase : BuildingInfoTrapBase
	{
		public float m_Velocity;
		public float m_Distance;

		public BuildingInfoTrapTrampolineBase(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Velocity	= ElementBase.GetValueForKey("velocity", json, baseJson).AsFloat;
			m_Distance	= ElementBase.GetValueForKey("distance", json, baseJson).AsFloat;
		}
	}

	public class BuildingInfoTrapTrapBase : BuildingInfoTrapBase
	{
		public float m_Duration;

		public BuildingInfoTrapTrapBase(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		}
	}

	public class BuildingInfoTowerBase : BuildingInfoCommon
	{
		public int m_Damage;
		public float m_Cooldown;
		public float m_Radius;

		public BuildingInfoTowerBase(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Damage	= ElementBase.GetValueForKey("damage", json, baseJson).AsInt;
			// The cooldown is read from the key "cd".
			m_Cooldown	= ElementBase.GetValueForKey("cd", json, baseJson).AsFloat;
			m_Radius	= ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
		}
	}

	public class BuildingInfoTower : BuildingInfoTowerBase
	{
		public float m_Velocity;

		public BuildingInfoTower(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Velocity	 = ElementBase.GetValueForKey("velocity", json, baseJson).AsFloat;
		}
	}

	public class BuildingInfoGates : BuildingInfoTowerBase
	{
		public int m_CellsCount;

		public BuildingInfoGates(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_CellsCount = ElementBase.GetValueForKey("count", json, baseJson).AsInt;
		}
	}

	public class BuildingInfoTowerFrost : BuildingInfoTower
	{
		public float m_Distance;				//дистанция
		public float m_Slowdown;				//замедление
		public float m_Duration;				//длительность

		public BuildingInfoTowerFrost(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			m_Distance		= ElementBase.GetValueForKey("distance", json, baseJson).AsFloat;
			// The slowdown value comes from the key "effectvalue".
			m_Slowdown		= ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
			m_Duration		= ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
		}
	}

	public class BuildingInfoTowerMortair : BuildingInfoTower
	{
		public float m_MinDistance;			//минимальная дальность
		public float m_RotationSpeed;		//скорость поворота башни
		public float m_AttackRadius;		//радиус атаки

		public BuildingInfoTowerMortair(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) 
					: base(json, baseJson)
		{
			// The minimum distance comes from "distance", and the attack radius below comes from
			// "s".
			m_MinDistance		= ElementBase.GetValueForKey("distance", json, baseJson).AsFloat;
			m_RotationSpeed		= ElementBase.GetValueForKey("rotation", json, baseJson).AsFloat;
			m_AttackRadius		= ElementBase.GetValueForKey("s", json, baseJson).AsFloat;	
		}
	}

	/// <summary>
	/// Holds every stored level of one type, in json order. m_BuildingsInfo keeps one of these per
	/// BuildingType, indexed by (int)type.
	/// </summary>
	public class BuidingInfoTotal
	{
		public List<BuildingInfoCommon> m_AllLevels;

		public BuidingInfoTotal()
		{
			m_AllLevels = new List<BuildingInfoCommon>();
		}
	}
	
	//параметры, описывающие текущий уровень здания. Основные данные будут браться отсюда.
	public static BuidingInfoTotal[] m_BuildingsInfo;

	//Хранение параметров для каждого уровня здания.
	//количество элементов массива  должно указываться в json строго для каждого элемента. Не переписывать повторно, если они записывались не последовательно.
	//если параметр для конкретного уровня не указан в json, его выложат как 0.
	static BuildingsRequirements[] m_BuildingsOnLevel = null;

	/// <summary>
	/// PrepareBuildings sets this to the 1-based number of the last main house entry that has
	/// params. IsInfoAvailable indexes with it minus one, so it must be at least 1 there.
	/// </summary>
	static int m_MainHouseMaxLevel = 0;

	//стуктуры составлены для каждого уровня здания
	//показывают каким уровнем мэйнхауса ограничинно максимально возможное количество зданий в игре
	//и максимально возможный уровень мэйнхауса
	public static BuildingsRequirements GetBuildingsRequirements(int level)
	{
		//здесь количество элементов должно полностью совпадать с их количеством в json
		return m_BuildingsOnLevel[level];
	}

	//возвращает уровень для указанного элемента (ищет его среди m_BuildingsInfo.
	public static BuildingInfoCommon GetDowngradeInfo(BuildingBase building)
	{
		// For a level 1 building this asks for level 0, which is never stored, so the result is
		// null.
		return GetInfoForLevel(building.m_BuildingType, building.m_Level - 1);
	}

	//возвращает уровень для указанного элемента (ищет его среди m_BuildingsInfo.
	public static BuildingInfoCommon GetUpgradeInfo(BuildingBase building)
	{
		// For a building already at its top level, no higher level matches and the result is null.
		return GetInfoForLevel(building.m_BuildingType, building.m_Level + 1);
	}

	/// <summary>
	/// The search matches on m_Level rather than on list position, because entries without params
	/// are skipped and leave gaps. For example, json entries 1 and 3 are stored at positions 0 and
	/// 1. The method returns null when nothing matches, and m_BuildingsInfo must already be built.
	/// </summary>
	public static BuildingInfoCommon GetInfoForLevel(BuildingType type, int level)
	{
		for (int i = 0; i < m_BuildingsInfo[(int)type].m_AllLevels.Count; i++)
		{
			if (m_BuildingsInfo[(int)type].m_AllLevels[i].m_Level == level)
				return m_BuildingsInfo[(int)type].m_AllLevels[i];
		}
		return null;
	}

	public static BuildingInfoCommon GetInfoMaxLevel(BuildingType type)
	{
		// The loop keeps the index of the highest m_Level, and ties keep the first one. With an
		// empty level list the index stays 0 and the indexer throws.
		int maxLevel = -1;
		int index = 0;
		for (int i = 0; i < m_BuildingsInfo[(int)type].m_AllLevels.Count; i++)
		{
			if (maxLevel < m_BuildingsInfo[(int)type].m_AllLevels[i].m_Level)
			{
				maxLevel = m_BuildingsInfo[(int)type].m_AllLevels[i].m_Level;
				index = i;
			}
		}
		return m_BuildingsInfo[(int)type].m_AllLevels[index];
	}

	//доступно ли здание
	public static bool IsInfoAvailable(BuildingInfoCommon info)
	{
		// The level is compared with the type's level cap in the row of the highest loaded main
		// house level. This tells whether the level is reachable at all, not whether it is
		// reachable at some lower main house level.
		return m_BuildingsOnLevel[m_MainHouseMaxLevel - 1].m_AmmountOfBuildingsAvailable[(int)info.m_Type].m_MaxLevel >= info.m_Level;
	}

	public static float GetTimeForConstruction(BuildingBase building)
	{
		// Returns the build time of the building's current level. A level with no stored info
		// leaves info null, and reading it throws.
		BuildingInfoCommon info = GetInfoForLevel(building.m_BuildingType, building.m_Level);
		return info.m_BuildTime;
	}

	public static void ApplyParametersForBuilding(BuildingBase building)
	{
		if (building == null)
		{
			Debug.LogError("ApplyParametersForBuilding: building is null");
			return;
		}
		// While under construction, the stats come from the previous level but never go below 1. A
		// level 3 building gets level 2 stats, and a level 1 building stays at 1.
		var level = building.m_UnderConstruction ? Mathf.Max(building.m_Level - 1, 1) : building.m_Level;
		ApplyParametersForBuilding(building, level);
	}

	public static void ApplyParametersForBuilding(BuildingBase building, int level)
	{
		if (building == null)
		{
			Debug.LogError("ApplyParametersForBuilding: buildingis null");
			return;
		}

		BuildingInfoCommon info = BuildingsInfo.GetInfoForLevel(building.m_BuildingType, level);

		if (info == null)
		{
			Debug.LogError("ApplyParametersForBuilding: info is null");
			return;
		}

		// HP is scaled by the manager's buildings HP scale, or by 1 without a manager. Adding 0.5
		// before truncating rounds half up: 33 × 1.25 = 41.25 gives 41, and 30 × 1.25 = 37.5 gives
		// 38.
		building.MaxHitPoints = (int)((float)info.m_HitPoints * (building.m_MyGameManager != null ? building.m_MyGameManager.GetBuildingsHPScale() : 1) + 0.5f);
		building.m_Weight = info.m_Weight;

		// Each case downcasts both objects with "as". The building must be the subclass listed for
		// its type, and the info must be the class PrepareBuildings created for that type, or a
		// null is dereferenced. Types without a case get only HP and weight.
		switch (info.m_Type)
		{
			case BuildingType.HeroAltar:
			{
				BuildingHeroAltar      instance	= building as BuildingHeroAltar;
				BuildingInfoHeroAltar infoHero	= info as BuildingInfoHeroAltar;
				
				instance.m_StorageCapacity	= infoHero.m_Capacity;
				instance.m_MaxLevel			= infoHero.m_MaxLevel;
				
				break;
			}
			case BuildingType.GoldMine:
			case BuildingType.MagicMine:
			case BuildingType.MagicCore:
			case BuildingType.PVP_Gold:
			case BuildingType.PVP_Platinum:
			case BuildingType.PVP_Champion:
			{
				BuildingProduction     instance    = building as BuildingProduction;
				BuildingInfoMine infoMine = info as BuildingInfoMine;

				instance.m_ProductionRate   = infoMine.m_ProductionRate;
				instance.m_BoostPrice       = infoMine.m_BoostPrice;
				instance.m_StorageCapacity  = infoMine.m_Capacity;
				
				break;
			}
			case BuildingType.Rocket:
			{
				BuildingRocket     instance     = building as BuildingRocket;
				BuildingInfoHouse infoHouse    = info as BuildingInfoHouse;

				instance.m_StorageCapacity  = infoHouse.m_Capacity;
				instance.m_SlotsCount       = infoHouse.m_SlotsCount;
				// The step array is cloned so that changes on the building do not touch the level
				// info shared by every building of that level.
				instance.m_Step             = infoHouse.m_Step.Clone() as int[];
				instance.m_MaxWeight		= infoHouse.m_MaxWeight;

				break;
			}
			case BuildingType.House:
			{
				BuildingHouse     instance     = building as BuildingHouse;
				BuildingInfoHouse infoHouse    = info as BuildingInfoHouse;

				instance.m_StorageCapacity  = infoHouse.m_Capacity;
				instance.m_SlotsCount       = infoHouse.m_SlotsCount;
				instance.m_Step             = infoHouse.m_Step.Clone() as int[];
				instance.m_MaxWeight		= infoHouse.m_MaxWeight;

				break;
			}
			case BuildingType.TowerBasement:
			{
				BuildingBasement     instance    = building as BuildingBasement;
				BuildingInfoBasements infoBasements = info as BuildingInfoBasements;

				instance.m_TowersCount = infoBasements.m_TowersCount;

				break;
			}
			case BuildingType.MainHouse:
			{
				BuildingMainHouse     instance				= building as BuildingMainHouse;
				BuildingInfoMainHouse infoMainHouse		= info as BuildingInfoMainHouse;

				// Main house capacity goes into the magic storage capacity field, not
				// m_StorageCapacity.
				instance.m_MagicStorageCapacity			= infoMainHouse.m_Capacity;
				instance.m_MaxEnergy					= infoMainHouse.m_MaxEnergy;
				instance.m_MaxWalls						= infoMainHouse.m_MaxWalls;
				instance.m_MaxDistance				= infoMainHouse.m_MaxRoadDistance;

				break;
			}
			case BuildingType.Tower:
			{
				TowerBallBase		instance		= building as TowerBallBase;
				BuildingInfoTower	infoTower		= info as BuildingInfoTower;

				instance.m_Velocity					= infoTower.m_Velocity;
				instance.m_Damage					= infoTower.m_Damage;
				instance.m_Cooldown					= infoTower.m_Cooldown;
				instance.m_VisualRadius				= infoTower.m_Radius;

				// PrepareSpell is called after the stats are copied, so it runs with the new
				// velocity, damage, cooldown and radius.
				instance.PrepareSpell();

				break;
			}
			case BuildingType.FrostTower:
			{
				TowerFrostBall				instance		= building as TowerFrostBall;
				BuildingInfoTowerFrost	infoFrostTower	= info as BuildingInfoTowerFrost;
				
				instance.m_Velocity					= infoFrostTower.m_Velocity;
				instance.m_Damage					= infoFrostTower.m_Damage;
				instance.m_Cooldown					= infoFrostTower.m_Cooldown;
				instance.m_Distance					= infoFrostTower.m_Distance;
				instance.m_Slowdown					= infoFrostTower.m_Slowdown;
				instance.m_Duration					= infoFrostTower.m_Duration;
				instance.m_VisualRadius				= infoFrostTower.m_Radius;
				
				instance.PrepareSpell();

				break;
			}
			case BuildingType.Mortair:
			{
				TowerMortair				instance	 = building as TowerMortair;
				BuildingInfoTowerMortair	infoMortair	 = info as BuildingInfoTowerMortair;

				instance.m_Velocity			= infoMortair.m_Velocity;
				instance.m_Damage			= infoMortair.m_Damage;
				instance.m_Cooldown			= infoMortair.m_Cooldown;
				instance.m_MinDistance		= infoMortair.m_MinDistance;
				instance.m_RotationSpeed	= infoMortair.m_RotationSpeed;
				instance.m_AttackRadius		= infoMortair.m_AttackRadius;
				instance.m_VisualRadius		= infoMortair.m_Radius;

				instance.PrepareSpell();

				break;
			}
			case BuildingType.AntimageHouse:
			{
				BuildingHeroHouse instance = building as BuildingHeroHouse;
				// Each hero house gets a talent tree fixed by its building type, the same at every
				// level.
				instance.m_TreeType = TalentTreeType.Human;
				break;
			}
			case BuildingType.FireHouse:
			{
				BuildingHeroHouse instance = building as BuildingHeroHouse;
				instance.m_TreeType = TalentTreeType.Fire;
				break;
			}
			case BuildingType.WaterHouse:
			{
				BuildingHeroHouse instance = building as BuildingHeroHouse;
				instance.m_TreeType = TalentTreeType.Water;
				break;
			}
			case BuildingType.EarthHouse:
			{
				BuildingHeroHouse instance = building as BuildingHeroHouse;
				instance.m_TreeType = TalentTreeType.Earth;
				break;
			}
			case BuildingType.AirHouse:
			{
				BuildingHeroHouse instance = building as BuildingHeroHouse;
				instance.m_TreeType = TalentTreeType.Air;
				break;
			}
		}
	}

	public static GameObject GetBuildingPrefab(BuildingType type, int level, BuildingManager manager)
	{
		// The prefab is chosen from the type, the level and the manager's buildings skin, so the
		// manager must not be null.
		return PrefabManager.GetBuildingPrefab(type, level, manager.GetSkin(BuildingManager.SkinType.Buildings));
	}

	public static GameObject GetBuildingPrefabFromInfo(BuildingInfoCommon info, BuildingManager manager)
	{
		switch (info.m_Type)
		{
			// These three types always use the level 1 prefab, whatever level the info has.
			case BuildingType.MOBA_Tower:
			case BuildingType.MOBA_Base:
			case BuildingType.Team_Boss:
			{
				return PrefabManager.GetBuildingPrefab(info.m_Type, 1, manager.GetSkin(BuildingManager.SkinType.Buildings));
			}
			default:
			{
				return PrefabManager.GetBuildingPrefab(info.m_Type, info.m_Level, manager.GetSkin(BuildingManager.SkinType.Buildings));
			}
		}
	}

	//параметры для каждого уровня для каждого здания
	//!главный репит - параметр count в updates.json отвечает за количество зданий НА ДАННОМ УРОВНЕ (отличие от parameters_building.json)
	//т.е. для одного уровня зданий для зданий на нескольких уровнях мэйнхауса параметр может отличаться!
	public static void PrepareBuildingsPerLevel(SimpleJSONExt.JSONClass json)
	{
		// Row index is main house level minus one, matching the mhLvl + 1 returned by the
		// requirement queries. The list grows to the longest "levels" array among all types.
		List<BuildingsRequirements> tempList = new List<BuildingsRequirements>();

		for (int i = 0; i < (int)BuildingType.Len; i++)
		{
			BuildingType type	= (BuildingType)i;
			string name			= StringBuffer.GetStringFromEnum(type);
			if (json.ContainsKey(name))
			{
				SimpleJSONExt.JSONArray levels = json[name]["levels"] as SimpleJSONExt.JSONArray;
				if (levels != null)
				{
					// New rows get a zeroed array for every type. A type with 3 levels beside one
					// with 5 therefore keeps count and level 0 in rows 4 and 5.
					if (levels.Count > tempList.Count)
					{
						int cnt = levels.Count - tempList.Count;
						for (int c = 0; c < cnt; c++)
						{
							BuildingsRequirements newReq = new BuildingsRequirements();
							newReq.m_AmmountOfBuildingsAvailable = new AmmountAndLevelParameters[(int)BuildingType.Len];
							tempList.Add(newReq);
						}
					}

					for (int l = 0; l < levels.Count; l++)
					{
						// Json level l writes only this type's column of row l.
						SimpleJSONExt.JSONNode valuesJSON	= levels[l]["params"];
						tempList[l].m_AmmountOfBuildingsAvailable[i].m_MaxAmmount	= valuesJSON["count"].AsInt;
						tempList[l].m_AmmountOfBuildingsAvailable[i].m_MaxLevel		= valuesJSON["l"].AsInt;
					}
				}
			}
		}

		// If no type yields any levels, the existing m_BuildingsOnLevel is kept unchanged, which
		// is null on the first call.
		if (tempList.Count == 0)
			return;

		m_BuildingsOnLevel = new BuildingsRequirements[tempList.Count];
		for (int i = 0; i < m_BuildingsOnLevel.Length; i++)
			m_BuildingsOnLevel[i] = tempList[i];
			
	}

	//минимальный необходимый уровень mainhouse для постройки дополнительного простого здания
	public static int GetRequiredMainHouseLvlToBuild(BuildingType type, int currCount)
	{
		// Scans main house levels upward and returns the first 1-based level whose count cap
		// exceeds currCount. With caps 1,1,2,3 and currCount 2 the result is 4. A result of 0
		// means no level allows another building.
		for (int mhLvl = 0; mhLvl < m_BuildingsOnLevel.Length; mhLvl++)
		{
			if (m_BuildingsOnLevel[mhLvl].m_AmmountOfBuildingsAvailable[(int)type].m_MaxAmmount > currCount)
				return mhLvl + 1;
		}
		return 0;
	}

	//минимальный необходимый уровень mainhouse для повышения уровня апгрейдящегося здания
	public static int GetRequiredMainHouseLvlToUpgrade(BuildingType type, int level)
	{
		// Same upward scan, but matching a level cap that is at least level. With caps 1,2,2,3 and
		// level 3 the result is 4. A result of 0 means no main house level allows it.
		for (int mhLvl = 0; mhLvl < m_BuildingsOnLevel.Length; mhLvl++)
		{
			if (m_BuildingsOnLevel[mhLvl].m_AmmountOfBuildingsAvailable[(int)type].m_MaxLevel >= level)
				return mhLvl + 1;
		}
		return 0;
	}

	public static void PrepareBuildings(SimpleJSONExt.JSONClass json)
	{
		// Every table is rebuilt from scratch with one empty list per BuildingType, so lookups for
		// types missing from the json find an empty list instead of null.
		m_BuildingsInfo = new BuidingInfoTotal[(int)BuildingType.Len];
		for (int i = 0; i < m_BuildingsInfo.Length; i++)
			m_BuildingsInfo[i] = new BuidingInfoTotal();

		m_MainHouseMaxLevel = 0;

		// Types are matched to top-level json keys by the name that StringBuffer.GetStringFromEnum
		// returns.
		for (short i = 0; i < (int)BuildingType.Len; i++)
		{
			BuildingType type		= (BuildingType)i;
			string name			= StringBuffer.GetStringFromEnum(type);
			if (json.ContainsKey(name))
			{
				SimpleJSONExt.JSONClass baseJson = json[name]["params"].AsObject;
				SimpleJSONExt.JSONArray levels = json[name]["levels"] as SimpleJSONExt.JSONArray;
				if (levels != null)
				{
					for (int l = 0; l < levels.Count; l++)
					{
						// Entries without "params" are skipped but still advance l, so later
						// entries keep their positional level numbers.
						if (levels[l].AsObject.ContainsKey("params"))
						{
							SimpleJSONExt.JSONClass valuesJSON	= levels[l]["params"].AsObject;
							
							BuildingInfoCommon info = null;
							// The info class chosen here must match the cast in
							// ApplyParametersForBuilding. House and Rocket share
							// BuildingInfoHouse, and all the mine-like types share
							// BuildingInfoMine.
							switch (type)
							{
								case BuildingType.MainHouse:
								{
									info = new BuildingInfoMainHouse(valuesJSON, baseJson);
									// This is overwritten on each main house entry that has
									// params, so it ends at the number of the last such entry.
									m_MainHouseMaxLevel = l + 1;
									break;
								}
								case BuildingType.HeroAltar:
								{
									info = new BuildingInfoHeroAltar(valuesJSON, baseJson);
									break;
								}
								case BuildingType.House:
								case BuildingType.Rocket:
								{
									info = new BuildingInfoHouse(valuesJSON, baseJson);
									break;
								}
								case BuildingType.GoldMine:
								case BuildingType.MagicMine:
								case BuildingType.MagicCore:
								case BuildingType.PVP_Gold:
								case BuildingType.PVP_Platinum:
								case BuildingType.PVP_Champion:
								{
									info = new BuildingInfoMine(valuesJSON, baseJson);
									break;
								}
								case BuildingType.Tower:
								{
									info = new BuildingInfoTower(valuesJSON, baseJson);
									break;
								}
								case BuildingType.FrostTower:
								{
									info = new BuildingInfoTowerFrost(valuesJSON, baseJson);
									
									break;
								}
								case BuildingType.Mortair:
								{
									info = new BuildingInfoTowerMortair(valuesJSON, baseJson);

									break;
								}
								case BuildingType.Obstacle:
								{
									info = new BuildingInfoObstacle(valuesJSON, baseJson);
									break;
								}
								case BuildingType.Gates:
								{
									info = new BuildingInfoGates(valuesJSON, baseJson);

									break;
								}
								case BuildingType.Trap_Spikes:
								{
									info = new BuildingInfoTrapSpikesBase(valuesJSON, baseJson);
									break;
								}
								case BuildingType.Trap_Bomb:
								{
									info = new BuildingInfoTrapBase(valuesJSON, baseJson);
									break;
								}
								case BuildingType.Trap_Trampoline:
								{
									info = new BuildingInfoTrapTrampolineBase(valuesJSON, baseJson);
									break;
								}
								case BuildingType.Trap_Trap:
								{
									info = new BuildingInfoTrapTrapBase(valuesJSON, baseJson);
									break;
								}
								default:
								{
									info = new BuildingInfoCommon(valuesJSON, baseJson);
									break;
								}
							}
							// Level and type are assigned after construction, so constructors
							// cannot rely on them. GetProductionForGUI reads m_Type only later.
							info.m_Level = l + 1;
							info.m_Type  = type;
							
							m_BuildingsInfo[i].m_AllLevels.Add(info);
						}
					}
				}
			}
		}




		//формирование списка для вкладки казарм для здания
		m_ShopListBuildings = new List<BuildingInfoCommon>();
		// Each type is listed once, through its first stored level. Types whose store type is None
		// go into neither list.
		m_ShopListDefence = new List<BuildingInfoCommon>();
		for (int i = 0; i < m_BuildingsInfo.Length; i++)
		{
			if (m_BuildingsInfo[i].m_AllLevels != null 
				&& m_BuildingsInfo[i].m_AllLevels.Count > 0)
			{
				switch (m_BuildingsInfo[i].m_AllLevels[0].m_StoreType)
				{
					case StoreType.Buildings:
					{
						m_ShopListBuildings.Add(m_BuildingsInfo[i].m_AllLevels[0]);
						break;
					}
					case StoreType.Defence:
					{
						m_ShopListDefence.Add(m_BuildingsInfo[i].m_AllLevels[0]);
						break;
					}
				}
			}
		}

		//сортировка по приоритетам
		bool move = true;
		// Bubble sort by ascending m_Priority, repeated until a pass makes no swap. Swaps happen
		// only on strictly greater values, so equal priorities keep BuildingType order.
		// m_ShopListDefence is not reordered here.
		while (move)
		{
			move = false;
			for (int i = 0; i < m_ShopListBuildings.Count - 1; i++)
			{
				if (m_ShopListBuildings[i].m_Priority > m_ShopListBuildings[i + 1].m_Priority)
				{
					BuildingInfoCommon info = m_ShopListBuildings[i];
					m_ShopListBuildings[i] = m_ShopListBuildings[i + 1];
					m_ShopListBuildings[i + 1] = info;
					move = true;
				}
			}
		}
	}

	//вкладки магазина объединены в один список. ему нужны подсписки
	//список казарм для отображения в магазине в закладке "здания"
	public static List<BuildingInfoCommon> m_ShopListBuildings;
	//список казарм для отображения в магазине в закладке "оборонительные"
	public static List<BuildingInfoCommon> m_ShopListDefence;

	/// <summary>
	/// Finds the store type by searching both shop lists. Types in neither list, such as those with
	/// store type None or absent from the json, give None. PrepareBuildings must have run first, or
	/// the lists are null.
	/// </summary>
	public static StoreType GetStoreTypeForBuilding(BuildingType type)
	{
		foreach (BuildingInfoCommon info in m_ShopListBuildings)
		{
			if (info.m_Type == type)
				return info.m_StoreType;
		}
		foreach (BuildingInfoCommon info in m_ShopListDefence)
		{
			if (info.m_Type == type)
				return info.m_StoreType;
		}
		return StoreType.None;
	}
}
