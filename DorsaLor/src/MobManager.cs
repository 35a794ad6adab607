/*
 * Holds a static table of mob stats per MobType and level, parsed from JSON by PrepareMobs, which
 * must run before any lookup. Most stats are read through ElementBase.GetValueForKey from both a
 * level's params and its type's params. Hit points, power and ranges come from the level node
 * alone. Lookups index the table by the enum value and a zero-based level index.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobManager : MonoBehaviour
{
    #region structures
    public class MobCommonInfo
    {
        private const float DEFAULT_AGGRO_RANGE = 10.0f;
        private const float DEFAULT_WANDER_RANGE = 5.0f;

        /// <summary>
        /// Fallback values: level 1, 300 hit points, power 10, weight 1 and the default ranges;
        /// other fields keep their type defaults.
        /// </summary>
        public MobCommonInfo()
        {
            m_Level     = 1;
            m_HitPoints = 300;
            m_Power     = 10;
            m_Weight    = 1;

            m_AggroRange  = DEFAULT_AGGRO_RANGE;
            m_WanderRange = DEFAULT_WANDER_RANGE;
        }

        /// <summary>
        /// Hit points, power and both ranges are read from the level node only; a range of zero or
        /// below falls back to 10 for aggro and 5 for wander. Armor, resistance and pntr are
        /// percentages scaled to fractions, so 25 becomes 0.25. m_Level and m_MobType are left for
        /// PrepareMobs to set.
        /// </summary>
        public MobCommonInfo(SimpleJSONExt.JSONNode json, SimpleJSONExt.JSONClass baseJson) 
        {
            m_HitPoints = json["hitpoints"].AsInt;
            m_Power = json["power"].AsInt;

            m_AggroRange  = json["aggrorange"].AsFloat;
            m_WanderRange = json["wanderrange"].AsFloat;

            if(m_AggroRange <= 0)
                m_AggroRange  = DEFAULT_AGGRO_RANGE;
            if(m_WanderRange <= 0)
                m_WanderRange = DEFAULT_WANDER_RANGE;

            m_Armor = ElementBase.GetValueForKey("armor", json.AsObject, baseJson).AsInt * 0.01f;
            m_Resistance = ElementBase.GetValueForKey("resistance", json.AsObject, baseJson).AsInt * 0.01f;
            m_Penetration = ElementBase.GetValueForKey("pntr", json.AsObject, baseJson).AsInt * 0.01f;
            m_Weight = ElementBase.GetValueForKey("weight", json.AsObject, baseJson).AsInt;
            m_Aim = EnumHelper.ParseEnum<Aim>((string)ElementBase.GetValueForKey("aim", json.AsObject, baseJson));
            m_Favorite = EnumHelper.ParseEnum<Aim>((string)ElementBase.GetValueForKey("favorite", json.AsObject, baseJson));
            m_Spell = EnumHelper.ParseEnum<SpellType>((string)ElementBase.GetValueForKey("spelltype", json.AsObject, baseJson));
            m_AttackDelay = ElementBase.GetValueForKey("delay", json.AsObject, baseJson).AsFloat;
            m_AttackRange = ElementBase.GetValueForKey("arange", json.AsObject, baseJson).AsFloat;
            m_VisualRange = ElementBase.GetValueForKey("vrange", json.AsObject, baseJson).AsFloat;

            m_MaxDistance = ElementBase.GetValueForKey("maxdist", json.AsObject, baseJson).AsFloat;
            m_MinDistance = ElementBase.GetValueForKey("mindist", json.AsObject, baseJson).AsFloat;
            m_ComfortableDistance = ElementBase.GetValueForKey("cdist", json.AsObject, baseJson).AsFloat;
            m_Velocity = ElementBase.GetValueForKey("velocity", json.AsObject, baseJson).AsFloat;
            m_Cooldown = ElementBase.GetValueForKey("cd", json.AsObject, baseJson).AsFloat;        
        }

        public short        m_Level;
        public MobType      m_MobType;

        public float        m_AggroRange;
        public float        m_WanderRange;

        public int          m_HitPoints;
        public int          m_Power;

        public float        m_Armor;
        public float        m_Resistance;
        public float        m_Penetration;

        public int          m_Weight;

        public Aim          m_Aim;
        public Aim          m_Favorite;

        public SpellType    m_Spell;
        public float        m_AttackDelay;
        public float        m_AttackRange;
        public float        m_VisualRange;

        public float        m_ComfortableDistance;
        public float        m_MaxDistance;
        public float        m_MinDistance;

        public float        m_Velocity;
        public float        m_Cooldown;
    }

    public class MobTotalInfo
    {
        public MobCommonInfo[] m_AllLevels;
    }
    #endregion

    /// <summary>
    /// Indexed by (int)MobType; null until PrepareMobs runs.
    /// </summary>
    public static MobManager.MobTotalInfo[] m_MobsInfo = null;
    
    /// <summary>
    /// level is used directly as an array index, without the clamp that GetInfoForMobType applies.
    /// </summary>
    public static float GetMobVelocity(MobType type, int level)
    {
        return m_MobsInfo[(int)type].m_AllLevels[level].m_Velocity;
    }

    /// <summary>
    /// Collects the last level entry of every type, in table order.
    /// </summary>
    public static List<MobCommonInfo> GetBestMobsForLevel(int level)
    {
        List<MobCommonInfo> res = new List<MobCommonInfo>();
        for (int i = 0; i < m_MobsInfo.Length; ++i)
        {
            res.Add(m_MobsInfo[i].m_AllLevels[m_MobsInfo[i].m_AllLevels.Length - 1]);
        }
        return res;
    }

    /// <summary>
    /// Allocates one entry per type below MobTypesMax, then fills each from
    /// json[typeName]["levels"]. A missing type is logged and keeps null m_AllLevels, a type with
    /// no levels is skipped silently, and a level without params leaves its slot null. Each level
    /// is parsed with the type's params as the base, and m_Level is its index plus one, so
    /// levels[0] is level 1.
    /// </summary>
    public static void PrepareMobs(SimpleJSONExt.JSONClass json)
    {
        m_MobsInfo = new MobTotalInfo[(int)(MobType.MobTypesMax)];
        for (short i = 0; i < m_MobsInfo.Length; ++i) {
            m_MobsInfo[i] = new MobTotalInfo();
        }

        for (short i = 0; i < (short)(MobType.MobTypesMax); ++ i)
        {
            MobType key = (MobType)i;
            string name = key.ToString();

            if (!json.ContainsKey(name))
            {
                Debug.LogError("No Mob found! " + name); continue;
            }

            var levels = json[name]["levels"] as SimpleJSONExt.JSONArray;
            if (levels == null || levels.Count == 0)
                continue;

            m_MobsInfo[i].m_AllLevels = new MobCommonInfo[levels.Count];
            for (int j = 0; j < levels.Count; ++ j)
            {
                var node = levels[j]["params"];
                if (node != null)
                {
                    m_MobsInfo[i].m_AllLevels[j] = new MobCommonInfo(node, json[name]["params"].AsObject);
                    m_MobsInfo[i].m_AllLevels[j].m_Level = (short)(j + 1);
                    m_MobsInfo[i].m_AllLevels[j].m_MobType = key;
                }
            }
        }
    }

    /// <summary>
    /// Highest valid index into m_AllLevels, one less than the number of levels.
    /// </summary>
    public static int GetMaxLevelForMobType(MobType mobType)
    {
        int res = m_MobsInfo[(int)mobType].m_AllLevels.Length - 1;

        return res;
    }

    /// <summary>
    /// Clamps a too-high level to the last entry: with 3 levels, a request for 5 returns index 2,
    /// whose m_Level is 3.
    /// </summary>
    public static MobCommonInfo GetInfoForMobType(MobType mobType, int level)
    {
        level = Mathf.Min(level, GetMaxLevelForMobType(mobType));
        return m_MobsInfo[(int)mobType].m_AllLevels[level];
    }

    /// <summary>
    /// Only Melee, Mage, Siege and Explode count as hireable.
    /// </summary>
    public static bool isMobForHiring(MobType mt)
    {
        switch (mt)
        {
            case MobType.Melee:
            case MobType.Mage:
            case MobType.Siege:
            case MobType.Explode:
                return true;
        }
        return false;
    }
}
