/*
 * A static registry that builds spell objects from JSON by reflection. PrepareSpells must run
 * before any lookup. It stores the spells JSON on every call but fills the type, voice and gesture
 * tables only once. GetSpell finds the spell's class by its SpellType index and calls a
 * constructor with the level-specific params, the shared params and, optionally, a prefab.
 */
using System;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

public class SpellManager
{
	public static Texture m_SpellTexture;

	private static JSONClass m_SpellsJson;

	private static Type[] m_SpellsTypes;

	private static Dictionary<string, GameGestures.GestureType> m_SpellsGesture = new Dictionary<string, GameGestures.GestureType>();

	private static string[] m_SpellsVoices;

	public static void PrepareSpells(JSONClass json)
	{
		m_SpellsJson = json;
		if (m_SpellsTypes == null)
		{
			// Tables are filled by casting 0..Length-1 to SpellType, so indexing by (int)type
			// lines up only if the enum values run from zero without gaps.
			int tableSize = Enum.GetValues(typeof(SpellType)).Length;
			m_SpellsTypes = new Type[tableSize];
			m_SpellsVoices = new string[tableSize];
			int spellIndex = 0;
			int spellCount = Enum.GetValues(typeof(SpellType)).Length;
			while (spellIndex < spellCount)
			{
				// The class name is "Spell" plus the enum name; Type.GetType returns null when no
				// such type is found, and that slot stays null.
				m_SpellsTypes[spellIndex] = Type.GetType("Spell" + StringBuffer.GetStringFromEnum((SpellType)spellIndex));
				m_SpellsVoices[spellIndex] = "Voice_" + StringBuffer.GetStringFromEnum((SpellType)spellIndex);
				spellIndex++;
			}
			int gestureCount = Enum.GetValues(typeof(GameGestures.GestureType)).Length;
			for (int i = 0; i < gestureCount; i++)
			{
				// Gesture names map to their values by ToString; this runs once, which keeps Add
				// from meeting duplicate keys.
				m_SpellsGesture.Add(((GameGestures.GestureType)i).ToString(), (GameGestures.GestureType)i);
			}
		}
	}

	public static string GetVoiceForSpell(SpellType type)
	{
		return m_SpellsVoices[(int)type];
	}

	public static GameGestures.GestureType GetGestureForSpell(string gesture)
	{
		// An unknown gesture name throws KeyNotFoundException from the dictionary indexer.
		return m_SpellsGesture[gesture];
	}

	public static void PlayExplosionAnimation(Vector3 position)
	{
	}

	public static ElementBase GetSpell(SpellType type, GameObject prefab, int level = 1)
	{
		Type type2 = m_SpellsTypes[(int)type];
		JSONClass asObject = m_SpellsJson[type.ToString()].AsObject;
		// Levels are 1-based: level 1 reads levels[0]. The spell class needs a constructor taking
		// two JSONClass objects and a GameObject, such as SpellMegaBombCustom's.
		ElementBase elementBase = (ElementBase)Activator.CreateInstance(type2, asObject["levels"][level - 1]["params"].AsObject, asObject["params"].AsObject, prefab);
		elementBase.m_SpellType = type;
		return elementBase;
	}

	public static ElementBase GetSpell(SpellType type, int level = 1)
	{
		Type type2 = m_SpellsTypes[(int)type];
		JSONClass asObject = m_SpellsJson[type.ToString()].AsObject;
		ElementBase elementBase = (ElementBase)Activator.CreateInstance(type2, asObject["levels"][level - 1]["params"].AsObject, asObject["params"].AsObject);
		elementBase.m_SpellType = type;
		return elementBase;
	}

	public static ElementBase GetSpellInfoForUI(SpellType type, int level = 1)
	{
		// The UI gets a new instance built exactly like a game spell.
		return GetSpell(type, level);
	}

	public static ElementBase GetBaseHeroSpellForUI(HeroType ht)
	{
		return GetSpellInfoForUI(GetBaseSpellType(ht));
	}

	public static SpellType GetBaseSpellType(HeroType ht)
	{
		// Each hero type maps to its basic attack spell; any unlisted type falls back to FireBall.
		switch (ht)
		{
		case HeroType.Destruction:
			return SpellType.FireBall;
		case HeroType.Electric:
			return SpellType.ElectricBall;
		case HeroType.Monk:
			return SpellType.WaterBall;
		case HeroType.Frost:
			return SpellType.FrostBall;
		case HeroType.Blood:
			return SpellType.BloodLifeSteal;
		case HeroType.Ninja:
			return SpellType.NinjaAutoAttack;
		case HeroType.Mage:
			return SpellType.EarthBalls;
		case HeroType.Archer:
			return SpellType.ArcherRangeAttack;
		case HeroType.Warrior:
			return SpellType.WarriorAttack;
		case HeroType.Druid:
			return SpellType.DruidAttack;
		default:
			return SpellType.FireBall;
		}
	}
}
