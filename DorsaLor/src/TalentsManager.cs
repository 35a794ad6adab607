/*
 * Loads per-hero talent definitions from a JSON tree into static lookup tables and picks random
 * talents for scroll rewards. PrepareTalents must run before any lookup. It builds a TalentTree
 * for each prepared hero type, creating TalentBase subclasses (some by reflection from a "class"
 * name) and filing each under id, slot, rarity and default lists. It then builds the research
 * price table. Talent objects keep their JSON node and read numeric parameters from it on demand;
 * spell-upgrade subclasses apply those values to spells through interfaces and fill placeholders
 * in localized text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSONExt;
using DorsaLor; using DorsaLor.Info;

/// <summary>
/// Spell upgrade that passes the JSON "damage" value to spells implementing IAbsortDamageSpell.
/// </summary>
public class TalentDecDamage : TalentSpellUpgrade
{
    public TalentDecDamage( JSONNode json) : base(json)
    {
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // Prefers the player's own spell of this type and falls back to the level-1 definition
        // from SpellManager. The spell is only checked for its interface: placeholders are filled
        // only for an IAbsortDamageSpell, otherwise an error is logged and loc is returned
        // unchanged.
        var spell = player.GetSpellByType(m_SpellType);
        if (spell == null) spell = SpellManager.GetSpell(m_SpellType,1);
        if (spell != null)
        {
            var absorb = spell as IAbsortDamageSpell;
            if (absorb != null)
            {
                loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
                loc = loc.Replace("[damage]", m_Damage.ToString());
            }
            else
            {
                Debug.LogError("spell " + m_SpellType.ToString() + " is not IDecDamageSpell !!!");
            }
        }
        return loc;
    }

    public override void UpgradeSpell(ElementBase spell)
    {
        // A spell without IAbsortDamageSpell is left untouched; only an error is logged.
        var abs = spell as IAbsortDamageSpell;
        if (abs != null)
        {
            abs.DecDamage(m_Damage);
           
        }
        else
        {
            Debug.LogError("spell " + m_SpellType.ToString() + " is not IDecDamageSpell !!!");
        }
    }
}

public class TalentDecreaseCooldown : TalentSpellUpgrade
{
    public TalentDecreaseCooldown(JSONNode json) : base(json)
    {

    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // Unlike the damage talent, any spell found is enough to fill [spell] and [duration], and
        // [duration] shows the raw effectvalue. If neither lookup finds a spell, loc keeps its
        // placeholders.
        var spell = player.GetSpellByType(m_SpellType);
        if (spell == null) spell = SpellManager.GetSpell(m_SpellType,1);
        if (spell != null) 
        {
            loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
            loc = loc.Replace("[duration]", m_EffectValue.ToString());
        } 
        return loc;
    }

    public override void UpgradeSpell(ElementBase spell)
    {
        // Passes effectvalue to an IDecCooldownSpell; any other spell only causes an error log.
        var spellDec = spell as IDecCooldownSpell;
        if (spellDec != null)             
        {
            spellDec.AddDecreaseCooldownEffect(m_EffectValue);            
        }
        else
        {
            Debug.LogError("spell " + m_SpellType.ToString() + " is not IDecCooldownSpell !!!");
        }
    }

}

public class TalentDecreaseRadius : TalentSpellUpgrade
{
    public TalentDecreaseRadius(JSONNode json) : base(json)
    {

    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {

        // No spell lookup here, so both placeholders are always replaced, and effectvalue is
        // printed unrounded.
        loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
        loc = loc.Replace("[effectvalue]", m_EffectValue.ToString());
        return loc;
    }

    public override void UpgradeSpell(ElementBase spell)
    {
        var spellDec = spell as IDecRadiusSpell;
        if (spellDec != null)
        {

            spellDec.DecreaseRadius(m_EffectValue);

        }
        else
        {
            Debug.LogError("spell " + m_SpellType.ToString() + " is not IDecRadiusSpell !!!");
        }
    }
}

public class TalentIncEffectValue : TalentSpellUpgrade
{

    public TalentIncEffectValue(JSONNode json) : base(json)
    {

    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
        // effectvalue goes through ElementBase.RoundFloatPercentage before printing, unlike the
        // radius talent, which prints it raw.
        loc = loc.Replace("[effectvalue]", ElementBase.RoundFloatPercentage(m_EffectValue).ToString());
        return loc;
    }

    public override void UpgradeSpell(ElementBase spell)
    {
        // Only the concrete SpellCloud class accepts this upgrade, not an interface.
        var spellEffectValue = spell as SpellCloud;
        if (spellEffectValue != null)
        {

            spellEffectValue.IncEffectValue(m_EffectValue);

        }
        else
        {
            Debug.LogError("spell " + m_SpellType.ToString() + " is not SpellCloud !!!");
        }
    }
}

/// <summary>
/// Common talent data. Rarity, row, priority and icon are parsed once in the constructor, and the
/// properties below read the stored JSON node. m_TalentIntId and m_HeroType are not set here;
/// PrepareTalentsForFolder assigns them after construction.
/// </summary>
public class TalentBase
{
    public TalentType m_TalentType;
    public ScrollRarity m_Rarity;
    public int m_TalentIntId;
    public HeroType m_HeroType;
    private JSONNode m_JsonData;
    /// <summary>
    /// Zero-based row: the JSON "slot" is one-based, so slot 1 becomes row 0. This value keys
    /// m_TalentsBySlot.
    /// </summary>
    public int m_Row = 0;
    public int m_Priority;
    PrefabUnsorted _TalentIco;

    public TalentBase(JSONNode json)
    {
        // The integer value of this rarity indexes the four m_TalentsByRarity lists when the
        // talent is filed.
        m_Rarity = CommonParameters.ScrollsInfo.GetScrollRarity(json["rarity"]);
        m_JsonData = json;
        m_Row = json["slot"].AsInt - 1;
        m_Priority = json["s"].AsInt;
        // talentico is optional; without it the icon is PrefabUnsorted.None.
        if (json.AsObject.ContainsKey("talentico"))
        {
            TalentIco = EnumHelper.ParseEnum<PrefabUnsorted>((string)json["talentico"]);            
        }
        else
        {
            TalentIco = PrefabUnsorted.None;
        }
    }

    /// <summary>
    /// String form of the id, used as the key when checking a hero's known scrolls.
    /// </summary>
    public string m_TalentIntIdStr { get { return m_TalentIntId.ToString(); } }

    public PrefabUnsorted TalentIco { get { return this._TalentIco; } protected set { this._TalentIco = value; } }

    /// <summary>
    /// The base version returns loc unchanged; subclasses replace their own placeholders.
    /// </summary>
    public virtual string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        return loc;
    }

    /// <summary>
    /// Each property re-reads and converts its JSON field on every access, so no value is cached.
    /// </summary>
    protected float m_DamagePercentage { get { return m_JsonData["damagepercentage"].AsFloat; } }
    protected float m_Duration { get { return m_JsonData["duration"].AsFloat; } }
    protected int m_HitPoints { get { return m_JsonData["hitpoints"].AsInt; } }
    protected float m_EffectValue { get { return m_JsonData["effectvalue"].AsFloat; } }
    /// <summary>
    /// The int is cast to short, so values outside -32768..32767 wrap around.
    /// </summary>
    protected short m_Charges { get { return (short)m_JsonData["charges"].AsInt; } }
    protected float m_Radius { get { return m_JsonData["radius"].AsFloat; } }
    protected float m_Period { get { return m_JsonData["period"].AsFloat; } }
    protected float m_Condition { get { return m_JsonData["condition"].AsFloat; } }
    /// <summary>
    /// Parses the enum again on every call.
    /// </summary>
    public CharacteristicType m_Characteristic { get { return EnumHelper.ParseEnum<CharacteristicType>((string)m_JsonData["characteristic"]); } }
    protected int m_Count { get { return m_JsonData["count"].AsInt; } }
    protected int m_Damage { get { return m_JsonData["damage"].AsInt; } }
    protected int m_BaseValue { get { return m_JsonData["basevalue"].AsInt; } }
    protected int m_PerLevelValue { get { return m_JsonData["perlevelvalue"].AsInt; } }
    protected float m_Min { get { return m_JsonData["min"].AsFloat; } }
    public int m_Level { get { return m_JsonData["l"].AsInt; } }
    public int m_LevelRequired { get { return m_JsonData["levelrequired"].AsInt; } }
    protected float m_Time { get { return m_JsonData["time"].AsFloat; } }
    protected float m_Cooldown { get { return m_JsonData["cd"].AsFloat; } }
    protected float m_Velocity { get { return m_JsonData["velocity"].AsFloat; } }
    public int m_GroupId { get { return m_JsonData["group"].AsInt; } }
}

public class TalentNewSpell : TalentBase
{
    public SpellType m_SpellType;    

    public TalentNewSpell(JSONNode json) : base(json)
    {
        m_TalentType = TalentType.NewSpell;
        m_SpellType = EnumHelper.ParseEnum<SpellType>((string)json["spelltype"]);
        // A result of SpellType.None is logged together with the JSON, but the talent is still
        // created.
        if (m_SpellType==SpellType.None) Debug.LogError("Spell wasn't found " + json.ToString());
    }
}

public class TalentPassiveBuff : TalentBase
{
    /// <summary>
    /// Nothing in this class assigns m_Buff, and ApplyBuffToPlayer does nothing while it is null.
    /// </summary>
    protected BuffBase m_Buff;

    public TalentPassiveBuff(JSONNode json) : base(json)
    {
        m_TalentType = TalentType.PassiveBuff;
    }

    public virtual void ApplyBuffToPlayer(GamePlayer player)
    {
        if (m_Buff != null)
        {
            // AddBuff may return null; only a returned buff gets the player as its parent.
            var buffApplied=player.AddBuff(m_Buff);            
            if (buffApplied!=null) buffApplied.m_Parent = player;
        }
    }

}


/// <summary>
/// Base for spell upgrades. Its UpgradeSpell does nothing, and it is the fallback when a "class"
/// name cannot be instantiated.
/// </summary>
public class TalentSpellUpgrade : TalentBase
{
    public SpellType m_SpellType;

    public TalentSpellUpgrade(JSONNode json) : base(json)
    {
        m_TalentType = TalentType.UpgradeSpell;
        m_SpellType = EnumHelper.ParseEnum<SpellType>((string)json["spelltype"]);
    }

    public virtual void UpgradeSpell(ElementBase spell)
    {

    }
}


/// <summary>
/// One entry of the research price table: a cost plus a research time, which also orders the
/// entries within a slot.
/// </summary>
class PriceWithTime
{
    public Price m_Price;
    public int m_ResearchDuration;


}

public class TalentsManager
{
    /// <summary>
    /// Per-hero indexes over the same talent objects. Every loaded talent is in m_Talents,
    /// m_TalentsById and m_TalentsBySlot, while the rarity lists and the default list hold subsets.
    /// m_TalentsByRarity stays null when no JSON entry matches the hero.
    /// </summary>
    class TalentTree
    {
        public List<TalentBase>[] m_TalentsByRarity;
        public List<TalentBase> m_Talents = new List<TalentBase>();
        public Dictionary<int, TalentBase> m_TalentsById = new Dictionary<int, TalentBase>();
        public List<TalentBase> m_DefaultTalents = new List<TalentBase>();
        public Dictionary<int, List<TalentBase>> m_TalentsBySlot = new Dictionary<int, List<TalentBase>>();
    }

    /// <summary>
    /// Indexed by the integer value of HeroType; entries for hero types not prepared in
    /// PrepareTalents stay null.
    /// </summary>
    static TalentTree[] m_TalentTree;

    /// <summary>
    /// Keyed by slot number plus 10 per price rank; see PrepareTalents.
    /// </summary>
    static Dictionary<int, PriceWithTime> m_PricesValues;
	
	/// <summary>
	/// Fixed grid layout: 24 columns and 4 rows, with columns grouped 4 per
	/// GetTalentColumnsPerBldLvlCount, which gives six groups.
	/// </summary>
	public static int GetTalentColumnsCount()
    {
		return 24;
    }
	
	
	
	 public static int GetTalentRowsCount()
    {
		return 4;
    }
	
	public static int GetTalentColumnsPerBldLvlCount()
    {
		return 4;
    }
	
    /// <summary>
    /// Maps each tree to one hero type, matching the representatives GetDefaultHeroType returns. An
    /// unmatched tree falls back to Destruction.
    /// </summary>
    public static HeroType GetDefaultHeroTypeFromTalentTree(TalentTreeType talentType)
    {
        switch(talentType)
        {
			case TalentTreeType.Fire: return HeroType.Destruction;
            case TalentTreeType.Water: return HeroType.Monk;
            case TalentTreeType.Human: return HeroType.Ninja;
			case TalentTreeType.Air: return HeroType.AirMaster;
			case TalentTreeType.Earth: return HeroType.Mage;
        }
        return HeroType.Destruction;
    }

    /// <summary>
    /// Groups heroes in threes and returns each group's representative. GetTalentTypeFromHeroType
    /// uses the same groups: for example, Blood gives Monk here and Water there. Unlisted types
    /// give Destruction.
    /// </summary>
    public static HeroType GetDefaultHeroType(HeroType hero)
    {
        switch(hero)
        {
            case HeroType.Destruction:
            case HeroType.Electric:
			case HeroType.Glitch:
                return HeroType.Destruction;

            case HeroType.Frost:
            case HeroType.Monk:
			case HeroType.Blood:
                return HeroType.Monk;

            case HeroType.AirMaster:
            case HeroType.Telekinesis:
			case HeroType.Smoke:
                return HeroType.AirMaster;

            case HeroType.Mage:
            case HeroType.Druid: 
			case HeroType.Summoner: 
                return HeroType.Mage;

            case HeroType.Archer:
            case HeroType.Warrior:
			case HeroType.Ninja:
                return HeroType.Ninja;
			default: 
				return HeroType.Destruction; 
        }
    }

    public static TalentTreeType GetTalentTypeFromHeroType(string hero)
    {
        HeroType hType = EnumHelper.ParseEnum<HeroType>(hero);
        return GetTalentTypeFromHeroType(hType);
    }

    /// <summary>
    /// Unlisted heroes fall into the Fire tree.
    /// </summary>
    public static TalentTreeType GetTalentTypeFromHeroType(HeroType hero)
    {
        switch(hero)
        {
            case HeroType.Destruction:
            case HeroType.Electric:
			case HeroType.Glitch:
                return TalentTreeType.Fire;

            case HeroType.Frost:
            case HeroType.Monk:
			case HeroType.Blood:
                return TalentTreeType.Water;

            case HeroType.AirMaster:
            case HeroType.Telekinesis: 
            case HeroType.Smoke:
                return TalentTreeType.Air; 

            case HeroType.Mage:
            case HeroType.Druid:
            case HeroType.Summoner:
                return TalentTreeType.Earth; 

            case HeroType.Archer:
            case HeroType.Warrior:
            case HeroType.Ninja:
                return TalentTreeType.Human; 

        }
        return TalentTreeType.Fire;
    }

    public static List<TalentBase> GetAllHeroTalents(HeroType hero)
    {                
        // Needs a tree built by PrepareTalents for this hero, and returns the internal list
        // itself, so changes to it alter the table.
        return m_TalentTree[(int)hero].m_Talents;
    }

    public static List<TalentBase> GetDefaultTalents(HeroType heroType)
    {
        return m_TalentTree[(int)heroType].m_DefaultTalents;
    }

    public static bool isTalentDefault(HeroType ht, int talentId)
    {

        // Linear scan of the hero's default list only.
        foreach (var talent in m_TalentTree[(int)ht].m_DefaultTalents)
        {
            if (talent.m_TalentIntId == talentId) return true;            
        }

        return false;
    }

    public static List<TalentBase> GetTalentsBySlot(HeroType hero,int slot)
    {
        // slot is the zero-based row key; the method returns null when no talent sits in that row.
        if (!m_TalentTree[(int)hero].m_TalentsBySlot.ContainsKey(slot))
        {
            return null;
        }
        return m_TalentTree[(int)hero].m_TalentsBySlot[slot];
    }

    public static Dictionary<int, List<TalentBase>> GetTalentsBySlot(HeroType hero)
    {
        return m_TalentTree[(int)hero].m_TalentsBySlot;
    }

    public static TalentBase GetTalentByShortId(HeroType heroType, int id)
    {
        var talentsByShortId = m_TalentTree[(int)heroType].m_TalentsById;
        if (talentsByShortId == null)
        {
            return null;

        }
        if (talentsByShortId.ContainsKey(id)) return talentsByShortId[id];
        return null;
    }

    public static TalentBase GetTalentByShortId(int id)
    {
        Dictionary<int, TalentBase> talentsByShortId = null;
        // Scans the trees in HeroType order, skipping missing ones, and returns the first match.
        // Id dictionaries are per hero, so if two heroes share an id, the lower HeroType wins.
        for (int i = 0; i < m_TalentTree.Length; i++)
        {
            if (m_TalentTree[i] != null)
            {
                talentsByShortId = m_TalentTree[i].m_TalentsById;
                if (talentsByShortId == null)
                {

                    continue;
                }
                if (talentsByShortId.ContainsKey(id))
                {
                    return talentsByShortId[id];
                }
                
            }
        }
        return null;
    }

    public static Dictionary<int,TalentBase> GetAllTalentsForHero(HeroType heroType)
    {
        return m_TalentTree[(int)heroType].m_TalentsById;
    }

	public static List<TalentBase> GetAllHeroTalentsByHouseLevel(HeroType heroType, int level)
	{
		TalentTree talentTree = m_TalentTree[(int)heroType];
 
		return talentTree.m_Talents;
	}
	
    /// <summary>
    /// Keeps the talents of this rarity whose id string is (known true) or is not (known false)
    /// among the hero's scrolls. If none qualify, it uses the whole rarity list; if that list is
    /// empty, it retries one rarity lower. Example: 5 talents of this rarity with 2 known and known
    /// false leaves 3 candidates.
    /// </summary>
    static TalentBase GetRandomTalentForMyHero(DorsaLor.Info.ScrollsInfo sInfo, HeroType hType, ScrollRarity rarity, bool known)
    {
        var talents = m_TalentTree[(int)hType].m_TalentsByRarity[(int)rarity];
        if (talents.Count != 0)
        {
            var list = new List<TalentBase>();
            for (int i = 0; i < talents.Count; ++i)
            {
                if (sInfo.GetScrolls().ContainsKey(talents[i].m_TalentIntIdStr) == known)
                {
                    list.Add(talents[i]);
                }
            }
            Debug.Log("Known = " + known + " count = " + list.Count + " out of " + (talents.Count));
            if (list.Count == 0)
            {
                list = talents;
            }
            int index = (int)SunnyRandom.GetRandom(0, list.Count);
            return list[index];
        }
        else
        {
            return GetRandomTalentForMyHero(sInfo, hType, rarity - 1, known);
        }
    }

    /// <summary>
    /// Same step down to lower rarities as above, but without the known filter.
    /// </summary>
    static TalentBase GetRandomTalentForHero(HeroType hType, ScrollRarity rarity)
    {
        var talents = m_TalentTree[(int)hType].m_TalentsByRarity[(int)rarity];
        if (talents.Count != 0)
        {
            int index = (int)SunnyRandom.GetRandom(0, talents.Count);
            return talents[index];
        }
        else
        {
            return GetRandomTalentForHero(hType, rarity - 1);
        }
    }


    public static TalentBase GetRandomTalentForMyHero(PlayerInfo playerInfo, ScrollRarity rarity, bool known)
    {
        var heroDict = playerInfo.GetCharacters();
        // index counts down during enumeration, so index 2 selects the third character. That
        // hero's type and scrolls then drive the choice.
        int index = (int)(SunnyRandom.GetRandom(0, heroDict.Count));
        HeroType hType = HeroType.Destruction;
        ScrollsInfo sInfo = null;
        foreach (var pair in heroDict)
        {
            if (index == 0)
            {
                hType = pair.Value.GetPublicInfo().HeroType;
                sInfo = pair.Value.GetPublicInfo().GetScrollsInfo();
                break;
            }
            index--;
        }

        Debug.Log("GetTalentForMyHero " + hType);
        return GetRandomTalentForMyHero(sInfo, hType, rarity, known);
    }

    /// <summary>
    /// True when the hero's pool for this rarity is non-empty. It reads m_TalentsByRarity, which is
    /// only built when the hero had JSON data.
    /// </summary>
    private static bool DoesHeroHaveAnySpells(HeroType hType, ScrollRarity rarity)
    {
        return m_TalentTree[(int)hType].m_TalentsByRarity[(int)rarity].Count != 0;
    }

    /// <summary>
    /// Weighted choice of hero, then a random talent of that hero. Owned heroes with talents of
    /// this rarity weigh chanceForKnown, and other prepared heroes with such talents weigh
    /// chanceForUnknown.
    /// </summary>
    public static TalentBase GetRandomTalentForHero(PlayerInfo playerInfo, ScrollRarity rarity)
    {
        var scrollInfo = CommonParameters.GetScrollsInfo();
        float chanceForKnown = scrollInfo.GetChanceByHero().GetChanceForKnownHero();
        float chanceForUnknown = scrollInfo.GetChanceByHero().GetChanceForUnknownHero();

        float total = 0f;
        Dictionary<HeroType, float> dict = new Dictionary<HeroType, float>();

        var heroDict = playerInfo.GetCharacters();
        foreach (var pair in heroDict)
        {
            if (DoesHeroHaveAnySpells(pair.Value.GetPublicInfo().HeroType, rarity))
            {
                dict.Add(pair.Value.GetPublicInfo().HeroType, chanceForKnown);
                total += chanceForKnown;
            }
        }

        for (int i = 0; i < m_TalentTree.Length; ++i)
        {
            // Heroes already added as owned are skipped here, so each hero appears once.
            if (m_TalentTree[i] != null && !dict.ContainsKey((HeroType)i) && DoesHeroHaveAnySpells((HeroType)i, rarity))
            {
                dict.Add((HeroType)i, chanceForUnknown);
                total += chanceForUnknown;
            }
        }
        float target = SunnyRandom.GetRandom(0, 1) * total;
        HeroType hType = HeroType.Destruction;
        // Subtracts each weight until target fits. Example: weights 3, 3 and 1 (total 7) with
        // target 4.5: 4.5 > 3, so target becomes 1.5, which is ≤ 3, so the second hero wins. If no
        // weight fits, Destruction is used.
        foreach (var pair in dict)
        {
            if (target <= pair.Value)
            {
                hType = (HeroType)pair.Key;
                break;
            }
            target -= pair.Value;
        }
        return GetRandomTalentForHero(hType, rarity);
    }


    public static void PrepareTalents(JSONClass talentJson)
    {
        // Rebuilds every static table from scratch, so a second call discards earlier data. Only
        // the ten hero types listed below get a TalentTree.
        m_TalentTree = new TalentTree[15];
        m_PricesValues = new Dictionary<int, PriceWithTime>();
        PrepareTalentsForFolder(HeroType.Destruction, talentJson);
        PrepareTalentsForFolder(HeroType.Monk, talentJson);
        PrepareTalentsForFolder(HeroType.Ninja, talentJson);
        PrepareTalentsForFolder(HeroType.Frost, talentJson);
        PrepareTalentsForFolder(HeroType.Mage, talentJson);
        PrepareTalentsForFolder(HeroType.Electric, talentJson);
        PrepareTalentsForFolder(HeroType.Archer, talentJson);
        PrepareTalentsForFolder(HeroType.Warrior, talentJson);
        PrepareTalentsForFolder(HeroType.Blood, talentJson);
        PrepareTalentsForFolder(HeroType.Druid, talentJson);

        // The price table lives under a fixed top-level key; each child is a slot that holds its
        // price entries.
        var talentSlotsObj = talentJson["73493"]["childs"].AsObject;

        foreach (var talentsBySlot in talentSlotsObj)
        {
            int talentSlot = talentsBySlot.Value["params"]["slot"].AsInt;
            var talentsObj = talentsBySlot.Value["childs"].AsObject;
            List<PriceWithTime> prices = new List<PriceWithTime>();
            foreach (var t in talentsObj)
            {
                PriceWithTime talentItem = new PriceWithTime();
                talentItem.m_Price = Price.PriceFromJson(t.Value["params"].AsObject, false);
                talentItem.m_ResearchDuration = t.Value["params"]["time"].AsInt;
                prices.Add(talentItem);
            }
            // Sorted by ascending research time, so the shortest entry gets the first key.
            prices.Sort((x,y)=>(x.m_ResearchDuration>y.m_ResearchDuration?1:-1));
            // Keys step by 10 from the slot number: slot 3 with three prices gives keys 13, 23 and
            // 33. Dictionary.Add throws if two slots produce the same key.
            int key = talentSlot;
            for (int i = 0; i < prices.Count; ++i)
            {
                key += 10;
                m_PricesValues.Add(key, prices[i]);
            }
            prices.Clear();
        }
    }

    static void PrepareTalentsForFolder(HeroType htype, JSONClass allTalentJson)
    {
        // Takes the first top-level entry whose params.herotype equals the enum name exactly.
        // Without such an entry, the hero keeps an empty tree whose rarity lists are null.
        m_TalentTree[(int)htype] = new TalentTree();
        string hero = htype.ToString();
        TalentTree talentTree = m_TalentTree[(int)htype];
        JSONClass heroSpells = null;
        foreach (var item in allTalentJson)
        {
            var tmpObj = item.Value["params"].AsObject;
            if (tmpObj != null && tmpObj.ContainsKey("herotype") && string.Equals(hero, tmpObj["herotype"]))
            {
                heroSpells = item.Value["childs"].AsObject;
                break;
            }
        }
        if (heroSpells == null) return;

        // Four rarity lists, indexed by the integer value of ScrollRarity.
        talentTree.m_TalentsByRarity = new List<TalentBase>[4];
        for (int i = 0; i < talentTree.m_TalentsByRarity.Length; ++i)
        {
            talentTree.m_TalentsByRarity[i] = new List<TalentBase>();
        }
        TalentBase talent = null;
        foreach (var spell in heroSpells)
        {
            // Child keys are the numeric talent ids; int.Parse throws on a non-numeric key.
            int intMyId = int.Parse(spell.Key);
            var talentParams = spell.Value["params"].AsObject;

            // Entries with enable set to 0, or with no params, are skipped.
            if ((talentParams.ContainsKey("enable") && talentParams["enable"].AsInt == 0) ||
                talentParams.Count == 0) continue;

            TalentType talentParanType = EnumHelper.ParseEnum<TalentType>(talentParams["talenttype"]);

            switch (talentParanType)
            {
                case TalentType.NewSpell:
                    talent = new TalentNewSpell(talentParams);
                    break;
                case TalentType.UpgradeSpell:
                    // A "class" entry names a type to build by reflection, with the params as its
                    // single constructor argument. Any failure, such as an unknown type name or no
                    // matching constructor, is logged with the id and falls back to
                    // TalentSpellUpgrade.
                    if (talentParams.ContainsKey("class"))
                    {
                        try
                        {
                            Type t = System.Type.GetType(talentParams["class"]);
                            talent = (TalentBase)System.Activator.CreateInstance(t, new object[] { talentParams });

                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Exception " + intMyId + " >> " + e);
                            talent = new TalentSpellUpgrade(talentParams);
                        }

                    }
                    else
                    {

                        talent = new TalentSpellUpgrade(talentParams);
                    }
                    break;
                case TalentType.PassiveBuff:
                    // Same reflection path, falling back to TalentPassiveBuff.
                    if (talentParams.ContainsKey("class"))
                    {                        
                        try
                        {
                            Type t = System.Type.GetType(talentParams["class"]);
                            talent = (TalentBase)System.Activator.CreateInstance(t, new object[] { talentParams });

                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Exception " + intMyId + " >> " + e);
                            talent = new TalentPassiveBuff(talentParams);
                        }

                    }
                    else
                    {
                        
                        talent = new TalentPassiveBuff(talentParams);
                    }
                    break;
            };

            if (talent != null)
            {
                talent.m_HeroType = htype; 

                // The talent joins the rarity pool used for random rewards unless "chest" is
                // present and 0.
                if (!talentParams.ContainsKey("chest") || (talentParams.ContainsKey("chest") && talentParams["chest"].AsInt != 0)) talentTree.m_TalentsByRarity[(int)talent.m_Rarity].Add(talent);

                talentTree.m_Talents.Add(talent);

                // Marked default only when "default" is exactly 1.
                if (talentParams.ContainsKey("default") && talentParams["default"].AsInt == 1) talentTree.m_DefaultTalents.Add(talent);

                // The id is set after construction, so constructors cannot use m_TalentIntId. The
                // Add below throws on an id repeated within one hero.
                talent.m_TalentIntId = intMyId;

                talentTree.m_TalentsById.Add(talent.m_TalentIntId, talent);

                // A slot's list is created the first time a talent lands in that row.
                if (!talentTree.m_TalentsBySlot.ContainsKey(talent.m_Row))
                {
                    talentTree.m_TalentsBySlot.Add(talent.m_Row, new List<TalentBase>());
                }

                talentTree.m_TalentsBySlot[talent.m_Row].Add(talent);

            }
        }


    }
}
