/*
 * Every reporting method here hands an event name and alternating parameter names and values to
 * SendCustomEvent, which turns them into one log line. The only shared state is the initialized
 * flag and the stored player id. IdentityPlayer sets the id, and every later line carries it in
 * parentheses. Events sent before InitAnalytics or after CloseAnalytics are still written, only
 * tagged, so the order of calls changes the text of a line but never drops an event. Values are
 * formatted by their own ToString, so enum parameters appear by member name.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.League;
using DorsaLor.Quests.Info;

/// <summary>
/// The game's analytics events: each part of the game reports what happened with a name and a few parameters.
/// No analytics service is set up here, so every event goes to the log.
/// </summary>
public static class AnalyticsEvents
{
    /// <summary>
    /// Where crystals were spent on resources that were missing.
    /// </summary>
    public enum ResPurchasePlace
    {
        /// <summary>
        /// Each member is logged by its name as the "place" parameter of ResourcesWereBought, so
        /// renaming a member changes what the log shows.
        /// </summary>
        Store,
        Construct,
        Upgrade,
        TalentResearch,
        HeroUnlock,
        RepairTrap,
        SearchTargetPlanet,
        Guild
    }

    /// <summary>
    /// Set by InitAnalytics and cleared by CloseAnalytics. It never blocks sending; it only decides
    /// whether the " [before init]" tag is added.
    /// </summary>
    private static bool m_Initialized;
    /// <summary>
    /// Null until IdentityPlayer runs and never cleared; a later IdentityPlayer call replaces it
    /// for all following events.
    /// </summary>
    private static string m_PlayerId;

    public static void InitAnalytics()
    {
        m_Initialized = true;
    }

    public static void CloseAnalytics()
    {
        m_Initialized = false;
    }

    public static void IdentityPlayer(string playerId, string name)
    {
        m_PlayerId = playerId;
        // The id is stored before sending, so this event already carries it in parentheses next to
        // its name.
        SendCustomEvent("IdentityPlayer", "player", playerId, "name", name);
    }

    /// <summary>
    /// Parameters come as name and value pairs.
    /// </summary>
    public static void SendCustomEvent(string eventName, params object[] parameters)
    {
        // For example, after InitAnalytics and IdentityPlayer("p1", …),
        // SendCustomEvent("QuestComplete", "quest", 7, "duration", 30) logs "Analytics
        // QuestComplete (p1) quest=7 duration=30".
        StringBuilder builder = new StringBuilder("Analytics ");
        builder.Append(eventName);
        if (m_PlayerId != null)
            builder.Append(" (").Append(m_PlayerId).Append(')');
        // The i + 1 < Length test stops before a last element that has no partner. With five
        // parameters, pairs 0–1 and 2–3 are written and element 4 is left to the next check. A
        // null value appends nothing, leaving "name=" with an empty value.
        for (int i = 0; i + 1 < parameters.Length; i += 2)
            builder.Append(' ').Append(parameters[i]).Append('=').Append(parameters[i + 1]);
        // With an odd count, the unpaired last element is written on its own, without "=".
        if (parameters.Length % 2 == 1)
            builder.Append(' ').Append(parameters[parameters.Length - 1]);
        // This also holds after CloseAnalytics, so the tag marks any event sent while analytics is
        // off, not only early ones.
        if (!m_Initialized)
            builder.Append(" [before init]");
        Debug.Log(builder.ToString());
    }

    /// <summary>
    /// A name for a player who has not chosen one yet.
    /// </summary>
    public static string GetDefaultName()
    {
        // The int overload of Random.Range excludes its maximum, so the number is 10000 to 99999
        // and always has five digits, for example "Player48213".
        return "Player" + Random.Range(10000, 100000);
    }

    public static void OnApplicationPaused(bool paused)
    {
        // A pause and a resume are logged as two different event names rather than one event with
        // a flag.
        SendCustomEvent(paused ? "ApplicationPaused" : "ApplicationResumed");
    }

    public static void SendConnectionErrorEvent(string reason, string error)
    {
        SendCustomEvent("ConnectionError", "reason", reason, "error", error);
    }

    public static void SendRequestError(string request, string response, string server)
    {
        SendCustomEvent("RequestError", "request", request, "response", response, "server", server);
    }

    public static void WelcomeWindowShown()
    {
        SendCustomEvent("WelcomeWindowShown");
    }

    public static void WelcomePlayClicked()
    {
        SendCustomEvent("WelcomePlayClicked");
    }

    public static void WelcomeLoginClicked()
    {
        SendCustomEvent("WelcomeLoginClicked");
    }

    public static void RegistrationStarted(string region, bool skipTutorial, string skillLevel)
    {
        // A bool parameter is written by its ToString, as "True" or "False".
        SendCustomEvent("RegistrationStarted", "region", region, "skip_tutorial", skipTutorial, "skill", skillLevel);
    }

    public static void RegistrationComplete(string login)
    {
        SendCustomEvent("RegistrationComplete", "login", login);
    }

    /// <summary>
    /// The player id is passed explicitly here as well, so it appears both in parentheses, if one
    /// is stored, and as the "player" parameter.
    /// </summary>
    public static void RegionChange(string playerId, string playerName, string fromRegion, string toRegion)
    {
        SendCustomEvent("RegionChange", "player", playerId, "name", playerName, "from", fromRegion, "to", toRegion);
    }

    public static void TransferToRegion(string playerId, string playerName, string fromRegion, string toRegion, string amount)
    {
        SendCustomEvent("TransferToRegion", "player", playerId, "name", playerName, "from", fromRegion, "to", toRegion, "amount", amount);
    }

    public static void NameChanged(string newName)
    {
        SendCustomEvent("NameChanged", "name", newName);
    }

    public static void CreateCharacter(HeroType hero, int count)
    {
        SendCustomEvent("CreateCharacter", "hero", hero, "count", count);
    }

    public static void TutorialComplete(bool won)
    {
        SendCustomEvent("TutorialComplete", "won", won);
    }

    public static void QuestComplete(int questId, int duration)
    {
        SendCustomEvent("QuestComplete", "quest", questId, "duration", duration);
    }

    public static void ClaimReward(QuestCommonInfo quest, PlayerInfo player)
    {
        // The crystals and magic come from the PlayerInfo as it is at the moment of the call, not
        // from the quest.
        SendCustomEvent("QuestReward", "quest", quest.QuestId, "crystals", player.Crystals, "magic", player.Magic);
    }

    public static void AchievementComplete(int achId)
    {
        SendCustomEvent("AchievementComplete", "achievement", achId);
    }

    public static void AchievementClaimed(int achId, int crystals, int scores, int totalCrystals)
    {
        SendCustomEvent("AchievementClaimed", "achievement", achId, "crystals", crystals, "scores", scores, "total_crystals", totalCrystals);
    }

    public static void LeaguesUpdate(LeagueState state, League league, int division)
    {
        SendCustomEvent("LeaguesUpdate", "state", state, "league", league, "division", division);
    }

    public static void BuildingStarted(BuildingType type, int level, PriceType priceType, int price, int magic, int mainHouseLevel)
    {
        SendCustomEvent("BuildingStarted", "building", type, "level", level, "price_type", priceType, "price", price, "magic", magic, "main_house", mainHouseLevel);
    }

    public static void BuildingComplete(BuildingType type, int level, int magic)
    {
        SendCustomEvent("BuildingComplete", "building", type, "level", level, "magic", magic);
    }

    public static void SpeedUp(BuildingType type, int level, int mainHouseLevel, int crystals, int totalCrystals)
    {
        SendCustomEvent("SpeedUp", "building", type, "level", level, "main_house", mainHouseLevel, "crystals", crystals, "total_crystals", totalCrystals);
    }

    public static void LandscapeWasChanged(int energy, int mainHouseLevel)
    {
        SendCustomEvent("LandscapeWasChanged", "energy", energy, "main_house", mainHouseLevel);
    }

    public static void EditorEnergyWasBought(int energy, int crystals, int totalCrystals, int mainHouseLevel)
    {
        SendCustomEvent("EditorEnergyWasBought", "energy", energy, "crystals", crystals, "total_crystals", totalCrystals, "main_house", mainHouseLevel);
    }

    public static void ResourcesWereBought(string resource, int amount, int mainHouseLevel, ResPurchasePlace place, int crystals, int totalCrystals)
    {
        SendCustomEvent("ResourcesWereBought", "resource", resource, "amount", amount, "main_house", mainHouseLevel, "place", place, "crystals", crystals, "total_crystals", totalCrystals);
    }

    public static void BuyEnergy(int time, int price, int totalCrystals, int mainHouseLevel)
    {
        SendCustomEvent("BuyEnergy", "time", time, "price", price, "total_crystals", totalCrystals, "main_house", mainHouseLevel);
    }

    public static void ChestWasBought(string chest, int mainHouseLevel, int price, int totalCrystals)
    {
        SendCustomEvent("ChestWasBought", "chest", chest, "main_house", mainHouseLevel, "price", price, "total_crystals", totalCrystals);
    }

    public static void SkinWasBought(string skin, int price, int totalCrystals, int mainHouseLevel)
    {
        SendCustomEvent("SkinWasBought", "skin", skin, "price", price, "total_crystals", totalCrystals, "main_house", mainHouseLevel);
    }

    public static void InAppButtonClicked(string purchaseId)
    {
        SendCustomEvent("InAppButtonClicked", "purchase", purchaseId);
    }

    public static void InAppValidationFailed(string itemId)
    {
        SendCustomEvent("InAppValidationFailed", "item", itemId);
    }

    public static void ScrollUpgradeStarted(int talentId, int count, int level, ScrollRarity rarity, Price price, int scrolls, int magic, int unics, int crystals)
    {
        // Only the Price's m_Value is logged, not the rest of the Price.
        SendCustomEvent("ScrollUpgradeStarted", "talent", talentId, "count", count, "level", level, "rarity", rarity, "price", price.m_Value, "scrolls", scrolls, "magic", magic, "unics", unics, "crystals", crystals);
    }

    public static void ScrollLearnt(int talentId, int count, int level, ScrollRarity rarity, int magic, int unics, int crystals)
    {
        SendCustomEvent("ScrollLearnt", "talent", talentId, "count", count, "level", level, "rarity", rarity, "magic", magic, "unics", unics, "crystals", crystals);
    }

    public static void TalentLearnSpeedUp(int talentId, int magic, int unics, int crystals, int totalCrystals)
    {
        SendCustomEvent("TalentLearnSpeedUp", "talent", talentId, "magic", magic, "unics", unics, "crystals", crystals, "total_crystals", totalCrystals);
    }

    public static void GuildCreated(string guildId, string guildName, GuildApi.GuildType type, PriceType priceType, int price, int magic, int mainHouseLevel)
    {
        SendCustomEvent("GuildCreated", "guild", guildId, "name", guildName, "type", type, "price_type", priceType, "price", price, "magic", magic, "main_house", mainHouseLevel);
    }

    public static void GuildJoined(int mainHouseLevel)
    {
        SendCustomEvent("GuildJoined", "main_house", mainHouseLevel);
    }

    public static void ReportUser(string playerId, string playerName, string reportedId)
    {
        SendCustomEvent("ReportUser", "player", playerId, "name", playerName, "reported", reportedId);
    }

    public static void AttackCancelled(HeroType hero)
    {
        SendCustomEvent("AttackCancelled", "hero", hero);
    }

    /// <summary>
    /// The byte star count is logged as a plain number.
    /// </summary>
    public static void AttackComplete(HeroType hero, int progress, byte stars, int duration, int stolen)
    {
        SendCustomEvent("AttackComplete", "hero", hero, "progress", progress, "stars", stars, "duration", duration, "stolen", stolen);
    }

    public static void BattleRoyaleComplete(int duration, HeroType hero, ArenaResult result, int kills, int deaths, int place)
    {
        SendCustomEvent("BattleRoyaleComplete", "duration", duration, "hero", hero, "result", result, "kills", kills, "deaths", deaths, "place", place);
    }

    public static void ArenaComplete(string arena, int duration, int rating, HeroType hero, int myScores, int enemyScores, ArenaResult result,
        int kills, int deaths, int damagePlayers, int damageBuildings, int damageMobs, int healPlayers, int hintClicks, int foodClicks,
        List<ElementBase> spells, int latency, int finishedGames, int disconnects, int speedHacks, int wallBreaks, float minSpeedHack,
        float maxSpeedHack, Price price, int magic, int coins, int exp, int medals, int totalMagic, int totalCoins)
    {
        // The spell list becomes the class names, each followed by a comma. For example, two
        // spells of classes X and Y give "X,Y,", and an empty list gives "spells=" with nothing
        // after it.
        StringBuilder spellNames = new StringBuilder();
        foreach (ElementBase spell in spells)
            spellNames.Append(spell.GetType().Name).Append(',');
        // The StringBuilder itself is passed as a value, and its ToString text is appended. The
        // float speed-hack values use the current culture's format, so their decimal separator
        // depends on the device.
        SendCustomEvent("ArenaComplete", "arena", arena, "duration", duration, "rating", rating, "hero", hero, "scores", myScores,
            "enemy_scores", enemyScores, "result", result, "kills", kills, "deaths", deaths, "damage_players", damagePlayers,
            "damage_buildings", damageBuildings, "damage_mobs", damageMobs, "heal_players", healPlayers, "hints", hintClicks,
            "food", foodClicks, "spells", spellNames, "latency", latency, "games", finishedGames, "disconnects", disconnects,
            "speed_hacks", speedHacks, "wall_breaks", wallBreaks, "min_speed_hack", minSpeedHack, "max_speed_hack", maxSpeedHack,
            "price", price.m_Value, "magic", magic, "coins", coins, "exp", exp, "medals", medals, "total_magic", totalMagic,
            "total_coins", totalCoins);
    }
}
