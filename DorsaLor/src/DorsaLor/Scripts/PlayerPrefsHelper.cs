/*
 * Stores and reads the game's local settings and account data through Unity PlayerPrefs, with each
 * setting kept under its own string key. Most account keys are built when read as platform string
 * + the region that is currently stored + a suffix, so each region keeps its own login, password,
 * mail, language and character. The stored region is itself kept under the mRegionPrefix key, and
 * every account getter reads it again on each call. Graphics and sound keys are built once, when
 * the type is initialized, and keep that region for the rest of the run. Per-player keys for
 * heroes, guild sort, quests, chat and battle history are built from the player id and a constant.
 */
using System;
using UnityEngine;

namespace DorsaLor.Scripts {
public class PlayerPrefsHelper  
{
    /// <summary>
    /// Empty, so a key begins with the region part; for region "eu-west", AutoLogin gives
    /// "eu-westrelease_Auto_Login".
    /// </summary>
    private static string mPlatform = string.Empty;
    /// <summary>
    /// The suffix fields below are not readonly: the private property setters and
    /// SwitchToPreRelease overwrite them, and every key built afterwards uses the new suffix.
    /// </summary>
    private static string mAutoLogin = "release_Auto_Login";
    private static string mSkillLevel = "release_Skill_Level";
    private static string mSkipTutorial = "release_skip_tutorial";
    private static string mChatName = "release_chat_name";
    private static string mPassword = "release_P_Pas";
    private static string mOldLogin = "release_old_login";
    private static string mOldPassword = "release_old_pas";
    private static string mMail = "release_mail";
    private static string mCache = "release";
    private static string mUseLastPlayer = "release_Use_Last_Player";
    private static string mLanguage = "release_language";
    private static string mCurrentChar = "release_cur_char";
    /// <summary>
    /// This is the name of the key that holds the region, not a region value; GetRegionPrefix,
    /// HasRegion, SetRegionPrefix and ClearPrefs all read or delete this key.
    /// </summary>
    private static string mRegionPrefix = "release_region";

    /// <summary>
    /// Static initializers run in textual order, so the fields above are already set when these
    /// run, and GetRegionPrefix is read only once, at type initialization. A region set or switched
    /// later does not move these settings to new keys.
    /// </summary>
    private static readonly string c_SoundVolume = string.Concat(mPlatform, GetRegionPrefix(), "SoundVolume");
    private static readonly string c_MusicVolume = string.Concat(mPlatform, GetRegionPrefix(), "MusicVolume");
    private static readonly string c_ResolutionWidth = string.Concat(mPlatform, GetRegionPrefix(), "ResolutionWidth");
    private static readonly string c_ResolutionHeight = string.Concat(mPlatform, GetRegionPrefix(), "ResolutionHeight");
    private static readonly string c_IsFullScreen = string.Concat(mPlatform, GetRegionPrefix(), "IsFullScreen");
    private static readonly string c_Is60Fps = string.Concat(mPlatform, GetRegionPrefix(), "Is60Fps");
    private static readonly string c_IsChatLogs = string.Concat(mPlatform, GetRegionPrefix(), "IsChatLogs");
    private static readonly string c_IsNeedToShowNews = string.Concat(mPlatform, GetRegionPrefix(), "IsNeedToShowNews");

    public const string REG_EU = "eu-west";
    public const string REG_US = "us-central";
    public const string REG_AS = "asia";
    public const string REG_BR = "brazil";
    public const string REG_STAS = "asia-south";

    /// <summary>
    /// Each getter rebuilds its key on every access from the current suffix and the stored region,
    /// so changing the region points later reads and writes at another account's keys.
    /// </summary>
    public static string AutoLogin 
    {
        get { return mPlatform+GetRegionPrefix()+mAutoLogin; }
        private set {mAutoLogin = value;}
    }

    public static string SkillLevel 
    {
        // Has no region part, so every region shares one skill level.
        get { return mPlatform+mSkillLevel; }
        private set {mSkillLevel = value;}
    }

    public static string SkipTutorial 
    {
        // Has no region part either, so the tutorial flag is shared by all regions.
        get { return mPlatform+mSkipTutorial; }
        private set {mSkipTutorial = value;}
    }

