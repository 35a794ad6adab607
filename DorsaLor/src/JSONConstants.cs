/*
 * Holds hundreds of named string values, mostly short lowercase identifiers, plus one string
 * array, all as static members of one class with no methods or logic. Every member except the
 * array is a const, so C# copies its literal into each place that uses it; an edited value takes
 * effect only once that referring code is rebuilt. Several names share one value, and several
 * values differ only in letter case. Ordinal comparison, which string equality and the default
 * dictionary comparer use, treats shared values as the same and case variants as different. The
 * first values form a pre-release set and a release set kept apart by their prefixes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The class declares no constructor, so C# supplies a public parameterless one, but an instance
/// would carry nothing: const members are implicitly static, and the one array is declared static.
/// </summary>
public class JSONConstants 
{
    /// <summary>
    /// Each of the thirteen pre-release values is its release counterpart below with "pre_" put in
    /// front. For example, PrefPassword "release_P_Pas" becomes PreReleasePrefPassword
    /// "pre_release_P_Pas". No value in one set equals a value in the other, so anything looked up
    /// by one set never meets the other's entries. A new key added to one set needs its twin added
    /// by the same rule to keep the pairing.
    /// </summary>
    public const string PreReleasePrefPassword = "pre_release_P_Pas";
    public const string PreReleasePrefAutoLogin = "pre_release_Auto_Login";
    public const string PreReleasePrefSkillLevel = "pre_release_Skill_Level";
    public const string PreReleasePrefSkipTutorial = "pre_release_skip_tutorial";
    public const string PreReleasePrefUseLastPlayer = "pre_release_Use_Last_Player";
    /// <summary>
    /// This value is named as a prefix rather than a whole key, and its release twin BindingPrefix
    /// follows the same "pre_" rule.
    /// </summary>
    public const string PreReleaseBindingPrefix = "pre_release_binding";
    public const string PreReleasePrefCurChar = "pre_release_cur_char";
    public const string PreReleasePrefRegion = "pre_release_region";
    /// <summary>
    /// "pre_release" is the shortest value of the pre-release set, and every other value in that
    /// set begins with it. Likewise, PrefCache "release" begins every release value from PrefMail
    /// through PrefChat.
    /// </summary>
    public const string PreReleasePrefCache = "pre_release";
    public const string PreReleasePrefMail = "pre_release_mail";
    public const string PreReleasePrefOldLogin = "pre_release_old_login";
    public const string PreReleasePrefOldPas = "pre_release_old_pas";
    public const string PreReleasePrefChat = "pre_release_chat_name";

    public const string PrefPlatform = "";
    /// <summary>
    /// The release set holds fourteen non-empty values, one more than the pre-release set, because
    /// PrefLanguage has no pre-release counterpart in this class.
    /// </summary>
    public const string PrefMail = "release_mail";
    public const string PrefCache = "release";
    public const string PrefPassword = "release_P_Pas";
    public const string PrefAutoLogin = "release_Auto_Login";
    public const string PrefSkillLevel = "release_Skill_Level";
    public const string PrefSkipTutorial = "release_skip_tutorial";
    public const string PrefUseLastPlayer = "release_Use_Last_Player";
    public const string BindingPrefix = "release_binding";
    /// <summary>
    /// PrefLanguage is the only release value without a "pre_release_" twin here.
    /// </summary>
    public const string PrefLanguage = "release_language";
    
    public const string PrefCurChar = "release_cur_char";
    public const string PrefRegion = "release_region";
    public const string PrefOldLogin = "release_old_login";
    public const string PrefOldPas = "release_old_pas";
    public const string PrefChat = "release_chat_name";

    /// <summary>
    /// Original "original" is not the value of OriginalId, which is the camel-case "originalId";
    /// the two never compare equal.
    /// </summary>
    public const string Original = "original";

    public const string MailId = "mailId";
    public const string Mails = "mails";
    public const string Mail = "mail";
    /// <summary>
    /// MailType has the value "type", the same string as Type and RatingType. These three names are
    /// interchangeable in any comparison, and giving one a new value would split them apart.
    /// </summary>
    public const string MailType = "type";

    /// <summary>
    /// CharacterId "char_id" and CharId "charId" name similar things with different spellings,
    /// snake case against camel case. PlayerId "player_id" and PlayerIdCharCreation "playerId"
    /// differ the same way, so picking the wrong one of a pair yields a string that matches
    /// nothing.
    /// </summary>
    public const string CharacterId = "char_id";
    public const string CharId = "charId";

    public const string Player = "player";
    public const string PlayerId = "player_id";
    /// <summary>
    /// PlayerId1 and PlayerId2 extend PlayerId's value with a trailing digit, so a prefix test for
    /// "player_id" also matches both of them.
    /// </summary>
    public const string PlayerId1 = "player_id1";
    public const string PlayerId2 = "player_id2";
    public const string CharacterInfo = "char_info";

    public const string Scene = "scene";

    public const string Progress = "progress";

    /// <summary>
    /// BotName, LeagueName and Name all hold "name"; the name chosen at a call site changes nothing
    /// about the string compared.
    /// </summary>
    public const string BotName = "name";

    public const string Regions = "regions";
    public const string Region = "region";

    /// <summary>
    /// Crystals and Unics are capitalised while Unicoins is all lowercase. Since comparison is
    /// case-sensitive, "Crystals" never equals "crystals".
    /// </summary>
    public const string Crystals = "Crystals";
    public const string Unics = "Unics";
    public const string Unicoins = "unicoins";

    /// <summary>
    /// readonly fixes only this array reference; its seven elements can still be assigned, and
    /// their order is index order, "power" at 0 through "spntr" at 6. Six elements equal the single
    /// constants Power, Stamina, Armor, Resistance, Crit and Penetration, whose values are "power",
    /// "stamina", "armor", "resistance", "crit" and "pntr". No const in this class holds "spntr".
    /// </summary>
    public static readonly string[] Characteristic = new string[] {
        "power", "stamina", "armor", "resistance", "crit", "pntr", "spntr" 
    };

    public const string PVP = "pvp";
    public const string PVE = "pve";
    /// <summary>
    /// The rating values add a one-letter marker to the base name: "World_Rating" becomes
    /// "TWorld_Rating" with T for target and "DWorld_Rating" with D for delta, and "PVP_Rating"
    /// becomes "DPVP_Rating". The markers are case-sensitive capitals.
    /// </summary>
    public const string World_Rating = "World_Rating";
    public const string Target_World_Rating = "TWorld_Rating";
    public const string PVP_Rating = "PVP_Rating";
    public const string Delta_World_Rating = "DWorld_Rating";
    public const string Delta_PVP_Rating = "DPVP_Rating";
    public const string PartyCount = "party_count";
    public const string PartyId = "party_id";

    /// <summary>
    /// Party and Parties follow a singular "party" and plural "parties" pattern. PartyCount and
    /// PartyId, by contrast, use snake case with "party_".
    /// </summary>
    public const string Party = "party";
    public const string Parties = "parties";
    public const string PartyNumber = "partyNumber";
    public const string PartyCreator = "creator";
    public const string Role = "role";
    public const string PartyCreated = "created";
   
    /// <summary>
    /// RoomType "room_type" and ArenaRoomType "roomType" differ only in separator and case, so they
    /// are two distinct strings.
    /// </summary>
    public const string RoomType = "room_type";
    public const string RoomId = "roomId";
    public const string ArenaRoomType = "roomType";

    public const string Guid = "guid";
    public const string Players = "players";

    public const string GuildBonus = "guildbonus";
    public const string GuildBonusValue = "guildbonusvalue";

    /// <summary>
    /// Bonuses "Bonuses" and BonusesInfo "bonuses" differ only in the first letter's case, so
    /// ordinal comparison keeps them apart.
    /// </summary>
    public const string Bonuses = "Bonuses";
    public const string BonusesInfo = "bonuses";
    public const string LevelUps = "Levelups";
    public const string Common = "common";
    public const string Up = "up";
	public const string Stand = "stand";

    public const string Ranks = "Ranks";
    public const string Rank = "rank";

    /// <summary>
    /// Most experience values are the lowercase form of the member name, such as GExp "gexp", BExp
    /// "bexp", HBExp "hbexp" and GBExp "gbexp". Other values are spelled out, such as ExpUpdateDay
    /// "updateday" and ExpWin "exp_win".
    /// </summary>
    public const string BonusExp = "bonus_exp";
    public const string BonusExpPrice = "bonus_exp_pricep";
    public const string MaxBuyExp = "max_buy_exp";
    public const string MaxGiveExp = "max_give_exp";
    public const string ExpWin = "exp_win";
    public const string GExp = "gexp";
    public const string Exp = "exp";
    public const string BExp = "bexp";
    public const string HExp = "hexp";
    public const string HBExp = "hbexp";
    public const string GBExp = "gbexp";
    public const string ExpUpdateDay = "updateday";
    public const string DExp = "dexp";
    public const string ExpLose = "exp_lose";
    public const string PartyBonus = "partybonus";
    public const string BonusExpPriceCoef = "bonus_exp_price_coef";

    public const string LeaguePoints = "leaguepoints";

    public const string PositionPoints = "positionpoints";

    public const string PositionFrom = "posfrom";

    /// <summary>
    /// Position and LeaguePosition both hold "position". PositionFrom and PositionTo do not build
    /// on that word; they use the shorter "posfrom" and "posto".
    /// </summary>
    public const string Position = "position";
    public const string PositionTo = "posto";

    public const string ExpDraw = "exp_draw";
    public const string MaxMembers = "max_members";
    public const string Members = "members";
    public const string Invites = "invites";
    /// <summary>
    /// Promocode holds "code", the same string as Code, so the two are interchangeable.
    /// </summary>
    public const string Promocode = "code";
    public const string PromocodeGroup = "promoc_group";
	public const string PremiumPromocode = "premium";
    public const string InAppName = "inapp_name";
    public const string PlayerIdCharCreation = "playerId";

    public const string Forward = "forward";

    /// <summary>
    /// Type "type" is shared with MailType and RatingType. The related AchievementType "atype",
    /// StoreType "stype" and PriceType "p_type" each prefix it differently, one with an underscore
    /// and two without.
    /// </summary>
    public const string Type = "type";
    public const string TextInfoType = "textInfoType";
    public const string AchievementType = "atype";
    public const string StoreType = "stype";
    public const string PriceType = "p_type";
    public const string Amount = "amount";
    public const string Info = "info";
    public const string Characters = "characters";
    public const string Character = "character";
    public const string Joined = "joined";
    /// <summary>
    /// Error and Ok hold the same strings as SError and SOk, "error" and "ok", so either name of
    /// each pair compares equal.
    /// </summary>
    public const string Error = "error";
   
    public const string Params = "params";

    /// <summary>
    /// These values are much shorter than their names: Level "l", LastLevel "ll", LastRank "lr".
    /// Read the declaration rather than guessing a value from a name.
    /// </summary>
    public const string Level = "l";
    public const string Fee = "fee";
    public const string LastLevel = "ll";
    public const string LastRank = "lr";

    public const string LevelCoef = "levelcoef";
    /// <summary>
    /// Range pairs here take a stem plus "from" or "to", such as LevelFrom "lfrom" and LevelTo
    /// "lto". The same shape appears in CrystalsFrom/To, CoinsFrom/To, RatingFrom/To,
    /// ScrollsFrom/To, BundleFrom/To, PositionFrom/To and DistanceFrom/To. The stem is not always
    /// separated: "lfrom" has no underscore, while "distance_from" has one.
    /// </summary>
    public const string LevelFrom = "lfrom";
    public const string LevelTo = "lto";
    public const string Levels = "levels";
    public const string InstanceId = "instanceid";
    public const string Instance = "instance";

    public const string ChatType = "chatType";
    public const string Reason = "reason";

    /// <summary>
    /// Some values are PascalCase words, among them Timings, WinInformationLinks,
    /// TopInDivisionReward, LeagueUpdate and SeasonRewardType. Ordinal comparison will not match
    /// them against lowercase spellings.
    /// </summary>
    public const string Timings = "Timings";

    public const string WinInformationLinks = "WinInformationLinks";


    public const string Leaders = "leaders";
    public const string Tops = "tops";
    /// <summary>
    /// Top1 to Top3 append a digit to "top", so each differs from the others only in its last
    /// character.
    /// </summary>
    public const string Top1 = "top1";
    public const string Top2 = "top2";
    public const string Top3 = "top3";

    public const string TopInDivisionReward = "TopInDivisionReward";

    public const string League = "league";
    public const string Season = "season";
    public const string Seasons = "seasons";
    public const string LeaguePromotion = "promotion";
    public const string MarksForWin = "marksForWin";
    public const string MarksForLose = "marksForLose";
    public const string PvpMarks = "pvpMarks";

    public const string LeagueUpdate = "LeagueUpdate";
    public const string Hour = "hour";
    public const string WeekDay = "weekday";

    public const string LeagueDemotion = "demotion";
    public const string LeagueName = "name";

    /// <summary>
    /// MaxChestGottenLeague "maxCGLeague" is the leading part of MaxChestGottenLeagueDivision
    /// "maxCGLeagueD", so a prefix test on the first also matches the second.
    /// </summary>
    public const string MaxChestGottenLeague = "maxCGLeague";
    public const string MaxChestGottenLeagueDivision = "maxCGLeagueD";

    public const string LeagueLastUpdate = "updated";
    public const string LeaguePosition = "position";
    public const string LeagueReward = "reward";
    /// <summary>
    /// ChestLeagueStand "Chest_Lg_Std" and ChestLeagueUp "Chest_Lg_Up" share the "Chest_Lg_" stem
    /// and differ only after it.
    /// </summary>
    public const string ChestLeagueStand = "Chest_Lg_Std";
    public const string ChestLeagueUp = "Chest_Lg_Up";

    /// <summary>
    /// RewardState, PlayerLeagueState and State all hold "state".
    /// </summary>
    public const string RewardState = "state";

    public const string SeasonRewardType = "SeasonRewardType";
    /// <summary>
    /// Rewards and RewardsArray both hold "Rewards", capitalised.
    /// </summary>
    public const string Rewards = "Rewards";


    public const string Division = "division";
    public const string PlayerLeagueGroupId = "groupid";
    public const string PlayerLeagueState = "state";
    public const string PlayerLeagueUpdateState = "updateState";

    public const string CrystalsTo = "crTo";
    public const string CrystalsFrom = "crFrom";
    /// <summary>
    /// Coin ranges use "u" as their stem, "uto" and "ufrom", rather than a form of the word coins.
    /// </summary>
    public const string CoinsTo = "uto";
    public const string CoinsFrom = "ufrom";

    public const string Chars = "chars";

    /// <summary>
    /// RatingHR and RatingR are uppercase, "HR" and "R", and so differ from any lowercase "hr" or
    /// "r". RatingType holds "type", shared with Type and MailType.
    /// </summary>
    public const string RatingHR = "HR";
    public const string RatingR = "R";

    public const string RatingTo = "rto";
    public const string RatingFrom = "rfrom";

    public const string RatingType = "type";


    public const string GuildId = "guildId";

    public const string GuildFullInfo = "full";


    public const string GuildName = "guildName";
    /// <summary>
    /// PlayerLogo "plogo", Logo "logo" and GuildLogo "guildLogo" are three different strings, and
    /// "logo" appears inside both of the others.
    /// </summary>
    public const string PlayerLogo = "plogo";
    public const string GuildLogo = "guildLogo";
    public const string GuildDescription = "guildDescr";
    public const string Logo = "logo";
    public const string Description = "description";
    public const string GuildMaster = "guildMaster";
    public const string GuildMasterName = "guildMasterName";
    public const string GuildType = "guildType";
    public const string GuildRequirements = "requirements";
    public const string Guild = "guild";
    public const string Guilds = "guilds";

    public const string TargetName = "target_name";
    public const string TargetGuild = "target_guild";
    public const string Chat = "chat";

    public const string Ban = "ban";
    public const string Bans = "bans";
    public const string Banned = "banned";
    public const string ChatAdmin = "admin";
    public const string Date = "date";

    public const string Platform = "platform";

    /// <summary>
    /// MinPVP "m_MinPVP" and MinPVE "m_MinPVE" differ from MinPvp "minPvp" and MinPve "minPve"
    /// declared further down, so the similar names never compare equal.
    /// </summary>
    public const string MinPVP = "m_MinPVP";
    public const string MinPVE = "m_MinPVE";

    public const string IP = "ip";
    public const string Port = "port";
    public const string WebPort = "wport";
    public const string Password = "password";
    public const string Node = "node";
    public const string Gold = "gold";

    public const string Magic = "magic";
    public const string MagicMax = "magic_max";

    public const string Confirmed = "confirmed";
    public const string Binded = "binded";
    public const string Bindings = "bindings";


    public const string MaxFriendsRequests = "max_friend_req";
    public const string MaxFriends = "max_friends";

    public const string Friend = "friend";
    public const string Friends = "friends";
    /// <summary>
    /// FriendsInc holds "inc", the same string as Inc, which is declared with the score values.
    /// </summary>
    public const string FriendsInc = "inc";
    public const string FriendsIncommingRequests = "friends_in";
    public const string FriendsOutgoingRequests = "friends_out";
    public const string FriendsOnline = "friends_online";
    public const string InviterId = "inviterId";
    public const string InviterName = "inviterName";
    public const string Id = "id";

    public const string AdminName = "adminName";
    public const string AdminId = "adminId";

    public const string Data = "data";

    /// <summary>
    /// Message is "msg" and Messages is "msgs", a plural made by adding "s". MessageText holds
    /// "text", equal to Text.
    /// </summary>
    public const string Message = "msg";
    public const string MessageTitle = "title";
    public const string MessageText = "text";
    public const string Messages = "msgs";

    public const string Status = "status";
    public const string PlayerStatus = "playerStatus";
    public const string Ok = "ok";
    public const string Reconnect = "reconnect";
    /// <summary>
    /// TutorialVersion appends "_v" to Tutorial's "tut". ItemsVersion builds "items_v" from "items"
    /// the same way.
    /// </summary>
    public const string Tutorial = "tut";
    public const string TutorialVersion = "tut_v";

    public const string WaitTime = "waitTime";

    public const string Time = "time";

    public const string Count = "count";
    public const string Target = "target";
    public const string Offset = "offset";
    public const string Angle = "angle";
    public const string Online = "online";

    public const string LevelRequired = "levelrequired";
    public const string Parent = "parent";
    public const string Parents = "parents";

    public const string StartedAmount = "startedamount";
    public const string AmountGotten = "amountgotten";

    public const string Tasks = "tasks";
    public const string LastResetDay = "lrday";
    public const string TodayResets = "resets";
    public const string Task = "task";
    public const string TaskType = "tasktype";
    public const string Quests = "quests";
    public const string Active = "active";
    public const string Completed = "completed";
    public const string Claimed = "claimed";
    /// <summary>
    /// QuestStatus holds the two letters "qs", unlike Quest "quest" and QuestId "q_id", so it
    /// shares no readable stem with them.
    /// </summary>
    public const string QuestStatus = "qs";

    public const string HeroType = "herotype";
    public const string ActiveSpells = "activespells";
    public const string HeroClasses = "heroclassses";
    public const string EnemyHeroClass = "enemy_heroclass";
    public const string HeroClass = "heroclass";
    public const string Intellect = "intellect";
    public const string Talents = "talents";

    public const string Deactivated = "deactivated";
    public const string Activated = "activated";
    public const string Closed = "closed";

    /// <summary>
    /// "unknown" begins both UnknownNoScrolls and UnknownHasScrolls, so a prefix test for Unknown
    /// matches all three values. Known "known" is not a prefix of any of them.
    /// </summary>
    public const string UnknownNoScrolls = "unknown_no_scrolls";
    public const string UnknownHasScrolls = "unknown_has_scrolls";
    public const string Known = "known";
    public const string Unknown = "unknown";
    public const string Share = "share";
    public const string Upgrade = "upgrade";

    public const string CoinsFromChest = "coinfromchest";
    public const string Opened = "opened";

    public const string Scrolls = "scrolls";
    public const string ScrollsFrom = "sfrom";
    public const string ScrollsTo = "sto";
    public const string Rarity = "rarity";
    public const string TalentLevelFrom = "tlevelfrom";
    public const string TalentLevelTo = "tlevelto";
    public const string ScrollsCount = "scrollscount";
    public const string Talent = "talent";
    /// <summary>
    /// LearnedTalent "ltalent" and LearningTalents "ltalents" differ only by the final "s".
    /// </summary>
    public const string LearnedTalent = "ltalent";
    public const string LearningTalents = "ltalents";

    public const string Subscription = "subscription";
    public const string SubscriptionVIP = "vip";
    public const string Captured = "captured";

    public const string Size = "size";
    public const string MaxSize = "sizemax";
    public const string Item = "item";
    /// <summary>
    /// Armor, Resistance, Power, Crit, Penetration and Stamina equal elements of the Characteristic
    /// array. A value changed here would no longer match its array element unless the array is
    /// changed too.
    /// </summary>
    public const string Armor = "armor";
    public const string Resistance = "resistance";
    public const string Power = "power";
    public const string HitPoints = "hitpoints";
    public const string Crit = "crit";
    public const string Penetration = "pntr";
    public const string Stamina = "stamina";
    public const string AggroRange = "aggrorange";
    public const string WanderRande = "wanderrange";
    /// <summary>
    /// Per-level values mostly append "_pl" to the base value, as in "power_pl", "stamina_pl",
    /// "armor_pl", "resistance_pl", "pntr_pl", "hp_pl" and "price_pl". CritPerLevel is
    /// "critper_pl", not "crit_pl", so it cannot be built from Crit.
    /// </summary>
    public const string PowerPerLevel = "power_pl";
    public const string StaminaPerLevel = "stamina_pl";
    public const string ArmorPerLevel = "armor_pl";
    public const string ResistancePerLevel = "resistance_pl";
    public const string CritPerLevel = "critper_pl";
    public const string PenetrationPerLevel = "pntr_pl";
    /// <summary>
    /// HPBase "hpbase" and BaseHP "base_hp" appear in different places and hold different strings.
    /// </summary>
    public const string HPBase = "hpbase";
    public const string PowerBase = "powerbase";
    public const string HPPerLevel = "hp_pl";

    public const string Damage = "damage";
    public const string DamageDealt = "damagedealt";

    /// <summary>
    /// Cooldown is the short "cd", while CooldownEnd spells out "cooldownEnd", so the second does
    /// not start with the first.
    /// </summary>
    public const string Cooldown = "cd";
    public const string CooldownEnd = "cooldownEnd";
    public const string Powerscale = "powerscale";
    public const string Radius = "radius";
    public const string Duration = "duration";
    public const string DamagePercentage = "damagepercentage";
    public const string EffectValue = "effectvalue";
    public const string Velocity = "velocity";
    public const string Period = "period";
    public const string Charges = "charges";

    public const string BaseValue = "basevalue";
    public const string Value = "value";

    public const string Meta = "meta";
    public const string Condition = "condition";

    /// <summary>
    /// The member name here is lowercase, bounds, unlike the PascalCase names around it, and its
    /// value equals its name.
    /// </summary>
    public const string bounds = "bounds";
    public const string Capacity = "capacity";
    public const string Current = "current";

    public const string CurChar = "curchar";
    public const string Connected = "connected";
    public const string ProductionRate = "productionrate";
    public const string PerLevelValue = "perlevelvalue";
    public const string LastLoginVersion = "lastLoginVersion";

    public const string ItemId = "item_id";
    public const string Text = "text";
    public const string PriceMagic = "pricemagic";
    public const string PriceGold = "pricegold";
    public const string Price = "price";
    /// <summary>
    /// PriceNormal and PriceInstant hold PascalCase values, unlike Price "price", PriceMagic
    /// "pricemagic" and PriceGold "pricegold".
    /// </summary>
    public const string PriceNormal = "PriceNormal";
    public const string PriceInstant = "PriceInstant";
    public const string EnterPrice = "enterPrice";
    public const string RewardForWin = "rForWin";
    public const string RewardForLose = "rForLose";
    public const string PricePerLevel = "price_pl";
    public const string PvpItemType = "pvp_i";

    public const string Builders = "builders";
    public const string Slot = "slot";
    public const string Bag = "bag";
    public const string Altar = "altar";

    public const string Items = "items";
    public const string ItemsVersion = "items_v";

    public const string Public = "public";
    public const string Private = "private";

    public const string TalentIco = "talentico";
    public const string ShowNews = "showNews";

    public const string Switch = "switch";
    public const string Win = "win";
    public const string Flawless = "flawless";
    public const string Deathless = "deathless";
	/// <summary>
	/// Combined outcomes put one-letter markers before "_win": "f_win" for FlawlessWin, "d_win" for
	/// DeathlessWin, and "fd_win" for FlawlessDeathlessWin, with f before d.
	/// </summary>
	public const string FlawlessWin = "f_win";
	public const string FlawlessDeathlessWin = "fd_win";
	public const string DeathlessWin = "d_win";
	public const string Lose = "lose";
    public const string Escape = "escape";
    public const string Draw = "draw";

    /// <summary>
    /// Planet attack outcomes start with "PA_" and planet defense outcomes with "Def_".
    /// PlanetAttack_Win "PA_win" is the leading part of PlanetAttack_Win100 "PA_win100".
    /// </summary>
    public const string PlanetAttack_Win = "PA_win";
    public const string PlanetAttack_Win100 = "PA_win100";
    public const string PlanetAttack_Lose = "PA_lose";
    public const string PlanetDefense_Win = "Def_win";
    public const string PlanetDefense_Lose = "Def_lose";

    public const string Attacked = "attacked";
    public const string LastAttack = "lastAttack";
    public const string Shield = "shield";
    public const string ShieldEnd = "shieldEnd";

    public const string Mode = "mode";
    public const string Planet = "planet";
	public const string Planets = "planets";
	public const string PlanetAttack = "planetattack";

    public const string X = "x";
    public const string Y = "y";
    public const string Z = "z";
    public const string S = "s";
    public const string R = "r";
    public const string T = "t";
    public const string AI = "ai";
    public const string QI = "qi";

    /// <summary>
    /// Vector components take a one-letter quantity mark plus the axis: f for force ("fx"), p for
    /// position ("px"), s for scale ("sx"). The ForceX2, ForceY2 and ForceZ2 values add a trailing
    /// "2" to the force keys, for example "fx2".
    /// </summary>
    public const string ForceX = "fx";
    public const string ForceY = "fy";
    public const string ForceZ = "fz";
    public const string ForceX2 = "fx2";
    public const string ForceY2 = "fy2";
    public const string ForceZ2 = "fz2";
    public const string PositionX = "px";
    public const string PositionY = "py";
    public const string PositionZ = "pz";
    public const string Scale = "scale";
    public const string ScaleX = "sx";
    public const string ScaleY = "sy";
    public const string ScaleZ = "sz";
    /// <summary>
    /// Rotation has four component values, "qx", "qy", "qz" and "qw", matching the x, y, z and w
    /// fields of UnityEngine.Quaternion. Rotation further down is a separate single value,
    /// "rotation".
    /// </summary>
    public const string RotationX = "qx";
    public const string RotationY = "qy";
    public const string RotationZ = "qz";
    public const string RotationW = "qw";

    public const string TriggerCondition = "t_cond";
    public const string TriggerEffect = "t_eff";
    public const string TransformAnimation = "t_anim";
    public const string AdditionalAnimation = "a_anim";
    public const string LoaderObject = "l_obj";
    public const string ArenaObject = "arena_obj";
    public const string RessurectionAngel = "res_angel";
    public const string Class = "class";
    public const string BaseObject = "base_obj";
    public const string ArenaType = "arena_type";
    public const string ArenaMode = "arena_mode";
    public const string Building = "building";
    public const string Buildings = "buildings";
    public const string Obstacles = "obstacles";

    public const string QuestType = "questtype";
    /// <summary>
    /// AchievementId "achId" and AchId "a_id" are different strings despite their near-identical
    /// names. QuestId "q_id" follows the a_id form.
    /// </summary>
    public const string AchievementId = "achId";
    public const string Quest = "quest";
    public const string QuestId = "q_id";
    public const string AchId = "a_id";

    public const string Scores = "scores";
    public const string Score = "score";
    public const string Inc = "inc";
    public const string Total = "total";
    public const string StatType = "stat_type";
    public const string TotalCount = "totalCount";

    public const string PVPKills = "pvp_kills";
    public const string PVPSupports = "pvp_sup";
    public const string MobKills = "mob_kills";
    public const string Deaths = "deaths";
    /// <summary>
    /// Match statistic values encode three parts. The first letter is p for PVP or e for PVE, the
    /// second is m for made or r for received, then comes "_dmg" or "_heal". An optional target
    /// suffix follows: "_b" for buildings, "_m" for mobs, "_p" for players. Thus
    /// MadeHealPVE_Players is "em_heal_p" and MadeDamagePVP_Buildings is "pm_dmg_b".
    /// </summary>
    public const string MadeDamagePVP_Players = "pm_dmg";
    public const string MadeDamagePVP_Buildings = "pm_dmg_b";
    public const string MadeDamagePVP_Mobs = "pm_dmg_m";
    public const string ReceivedDamagePVP = "pr_dmg";
    public const string MadeHealPVP_Players = "pm_heal";
    public const string MadeHealPVP_Buildings = "pm_heal_b";
    public const string MadeHealPVP_Mobs = "pm_heal_m";
    public const string ReceivedHealPVP = "pr_heal";
    /// <summary>
    /// MadeDamagePVE_Mobs is "em_dmg" with no target suffix, just as MadeDamagePVP_Players is
    /// "pm_dmg". The suffix-free form stands for a different target in each mode.
    /// </summary>
    public const string MadeDamagePVE_Mobs = "em_dmg";
    public const string MadeDamagePVE_Buildings = "em_dmg_b";
    public const string ReceivedDamagePVE = "er_dmg";
    public const string MadeHealPVE_Players = "em_heal_p";
    public const string MadeHealPVE_Mobs = "em_heal_m";
    public const string MadeHealPVE_Buildings = "em_heal_b";
    public const string ReceivedHealPVE = "er_heal";
    public const string SpentMagic = "s_magic";
    public const string CollectedMagic = "c_magic";

    public const string Global = "global";
    public const string RandomArena = "randomArena";
    public const string Arena = "arena";
    public const string ArenaResult = "arenareault";
    public const string HistoryId = "historyId";
    public const string History = "history";
    public const string RevengeId = "revengeId";
    public const string Revenge = "revenge";
    public const string RevengeDays = "revengeDays";
    public const string OriginalId = "originalId";
    public const string ArenasCount = "aCount";
    public const string BuildingType = "b_type";
    /// <summary>
    /// Buff values add one letter to "buff_": "buff_h", "buff_a", "buff_d" and "buff_s" for heal,
    /// armor, damage and speed.
    /// </summary>
    public const string BuffHeal = "buff_h";
    public const string BuffArmor = "buff_a";
    public const string BuffDamage = "buff_d";
    public const string BuffSpeed = "buff_s";
    /// <summary>
    /// Every monster-wave value begins with "mob_wave", MonsterWaves "mob_waves" included, so a
    /// prefix test on "mob_wave" matches all five.
    /// </summary>
    public const string MonsterWaves = "mob_waves";
    public const string MonsterWaveTimeFirst = "mob_wave_first";
    public const string MonsterWaveTimeBetween = "mob_wave_time";
    public const string MonsterWaveLevel = "mob_wave_level";
    public const string MonsterWaveRange = "mob_wave_range";
    public const string ArenaBuildingLevel = "arena_building_level";
    public const string EnableBuildingsImmunty = "enable_buildings_immunity";
    public const string GoblinKillsToSpawnProtectors = "kills_for_protectors";
    public const string MobProtectorsAmount = "mob_protectors_amount";

    /// <summary>
    /// Flag events add one letter to "flag_" (c, r, t, k and d), and territory events do the same
    /// with "terr_".
    /// </summary>
    public const string FlagCaptured = "flag_c";
    public const string FlagReturned = "flag_r";
    public const string FlagTaken = "flag_t";
    public const string FlagKilled = "flag_k";
    public const string FlagDropped = "flag_d";

    public const string TerritoryCaptured = "terr_c";
    public const string PVPKillDuringCapturingTerritory = "terr_k";

    public const string Spells = "spells";
    public const string Effects = "effects";
    public const string Reflects = "refl";
    public const string Effect = "effect";
    public const string SkillLevel = "skillLevel";
    public const string PortalLevel = "portalLevel";

    public const string Removed = "removed";
    public const string Mobs = "mobs";

    public const string Update = "update";
    public const string Assigned = "assigned";
    public const string Resources = "resources";
    public const string Achievements = "achievements";
    public const string Statistics = "statistics";
    /// <summary>
    /// Name "name" is the third member holding this string, after BotName and LeagueName.
    /// </summary>
    public const string Name = "name";
    public const string BotSpells = "botSpells";
    public const string ActiveSlots = "activeSlots";
    public const string Package = "package";
    public const string Folder = "folder";
    public const string Version = "version";
    public const string State = "state";
    public const string Pos = "pos";
    public const string SpellId = "spell_id";
    public const string PaidNameChange = "paid_name_change";

    /// <summary>
    /// FirstPoint, SecondPoint and ThirdPoint number their values "p1" to "p3". First to Fifth
    /// further down use whole words instead.
    /// </summary>
    public const string FirstPoint = "p1";
    public const string SecondPoint = "p2";
    public const string ThirdPoint = "p3";
    public const string Push = "push";

    /// <summary>
    /// ItemTakeOff "ioff" and ItemPutOn "ion" share the "i" stem and differ only in "off" and "on".
    /// </summary>
    public const string ItemTakeOff = "ioff";
    public const string ItemPutOn = "ion";

    public const string Teams = "teams";
    public const string Team = "team";
    public const string TeamMembers = "teamMembers";
    public const string Seed = "seed";
    public const string NetId = "net_id";
    public const string Avatar = "avatar";
    public const string Points = "points";
    public const string DamageType = "d_type";
    public const string Loop = "loop";
    public const string Height = "height";
    public const string Hit = "hit";
    public const string Bot = "bot";
    public const string DefaultRadius = "defaultradius";
    public const string DefaultCS = "defaultcs";
    public const string DefaultAS = "defaultas";
    public const string DefaultDelay = "defaultdelay";
    public const string RatingPerSpell = "ratingperspell";
    public const string P = "p";
    public const string D = "d";
    public const string Tag = "tag";
    public const string HP = "hp";
    public const string SceneUniqueId = "s_id";
    public const string Buffs = "buffs";
    public const string MapBuff = "mbuff";
    public const string Enable = "enable";
    public const string Enabled = "enabled";
    public const string ShowHP = "show_hp";
    public const string Hero = "hero";
    public const string Distance = "distance";
    public const string DistanceFrom = "distance_from";
    public const string DistanceTo = "distance_to";
    public const string Weight = "weight";
    public const string Skin = "skin";
    /// <summary>
    /// ActiveSkin "a_skin" and PartyActiveSkin "activeSkin" are distinct strings, and neither
    /// equals Skin "skin".
    /// </summary>
    public const string ActiveSkin = "a_skin";
    public const string PartyActiveSkin = "activeSkin";
    /// <summary>
    /// Skins "skins" and HeroSkins "Skins" differ only in case, and PlanetSkins "PlanetSkins" is a
    /// third, separate value.
    /// </summary>
    public const string Skins = "skins";
    public const string PlanetSkins = "PlanetSkins";
    public const string InAppType = "inapptype";
    public const string CurrencyCode = "currency_code";
    public const string AppId = "appId";
    /// <summary>
    /// SteamId, Steam and SteamAchievement hold "steamId", "steam" and "steam_ach"; the last two
    /// both begin with "steam".
    /// </summary>
    public const string SteamId = "steamId";
    public const string InAppId = "inAppId";
    public const string Steam = "steam";
    public const string SteamAchievement = "steam_ach";
    public const string ShowOnlyIfComplete = "showOnlyIfComplete";
	public const string InAppPrice = "inapp_price";
    public const string InAppIntId = "inapp_int_id";
	public const string Bundles = "Bundles";
    /// <summary>
    /// Bundle values use "b" as a stem. BundleFrom "bfrom" is the leading part of BundleFromHours
    /// "bfrom_hour", and BundleTo "bto" of BundleToHours "bto_hour".
    /// </summary>
    public const string BundleFrom = "bfrom";
    public const string BundleTo = "bto";
    public const string BundleName = "bname";
    public const string BundleFromHours = "bfrom_hour";
    public const string BundleToHours = "bto_hour";
    public const string BundleItemType = "bundleItemType";
    public const string BundleType = "bundleType";
    public const string HeroSkins = "Skins";

    public const string BadgeColors = "BadgeColors";
    /// <summary>
    /// Badges "Badges" and BadgesList "badges" differ only in case, and BadgesInfo "badgesInfo"
    /// begins with the lowercase one.
    /// </summary>
    public const string Badges = "Badges";
    public const string BadgesList = "badges";
    public const string BadgesInfo = "badgesInfo";
    public const string BadgeId = "badgeId";

    public const string Flags = "flags";
    public const string Flag = "flag";
    /// <summary>
    /// ArenaObjects "a_obj" is not the plural of ArenaObject "arena_obj"; the two share no common
    /// stem beyond "a".
    /// </summary>
    public const string ArenaObjects = "a_obj";
    public const string Killed = "killed";
    public const string Kills = "kills";
    public const string Heal = "heal";
    public const string KillingSpree = "kill_s";

    public const string Objects = "objects";
    public const string Obj = "obj";

    public const string Land = "land";
    public const string Mountains = "mountains";
    /// <summary>
    /// Water "water" is the leading part of WaterFall "waterfall".
    /// </summary>
    public const string Water = "water";
    public const string WaterFall = "waterfall";
    public const string H = "h";
    public const string C = "c";
    public const string ClosedCells = "closedCells";
    public const string Rotation = "rotation";
    public const string Rating = "rating";
    public const string Ratings = "ratings";
    public const string Above = "above";
    public const string Below = "below";
    public const string None = "none";

    public const string LastSeed = "last_seed";
    public const string UnderConstruction = "underConstruction";
    public const string AlreadyConstructed = "already_constructed";
    public const string TimeLeft = "timeleft";
    public const string Mob = "mob";

    public const string Slot1 = "slot1";
    public const string Slot2 = "slot2";
    public const string Inventory = "inventory";

    public const string ApiError = "api_error";
    public const string TryAgain = "try_again";

    /// <summary>
    /// MinPve "minPve" and MinPvp "minPvp" are camel case and differ from MinPVE "m_MinPVE" and
    /// MinPVP "m_MinPVP".
    /// </summary>
    public const string MinPve = "minPve";
    public const string MinPvp = "minPvp";

    public const string Min = "min";
    public const string Max = "max";
    public const string Chance = "chance";
    public const string SkinDropChance = "sk_dr_chance";
    public const string PremiumChance = "premium_chance";
	public const string PremiumPriceIndicator = "premiumPriceIndicator";
	public const string RefundForGiftSkin = "refundForGiftSkin";
	public const string GuaranteeChance = "guarantee_chance";

    /// <summary>
    /// NoName and NoDescr hold PascalCase values equal to their own names.
    /// </summary>
    public const string NoName = "NoName";
    public const string NoDescr = "NoDescr";
    public const string Steal = "steal";
    public const string Hidden = "hidden";
    public const string Childs = "childs";
    public const string InstantUp = "InstantUp";
    public const string BaseHP = "base_hp";
    public const string LevelHP = "level_hp";
    public const string BaseDMG = "base_dmg";
    public const string LevelDMG = "level_dmg";
    public const string MaxHP = "max_hp";
    public const string Angel = "angel";

    public const string Repeat = "repeat";
    public const string Synch = "synch";
    public const string Priority = "priority";
    public const string Change = "change";

    public const string Pre = "pre";
    public const string Post = "post";
    public const string Main = "main";

    public const string Speed = "speed";
    public const string Number = "number";
    public const string Skybox = "skybox";
    public const string Fog = "fog";
    public const string FogColor = "fog_color";
    public const string Color = "color";
    
    public const string Delay = "delay";

    public const string LastOnline = "last_online";

    public const string Dynamic = "dynamic";
    public const string Static = "static";
    public const string Destruction = "destruction";

    public const string Assets = "assets";

    public const string RanAway = "ranaway";
    public const string Stars = "stars";

    public const string Skip = "skip";
    public const string Drop = "drop";
    public const string ItemClass = "itemclass";
    public const string PlanetDrop = "planet_drop";
    /// <summary>
    /// MinLevel "min_l" and MaxLevel "max_l" reuse Level's single-letter value "l" after an
    /// underscore.
    /// </summary>
    public const string MinLevel = "min_l";
    public const string MaxLevel = "max_l";

    public const string Results = "results";

    public const string Receipt = "receipt";
    public const string Store = "store";

    public const string Streak = "streak";
    public const string Strike = "strike";

    public const string Path = "path";
    public const string Personal = "personal";
    public const string General = "general";

    public const string Explosion = "explosion";

    public const string Attached = "attached";
    public const string Attachments = "attachments";

    public const string Visible = "visible";

    /// <summary>
    /// DailyBonus "daily_bonus" and DailyBonuses "dailyBonuses" differ in separator style as well
    /// as plural.
    /// </summary>
    public const string DailyBonus = "daily_bonus";
    public const string DailyBonuses = "dailyBonuses";
	public const string DailyHeroWinBonus = "dailyHeroWinBonus";

	public const string Day = "day";
	public const string Month = "month";

    public const string Bonus = "bonus";
    public const string Energy = "energy";
    /// <summary>
    /// EditorEnergy "editor_energy" and EditorEnergyDay "editorEnergyDay" use different separators,
    /// so neither is a prefix of the other.
    /// </summary>
    public const string EditorEnergy = "editor_energy";
    public const string EditorEnergyDay = "editorEnergyDay";

    public const string SlotType = "slottype";
    public const string ItemType = "itemtype";
    public const string Quality = "quality";

    public const string Subscriptions = "Subscriptions";
    public const string Boost = "boost";

    /// <summary>
    /// SError and SOk repeat the values of Error and Ok exactly.
    /// </summary>
    public const string SError = "error";
    public const string SOk = "ok";

    /// <summary>
    /// ScrollGroups "groups" and Groups "Groups" differ only by case.
    /// </summary>
    public const string ScrollGroups = "groups";
    public const string Groups = "Groups";
    public const string ScrollTasks = "ScrollTasks";
    public const string ScrollTaskGroup = "scroll_task_group";

    public const string TaskChest = "taskchest";
    public const string Next = "next";
    public const string Group = "group";
	public const string PremiumGroup = "premiumGroup";

	public const string BookId = "bookid";
	public const string SpellType = "spelltype";

    public const string InApps = "inapps";
    /// <summary>
    /// Revoke and Fulfill are the only all-uppercase values, "REVOKE" and "FULFILL"; ordinal
    /// comparison will not match them against lowercase text.
    /// </summary>
    public const string Revoke = "REVOKE";
    public const string Fulfill = "FULFILL";
	public const string EventInApps = "eventinapps";
	public const string Event = "event";
	public const string Events = "Events";
	/// <summary>
	/// MessagesAtStart "mes_s" and MessagesAtFinish "mes_f" differ only in the last letter.
	/// </summary>
	public const string MessagesAtStart = "mes_s";
	public const string MessagesAtFinish = "mes_f";
	public const string UnicoinsForRandom = "unicoinsForRandom";

	public const string First = "first";
	public const string Second = "second";
	public const string Third = "third";
    public const string Fourth = "fourth";
    public const string Fifth = "fifth";

    /// <summary>
    /// Ressurect holds "res". That is also the leading part of RessurectionAngel "res_angel" and of
    /// Resurrection "resurrection", so a prefix test on "res" matches all three.
    /// </summary>
    public const string Ressurect = "res";

    public const string BallTrigger = "b_tr";
    public const string AreaTrigger = "a_tr";
    /// <summary>
    /// Plural trigger values add "s" to the singular: "b_tr" becomes "b_trs" and "a_tr" becomes
    /// "a_trs".
    /// </summary>
    public const string BallTriggers = "b_trs";
    public const string AreaTriggers = "a_trs";

    public const string AutoClaim = "autoclaim";
    public const string Ignore = "ignore";

    public const string Queue = "queue";
    public const string QueueState = "queueState";

    public const string Base = "base";
    public const string Coefficient = "coefficient";
    /// <summary>
    /// Coefficient values share "coef_": "coef_kills", "coef_heal" and "coef_damage".
    /// BonusExpPriceCoef and LevelCoef spell their values differently.
    /// </summary>
    public const string CoefForKills = "coef_kills";
    public const string CoefForHeal = "coef_heal";
    public const string CoefForDamage = "coef_damage";
    public const string DependsOn = "dependsOn";
    public const string Deps = "Deps";
    public const string DailyQuestType = "dailyQuestType";
    public const string DailyQuestSubType = "dailyQuestSubType";
    /// <summary>
    /// QuestArray "Quests" and TasksInfo "Tasks" differ from Quests "quests" and Tasks "tasks" only
    /// by case. RewardsArray repeats the value of Rewards.
    /// </summary>
    public const string QuestArray = "Quests";
    public const string MaxActiveQuests = "maxactiveq";
    public const string TasksInfo = "Tasks";
    public const string ResetsInfo = "Reset";
    public const string NewQuestArray = "NewQuests";
    public const string NewDailyQuestArray = "NewDailyQuests";
    public const string RewardsArray = "Rewards";
    /// <summary>
    /// Daily quest values start with "dq". DailyQuestCurrentValue2 "dqCurrVal2" begins with
    /// DailyQuestCurrentValue's "dqCurrVal".
    /// </summary>
    public const string DailyQuestValue = "dqVal";
    public const string DailyQuestReward = "dqRew";
    public const string DailyQuestCurrentValue = "dqCurrVal";
    public const string DailyQuestCurrentValue2 = "dqCurrVal2";
    public const string DailyQuestDate = "dqDate";
    public const string DailyQuestGroups = "DQGroups";
    public const string ScrollTaskGroups = "ScrollTaskGroups";

    public const string CustomData = "custom";
    public const string CustomMatchMeta = "cmMeta";
    public const string CustomMatch = "customMatch";
	public const string BattleRoyale = "battleroyale";

    public const string Select = "select";
    /// <summary>
    /// Exclude "excld" and ExcludeQuest "exclude" are different strings despite similar names.
    /// </summary>
    public const string Exclude = "excld";
    public const string ExcludeQuest = "exclude";
	public const string AdditionalDamage = "addDamage";

    public const string LeftHandItems = "lh_i";
    public const string RightHandItems = "rh_i";

    public const string Town = "town";
    public const string AttackCell = "acell";
    /// <summary>
    /// Characteristic_Str is a single string, "characteristic", while Characteristic is the
    /// seven-element array; the two names differ only by the suffix.
    /// </summary>
    public const string Characteristic_Str = "characteristic";
    
    public const string TalentType = "talenttype";
    public const string Instantly = "inst";

    public const string Step = "step";
	public const string Steps = "steps";

    public const string CastSlowdown = "cast_slow";
    public const string GameType = "gametype";

    public const string Camera = "camera";

    public const string Defence = "defence";
    public const string Attack = "attack";
    public const string Waves = "waves";
    public const string Aim = "aim";

    public const string Favorite = "favorite";

    /// <summary>
    /// Range values are compressed: AttackRange is "arange" and VisualRange is "vrange".
    /// MaxDistance "maxdist" and MinDistance "mindist" do not reuse Distance "distance".
    /// </summary>
    public const string AttackRange = "arange";
    public const string VisualRange = "vrange";
    public const string MaxDistance = "maxdist";
    public const string MinDistance = "mindist";

    public const string Army = "army";
    public const string Wave = "wave";

    public const string Default = "default";
    public const string Remain = "remain";

    public const string MainHouseLevel = "mhlevel";

    public const string PriceMinute = "priceminute";

    /// <summary>
    /// EffectValue2 "effectvalue2" begins with EffectValue's "effectvalue", and Damage2 "damage2"
    /// begins with Damage's "damage".
    /// </summary>
    public const string EffectValue2 = "effectvalue2";

    /// <summary>
    /// Each of these four values begins with "moba_", so a prefix test on that stem matches all of
    /// them.
    /// </summary>
    public const string MobaBase = "moba_base";
    public const string MobaTower = "moba_tower";
    public const string MobaBoss = "moba_boss";
    public const string MobaGoblinBase = "moba_goblinbase";
    
    public const string Center = "center";

    public const string Kill = "kill";

    public const string Stones = "Stones";
    /// <summary>
    /// Stone values begin with "stn_" rather than with Stones "Stones".
    /// </summary>
    public const string Stone_Power = "stn_power";
    public const string Stone_Time = "stn_time";
    public const string Stone_Dark = "stn_dark";
    public const string Stone_Friends = "stn_friends";
    public const string Chests = "chests";
    public const string Chest= "chest";
    public const string ChestStone = "chestStone";
    public const string EffectTime = "effectTime";
    public const string Damage2 = "damage2";
    public const string PlanetCharacter = "pl_char";
    public const string DamageTime = "damage_time";
    public const string Discount = "discount";

    /// <summary>
    /// These values read as name fragments; some begin or end with their own underscore. Adding
    /// another separator when joining them gives a double underscore, for example Chest_H "Chest_"
    /// plus _Level "_Level" gives "Chest__Level". ChestPos "Chest" is the leading part of Chest_H.
    /// ChestStone_H "ChestStone" differs from ChestStone "chestStone" only by case.
    /// </summary>
    public const string ChestPos = "Chest";
    public const string Chest_H = "Chest_";
    public const string ChestStone_H = "ChestStone";
    public const string _Level = "_Level";
    public const string WoodDebris = "WoodDebris";
    public const string StoneDebris = "StoneDebris";
    public const string Group_H = "Group";
    public const string _LOD1 = "_LOD1";
    public const string _Hi = "_Hi";

    /// <summary>
    /// MobDeath_, MobHit_ and MobCast_ end in an underscore, so joining "MobDeath_" with "2" gives
    /// "MobDeath_2". Mob_H "Mob" begins all of these, MobEnemy included.
    /// </summary>
    public const string MobDeath_ = "MobDeath_";
    public const string MobHit_ = "MobHit_";
    public const string MobCast_ = "MobCast_";
    public const string Mob_H = "Mob";
    public const string MobEnemy = "MobEnemy";
    /// <summary>
    /// CharDeath, CharHit and CharCast have no trailing underscore, unlike the Mob values above
    /// them.
    /// </summary>
    public const string CharDeath = "CharDeath";
    public const string CharHit = "CharHit";
    public const string CharCast = "CharCast";

    /// <summary>
    /// DeathTime "death_t" and KillTime "kill_t" add "_t" to the event word.
    /// </summary>
    public const string DeathTime = "death_t";
    public const string KillTime = "kill_t";
    public const string Hexes = "hexes";
    public const string Resurrection = "resurrection";
    public const string Trampoline = "trampoline";
    public const string Zones = "zones";
    public const string Code = "code";
    /// <summary>
    /// Station and Train hold capitalised values, unlike the lowercase values around them.
    /// </summary>
    public const string Station = "Station";
    public const string Train = "Train";
    public const string Transfers = "transfers";
    public const string Music = "music";
    public const string SpellObject = "spl_obj";
    public const string Gesture = "gesture";
    public const string Voice = "voice";
    public const string ControlPoint = "c_point";
    public const string WinRateStatus = "w_rate_status";
    public const string Emoji = "Emoji";
    /// <summary>
    /// EmoCoolShort, EmoCoolLong and EmoInterval all begin with "emo", while Emoji is capitalised
    /// "Emoji" and does not match that lowercase stem.
    /// </summary>
    public const string EmoCoolShort = "emoCoolShort";
    public const string EmoCoolLong = "emoCoolLong";
    public const string EmoInterval = "emoInterval";
    public const string DefaultChance = "default_chance";
    public const string Spectator = "spectator";
    public const string Bought = "bought";
    public const string Shadow = "shadow";
    public const string Look = "look";
    public const string PlayerPrivilegeStatus = "playerprivilegestatus";
    public const string Rooms = "rooms";
    public const string TextSecond = "textsecond";
    public const string Landscape = "landscape";
    public const string Spawner = "spawner";
    public const string TextThird = "textthird";
    public const string TextFourth = "textfourth";
    public const string Walls = "walls";
    public const string RemoveCells = "remove_cells";
    public const string ComfortableDistance = "cdist";
    public const string Move = "move";

    /// <summary>
    /// These values begin with "pe_". PE_Arena's value is "pe_varena", with a "v" before "arena",
    /// so it cannot be rebuilt from the name alone.
    /// </summary>
    public const string PE_Invasion = "pe_invasion";
    public const string PE_Login = "pe_login";
    public const string PE_Arena = "pe_varena";
    public const string Vision = "vision";
    public const string Plague = "plague";
    public const string MagicRecovery = "magic_recovery";
	public const string Traps = "traps";
    public const string EventName = "event_name";
	/// <summary>
	/// Royale "royale" is the end of BattleRoyale's "battleroyale" but not equal to it.
	/// </summary>
	public const string Royale = "royale";
}
