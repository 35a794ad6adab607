/*
 * Keeps a cache of game assets by group name and skin, and hands them out. It also loads one-off
 * assets from Resources: cursors, camera, light, UI prefabs, animator controllers and materials. A
 * group is registered through LoadPrefabsForGroup or AddPrefabGroupLink, which create a
 * PrefabsSkin entry holding a link count, a bundle and the objects loaded so far. GetPrefab finds
 * that entry, loads a missing object from the bundle, caches it and returns it. The many
 * GetInstantiated* helpers only build group and asset names and pass them to PrefabsBuffer. The
 * group table lives on the single instance in m_Instance, so InitFirstPrefabs must run before
 * InitAll and before any GetPrefab call. Shader property IDs, colors, team-tinted material caches
 * and transform search helpers sit alongside as static members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the group/skin asset table on one instance (m_Instance); almost every other member is
/// static and reaches that table through m_Instance.
/// </summary>
public class PrefabManager
{
  public const float DefaultCharacterRadius = 0.7f;

  public const int GroupCodeHelper = 300;
  public const string String_Under = "_";
  public const string String_Prefab = ".prefab";
  public const string String_Mat = ".mat";
  public const string String_Slash = "/";
  public const float Sqrt2 = 1.4142f;
  /// <summary>
  /// Suffix tried before the plain asset name in GetPrefab when CanUseHighQuality is true; for
  /// example "Tower" is first looked up as "Tower_HQ".
  /// </summary>
  private const string HighQuality = "_HQ";
  /// <summary>
  /// Key used for any null or empty skin (see GetSkinOrDefault). It is also the entry GetPrefab
  /// falls back to when the requested skin has no entry, so that entry must exist in such a group
  /// or the dictionary indexer throws.
  /// </summary>
  public const string DefaultSkin = "DefaultSkin";
  public const string PERM_PRB_PATH = "PermanentPrefabs/";
  public const string GESTURE_PATH = "Templates/";
  public const string GESTURE_NEW_PATH = "Templates/New/";
  public const string AIMESH_PATH = "AIMesh/";
  public const string UI_PATH = "UI/";

  public Texture m_Red, m_Blue, m_Green, m_dot, m_redDot;

  private static PhysicMaterial _CharacterMaterial;
  /// <summary>
  /// Loaded from Resources on the first get. A null result is not cached, so every later get tries
  /// the load again until it succeeds.
  /// </summary>
  public static PhysicMaterial m_CharacterMaterial
  {
    get
    {
      if (_CharacterMaterial == null)
      {
         _CharacterMaterial = Resources.Load<PhysicMaterial>("CharacterMaterial");
      }
      return _CharacterMaterial;
    }
  }

  public static Material m_BuildingMaterial;
  private Texture2D m_CursorNormal, m_CursorEnemy;
  private bool m_BattleCursor = false;
  private static Material m_AtmosphereMat = null;
  private static Material m_GreyscaleMat = null;
  private static GameObject m_CameraPrefab = null;
  private static GameObject m_DirLightPrefab = null;
  private static GameObject m_APIClientPrefabe = null;

  private static RuntimeAnimatorController m_WinResourcesController, m_ShowPlanetController;

  /// <summary>
  /// Two-level table: group name, then skin name, then PrefabsSkin. Entries are added by
  /// LoadPrefabsForGroup, AddPrefabGroupLink and PrepareUIPrefab.
  /// </summary>
  private Dictionary<string, AllPrefabLinks> m_AllPrefabs = new Dictionary<string, AllPrefabLinks>();

  #region Helpful functions

  /// <summary>
  /// Neutral is checked first. Otherwise the color is relative to the local player through
  /// IsMyFriend. With no manager or no local player it falls back to fixed teams: Team1 is FRIEND
  /// and any other tag is ENEMY.
  /// </summary>
  public static Color GetColorFromTag(BaseObject.MobTag tag)
  {
    if (tag == BaseObject.MobTag.Neutral)
    {
      return FENNOVO.GUIColors.NEUTRAL;
    }
    GameManager manager = GameManager.GetGameManager();
    if (manager != null)
    {
      GamePlayer player = manager.m_MyPlayer;
      if (player != null)
      {
        return manager.IsMyFriend(player.mobTag, tag) ? FENNOVO.GUIColors.FRIEND : FENNOVO.GUIColors.ENEMY;
      }
    }
    return (tag == BaseObject.MobTag.Team1) ? FENNOVO.GUIColors.FRIEND : FENNOVO.GUIColors.ENEMY;
  }
  
  /// <summary>
  /// The asset name is the hero enum string, plus "_Hi" when hiRes is set. The skin is first mapped
  /// through GetHeroSkinFullName, so a custom skin selects a skin-specific entry of the hero's
  /// group.
  /// </summary>
  public static GameObject GetInstantiatedCharacter(HeroType hero, string skin = null, bool hiRes = false)
  {
    string prefab = StringBuffer.GetStringFromEnum(hero);
    if (hiRes)
    {
      prefab = StringBuffer.GetConcatString(prefab, "_Hi");
    }
    return PrefabsBuffer.GetPrefab(StringBuffer.GetHeroAssets(hero), prefab, GetHeroSkinFullName(skin), true);
  }
  
  public static GameObject GetHeroAsset(HeroType hero, string prefabName, string skin = null)
  {
    return PrefabsBuffer.GetPrefab(StringBuffer.GetHeroAssets(hero), prefabName, GetHeroSkinFullName(skin), true);
  }

  /// <summary>
  /// Null, empty and DefaultSkin come back unchanged, so null stays null rather than becoming
  /// DefaultSkin. Any other skin is lower-cased before it is mapped, so "Red" and "red" give the
  /// same result.
  /// </summary>
  public static string GetHeroSkinFullName(string skin)
  {
    if (string.IsNullOrEmpty(skin) || string.Equals(skin, DefaultSkin))
    {
      return skin;
    }
    return StringBuffer.GetHeroAssetsForSkin(skin.ToLower());
  }

  private static void CheckForTheSkinAssets(ref string group, ref string prefab, ref string skin)
  {
    prefab = skin;
    skin = DefaultSkin;
  }

  /// <summary>
  /// High-quality variants are tied to the 60 fps player setting, not to screen size.
  /// </summary>
  private static bool CanUseHighQuality()
  {
    return DorsaLor.Scripts.PlayerPrefsHelper.Is60Fps;
  }

  /// <summary>
  /// Cache-then-load lookup, with at most one retry. For a registered group it picks the requested
  /// skin entry, or the DefaultSkin entry, and returns a cached object. A destroyed Unity object
  /// compares equal to null, so such a stale entry is dropped and loaded again. An unknown group is
  /// registered here, but only if its bundle is already loaded; GetPrefab then calls itself once,
  /// now with the group present.
  /// </summary>
  public static UnityEngine.Object GetPrefab(string group, string prefab, string skinName = null, LoadObjType objType = LoadObjType.Prefab)
  {
    if (m_Instance.m_AllPrefabs.ContainsKey(group))
    {
      AllPrefabLinks links = m_Instance.m_AllPrefabs[group];
      // A group with no skin entries returns null without trying any fallback.
      if (links.m_PrefabsSkin.Count == 0)
      {
        return null;
      }
      string skin = GetSkinOrDefault(skinName);
      PrefabsSkin prefabsSkin = null;
      if (links.m_PrefabsSkin.ContainsKey(skin))
      {
        prefabsSkin = links.m_PrefabsSkin[skin];
      }
      else
      {
        prefabsSkin = links.m_PrefabsSkin[DefaultSkin];
      }
      // The cache key is the requested name, not the "_HQ" name. A later change to the 60 fps
      // setting therefore does not replace objects that are already cached.
      if (prefabsSkin.m_Prefabs.ContainsKey(prefab))
      {
        if (prefabsSkin.m_Prefabs[prefab] != null)
        {
          return prefabsSkin.m_Prefabs[prefab];
        }
        else
        {
          prefabsSkin.m_Prefabs.Remove(prefab);
        }
      }
      UnityEngine.Object prefabInstance = null;
      
      // With no bundle the load is skipped, prefabInstance stays null, and the retry below still
      // runs.
      if (prefabsSkin.m_Bundle != null)
      {
        switch (objType)
        {
          case LoadObjType.Prefab:
            if (CanUseHighQuality())
            {
              string hqPrefab = StringBuffer.GetConcatString(prefab, HighQuality);
              if (prefabsSkin.m_Bundle.Contains(hqPrefab))
              {
                prefabInstance = prefabsSkin.m_Bundle.LoadAsset(hqPrefab, typeof(GameObject));
              }
              else
              {
                prefabInstance = prefabsSkin.m_Bundle.LoadAsset(prefab, typeof(GameObject));
              }
            }
            else
            {
              prefabInstance = prefabsSkin.m_Bundle.LoadAsset(prefab, typeof(GameObject));
            }
            break;
          case LoadObjType.Material:
            prefabInstance = prefabsSkin.m_Bundle.LoadAsset(prefab, typeof(Material));
            break;
        }
      }
      else
      {
        Debug.Log("No bundle " + group);
      }
      // A failed load with a named skin is retried once with a null skin, which means DefaultSkin.
      // That retry passes null, so it cannot recurse again. Example: skin "winter" has no entry,
      // so the default entry is used; if the asset is missing there too, the retry returns null.
      if (prefabInstance == null)
      {
        if (!string.IsNullOrEmpty(skinName))
        {
          return GetPrefab(group, prefab, null, objType);
        }
      }
      else
      {
        prefabsSkin.m_Prefabs.Add(prefab, prefabInstance);
      }
      return prefabInstance;
    }
    else
    {
      // The group is registered without preloading and with the caller's skin. Its bundle comes
      // from GameHelper.GetAssetBundle under the group name.
      if (GameHelper.m_Instance.IsBundleLoaded(group))
      {
        m_Instance.AddPrefabGroupLink(group, false, skinName);
        return GetPrefab(group, prefab, skinName, objType);
      }
      else
      {
        Debug.LogWarning("Forgot to preload : " + group);
      }
    }
    return null;
  }
  
  /// <summary>
  /// Places the object by writing trm's world position into its localPosition. The two match only
  /// while the object has no parent.
  /// </summary>
  public static GameObject GetInstantiatedDeathSound(HeroType hero, Transform trm, string skin = null)
  {
    GameObject obj = GetHeroAsset(hero, "CharDeath", skin);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.position;
    }
    return obj;
  }

  public static GameObject GetInstantiatedHitSound(HeroType hero, Transform trm, string skin = null)
  {
    GameObject obj = GetHeroAsset(hero, "CharHit", skin);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.position;
    }
    return obj;
  }

  public static GameObject GetInstantiatedCastSound(HeroType hero, Transform trm, string skin = null)
  {
    GameObject obj = GetHeroAsset(hero, "CharCast", skin);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.position;
    }
    return obj;
  }
    
  /// <summary>
  /// Mob sounds share the mobs tree group under names like "MobDeath_&lt;mob&gt;". The skin is
  /// passed as given, without the hero skin mapping.
  /// </summary>
  public static GameObject GetInstantiatedDeathSound(MobType mob, Transform trm, string skin = null)
  {
    GameObject obj = PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.mobs_tree), StringBuffer.GetConcatString("MobDeath_", StringBuffer.GetStringFromEnum(mob)), skin, true);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.position;
    }
    return obj;
    }
    
  public static GameObject GetInstantiatedHitSound(MobType mob, Transform trm, string skin = null)
  {
    GameObject obj = PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.mobs_tree), StringBuffer.GetConcatString("MobHit_", StringBuffer.GetStringFromEnum(mob)), skin, true);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.position;
    }
    return obj;
  }

  public static GameObject GetInstantiatedCastSound(MobType mob, Transform trm, string skin = null)
  {
    GameObject obj = PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.mobs_tree), StringBuffer.GetConcatString("MobCast_", StringBuffer.GetStringFromEnum(mob)), skin, true);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.position;
    }
    return obj;
  }
  
  public static GameObject GetInstantiatedPrefab(string group, string type, string skin = null)
  {
    return PrefabsBuffer.GetPrefab(group, type, skin, true);
  }

  public static GameObject GetInstantiatedPrefab(PrefabSpellsCommon type, string skin = null, bool activate = true)
  {
    // Spell effects all live in the spells common group. The skin selects the entry of that group,
    // and activate is passed through to PrefabsBuffer.
    return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.spells_common), StringBuffer.GetStringFromEnum(type), skin, activate);
  }

  public static GameObject GetInstantiatedPrefab(PrefabTutorial type)
  {
    return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.tutorial), StringBuffer.GetStringFromEnum(type), null, true);
  }

  public static GameObject GetInstantiatedSpellPrefab(string type, string skin = null, bool activate = true)
  {
    return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.spells_common), type, skin, activate);
  }

  public static GameObject GetInstantiatedPlanetPrefab(string group, string type, string skin = null)
  {
    return PrefabsBuffer.GetPrefab(group, type, skin, true);
  }

  public static UnityEngine.Object GetPlanetPrefab(string group, string type, string skin = null, LoadObjType objType = LoadObjType.Prefab)
  {
    return GetPrefab(group, type, skin, objType);
  }


  /// <summary>
  /// A skin is added to the asset name rather than passed as a skin, so the lookup uses the default
  /// entry. Example: type X with skin "ice" asks for "X_ice".
  /// </summary>
  public static GameObject GetInstantiatedPrefab(PrefabArenaStuff type, string skin = null)
  {
    string str = StringBuffer.GetStringFromEnum(type);
    if (skin != null)
    {
      str = StringBuffer.GetConcatString(str, "_", skin);
    }
    return GetInstantiatedPrefab(GetSkinFromGroup(PrefabGroup.arenastuff), str);
  }

  public static GameObject GetInstantiatedPrefab(PrefabSpellsCommon type, Vector3 position, Quaternion rotation, string skin = null)
  {
    GameObject obj = GetInstantiatedPrefab(type, skin);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = position;
      objTransf.localRotation = rotation;
    }
    return obj;
  }

  /// <summary>
  /// Copies the template's local position and rotation, not its world values. This matches only
  /// when both share the same parent space.
  /// </summary>
  public static GameObject GetInstantiatedPrefab(PrefabSpellsCommon type, Transform trm, string skin)
  {
    GameObject obj = GetInstantiatedPrefab(type, skin);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.localPosition;
      objTransf.localRotation = trm.localRotation;
    }
    return obj;
  }
  
  public static GameObject GetInstantiatedPrefab(PrefabTutorial type, Transform trm)
  {
    GameObject obj = GetInstantiatedPrefab(type);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.localPosition = trm.localPosition;
      objTransf.localRotation = trm.localRotation;
    }
    return obj;
  }
  
  /// <summary>
  /// Each value's name is used directly as a prefab name in the client-only group.
  /// </summary>
  public enum ChestType
  {
      None,
      Chest_1,
      Chest_2,
      Chest_3,
      Chest_4,
      Chest_5,
      Chest_6,
      LeagueChest1,
      LeagueChest2,
      PresentChest

  }
  
  /// <summary>
  /// The screen position and size go to GUI3DWorld.PutGameObjectBehindUI, and only when the prefab
  /// was found.
  /// </summary>
  public static GameObject GetInstantiatedChest(ChestType type, Vector2 screenPos, float size = 1)
  {
    return GetInstantiatedChest(StringBuffer.GetStringFromEnum(type), screenPos, size);
  }

  public static GameObject GetInstantiatedChest(string name, Vector2 screenPos, float size = 1)
  {
    GameObject obj = GetClientOnlyPrefab(name);
    if (obj != null)
    { 
      GUI3DWorld.PutGameObjectBehindUI(obj, screenPos,size);
    }
    return obj;
  }
  
  public static GameObject GetInstantiatedChest(ChestType type)
  {
    GameObject obj = GetClientOnlyPrefab(StringBuffer.GetStringFromEnum(type));
    return obj;
  }

  /// <summary>
  /// The prefab name comes from the talent's rarity, e.g. "Scroll_&lt;rarity&gt;". Both the talent
  /// lookup and the loaded object are dereferenced directly, so the id must resolve and the prefab
  /// must exist.
  /// </summary>
  public static ChestScroll GetInstantiatedScroll(DropChests.OneDropInfo dropInfo)
  {
    TalentBase talent = TalentsManager.GetTalentByShortId(dropInfo.m_Id);
    GameObject go = GetClientOnlyPrefab(StringBuffer.GetConcatString("Scroll_", StringBuffer.GetStringFromEnum(talent.m_Rarity)));
    return go.GetComponent<ChestScroll>();
  }

  public static GameObject GetInstantiatedScrollsFlyOut()
  {
    GameObject obj = GetClientOnlyPrefab("ScrollsFlyOut");
    return obj;
  }

  public static GameObject GetInstantiatedChestFlyOutNumbers()
  {
    GameObject obj = GetClientOnlyPrefab("ChestFlyOutNumbers");
    return obj;
  }

  public static GameObject GetInstantiatedScrollUnwrapEffect()
  {
    GameObject obj = GetClientOnlyPrefab("ScrollUnwrapEffect");
    return obj;
  }

  public static GameObject GetInstantiatedScrollUnwrapBackEffect(ScrollRarity scrollRarity)
  {
    GameObject obj = GetClientOnlyPrefab(StringBuffer.GetConcatString("ScrollEffect_", StringBuffer.GetStringFromEnum(scrollRarity)));
    return obj;
  }

  /// <summary>
  /// All client-only helpers use a null skin, which means the DefaultSkin entry of that group, and
  /// pass activate true unless told otherwise.
  /// </summary>
  public static GameObject GetClientOnlyPrefab(string type)
  {
    return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.clientonlygroup), type, null, true);
  }

  public static GameObject GetClientOnlyPrefab(PrefabPlayerClient type, bool activate = true)
  {
    return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.clientonlygroup), StringBuffer.GetStringFromEnum(type), null, activate);
  }

  /// <summary>
  /// Copies world position and rotation, unlike GetClientOnlyPrefabCopyLocal below, which copies
  /// local values.
  /// </summary>
  public static GameObject GetClientOnlyPrefab(PrefabPlayerClient type, Transform trm)
  {
    GameObject obj =  PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.clientonlygroup), StringBuffer.GetStringFromEnum(type), null, true);
    if (obj != null)
    {
      Transform objTransf = obj.transform;
      objTransf.position = trm.position;
      objTransf.rotation = trm.rotation;
    }
    return obj;
  }
  
  public static GameObject GetClientOnlyPrefabCopyLocal(PrefabPlayerClient type, Transform trm)
  {
      GameObject obj = PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.clientonlygroup), StringBuffer.GetStringFromEnum(type), null, true);
      if (obj != null)
      {
          Transform objTransf = obj.transform;
          objTransf.localPosition = trm.localPosition;
          objTransf.localRotation = trm.localRotation;
      }
      return obj;
  }

  /// <summary>
  /// The prefab name is "Ping_" followed by the message type's enum name; the map variant below
  /// uses "Ping_Map_".
  /// </summary>
  public static GameObject GetInstantiatedPrefab(ArenaManager.ClientArenaMessageType type)
  {
    return PrefabManager.GetClientOnlyPrefab(StringBuffer.GetConcatString("Ping_", type.ToString()));
  }

  public static GameObject GetInstantiatedPingMapPrefab(ArenaManager.ClientArenaMessageType type)
  {
    return PrefabManager.GetClientOnlyPrefab(StringBuffer.GetConcatString("Ping_Map_", type.ToString()));
  }

  /// <summary>
  /// worldPositionStays is false, so the object takes on parent-relative values. Scale, rotation
  /// and position are then reset to identity under the parent. The prefab must carry a
  /// RectTransform, and a missing prefab returns null.
  /// </summary>
  public static RectTransform GetInstantiatedPingMapDamagePrefab(RectTransform parent)
  {
    GameObject obj = PrefabManager.GetClientOnlyPrefab("Ping_Map_ShowDamage");

    if (obj != null)
    {
      RectTransform rTrans = obj.GetComponent<RectTransform>();
      rTrans.transform.SetParent(parent, false);
      rTrans.localScale = Vector3.one;
      rTrans.localRotation = Quaternion.identity;
      rTrans.localPosition = Vector3.zero;

      return rTrans;
    }

    return null;
  }
  
  public static GameObject GetLocalizedStuff(LocalizedStuff type)
  {
      
      return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.localizedstuff), StringBuffer.GetStringFromEnum(type), null, true);;
  }

  public static GameObject GetInstantiatedPrefab(PrefabPlanetCharacters type, string skin = null, bool hiRes = false)
  {
    if (hiRes)
    {
      return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.storycharacters), StringBuffer.GetConcatString(StringBuffer.GetStringFromEnum(type), "_Hi"), skin, true);
    }
    else
    {
      return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.storycharacters), StringBuffer.GetStringFromEnum(type), skin, true);
    }
  }

  /// <summary>
  /// Builds the same name GetInstantiatedMobPrefab builds for a mob with no custom skin, so the
  /// prewarm count applies to that name.
  /// </summary>
  public static void PrewarmMobs(MobType type, int count, bool enemy = false)
  {
    string str = StringBuffer.GetConcatString(enemy ? "MobEnemy" : "Mob", StringBuffer.GetStringFromEnum(type));
    PrefabsBuffer.PrewarmPrefabs(GetSkinFromGroup(PrefabGroup.mobs_tree), str, null, count);
  }

  /// <summary>
  /// With hiRes the name is "Mob&lt;type&gt;_Hi" and the skin is passed as a real skin; enemy is
  /// ignored. Otherwise any custom skin is added to the name and the lookup uses the default entry.
  /// Example: enemy with skin "s" asks for "MobEnemy&lt;type&gt;_s"; with DefaultSkin it asks for
  /// "MobEnemy&lt;type&gt;".
  /// </summary>
  public static GameObject GetInstantiatedMobPrefab(MobType type, string skin = null, bool hiRes = false, bool enemy = false)
  {
    if (hiRes)
    {
      return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.mobs_tree), StringBuffer.GetConcatString("Mob", StringBuffer.GetStringFromEnum(type), "_Hi"), skin, true);
    }

    string str;
    if(enemy)
    {
      if (!string.IsNullOrEmpty(skin) && !string.Equals(skin, DefaultSkin))
      {
        str = StringBuffer.GetConcatString("MobEnemy", StringBuffer.GetStringFromEnum(type), "_", skin);
      }
      else
      {
        str = StringBuffer.GetConcatString("MobEnemy", StringBuffer.GetStringFromEnum(type));
      }
    }
    else if (!string.IsNullOrEmpty(skin) && !string.Equals(skin, DefaultSkin))
    {
      str = StringBuffer.GetConcatString("Mob", StringBuffer.GetStringFromEnum(type), "_", skin);
    }
    else
    {
      str = StringBuffer.GetConcatString("Mob", StringBuffer.GetStringFromEnum(type));
    }

    return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.mobs_tree), str, null, true);
  }
  #endregion Helpful functions

  #region For buildings

  /// <summary>
  /// The four trap types have one asset with no level. Every other building gets a level suffix,
  /// e.g. level 3 gives "&lt;type&gt;_Level3".
  /// </summary>
  public static string GetBuildingAssetName(BuildingType type, int level)
  {
    switch (type)
    {
      case BuildingType.Trap_Spikes:
      case BuildingType.Trap_Bomb:
      case BuildingType.Trap_Trampoline:
      case BuildingType.Trap_Trap:
        return StringBuffer.GetStringFromEnum(type);
      default:
        return StringBuffer.GetConcatString(StringBuffer.GetStringFromEnum(type), "_Level" + level);
    }
  }

  public static GameObject GetBuildingPrefab(BuildingType type, int level, string skin = null)
  {
    return GetInstantiatedPlanetPrefab(GetSkinFromGroup(PrefabGroup.buildings), GetBuildingAssetName(type, level), skin);
  }

  public static GameObject GetBuildingPrefab(string name, string skin = null)
  {
    return GetInstantiatedPlanetPrefab(GetSkinFromGroup(PrefabGroup.buildings), name, skin);
  }

  public static GameObject GetWoodDebrisPrefab(int num, string skin = null)
  {
    return GetInstantiatedPlanetPrefab(GetSkinFromGroup(PrefabGroup.buildings),
      StringBuffer.GetConcatString("WoodDebris", num), skin);
  }

  public static GameObject GetStoneDebrisPrefab(int num, string skin = null)
  {
    return GetInstantiatedPlanetPrefab(GetSkinFromGroup(PrefabGroup.buildings),
      StringBuffer.GetConcatString("StoneDebris",num), skin);
  }

  /// <summary>
  /// Obstacle rock groups are named "group&lt;number&gt;_LOD1", e.g. number 2 gives "group2_LOD1".
  /// </summary>
  public static GameObject GetRocksPrefabLR(int number,  string skin = null)
  {
    return GetInstantiatedPlanetPrefab(GetSkinFromGroup(PrefabGroup.obstacles),
      StringBuffer.GetConcatString("group",number, "_LOD1"), skin);
  }
  #endregion For buildings
  
  #region For UI_NEW

  public enum UIType
  {
    GuildIcons,
    EmojiIcons
  };

  /// <summary>
  /// Indexed by casting UIType to int, so this array must keep the same order as the enum.
  /// </summary>
  private static readonly string[] UITypeStr = new string[] {
    "UI/GuildIcons/IcoGld",
    "UI/Unsorted/IcoEmoji"
  };

  private static Object LoadUI(string name)
  {
    return Resources.Load(name);
  }


  /// <summary>
  /// The numeric id is added to the path prefix, e.g. id 5 gives "UI/GuildIcons/IcoGld5".
  /// </summary>
  public static Object LoadGuildIconPrefab(int id)
  {
    return LoadUI(StringBuffer.GetConcatString(UITypeStr[(int)UIType.GuildIcons], id));
  }

  public static Object LoadSpecialGuildIconPrefab()
  {
    return LoadUI(StringBuffer.GetConcatString(UITypeStr[(int)UIType.GuildIcons], "Special"));
  }

  public static Object LoadEmojiIconPrefab(byte id)
  {
    // The byte is cast to int so the id is written into the path as a decimal number.
    return LoadUI(StringBuffer.GetConcatString(UITypeStr[(int)UIType.EmojiIcons], (int)id));
  }

  /// <summary>
  /// Maps play experience to an emoji id for LoadEmojiIconPrefab; any value not listed gets the
  /// Newbie id.
  /// </summary>
  public static byte GetEmojiFromPlayExperience(DorsaLor.Info.PlayExperience ptype)
  {
    switch(ptype)
    {
      case DorsaLor.Info.PlayExperience.Newbie:
        return 6;
      case DorsaLor.Info.PlayExperience.Medium:
        return 7;
      case DorsaLor.Info.PlayExperience.Expert:
        return 8;
    }
    return 6;
  }

  public static Object LoadWindowPrefab(PrefabWindow wtype)
  {
    return LoadUI(StringBuffer.GetWindowPath(wtype));
  }

  public static Object LoadUnsortedPrefab(PrefabUnsorted wtype)
  {
    return LoadUI(StringBuffer.GetUnsortedPath(wtype));
  }

  public static Object LoadUnsortedPrefab(PrfUIUnsortBuffered wtype)
  {
    return LoadUI(StringBuffer.GetUnsortedPath(wtype));
  }

  #endregion

  #region For Initialization

  /// <summary>
  /// Indexed by casting PrefabGroup to int, so the order must match that enum, with entry 0 for
  /// None. The last two entries are the same string, so the two groups at those positions share one
  /// key in m_AllPrefabs.
  /// </summary>
  private static readonly string[] PrefabGroupStr = new string[] {
    "None",
    "spells/spells_common",
    "arenas/arenastuff",
    "clientonlygroup",
    "storycharacters",
    "planet/buildings",
    "planet/obstacles",
    "bosses",
    "mobs/tree",
    "localizedstuff",
    "tutorial",
    "ui/unsorted",
    "ui/unsorted"
  };

    /// <summary>
    /// Skin table of one group: skin name to its PrefabsSkin.
    /// </summary>
    private class AllPrefabLinks
    {
        public Dictionary<string, PrefabsSkin> m_PrefabsSkin = new Dictionary<string, PrefabsSkin>();
    }

    /// <summary>
    /// State for one group and skin: the objects loaded so far, the bundle they come from, and a
    /// link count. AddPrefabGroupLink raises the count, and RemovePrefabGroupLink and
    /// RemoveHeroAssetsLink lower it.
    /// </summary>
    public class PrefabsSkin
    {
        public string m_GroupName;
        public string m_Skin;
        public int m_LinksCount;
        public Dictionary<string, UnityEngine.Object> m_Prefabs = new Dictionary<string, UnityEngine.Object>();
        public AssetBundle m_Bundle;

        /// <summary>
        /// The default skin loads the bundle named after the group; any other skin loads a bundle
        /// named by the skin string alone.
        /// </summary>
        public string GetAssetBundleName()
        {
            return string.Equals(m_Skin, DefaultSkin) ? m_GroupName : m_Skin;
        }
    }

    /// <summary>
    /// Hands the bundle name, the callback, the preload flag and this entry to
    /// GameHelper.LoadBundle; m_Bundle is not set here.
    /// </summary>
    private void PreparePrefabs(PrefabsSkin skin, bool preload, GameHelper.EventCallBackHandler callback)
    {
        GameHelper.m_Instance.LoadBundle(skin.GetAssetBundleName(), callback, preload, skin);
    }

    /// <summary>
    /// A new skin is stored with a link count of 1 and its bundle load starts. An existing skin
    /// gets no extra link; the callback runs at once with that entry's current bundle. The return
    /// value is the number of skins in the group minus one, not the position of this skin: asking
    /// again for DefaultSkin in a group that holds DefaultSkin and "a" returns 1.
    /// </summary>
    public short LoadPrefabsForGroup(string groupStr, string skinStr, GameHelper.EventCallBackHandler callback, bool preLoadAllPrefabs = true)
    {
        skinStr = GetSkinOrDefault(skinStr);
        PrefabsSkin prefabSkin = new PrefabsSkin(); 
        prefabSkin.m_Skin = skinStr;
        prefabSkin.m_GroupName = groupStr;
        prefabSkin.m_LinksCount = 1;
        AllPrefabLinks links;
        if (m_AllPrefabs.ContainsKey(groupStr))
        {
            links = m_AllPrefabs[groupStr];
        }
        else
        {
            links = new AllPrefabLinks();
            m_AllPrefabs.Add(groupStr, links);
        }
        if (!links.m_PrefabsSkin.ContainsKey(skinStr))
        {
            links.m_PrefabsSkin.Add(skinStr, prefabSkin);
            PreparePrefabs(prefabSkin, preLoadAllPrefabs, callback);
        }
        else
        {
            if (callback != null )
            {
              callback(links.m_PrefabsSkin[skinStr].m_Bundle);
            }
        }
        return (short)(links.m_PrefabsSkin.Count - 1);
    }

    #region Remove
    private void ClearPrefabsForGroup(string groupStr, string skinName)
    {
    }
    #endregion

    /// <summary>
    /// Returns the group's path string from PrefabGroupStr by enum position. A value outside the
    /// array throws.
    /// </summary>
    public static string GetSkinFromGroup(PrefabGroup group)
    {
        return PrefabGroupStr[(int)group];
    }

    /// <summary>
    /// An existing group and skin only get one more link. Otherwise a new entry takes the bundle
    /// GameHelper.GetAssetBundle returns for the group name right away, whatever the skin. The enum
    /// overload below goes through LoadPrefabsForGroup and its bundle load instead.
    /// </summary>
    public void AddPrefabGroupLink(string groupStr, bool preLoadAllPrefabs = true, string skinName = null)
    {
        skinName = GetSkinOrDefault(skinName);
        if (m_AllPrefabs.ContainsKey(groupStr))
        {
            AllPrefabLinks links = m_AllPrefabs[groupStr];
            if (links.m_PrefabsSkin.ContainsKey(skinName))
            {
                links.m_PrefabsSkin[skinName].m_LinksCount++;
                return;
            }
        }

        PrefabsSkin prefabSkin = new PrefabsSkin();
        prefabSkin.m_Skin = skinName;
        prefabSkin.m_GroupName = groupStr;
        prefabSkin.m_LinksCount = 1;
        prefabSkin.m_Bundle = GameHelper.m_Instance.GetAssetBundle(groupStr);
        AllPrefabLinks groupLinks;
        if (m_AllPrefabs.ContainsKey(groupStr))
        {
            groupLinks = m_AllPrefabs[groupStr];
        }
        else
        {
            groupLinks = new AllPrefabLinks();
            m_AllPrefabs.Add(groupStr, groupLinks);
        }
        groupLinks.m_PrefabsSkin.Add(skinName, prefabSkin);
    }

    /// <summary>
    /// Null and empty both become DefaultSkin; any other string, even whitespace, is used as given.
    /// </summary>
    public static string GetSkinOrDefault(string skin)
    {
        return String.IsNullOrEmpty(skin) ? DefaultSkin : skin;
    }
    /// <summary>
    /// An existing entry only gets its link count raised. A new one goes through
    /// LoadPrefabsForGroup with no callback, which starts its bundle load.
    /// </summary>
    public void AddPrefabGroupLink(PrefabGroup group, bool preLoadAllPrefabs = true, string skinName = null)
    {
        skinName = GetSkinOrDefault(skinName);
        string groupStr = GetSkinFromGroup(group);
        if (m_AllPrefabs.ContainsKey(groupStr))
        {
            AllPrefabLinks links = m_AllPrefabs[groupStr];
            if (links.m_PrefabsSkin.ContainsKey(skinName))
            {
                links.m_PrefabsSkin[skinName].m_LinksCount++;
                return;
            }
        }
        LoadPrefabsForGroup(groupStr, skinName, null, preLoadAllPrefabs);
        return;
    }


    #region Remove

    /// <summary>
    /// Does nothing when the group or skin is unknown. At zero links the entry still stays in
    /// m_AllPrefabs, so a later AddPrefabGroupLink raises the count from zero instead of creating a
    /// new entry.
    /// </summary>
    public void RemovePrefabGroupLink(PrefabGroup group, string skinName = null)
    {
      skinName = GetSkinOrDefault(skinName);
      string groupStr = GetSkinFromGroup(group);
      if (m_AllPrefabs.ContainsKey(groupStr))
      {
        AllPrefabLinks links = m_AllPrefabs[groupStr];
        if (links.m_PrefabsSkin.ContainsKey(skinName))
        {
          PrefabsSkin skinLink = links.m_PrefabsSkin[skinName];
          skinLink.m_LinksCount--;
          if (skinLink.m_LinksCount <= 0)
          {
            ClearPrefabsForGroup(groupStr, skinName);
          }
          return;
        }
      }
    }
    #endregion

    #endregion For Initialization
  
  #region For_Heroes

  private void PrepareRequiredForDungeonAssets(PrefabGroup group)
  {
      AddPrefabGroupLink(group, false);
  }
  
  /// <summary>
  /// A skinned hero first prepares its default assets by calling itself with no skin, so both
  /// entries are linked. If the mapped skin entry already exists, only its count rises and the
  /// spell links are skipped. Otherwise the hero group loads without preloading, spells_common is
  /// linked under the hero's spell skin, and a skinned hero also links the shop's spell skin when
  /// there is one.
  /// </summary>
  public void PrepareHeroAssets(HeroType hero, string skin = null, bool preloadSpells = false)
  {
    if (!string.IsNullOrEmpty(skin))
    {
      PrepareHeroAssets(hero);
    }
    string heroSkin = GetSkinOrDefault(GetHeroSkinFullName(skin));
    
    string heroAssets = StringBuffer.GetHeroAssets(hero);
    if (m_AllPrefabs.ContainsKey(heroAssets))
    {
      AllPrefabLinks links = m_AllPrefabs[heroAssets];
      if (links.m_PrefabsSkin.ContainsKey(heroSkin))
      {
        links.m_PrefabsSkin[heroSkin].m_LinksCount++;
        return;
      }
    }
    LoadPrefabsForGroup(heroAssets, heroSkin, null, false);
    AddPrefabGroupLink(PrefabGroup.spells_common, preloadSpells, StringBuffer.GetHeroAssetsForSpells(hero));
    if (!string.IsNullOrEmpty(skin))
    {
      heroSkin = ShopParameters.GetSpellsSkin(hero, skin);
      if (!string.IsNullOrEmpty(heroSkin))
      {
        AddPrefabGroupLink(PrefabGroup.spells_common, preloadSpells, ShopParameters.GetSpellsSkin(hero, skin));
      }
    }
  }

  #region For Remove

  /// <summary>
  /// Lowers only the hero's DefaultSkin entry. Skin entries and spell links made by
  /// PrepareHeroAssets keep their counts.
  /// </summary>
  public void RemoveHeroAssetsLink(HeroType hero)
  {
    string heroSkin = GetSkinOrDefault(null);
    string heroAssets = StringBuffer.GetHeroAssets(hero);
    if (m_AllPrefabs.ContainsKey(heroAssets))
    {
      AllPrefabLinks links = m_AllPrefabs[heroAssets];
      if (links.m_PrefabsSkin.ContainsKey(heroSkin))
      {
        PrefabsSkin skinLink = links.m_PrefabsSkin[heroSkin];
        skinLink.m_LinksCount--;
        if (skinLink.m_LinksCount <= 0)
        {
          ClearPrefabsForGroup(heroAssets, heroSkin);
        }
        return;
      }
    }
  }
  #endregion For Remove

  #endregion For_Heroes
  
  #region For_Boss

  /// <summary>
  /// Obstacles use the planet skin from the building manager; mobs, arena stuff and buildings use
  /// DefaultSkin. None are preloaded.
  /// </summary>
  public void PreparePlanetAssets(GameManager manager)
  {
    AddPrefabGroupLink(PrefabGroup.obstacles, false, manager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Planet));
    AddPrefabGroupLink(PrefabGroup.mobs_tree, false);
    AddPrefabGroupLink(PrefabGroup.arenastuff, false);
    AddPrefabGroupLink(PrefabGroup.buildings, false);
  }
  #endregion For_Boss

  #region For_ArenaLoad

  /// <summary>
  /// The cache key joins name, version and quality suffix: asset "a" at version 3 on SD gives
  /// "a_v3.sd". The same version number is passed on to Caching.IsVersionCached.
  /// </summary>
  public static bool IsVersionCached(string s)
  {
    int version = CommonParameters.GetAssetVersion(s);
    return Caching.IsVersionCached(s + "_v" + version + GetQualityString(), version);
  }

  /// <summary>
  /// Returns true only if every comma-separated asset of every arena is cached. An arena with no
  /// "assets" entry counts as cached, and an empty list returns true. Names are not trimmed, so "a,
  /// b" checks " b".
  /// </summary>
  public static bool isLastVersion(List<string> arenas)
  {
    foreach (string arenaid in arenas)
    {
      SimpleJSONExt.JSONNode json = ArenasInfo.GetArenaInfo(arenaid);
      string assetsArenaId = (string)json["assets"];
      if (assetsArenaId != null)
      {
        string[] assetsTypes = assetsArenaId.Split(',');
        foreach (string type in assetsTypes)
        {
          if (!IsVersionCached(type))
          {
            return false;
          }
        }
      }
    }
    return true;
  }
  
  /// <summary>
  /// Same walk as isLastVersion, but it does not stop at the first miss: it starts a bundle load,
  /// with no callback and no preload, for every uncached asset.
  /// </summary>
  public static void CheckArenasAssetsVersions(List<string> arenas)
  {
    foreach (string arenaid in arenas)
   {
     SimpleJSONExt.JSONNode json = ArenasInfo.GetArenaInfo(arenaid);
     string assetsArenaId = (string)json["assets"];
     if (assetsArenaId != null)
     {
       string[] assetsTypes = assetsArenaId.Split(',');
       foreach (string type in assetsTypes)
       {
         if (!IsVersionCached(type))
         {
           GameHelper.m_Instance.LoadBundle(type, null, false);
         }
       }
     }
   }
  }
  
  public static void CheckMainAssetsVersions()
  {
    string[] assets = CommonParameters.GetListOfMainAssets();
    foreach (string type in assets)
    {
       if (!IsVersionCached(type))
       {
         GameHelper.m_Instance.LoadBundle(type, null, false);
       }
     }
  }
  
  #endregion  For_ArenaLoad

  #region For_UnsortedBuffered_Prefabs

  /// <summary>
  /// Prewarms under the PrefabUnsorted group path with DefaultSkin, using the enum name as the
  /// prefab name.
  /// </summary>
  public static void PrewarmGUI(PrfUIUnsortBuffered prefabName, int count, PrefabsBuffer.PrefabConstructor constructor = null)
  {
    PrefabsBuffer.PrewarmPrefabs(GetSkinFromGroup(PrefabGroup.PrefabUnsorted).ToString(), prefabName.ToString(), DefaultSkin, count, constructor);
  }

  /// <summary>
  /// Loads the prefab from Resources at "&lt;group path&gt;/&lt;enum name&gt;" and stores it in the
  /// DefaultSkin entry of that group, without using a bundle. If the group already exists it must
  /// have a DefaultSkin entry. Dictionary.Add throws on a repeated name, so each value may be
  /// prepared only once.
  /// </summary>
  private void PrepareUIPrefab(PrfUIUnsortBuffered prefabName)
    {
        string groupStr = GetSkinFromGroup(PrefabGroup.PrefabUnsorted);
        string skin = DefaultSkin;
        PrefabsSkin prefabSkin;
        if (m_AllPrefabs.ContainsKey(groupStr))
        {
            prefabSkin = m_AllPrefabs[groupStr].m_PrefabsSkin[skin];
        }
        else
        {
            AllPrefabLinks links = new AllPrefabLinks();
            m_AllPrefabs.Add(groupStr, links);
            prefabSkin = new PrefabsSkin();
            prefabSkin.m_Skin = skin; 
            prefabSkin.m_GroupName = groupStr;
            prefabSkin.m_LinksCount = 1;
            links.m_PrefabsSkin.Add(skin, prefabSkin);
        }
        
        UnityEngine.Object prefabGameObject = Resources.Load(groupStr + PrefabManager.String_Slash + prefabName);
        prefabSkin.m_Prefabs.Add(prefabName.ToString(), prefabGameObject);
    }
    
    /// <summary>
    /// Fills the unsorted UI group with every PrfUIUnsortBuffered value; InitFirstPrefabs runs it
    /// once, behind its null check.
    /// </summary>
    private void PrepareUIAssets()
    {
        foreach (PrfUIUnsortBuffered i in Enum.GetValues(typeof(PrfUIUnsortBuffered)))
        {
            PrepareUIPrefab(i);
        }
    }

    public static GameObject GetInstantiatedPrefab(PrfUIUnsortBuffered prefab)
    {
      return PrefabsBuffer.GetPrefab(GetSkinFromGroup(PrefabGroup.PrfUIUnsortBuffered), prefab.ToString(), null, true);
    }
    #endregion For_UnsortedBuffered_Prefabs

    /// <summary>
    /// Runs only while m_Instance is null, so repeated calls do nothing. The order is: base
    /// textures, the client-only group link, the UI prefabs loaded straight from Resources, then
    /// spells_common with preload on.
    /// </summary>
    public static void InitFirstPrefabs()
    {
        if (m_Instance == null)
        {
            m_Instance = new PrefabManager();
            m_Instance.InitForGamePlay();
            m_Instance.AddPrefabGroupLink(PrefabGroup.clientonlygroup, false);
            // For UI_NEW
            m_Instance.PrepareUIAssets();

            m_Instance.AddPrefabGroupLink(PrefabGroup.spells_common);
        }
    }

    /// <summary>
    /// Expects m_Instance from InitFirstPrefabs, because it is dereferenced here. The one-time
    /// block creates the material dictionaries GetMaterial needs and adds another client-only link,
    /// bringing that count to 2. The required-asset links further down run on every call, so
    /// repeated calls for the same manager keep raising those counts.
    /// </summary>
    public static void InitAll(GameManager manager)
    {
        if (!m_Initialized)
        {
            for (var i = 0; i < m_AllMaterials.Length; ++i)
            {
                m_AllMaterials[i] = new Dictionary<string, Material>();
            }
            m_Instance.InitCursors();
            m_Instance.AddPrefabGroupLink(PrefabGroup.clientonlygroup, false);
            m_Instance.AddPrefabGroupLink(PrefabGroup.localizedstuff);
            m_Instance.AddPrefabGroupLink(PrefabGroup.storycharacters);
            m_Initialized = true;

        }
        if (manager.m_RequiredAssets != null)
        {
            foreach (PrefabGroup reqAsset in manager.m_RequiredAssets)
            {
                m_Instance.PrepareRequiredForDungeonAssets(reqAsset);
            }
        }
    }

    /// <summary>
    /// Fills the instance's texture fields and the static building material from Resources.
    /// </summary>
    public void InitForGamePlay()
    {
        m_Red = Resources.Load("red") as Texture;
        m_Blue = Resources.Load("blue") as Texture;
        m_Green = Resources.Load("green") as Texture;
        m_dot = Resources.Load("test") as Texture;
        m_BuildingMaterial = Resources.Load<Material>("BuildingMaterial");
    }

    private void InitCursors()
    {
        m_CursorNormal = Resources.Load<Texture2D>("Cursors/arrow");
        m_CursorEnemy = Resources.Load<Texture2D>("Cursors/target");
        Cursor.SetCursor(m_CursorNormal, Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Only acts when the mode changes. The battle cursor's hotspot is (width/2, width/2), e.g.
    /// (16,16) for a 32-pixel texture, which is the center of a square texture.
    /// </summary>
    public void SetCursor(bool battle)
    {
        if (battle != m_BattleCursor)
        {
            m_BattleCursor = battle;
            if (m_BattleCursor)
            {
                Cursor.SetCursor(m_CursorEnemy, Vector2.one*m_CursorEnemy.width/2, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(m_CursorNormal, Vector2.zero, CursorMode.Auto);
            }
        }
    }

    /// <summary>
    /// Loaded as a Material from the obstacles group's bundle for the planet skin; through
    /// GetPrefab it falls back to the default entry.
    /// </summary>
    public static Material GetAtmosphereMat(string skin)
    {
        return GetPlanetPrefab(GetSkinFromGroup(PrefabGroup.obstacles), "AtmosphereMat", skin, LoadObjType.Material) as Material;
    }
    public static Material GetPlanetMat(string skin)
    {
        return GetPlanetPrefab(GetSkinFromGroup(PrefabGroup.obstacles), "HexGridPlanetMat", skin, LoadObjType.Material) as Material;
    }
    public static Material GetGrayscaleMat()
    {
        if(m_GreyscaleMat == null)
        {
            m_GreyscaleMat = Resources.Load("GreyscaleMat") as Material;
        }
        return m_GreyscaleMat;
    }
    /// <summary>
    /// With no GameHelper the plain resource material is returned, and the color argument is not
    /// applied.
    /// </summary>
    public static Material GetVolumeLightMat(Color color)
    {
      if (GameHelper.m_Instance == null)
      {
        return Resources.Load("Materials/VolumeLightMat") as Material;
      }
      return GameHelper.m_Instance.GetVolumeLightMat(color);
    }
    public static Material GetVolumeLightMat2(Color color)
    {
      if (GameHelper.m_Instance == null)
      {
        return Resources.Load("Materials/VolumeLightMat2") as Material;
      }
      return GameHelper.m_Instance.GetVolumeLightMat2(color);
    }
    /// <summary>
    /// Returns the loaded template without instantiating it. A failed load is retried on the next
    /// call; the camera and light getters below work the same way.
    /// </summary>
    public static GameObject GetAPIClientPrefab()
    {
        if (m_APIClientPrefabe == null)
        {
            m_APIClientPrefabe = Resources.Load(StringBuffer.GetConcatString(PERM_PRB_PATH, "APIClient")) as GameObject;
        }
        return m_APIClientPrefabe;
    }
    public static GameObject GetCameraPrefab()
    {
        if (m_CameraPrefab == null)
        {
            m_CameraPrefab = Resources.Load(StringBuffer.GetConcatString(PERM_PRB_PATH, "GameCamera")) as GameObject;
        }
        return m_CameraPrefab;
    }
    public static GameObject GetDirLightPrefab()
    {
        if (m_DirLightPrefab == null)
        {
            m_DirLightPrefab = Resources.Load(StringBuffer.GetConcatString(PERM_PRB_PATH, "DirectionalLight")) as GameObject;
        }
        return m_DirLightPrefab;
    }
  
    /// <summary>
    /// Reading Renderer.material gives the renderer its own material copy. Caching it per renderer
    /// makes that copy only once, and later calls return the same instance. Entries are never
    /// removed here.
    /// </summary>
    public static Material GetMaterialForRenderer(Renderer r)
    {
        if (m_MaterialsByRenderers.ContainsKey(r))
        {
            return m_MaterialsByRenderers[r];
        }
        Material mat = r.material;
        m_MaterialsByRenderers.Add(r, mat);
        return mat;
    }

    private static Dictionary<Renderer, Material> m_MaterialsByRenderers = new Dictionary<Renderer, Material>();

    /// <summary>
    /// Shader property IDs are looked up once, when the type initializes, and shared by every
    /// caller that sets these properties.
    /// </summary>
    public static int TintColor = Shader.PropertyToID("_TintColor");
    public static int MainColor = Shader.PropertyToID("_MainColor");
    public static int RimColor = Shader.PropertyToID("_RimColor");
    public static int DefaultColor = Shader.PropertyToID("_Color");
    public static int ScaleColor = Shader.PropertyToID("_Scale");
    public static int GlowColor = Shader.PropertyToID("_GlowColor");
    public static int Cutoff = Shader.PropertyToID("_Cutoff");
    public static int _MainTex = Shader.PropertyToID("_MainTex");
    public static int _ScaleColor = Shader.PropertyToID("_ScaleColor");
    public static int _FPOW = Shader.PropertyToID("_FPOW");
    public static int _R0 = Shader.PropertyToID("_R0");
    public static int _Emission = Shader.PropertyToID("_Emission");

    public static Color NeutralColor = Color.gray;
    public static Color GoldColor = new Color(1f, 185f / 255f, 0f);
    public static Color MagicColor = new Color(132f / 255f, 0f, 1f);
    public static Color BlueColor = new Color(26f / 255f, 135f / 255f, 197f / 255f);

    /// <summary>
    /// Count stands for the number of real types; m_AllMaterials has Count*2 slots, one enemy and
    /// one friend slot per type.
    /// </summary>
    public enum MaterialType
    {
        Glow = 0,
        Tint = 1,
        Crystal = 2,
        Count = 3
    }
    private static Dictionary<string, Material>[] m_AllMaterials = new Dictionary<string, Material>[6];

    /// <summary>
    /// The slot is type*2 + friend, e.g. Tint for a friend uses slot 3. Each slot caches by the
    /// caller's key, so mat is copied only on the first request for that key and ignored
    /// afterwards. Tint halves red, green and blue but keeps alpha: (1, 0.4, 0.2) becomes (0.5,
    /// 0.2, 0.1). The slot dictionaries exist only after InitAll.
    /// </summary>
    public static Material GetMaterial(Material mat, string key, bool friend, MaterialType type)
    {
        int matIndex = (int)type * 2 + (friend ? 1 : 0);
        Dictionary<string, Material> mats = m_AllMaterials[matIndex];
        if (mats.ContainsKey(key))
        {
            return mats[key];
        }
        Material result = new Material(mat);

        Color c = friend ? FENNOVO.GUIColors.FRIEND : FENNOVO.GUIColors.ENEMY;
        int prop = 0;
        switch (type)
        {
            case MaterialType.Glow:
                prop = GlowColor;
                break;
            case MaterialType.Tint:
                c.r *= 0.5f;
                c.g *= 0.5f;
                c.b *= 0.5f;
                prop = TintColor;
                break;
            case MaterialType.Crystal:
                prop = DefaultColor;
                break;
        }
        result.SetColor(prop, c);
        mats.Add(key, result);
        return result;
    }

    /// <summary>
    /// Forward map: original shared material to its front copy. The reverse map links each front
    /// copy back to its original.
    /// </summary>
    private static Dictionary<Material, Material> m_FrontMaterialsByMaterials = new Dictionary<Material, Material>();
    private static Dictionary<Material, Material> m_FrontMaterialsByMaterialsReverse = new Dictionary<Material, Material>();
    /// <summary>
    /// The reverse check comes first: a renderer already showing a front copy is left alone, which
    /// keeps a copy from being copied again. Renderers that share an original reuse one front copy.
    /// The first one creates the copy through Renderer.material, which also assigns it to that
    /// renderer, and raises its render queue so it draws after most geometry.
    /// </summary>
    public static void SetFrontRenderMaterial(Renderer r)
    {
        Material mat = r.sharedMaterial;
        if (m_FrontMaterialsByMaterialsReverse.ContainsKey(mat))
        {
            return;
        }
        if (m_FrontMaterialsByMaterials.ContainsKey(mat))
        {
            r.sharedMaterial = m_FrontMaterialsByMaterials[mat];
            return;
        }

        Material instancedMat = r.material;
        instancedMat.renderQueue = 4950;
        m_FrontMaterialsByMaterials.Add(mat, instancedMat); 
        m_FrontMaterialsByMaterialsReverse.Add(instancedMat, mat);
    }
    /// <summary>
    /// Restores the original only when the renderer currently shows a front copy; any other
    /// material is left as it is.
    /// </summary>
    public static void ReturnDefaultMaterial(Renderer r)
    {
        Material mat = r.sharedMaterial;
        if (m_FrontMaterialsByMaterialsReverse.ContainsKey(mat))
        {
            r.sharedMaterial = m_FrontMaterialsByMaterialsReverse[mat];
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns a renderer on trm itself, but skips inactive children.
    /// </summary>
    public static void SetFrontRenderMaterial(Transform trm)
    {
      Renderer[] renders = trm.GetComponentsInChildren<Renderer>();
      for (var j = 0; j < renders.Length; j++)
      {
        SetFrontRenderMaterial(renders[j]);
      }
    }

    public static void ReturnDefaultRenderMaterial(Transform trm)
    {
      Renderer[] renders = trm.GetComponentsInChildren<Renderer>();
      for (var j = 0; j < renders.Length; j++)
      {
        ReturnDefaultMaterial(renders[j]);
      }
    }

  public static RuntimeAnimatorController GetGameStartAnimator()
    {
        if (m_ShowPlanetController == null)
        {
            m_ShowPlanetController = Resources.Load("WinAnimations/ShowPlanet", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        }
        return m_ShowPlanetController;
    }
    /// <summary>
    /// One slot per controller type, indexed by casting the type to int.
    /// </summary>
    private static RuntimeAnimatorController[] m_CommonControllers = new RuntimeAnimatorController[4];

  /// <summary>
  /// Each type's controller is loaded from Resources once and kept in its slot. A null load result
  /// leaves the slot empty, so the next call loads again.
  /// </summary>
  public static RuntimeAnimatorController GetCommonController(MobAnimation.ControllerType type)
    {
        if (m_CommonControllers[(int)type] == null)
        {
            string name = null;
            switch (type)
            {
                case MobAnimation.ControllerType.Judgement:
                    name = "CommonControllers/JudgementController";
                    break;
                case MobAnimation.ControllerType.JudgementSmall:
                    name = "CommonControllers/JudgementControllerSmall";
                    break;
                case MobAnimation.ControllerType.JudgementGirl:
                    name = "CommonControllers/JudgementControllerWater";
                    
                    break;
                
            }
            m_CommonControllers[(int)type] = Resources.Load(name, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        }
        return m_CommonControllers[(int)type];
    }

    #region Helpful functions
    /// <summary>
    /// Uses the same width threshold as GetQualityString. IsHdQuality returning true matches the
    /// ".hd" suffix, so both checks must change together.
    /// </summary>
    public static bool IsHdQuality()
    {
      if (Screen.width <= 150000)
        {
            return false;
        }
        else
            return true;
    }
    public static string GetRawResourcesPath()
    {
      if (IsHdQuality())
      {
          return "Assets/RawResources-hd/";
      }
      else
          return "Assets/RawResources/";
    }
    private const string assetsSD = ".sd";
    private const string assetsHD = ".hd";
    /// <summary>
    /// The suffix becomes part of the cache keys built by IsVersionCached.
    /// </summary>
    public static string GetQualityString()
    {
        if (Screen.width <= 150000)
        {
            return assetsSD;
        }
        else
            return assetsHD;
    }

    /// <summary>
    /// Joins the persistent data folder and the file name with "/".
    /// </summary>
    public static string GetPathForFile(string name)
    {
        return StringBuffer.GetConcatString(Application.persistentDataPath, "/", name);
    }

    public static string GetServerAssetPath(string assets, string file)
    { 
        return StringBuffer.GetConcatString("ServerAssets/", assets, "/", file);
    }

    public static string GetServerAssetPath(string file)
    { 
        return StringBuffer.GetConcatString("ServerAssets/", file);
    }

    #region Help
    /// <summary>
    /// Depth-first search below parent, not including parent, for exact name matches. The list is
    /// created only at the first match, so with no match the result is null unless the caller
    /// passed a list, which is appended to.
    /// </summary>
    public static List<Transform> FindAllChildren(Transform parent, string name, List<Transform> list = null)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                if (list == null)
                    list = new List<Transform>();
                list.Add(child);
            }
            list = FindAllChildren(child, name, list);
        }
        return list;
    }

    /// <summary>
    /// Returns the first exact match in depth-first order, so a child's own descendants are
    /// searched before its later siblings. If A has a child X and A's next sibling is also X, the X
    /// under A is returned.
    /// </summary>
    public static Transform FindChild(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform ch = FindChild(child, name);
            if(ch != null)
            {
                return ch;
            }
        }
        return null;
    }
  
    /// <summary>
    /// Like FindAllChildren, but string.Contains matches any name holding subName,
    /// case-sensitively; an empty subName matches every node.
    /// </summary>
    public static List<Transform> FindAllChildrenSubName(Transform parent, string subName, List<Transform> list = null)
    {
      foreach (Transform child in parent)
      {
        if (child.name.Contains(subName))
        {
          if (list == null)
            list = new List<Transform>();
          list.Add(child);
        }
        list = FindAllChildrenSubName(child, subName, list);
      }
      return list;
    }

    public static Transform FindChildSubName(Transform parent, string subName)
    {
      foreach (Transform child in parent)
      {
        if (child.name.Contains(subName))
        {
          return child;
        }
        Transform ch = FindChildSubName(child, subName);
        if(ch != null)
        {
          return ch;
        }
      }
      return null;
    }

    #endregion

    #region hero_size
    public enum HeroSizeType
    {
      Small,
      Girl,
      Medium
    }

    /// <summary>
    /// Listed heroes map to Small or Girl, and every other hero, including ones added later, is
    /// Medium.
    /// </summary>
    public static HeroSizeType GetHeroSize(HeroType type)
    {
      switch (type)
      {
        case HeroType.Destruction:
        case HeroType.Electric:
        case HeroType.Summoner:
          return HeroSizeType.Small;
        case HeroType.Frost:
        case HeroType.Monk:
        case HeroType.Blood:
        case HeroType.Druid:
          return HeroSizeType.Girl;
        default:
          return HeroSizeType.Medium;
      }
    }
    #endregion

    /// <summary>
    /// Chooses the asset type GetPrefab asks the bundle for: GameObject for Prefab, Material for
    /// Material.
    /// </summary>
    public enum LoadObjType {Prefab, Material}

    public static string Hips = "Hips";

    public static string MainCameraTag = "MainCamera";

    /// <summary>
    /// Shared yield instructions let coroutines reuse the same instances, so each yield does not
    /// allocate a new one.
    /// </summary>
    public static WaitForEndOfFrame Coroutine_WaitForEndOfFrame = new WaitForEndOfFrame();
    public static WaitForFixedUpdate Coroutine_WaitForFixedUpdate = new WaitForFixedUpdate();
    public static WaitForSeconds Coroutine_WaitForSeconds = new WaitForSeconds(0.5f);
    public static WaitForSeconds Coroutine_WaitForSeconds01 = new WaitForSeconds(0.1f);
    #endregion


    /// <summary>
    /// Set only by InitFirstPrefabs. Static members that reach m_AllPrefabs go through this
    /// reference.
    /// </summary>
    public static PrefabManager m_Instance = null;
    /// <summary>
    /// Set by InitAll after its one-time block, so material dictionaries and cursors are set up
    /// only once.
    /// </summary>
    private static bool m_Initialized = false;
    public static Sprite m_TestSprite = null;

}