    public static string ChatName 
    {
        get { return mPlatform+GetRegionPrefix()+mChatName; }
        private set {mChatName = value;}
    }

    public static string Password
    {
        get { return mPlatform+GetRegionPrefix()+mPassword; }
        private set {mPassword = value;}
    }

    public static string OldLogin
    {
        get {
            return mPlatform+GetRegionPrefix()+mOldLogin; }
        private set {mOldLogin = value;}
    }

    public static string OldPassword
    {
        get { return mPlatform+GetRegionPrefix()+mOldPassword; }
        private set {mOldPassword = value;}
    }

    public static string Mail
    {
        get { return mPlatform+GetRegionPrefix()+mMail; }
        private set {mMail = value;}
    }

    public static string CachePrefix
    {
        get {return mPlatform + GetRegionPrefix()+ mCache;}
        private set {mCache = value;}
    }

    public static string UseLastPlayer {
        get { return mPlatform+GetRegionPrefix()+mUseLastPlayer; }
        private set {mUseLastPlayer = value;}
    }

    /// <summary>
    /// Has no setter, so SwitchToPreRelease leaves the language suffix as it is.
    /// </summary>
    public static string Language {
        get { return mPlatform+GetRegionPrefix()+mLanguage; }
    }

    public static string CurrentChar {
        get { return mPlatform+GetRegionPrefix()+mCurrentChar; }
        private set { mCurrentChar = value; }
    }

    #region Autoligin
    
    public static void SetLogin(string login)
    {
        PlayerPrefs.SetString(AutoLogin, login);
        PlayerPrefs.Save();
    }

    public static void SetSkillLevel(string skillLevel)
    {
        PlayerPrefs.SetString(SkillLevel, skillLevel);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Stores 1 for true and 0 for false; GetSkipTutorial counts only a stored 1 as true.
    /// </summary>
    public static void SetSkilpTutorial(bool skip){
        PlayerPrefs.SetInt(SkipTutorial, skip == true ? 1 : 0);
        PlayerPrefs.Save();
    }
    
    public static void SetOldLogin(string login)
    {
        PlayerPrefs.SetString(OldLogin, login);
        PlayerPrefs.Save();
    }
    
    public static void ClearOldLogin()
    {
        if(PlayerPrefs.HasKey(OldLogin)) 
        {
            PlayerPrefs.DeleteKey(OldLogin);
			PlayerPrefs.Save();
        }
    }

    public static void SetChatName(string name)
    {
        PlayerPrefs.SetString(ChatName, name);
        PlayerPrefs.Save();
    }
    
    public static void SetOldPas(string pas)
    {
        PlayerPrefs.SetString(OldPassword, pas);
        PlayerPrefs.Save();  
    }
    /// <summary>
    /// Passing the login that is already stored returns at once, and the password passed in is not
    /// written. With a different login, the current pair is first copied to the old-login and
    /// old-password keys and then replaced; with no stored account, GetLogin and GetPassword give
    /// null and those nulls are what get passed on.
    /// </summary>
    public static void SetNewAcc(string login, string pas)
    {
        var currentLogin = GetLogin();
        var currentPas = GetPassword();
        if(string.Equals(currentLogin, login))
        {
            return;
        }
        SetOldLogin(currentLogin);
        SetOldPas(currentPas);
        SetLogin(login);
        SetPassword(pas);
        PlayerPrefs.Save();
        
    }    
    /// <summary>
    /// The region key is deleted last on purpose: each key before it gets its region part from that
    /// stored value, and deleting it first would make them look up keys with an empty region. Chat
    /// name, old login and old password are kept, and no Save is called here.
    /// </summary>
    public static void ClearPrefs()
    {
        if(PlayerPrefs.HasKey(AutoLogin))
        {
            PlayerPrefs.DeleteKey(AutoLogin);
        }
        if(PlayerPrefs.HasKey(Password))
        {
            PlayerPrefs.DeleteKey(Password);
        }

        if(PlayerPrefs.HasKey(UseLastPlayer)) {
            PlayerPrefs.DeleteKey(UseLastPlayer);
        }

        if(PlayerPrefs.HasKey(CurrentChar)) {
            PlayerPrefs.DeleteKey(CurrentChar);
        }

        if(PlayerPrefs.HasKey(Language)) {
            PlayerPrefs.DeleteKey(Language);
        }

        if(PlayerPrefs.HasKey(Mail)) {
            PlayerPrefs.DeleteKey(Mail);
        }

        if(PlayerPrefs.HasKey(mRegionPrefix)) {
            PlayerPrefs.DeleteKey(mRegionPrefix);
        }
    }
    #endregion

    /// <summary>
    /// True only for "us-central" and "eu-west"; any other value, null included, gives false.
    /// </summary>
    public static bool isGlobalRegion(string region) {
        return (string.Equals(region, REG_US) || string.Equals(region, REG_EU));
    }

    /// <summary>
    /// Builds the key from the region argument, not from the stored region, so any region's account
    /// can be read without switching. Returns null when that region has no login key.
    /// </summary>
    public static string GetLogin(string region)
    {
        return HasAccountInRegion(region) ? PlayerPrefs.GetString (mPlatform + region + mAutoLogin) : null;
    }

    public static string GetPassword(string region)
    {
        // Checks for the login key, not the password key, so a password stored without a login is
        // reported as null.
        return HasAccountInRegion(region) ? PlayerPrefs.GetString (mPlatform + region + mPassword) : null;
    }

    public static bool HasAccountInRegion(string region) {
        return PlayerPrefs.HasKey (mPlatform + region + mAutoLogin);
    }

    /// <summary>
    /// Deletes the six per-region account keys for the given region, the same set that ClearPrefs
    /// removes for the stored region, and then saves once.
    /// </summary>
    public static void ClearAccountInfo (string region)
    {
        if(PlayerPrefs.HasKey(mPlatform + region + mPassword))
        {
            PlayerPrefs.DeleteKey(mPlatform + region + mPassword);
        }
        if(PlayerPrefs.HasKey(mPlatform + region + mAutoLogin))
        {
            PlayerPrefs.DeleteKey(mPlatform + region + mAutoLogin);
        }
        if(PlayerPrefs.HasKey(mPlatform + region + mCurrentChar)) {
            PlayerPrefs.DeleteKey(mPlatform + region + mCurrentChar);
        }
        if(PlayerPrefs.HasKey(mPlatform + region + mUseLastPlayer)) {
            PlayerPrefs.DeleteKey(mPlatform + region + mUseLastPlayer);
        }
        if(PlayerPrefs.HasKey(mPlatform + region + mMail)) {
            PlayerPrefs.DeleteKey(mPlatform + region + mMail);
        }
        if(PlayerPrefs.HasKey(mPlatform + region + mLanguage)) {
            PlayerPrefs.DeleteKey(mPlatform + region + mLanguage);
        }
        PlayerPrefs.Save();
    }
 
    public static string GetRegionPrefix() {
        // Returns an empty string when no region is stored, and keys are then built with no region
        // part.
        return PlayerPrefs.GetString(mRegionPrefix, string.Empty);
    }

    public static bool HasRegion() {
        return PlayerPrefs.HasKey(mRegionPrefix);
    }

    public static void SetRegionPrefix(string region) {
        PlayerPrefs.SetString(mRegionPrefix, region);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Switches the region key and six key suffixes to their "pre_release" forms for the rest of
    /// the run. It must be called before the account keys are used; keys built earlier, the
    /// settings keys above and the chat, old-login, language, skill and tutorial suffixes are left
    /// unchanged.
    /// </summary>
    public static void SwitchToPreRelease() {
        mRegionPrefix = "pre_release_region";
        AutoLogin = "pre_release_Auto_Login";
        Password = "pre_release_P_Pas";
        CachePrefix = "pre_release";
        UseLastPlayer = "pre_release_Use_Last_Player";
        CurrentChar = "pre_release_cur_char";
        Mail = "pre_release_mail";
    }

    public static bool HasMail() {
        // True only when the key exists and holds a non-empty string.
        return PlayerPrefs.HasKey(Mail) && !String.IsNullOrEmpty(GetMail());
    }

    public static string GetMail() {
        return PlayerPrefs.HasKey(Mail) ? PlayerPrefs.GetString (Mail): null;
    }

    public static void SetMail(string mail) {
        PlayerPrefs.SetString(Mail, mail);
        PlayerPrefs.Save();
    }

    public static void ClearMail() {
        if(PlayerPrefs.HasKey(Mail))
        {
            PlayerPrefs.DeleteKey(Mail);
        }
        PlayerPrefs.Save();
    }

	public static string GetOldLogin()
    {
        return PlayerPrefs.HasKey(OldLogin) ? PlayerPrefs.GetString (OldLogin): null;
    }
    public static string GetChatName()
    {
        return PlayerPrefs.HasKey(ChatName) ? PlayerPrefs.GetString (ChatName): null;
    }
    public static string GetLogin()
    {
        return PlayerPrefs.HasKey(AutoLogin) ? PlayerPrefs.GetString (AutoLogin): null;
    }
    
    /// <summary>
    /// When no language is stored, the system language is used, or English when Unity reports
    /// Unknown. That choice is also saved, so later calls return it even if the system language
    /// changes.
    /// </summary>
    public static SystemLanguage GetLanguage()
    {
        if(PlayerPrefs.HasKey(Language))
        {
            var strLang = PlayerPrefs.GetString (Language);
            var l = EnumHelper.ParseEnum<SystemLanguage>(strLang);
            return l; 
        }
        var systemLanguage = (Application.systemLanguage != SystemLanguage.Unknown ? Application.systemLanguage : SystemLanguage.English);
        SetLanguage(systemLanguage); 
        return systemLanguage;
    }
    public static string GetLanguageShort()
    {
        return LocalizationManager.GetLanguageShort(GetLanguage());
    }

    public static void SetLanguage(SystemLanguage language)
    {
        PlayerPrefs.SetString(Language, language.ToString());
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Writes the raw string as given, without going through SystemLanguage.ToString as the public
    /// overload does.
    /// </summary>
    private static void SetLanguage(string language)
    {
        PlayerPrefs.SetString(Language, language);
        PlayerPrefs.Save();
    }
    
    public static void SetPassword(string password)
    {
        PlayerPrefs.SetString(Password, password);
        PlayerPrefs.Save();
    }
    
    public static string GetPassword()
    {
        return PlayerPrefs.HasKey(Password) ? PlayerPrefs.GetString (Password) : null;
    }

    public static string GetOldPassword()
    {
        return PlayerPrefs.HasKey(OldPassword) ? PlayerPrefs.GetString (OldPassword) : null;
    }

    public static string GetSkillLevel()
    {
        return PlayerPrefs.HasKey(SkillLevel) ? PlayerPrefs.GetString (SkillLevel) : null;
    }

    public static bool GetSkipTutorial()
    {
        return PlayerPrefs.HasKey(SkipTutorial) && PlayerPrefs.GetInt(SkipTutorial) == 1;
    }

    public static void SetCurrentChar(string curChar) {
        PlayerPrefs.SetString(CurrentChar, curChar);
        PlayerPrefs.Save();
    }

    public static void ClearCurrentChar() {
        if(PlayerPrefs.HasKey(CurrentChar)) {
            PlayerPrefs.DeleteKey(CurrentChar);
        }
        PlayerPrefs.Save();
    }

    public static string GetCurrentChar() {
        return PlayerPrefs.HasKey(CurrentChar) ? PlayerPrefs.GetString(CurrentChar) : null;
    }

    public static void DeleteUseLastPlayer() {
        // Deletes without checking HasKey first, unlike the other clear methods.
        PlayerPrefs.DeleteKey(UseLastPlayer);
        PlayerPrefs.Save();
    }

    public static void SetUseLastPlayer(string useLastPlayer) {
        PlayerPrefs.SetString(UseLastPlayer, useLastPlayer);
        PlayerPrefs.Save();
    }

    public static string GetUseLastPlayer() {
        return PlayerPrefs.HasKey(UseLastPlayer) ? PlayerPrefs.GetString(UseLastPlayer) : null;
    }
    
    private const string c_NHero = "NewHero";

    /// <summary>
    /// Key is player id + "NewHero" + the enum's numeric value, and the stored value is the enum
    /// name; player "p1" and a hero type with value 3 give key "p1NewHero3". This method does not
    /// call Save.
    /// </summary>
    public static void AddNewHero(string plId, HeroType ht)
    {
        PlayerPrefs.SetString(StringBuffer.GetConcatString(plId, c_NHero, ((int)ht).ToString()), ht.ToString());
    }

    public static void RemoveNewHero(string plId, HeroType ht)
    {
        var key = StringBuffer.GetConcatString(plId, c_NHero, ((int)ht).ToString());
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// Checks the values 0 up to but not including HeroType.Count and parses each stored name. An
    /// entry whose name parses to Count is not counted as a hero to show.
    /// </summary>
    public static bool AnyHeroesToShow(string plId)
    {
        var key = string.Empty;
        var end = (int)HeroType.Count;
        var searchedHeroType = HeroType.Count;
        for (var i = 0; i < end; i++)
        {
            key = StringBuffer.GetConcatString(plId, c_NHero, i.ToString());
            if (PlayerPrefs.HasKey(key))
            {
                searchedHeroType = EnumHelper.ParseEnum<HeroType>(PlayerPrefs.GetString(key));
                if (searchedHeroType != HeroType.Count)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gives the marked hero with the lowest enum value. When nothing is found it returns
    /// HeroType.Count, because searchedHeroType can only be Count when the loop ends.
    /// </summary>
    public static HeroType GetFirstHeroToShow(string plId)
    {
        var key = string.Empty;
        var end = (int) HeroType.Count;
        var searchedHeroType = HeroType.Count;
        for (var i = 0; i < end; i++)
        {
            key = StringBuffer.GetConcatString(plId, c_NHero, i.ToString());
            if (PlayerPrefs.HasKey(key))
            {
                searchedHeroType = EnumHelper.ParseEnum<HeroType>(PlayerPrefs.GetString(key));
                if (searchedHeroType != HeroType.Count)
                    return searchedHeroType;
            }
        }
        return searchedHeroType;
    }
    
    private const string c_MyGuildSort = "MyGuildSort";

    /// <summary>
    /// Gives 0 when nothing is stored for this player.
    /// </summary>
    public static int GetMyGuildSort(string playerId)
    {
        var sortName = StringBuffer.GetConcatString(playerId, c_MyGuildSort);
        if (PlayerPrefs.HasKey(sortName))
        {
            return PlayerPrefs.GetInt(sortName);
        }
        return 0;
    }
	
    /// <summary>
    /// Stores the byte as an int and always returns 0.
    /// </summary>
    public static int SetMyGuildSort(string playerId, byte sortId)
    {
        var sortName = StringBuffer.GetConcatString(playerId, c_MyGuildSort);
        PlayerPrefs.SetInt(sortName, sortId);
        return 0;
    }
    
    private const string c_NewQuest = "NewQuest";

    /// <summary>
    /// The key puts the constant first, then the player and quest: player "p1" and quest 42 give
    /// "NewQuestp1" + "42". Gives 0 until SetNewQuestViewed stores 1.
    /// </summary>
    public static int GetNewQuest(string playerId, int questId)
    {
        var newMessageKey = StringBuffer.GetConcatString(c_NewQuest, playerId, questId.ToString());
        return PlayerPrefs.GetInt(newMessageKey, 0);
    }

    public static void SetNewQuestViewed(string playerId, int questId)
    {
        var newMessageKey = StringBuffer.GetConcatString(c_NewQuest, playerId, questId.ToString());
        PlayerPrefs.SetInt(newMessageKey, 1);
    }

    public static int SoundVolume
    {
        // Gives 1 when nothing is stored; the volume properties and the other settings below write
        // without calling Save.
        get { return PlayerPrefs.GetInt(c_SoundVolume, 1); }
        set { PlayerPrefs.SetInt(c_SoundVolume, value); }
    }

    public static int MusicVolume
    {
        get { return PlayerPrefs.GetInt(c_MusicVolume, 1); }
        set { PlayerPrefs.SetInt(c_MusicVolume, value); }
    }

    public static void SaveLastSeenMessageTime(long time, string playerId, DorsaLor.Network.Chat.ChatRoom room)
    {
        if (room == null || playerId == null)
        {
            return;
        }
        // Key is player id + stored region + room name, so each player keeps one time per room in
        // each region. The long is stored as its decimal string and returned as a string by the
        // loader.
        var key = StringBuffer.GetConcatString(playerId, GetRegionPrefix(), room.GetName());
        PlayerPrefs.SetString(key, time.ToString());
    }

    public static string LoadLastSeenMessageTime(string playerId, DorsaLor.Network.Chat.ChatRoom room)
    {
        if (room == null || playerId == null)
        {
            return null;
        }
        var key = StringBuffer.GetConcatString(playerId, GetRegionPrefix(), room.GetName());
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }
        return null;
    }

    private const string c_BattleHistory = "BattleHistory";

    public static void SaveBattleHistoryLastDefenseTime(string playerId, long time)
    {
        if (playerId == null)
        {
            return;
        }
        // The key order here is constant, player, region, unlike the chat key, which starts with
        // the player id.
        var key = StringBuffer.GetConcatString(c_BattleHistory, playerId, GetRegionPrefix());
        Debug.Log("SaveBattleHistoryLastDefenseTime " + key + " / " + time);
        PlayerPrefs.SetString(key, time.ToString());
    }

    public static string LoadBattleHistoryLastDefenseTime(string playerId)
    {
        if (playerId == null)
        {
            return null;
        }
        var key = StringBuffer.GetConcatString(c_BattleHistory, playerId, GetRegionPrefix());
        if (PlayerPrefs.HasKey(key))
        {
            Debug.Log("LoadBattleHistoryLastDefenseTime " + key + " / " + PlayerPrefs.GetString(key));
            return PlayerPrefs.GetString(key);
        }
        return null;
    }

    public static bool IsFullScreen
    {
        // When nothing is stored, the default is the current Screen.fullScreen state.
        get { return PlayerPrefs.GetInt(c_IsFullScreen, Screen.fullScreen ? 1 : 0) == 1; }
        set { PlayerPrefs.SetInt(c_IsFullScreen, value ? 1 : 0); }
    }

    public static bool Is60Fps
    {
        get { return PlayerPrefs.GetInt(c_Is60Fps, 0) == 1; }
        set { PlayerPrefs.SetInt(c_Is60Fps, value ? 1 : 0); }
    }

    public static UnityEngine.Resolution Resolution
    {
        get
        {
            // Width and height fall back to the current screen size separately, so a missing width
            // key uses Screen.width even when a height is stored.
            var resolution = new UnityEngine.Resolution
            {
                height = PlayerPrefs.GetInt(c_ResolutionHeight, Screen.height),
                width = PlayerPrefs.GetInt(c_ResolutionWidth, Screen.width)
            };
            return resolution;
        }
        set
        {
            PlayerPrefs.SetInt(c_ResolutionWidth, value.width);
            PlayerPrefs.SetInt(c_ResolutionHeight, value.height);
        }
    }

    public static bool IsChatLogs
    {
        get { return PlayerPrefs.GetInt(c_IsChatLogs, 0) == 1; }
        set { PlayerPrefs.SetInt(c_IsChatLogs, value ? 1 : 0); }
    }

    public static bool IsNeedToShowNews
    {
        get { return PlayerPrefs.GetInt(c_IsNeedToShowNews, 0) == 1; }
        set
        {
            // -1 is used as a marker for a key that does not exist yet. The first true written
            // while the key is missing stores 0, so the getter still gives false; a later true
            // stores 1.
            if (PlayerPrefs.GetInt(c_IsNeedToShowNews, -1) == -1 && value)
            {
                PlayerPrefs.SetInt(c_IsNeedToShowNews, 0);
                return;
            }
            PlayerPrefs.SetInt(c_IsNeedToShowNews, value ? 1 : 0);
        }
    }
}
}
