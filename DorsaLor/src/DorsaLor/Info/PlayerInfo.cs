/*
 * Holds one player's account state, parsed from a server JSON object: resources, characters keyed
 * by id, per-hero scrolls, skins, learning talents, ratings, guild, quests and several sub-info
 * objects. An instance is built only through Parse, which stores the CallBacks bundle and then
 * runs Update. Update can run again with later server data; it merges characters by id and
 * rebuilds most other parts. Resource properties read and write straight into the "private" JSON
 * node and fire their change callbacks, and the price helpers check every entry before subtracting
 * anything. Game services such as coroutines, managers and the current game player are reached
 * only through the CallBacks delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using SimpleJSONExt;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Mail;
using DorsaLor.Network.Request;
using DorsaLor.Network.Request.Guild;
using DorsaLor.Scripts;
using DorsaLor.Network;

namespace DorsaLor.Info
{
    /// <summary>
    /// Serves as a friends listener only by forwarding each notification to the listener that the
    /// CallBacks bundle returns.
    /// </summary>
    public class PlayerInfo : FriendsInfo.IFriendsListener
    {
        public delegate void EventOnCrystalChng(int value);

        /// <summary>
        /// Invoked with the new crystal total after every assignment to Crystals, including those
        /// made by AddCrystals, TakeCrystals, TryToTakeCrystals, chest drops and promocodes; null
        /// means nobody listens.
        /// </summary>
        public UnityEngine.Events.UnityAction<int> m_OnCrystalChgClbck;
	    /// <summary>
	    /// Invoked with the new Unics total after every assignment to Unics, even when the value
	    /// did not change.
	    /// </summary>
	    public UnityEngine.Events.UnityAction<int> m_OnUnicsChangeClbck;

	    /// <summary>
	    /// WasNameChanged compares against this literal, so a player whose stored name equals it
	    /// counts as never renamed.
	    /// </summary>
	    public string            m_PlayerName     = "NoName";
        private PlayerChestsInfo m_PlayerChestsInfo;
        private PlanetInfo       m_PlanetInfo;

        /// <summary>
        /// Keyed by character id. Up and AddCharacterInfo call Update on an existing entry instead
        /// of replacing it, so CharacterInfo references held elsewhere stay current.
        /// </summary>
        private Dictionary<string, CharacterInfo> m_Characters = new Dictionary<string, CharacterInfo>();

        private SimpleJSONExt.JSONClass m_StatisticsInfo;
        private SimpleJSONExt.JSONClass m_AchievementsInfo;
        private SimpleJSONExt.JSONClass m_PublicPlayerInfo;
        /// <summary>
        /// Backing store for Crystals, Unics, Magic, Energy, MainHouseLevel and the shield
        /// cooldowns, which read and write this JSON directly. It is set only when parsed data
        /// contains "private".
        /// </summary>
        private SimpleJSONExt.JSONClass m_PrivatePlayerInfo;
        private PartyInfo               m_PartyInfo;
        /// <summary>
        /// -1 is the sentinel for "no ran-away time"; HasRanAway tests against exactly this value.
        /// </summary>
        private long                    m_RanAway = -1;

        /// <summary>
        /// Talents being learned or already finished. StartScrollUpgrading removes at most one
        /// non-learning entry before it appends a new one.
        /// </summary>
        private List<LearningTalent> m_LearningTalents = new List<LearningTalent>();

        /// <summary>
        /// Scrolls for hero types, keyed by the int value of HeroType. AddCharacterInfo moves an
        /// entry into the new character's own scrolls and then removes it here.
        /// </summary>
        private Dictionary<int, ScrollsInfo> m_ScrollsInfo;
        /// <summary>
        /// Player-level skins keyed by hero type name, each holding a "skins" object keyed by skin
        /// name; DoIHaveSkin reads only this object.
        /// </summary>
        private SimpleJSONExt.JSONClass      m_SkinsInfo;

        private bool        m_Spectator;
        private FriendsInfo m_FriendsInfo;
        private PlayerBadgesInfo m_BadgesInfo;

        /// <summary>
        /// Kept only until LoadQuests passes it to PlayerQuests, after which it is set to null.
        /// </summary>
        private SimpleJSONExt.JSONClass m_ScrollTasks;
        private SimpleJSONExt.JSONClass m_Quests;
        private JSONClass m_DailyBonus;

        private PlayerLeagueInfo m_League;
        private PlayerPrivileges m_PlayerPrivileges;

        private Rating m_WorldRating;
        private Rating m_PvpRating;

        /// <summary>
        /// Filled during Up from the public "pvpMarks" field, or else from the PVP rating's R value
        /// truncated to an int.
        /// </summary>
        private int m_PvpMarks;
        public int PvpMarks
        {
            get { return m_PvpMarks; }
            set { m_PvpMarks = value; }
        }

        /// <summary>
        /// Taken from the "l" key; when the key is missing, Up stores the fixed fallback 666.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Raised by the Energy setter on every assignment, so UpdateEnergy and TakeEnergyForAttack
        /// also notify listeners.
        /// </summary>
        public System.Action OnEnergyChange;
        public UnityEngine.Events.UnityAction<int> OnEditorEnergyChange;
        public System.Action OnMagicChange;
        public System.Action OnMagicMaxChange;

        public Guild.Guild Guild { get; set; }

        /// <summary>
        /// Cached current character id, mirrored into PlayerPrefsHelper by the CurChar setter so it
        /// survives restarts.
        /// </summary>
        private string m_CurrentCharacter;

        #region Delegates

        /// <summary>
        /// Each field is a delegate that is called on every access. Properties such as GameManager
        /// or BuildingManager therefore return whatever the provider returns at that moment, not a
        /// captured object.
        /// </summary>
        public struct CallBacks
        {
            public Action<IEnumerator> CoroutineStart;
            public Action<IEnumerator> CoroutineStop;
            public Func<RequestManager> RequestManager;
            public Func<GameManager.GameType> GameType;
            public Func<string> LevelName;
            public Func<BuildingManager> BuildingManager;
            public Func<GameManager> GameManager;
            public Func<INetUser> User;
            public Func<string, bool> IsPlayerMine;
            public Func<MobFairy> MobFairy;
            public Func<GamePlayer> CurrentGamePlayer;
            public Func<FriendsInfo.IFriendsListener> FriendsListener;
            public Func<BuildingBase, bool> IsSameGameManager;
        }

        /// <summary>
        /// Assigned before the first Update, because parsing already calls GameManager,
        /// BuildingManager and the other delegates.
        /// </summary>
        private CallBacks m_Cbs;
        private PlayExperience m_SkillLevel;
        private IMail m_Mail;

        #endregion

        /// <summary>
        /// Private so that instances come only from Parse; the constructor just stores the
        /// callbacks and runs the first Update.
        /// </summary>
        private PlayerInfo(JSONClass data, CallBacks cbs)
        {
            Up(data, cbs);
        }

        #region Resources
	    private void OnCrystalChange()
	    {
		    if(m_OnCrystalChgClbck!=null)
	        m_OnCrystalChgClbck(Crystals);
	    }
        /// <summary>
        /// Reads and writes the "Crystals" key of the private JSON. The setter fires
        /// m_OnCrystalChgClbck with the new total after every write.
        /// </summary>
        public int Crystals
        {
            get { return GetPrivateInfo()["Crystals"].AsInt; }
            set { GetPrivateInfo()["Crystals"].AsInt = value;
                OnCrystalChange();
            }
        }

		private void OnUnicsChange()
		{
			if(m_OnUnicsChangeClbck!=null)
				m_OnUnicsChangeClbck(Unics);
		}
        public int Unics
        {
            get { return GetPrivateInfo()["Unics"].AsInt; }
            set { GetPrivateInfo()["Unics"].AsInt = value;
				OnUnicsChange();
            }
        }

        /// <summary>
        /// Accepts negative values, which is how TakeResources and RefundResources reuse it; no
        /// lower bound is applied.
        /// </summary>
        public void AddUnics(int val)
        {
            Unics += val;
        }

        /// <summary>
        /// Subtracts without a balance check, so the stored value can go below zero. Callers that
        /// need a check use IsResourcesEnough or TryToTakeResources first.
        /// </summary>
        public void TakeUnics(int count)
        {
            Unics -= count;
        }

        public PlayerLeagueInfo GetLeagueInfo()
        {
            return m_League;
        }

        public PlayerChestsInfo ChestsInfo
        {
            get { return m_PlayerChestsInfo; }
            private set { m_PlayerChestsInfo = value; }
        }

        public BonusesInfo BonusesInfo
        {
            get; private set;
        }

        /// <summary>
        /// Stored as private["energy"]["value"]. Every write raises OnEnergyChange.
        /// </summary>
        public int Energy
        {
            get { return GetPrivateInfo()["energy"]["value"].AsInt; }
            set
            {
                GetPrivateInfo()["energy"]["value"].AsInt = value;
                if(OnEnergyChange != null)
                    OnEnergyChange();
            }
        }

        /// <summary>
        /// Stored as private["editor_energy"]["value"]; the change callback receives the value just
        /// written.
        /// </summary>
        public int EditorEnergy
        {
            get { return GetPrivateInfo()["editor_energy"]["value"].AsInt; }
            set
            {
                GetPrivateInfo()["editor_energy"]["value"].AsInt = value;
                if(OnEditorEnergyChange != null)
                    OnEditorEnergyChange(value);
            }
        }

        public PlayerPrivileges GetPlayerPrivileges()
        {
            return m_PlayerPrivileges;
        }

        public PlayerBadgesInfo GetBadgesInfo()
        {
            return m_BadgesInfo;
        }

        /// <summary>
        /// Время последнего начисления 1 единицы энергии.
        /// </summary>
        public long EnergyLastTime
        {
            // A value of -1 means regeneration is not running: UpdateEnergy and
            // EnergyChargedCallback write it once energy is full, and TakeEnergyForAttack restarts
            // the timer whenever the value is 0 or lower.
            get { return GetPrivateInfo()["energy"]["time"].AsLong; }
            set { GetPrivateInfo()["energy"]["time"].AsLong = value; }
        }

        public int Magic
        {
            get { return GetPrivateInfo()["magic"].AsInt; }
            set {
                GetPrivateInfo()["magic"].AsInt = value;
                if(OnMagicChange != null)
                    OnMagicChange();
            }
        }

        /// <summary>
        /// The setter writes only when the value actually changes. It then reports the new capacity
        /// and the current Magic to GUIEventManager and raises OnMagicMaxChange.
        /// </summary>
        public int MagicMax
        {
            get { return GetPrivateInfo()["magic_max"].AsInt; }
            set
            {
                if(GetPrivateInfo()["magic_max"].AsInt != value)
                {
                    GetPrivateInfo()["magic_max"].AsInt = value;
                    GUIEventManager.OnStorageRscChg(StorageType.Magic, Magic, value);
                    if(OnMagicMaxChange != null)
                        OnMagicMaxChange();
                }
            }
        }

        /// <summary>
        /// Writes only on change and, unlike MagicMax, raises no event.
        /// </summary>
        public int EditorEnergyMax
        {
            get { return GetPrivateInfo()["editor_energy"]["max"].AsInt; }
            set
            {
                if(GetPrivateInfo()["editor_energy"]["max"].AsInt != value)
                {
                    GetPrivateInfo()["editor_energy"]["max"].AsInt = value;
                }
            }

        }

        public string LastLoginVersion
        {
            get
            {
                // Returns null when the key is absent, so callers can tell "never recorded" apart
                // from an empty version string.
                return GetPrivateInfo().ContainsKey("lastLoginVersion") ? (string) GetPrivateInfo()["lastLoginVersion"] : null;
            }
            set
            {
                GetPrivateInfo()["lastLoginVersion"] = value;
            }
        }


        #endregion

        /// <summary>
        /// Stored as private["mhlevel"]; when the key is missing on a planet, InitMainHouseLevel
        /// fills it from the placed main house building.
        /// </summary>
        public int MainHouseLevel
        {
            get { return GetPrivateInfo()["mhlevel"].AsInt; }
            set { GetPrivateInfo()["mhlevel"].AsInt = value; }
        }

        /// <summary>
        /// Clears both the persisted and the cached id, so the next CurChar read resolves the
        /// character again.
        /// </summary>
        private void ResetCurChar()
        {
            PlayerPrefsHelper.ClearCurrentChar();
            m_CurrentCharacter = null;
        }

        /// <summary>
        /// Resolution order: with exactly one character, its id is used and persisted. Otherwise
        /// the cached id is used, then the id stored in PlayerPrefsHelper, and when that is empty
        /// the GameManager's m_MyCharacterId is taken and persisted through the setter.
        /// </summary>
        public string CurChar
        {
            get
            {
                // With a single character, any id stored in preferences is ignored and the first
                // dictionary entry becomes current, but only when nothing is cached yet.
                if(GetCharacters().Count == 1) // Когда заходим в обучение
                {
                    if(m_CurrentCharacter == null)
                    {
                        var val = GetCharacters().First().Value.GetCharacterId();
                        CurChar = val;
                    }
                    return m_CurrentCharacter;
                }

                if(m_CurrentCharacter == null)
                {
                    m_CurrentCharacter = PlayerPrefsHelper.GetCurrentChar();
                }
                if (string.IsNullOrEmpty(m_CurrentCharacter))
                // Если текущий персонаж не задан - пытаемся получить последнего
                {
                    CurChar = m_Cbs.GameManager().m_MyCharacterId;
                }
                return m_CurrentCharacter;
            }
            set
            {
                PlayerPrefsHelper.SetCurrentChar(value); // Запоминаем последнего
                m_CurrentCharacter = value;
            }

            
        }

        /// <summary>
        /// The null guard matters because Dictionary.ContainsKey throws on a null key, and CurChar
        /// can be null.
        /// </summary>
        public bool HasCharacter(string charId)
        {
            return charId != null && m_Characters.ContainsKey(charId);
        }

        public PlayerQuests PlayerQuests { get; private set; }
        public PlayerAchievements PlayerAchievements { get; private set; }
        public PlayerStatistics PlayerStatistics { get; private set; }
        public GameManager.GameType GameType { get { return m_Cbs.GameType(); } }
        public string LevelName { get { return m_Cbs.LevelName(); } }

	    public void AddCrystals(int val)
	    {
	        Crystals += val;
	    }

	    public void TakeCrystals(int count)
	    {
	        Crystals -= count;
	    }

        /// <summary>
        /// Checks and subtracts in one step. On failure the balance is untouched and no callback
        /// fires.
        /// </summary>
        public InstanceErrors TryToTakeCrystals(int count)
        {
            if(Crystals < count)
            {
                return InstanceErrors.NotEnoughCrystals;
            }

            Crystals -= count;

            return InstanceErrors.NoError;
        }

        /// <summary>
        /// Zero is skipped so that no OnEditorEnergyChange event fires for a no-op.
        /// </summary>
        public void AddEditorEnergy(int count)
        {
            if(count == 0)
                return;

            EditorEnergy += count;
        }

        /// <summary>
        /// Adds first, then clamps to MagicMax, so OnMagicChange can fire twice. Example: Magic 90,
        /// MagicMax 100, count 20 writes 110, then 100, and reports 100/100 to the storage event. A
        /// negative count raises OnSpendMagic with the positive amount; there is no lower clamp.
        /// </summary>
        public void AddMagic(int count)
        {
            if(count == 0)
                return;

            Magic += count;
            Magic = Mathf.Min(Magic, MagicMax);
            GUIEventManager.OnStorageRscChg(StorageType.Magic, Magic, MagicMax);

            if(count < 0)
            {
                EventManager.OnSpendMagic(this, -count);
            }
        }

        bool IsMagicEnough(int count)
        {
            return Magic >= count;
        }

        bool IsUnicsEnough(int count)
        {
            return Unics >= count;
        }

        bool IsCrystalsEnough(int count)
        {
            return Crystals >= count;
        }

        /// <summary>
        /// Only Magic, Unics and Crystals entries are applied; every other PriceType in the list is
        /// ignored.
        /// </summary>
        public void AddResources(Price price)
        {
            for (int i = 0; i < price.m_PriceList.Count; i++)
            {
                Price.OnePrice op = price.m_PriceList[i];

                switch (op.m_Type)
                {
                    case PriceType.Magic:
                        AddMagic(op.m_Count);
                        break;
                    case PriceType.Unics:
                        AddUnics(op.m_Count);
                        break;
                    case PriceType.Crystals:
                        AddCrystals(op.m_Count);
                        break;
                }
            }
        }

        /// <summary>
        /// Negates each count and routes it through the Add methods, so spending magic also raises
        /// OnSpendMagic and the storage event. Balances are not checked here.
        /// </summary>
        public void TakeResources(Price price)
        {
            for (int i = 0; i < price.m_PriceList.Count; i++)
            {
                Price.OnePrice op = price.m_PriceList[i];

                switch (op.m_Type)
                {
                    case PriceType.Magic:
                        AddMagic(-op.m_Count);
                        break;
                    case PriceType.Unics:
                        AddUnics(-op.m_Count);
                        break;
                    case PriceType.Crystals:
                        AddCrystals(-op.m_Count);
                        break;
                }
            }
        }

        /// <summary>
        /// Validates every price entry before subtracting anything, so nothing is spent partially.
        /// Example: a price of 50 magic plus 10 crystals with only 5 crystals returns
        /// NotEnoughCrystals and leaves the magic untouched.
        /// </summary>
        public InstanceErrors TryToTakeResources(Price price)
        {
            var res = IsResourcesEnoughWithError(price);

            if(res != InstanceErrors.NoError)
            {
                return res;
            }

            TakeResources(price);

            return InstanceErrors.NoError;
        }

        /// <summary>
        /// A refund is the same as adding the price back, so events and the MagicMax clamp apply as
        /// usual.
        /// </summary>
        public void RefundResources(Price price)
        {
            AddResources(price);
        }

        /// <summary>
        /// Maps a stone type to its specific shortage error, with the generic NotEnoughStones for
        /// any other type.
        /// </summary>
        private InstanceErrors NotEnoughStones(StoneType type)
        {
            switch(type)
            {
                case StoneType.Power:
                    return InstanceErrors.NotEnoughPowerStones;
                case StoneType.Time:
                    return InstanceErrors.NotEnoughTimeStones;
                case StoneType.Dark:
                    return InstanceErrors.NotEnoughDarkStones;
                case StoneType.Friends:
                    return InstanceErrors.NotEnoughFriendsStones;
                default:
                    return InstanceErrors.NotEnoughStones;
            }
        }

        /// <summary>
        /// Always writes "magic" and "Unics". The energy flag adds flat "energy" and "time" keys
        /// holding the value and the last regeneration time, unlike the nested layout of the
        /// private JSON.
        /// </summary>
        public JSONClass GetResourcesJson(bool crystals = false, bool energy = false, bool editorEnergy = false)
        {
            JSONClass jsonClass = new JSONClass();
            jsonClass["magic"].AsInt = Magic;
            jsonClass["Unics"].AsInt = Unics;

            if(crystals)
                jsonClass["Crystals"].AsInt = Crystals;

            if(energy)
            {
                jsonClass["energy"].AsInt = Energy;
                jsonClass["time"].AsLong = EnergyLastTime;
            }

            if(editorEnergy)
                jsonClass["editor_energy"].AsInt = EditorEnergy;

            return jsonClass;
        }

        #region Utils

        public bool IsResourcesEnough(Price price)
        {
            return IsResourcesEnoughWithError(price) == InstanceErrors.NoError;
        }

        /// <summary>
        /// Returns the error for the first failing entry in list order. Each entry is compared with
        /// the full balance on its own, so two magic entries of 60 against 100 magic both pass.
        /// </summary>
        public InstanceErrors IsResourcesEnoughWithError(Price price)
        {
            for (int i = 0; i < price.m_PriceList.Count; i++)
            {
                Price.OnePrice op = price.m_PriceList[i];

                switch (op.m_Type)
                {
                    case PriceType.Magic:
                        if (!IsMagicEnough(op.m_Count))
                            return InstanceErrors.NotEnoughMagic;
                        break;
                    case PriceType.Unics:
                        if (!IsUnicsEnough(op.m_Count))
                            return InstanceErrors.NotEnoughUnics;
                        break;
                    case PriceType.Crystals:
                        if (!IsCrystalsEnough(op.m_Count))
                            return InstanceErrors.NotEnoughCrystals;
                        break;
                }
            }

            return InstanceErrors.NoError;
        }

        public bool IsResourcesEnough(Price.OnePrice oneP)
        {
            return IsResourcesEnough(oneP.m_Type, oneP.m_Count);
        }

        /// <summary>
        /// Any type other than Magic, Unics or Crystals is reported as not enough.
        /// </summary>
        public bool IsResourcesEnough(PriceType type, int count)
        {
            switch (type)
            {
                case PriceType.Magic:
                    return IsMagicEnough(count);
                case PriceType.Unics:
                    return IsUnicsEnough(count);
                case PriceType.Crystals:
                    return IsCrystalsEnough(count);
            }

            return false;
        }

        /// <summary>
        /// Uses exact equality, so Magic above MagicMax also counts as not full.
        /// </summary>
        public bool isMagicFull()
        {
            return Magic == MagicMax;
        }
        #endregion

        /// <summary>
        /// Goes through CurChar, so this call can write the resolved id into the preferences as a
        /// side effect.
        /// </summary>
        public CharacterInfo GetCurrentCharacter()
        {
            return GetCharacter(CurChar);
        }

        public CharacterInfo GetCharacter(string characterId)
        {
            if(HasCharacter(characterId))
            {
                return GetCharacters()[characterId];
            }

            return null;
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order; entries with a null value or
        /// null public info are skipped.
        /// </summary>
        public CharacterInfo GetCharacter(HeroType type)
        {
            foreach (var ch in m_Characters)
            {
                if(ch.Value != null && ch.Value.GetPublicInfo() != null && ch.Value.GetPublicInfo().HeroType == type)
                {
                    return ch.Value;
                }
            }
            return null;
        }

        public bool HasCharacter(HeroType type)
        {
            foreach (var ch in m_Characters)
            {
                if(ch.Value != null && ch.Value.GetPublicInfo() != null && ch.Value.GetPublicInfo().HeroType == type)
                {
                    return true;
                }
            }
            return false;
        }

        public PlayExperience SkillLevel
        {
            get { return m_SkillLevel; }
            private set { m_SkillLevel = value; }
        }

        /// <summary>
        /// True for any non-null name other than the default literal.
        /// </summary>
        public bool WasNameChanged()
        {
            return m_PlayerName != null && !string.Equals(m_PlayerName, "NoName");
        }

        /// <summary>
        /// The player may rename for free while fewer than two name changes have been recorded in
        /// the statistics.
        /// </summary>
        public bool CanChangeNameForFree()
        {
            return PlayerStatistics.GetNameChangesCount() < 2;
        }

        public bool NameWasNeverChanged()
        {
            return PlayerStatistics.GetNameChangesCount() == 0;
        }

        /// <summary>
        /// Updates the cached name and, when public info is loaded, its "name" key. It then counts
        /// the change as paid or free and raises the rename and analytics events.
        /// </summary>
        public void ChangeName(string newName, bool paid)
        {
            m_PlayerName = newName;



            JSONClass publicInfoJson = GetPublicInfo();

            if(publicInfoJson != null)
            {
                publicInfoJson["name"] = newName;
            }

            if (paid)
            {
                PlayerStatistics.AddPayedChangeName();
            }
            else
            {
                PlayerStatistics.AddChangeName();
            }

            EventManager.OnPlayerChangedName(this);

            AnalyticsEvents.NameChanged(newName);
        }

        /// <summary>
        /// The mail object is created on first request and reused after that.
        /// </summary>
        public IMail GetMyMail()
        {
            if (m_Mail == null)
            {
                m_Mail = new MyMail(this);
            }
            return m_Mail;
        }

        /// <summary>
        /// Accepts either a bare guild object or one wrapped in "data". The guild is initialised
        /// from the JSON as passed in, while the public info stores the unwrapped object. Public
        /// info must already be loaded.
        /// </summary>
        public void CreateGuildExternally(JSONClass json)
        {
            if(Guild == null)
            {
                Guild = new Guild.Guild();
            }

            Guild.InitGuildInfo(json, this, true);

            JSONClass publicInfoJson = GetPublicInfo();

            if(json.ContainsKey("data"))
            {
                publicInfoJson["guild"] = json["data"].AsObject;
            }
            else
            {
                publicInfoJson["guild"] = json;
            }
        }

        /// <summary>
        /// Mirrors json["public"]["guild"] into the stored public info, or removes the stored guild
        /// when the new data has none. It then re-initialises the guild and refreshes its
        /// information only when that succeeds.
        /// </summary>
        public void GuildInfoWasReceived(JSONClass json)
        {
            if(json != null)
            {
                JSONClass publicInfoJson = m_PublicPlayerInfo;

                if(json["public"].AsObject.ContainsKey("guild"))
                {
                    publicInfoJson["guild"] = json["public"]["guild"];
                }
                else if(publicInfoJson.ContainsKey("guild"))
                {
                    publicInfoJson.Remove("guild");
                }

                if(TryToInitGuild(json["public"].AsObject))
                {
                    Guild.UpdateInformation();
                }
            }
        }

        /// <summary>
        /// Reuses the existing Guild object when there is one. Without guild data it calls
        /// DeleteGuild on the existing object but does not set Guild to null, and it returns false.
        /// </summary>
        public bool TryToInitGuild(JSONClass publicJson)
        {
            if(publicJson.ContainsKey("guild"))
            {
                JSONClass guildJson = publicJson["guild"].AsObject;

                if(guildJson != null)
                {
                    if(Guild == null)
                    {
                        Guild = new Guild.Guild();
                    }

                    Guild.InitGuildInfo(guildJson, this, true);

                    //Надо всегда обновлять информацию, т.к. есть изменения в составе гильдии или уровне строений гильдии.

                    return true;
                }
            }

            if(Guild != null)
            {
                Guild.DeleteGuild();
            }

            return false;
        }

        public bool TryToInitGuild()
        {
            return TryToInitGuild(GetPublicInfo());
        }

        /// <summary>
        /// Guild.UpdateInformation returns a delay: a positive value waits that many seconds and
        /// refreshes again, and zero or less ends the coroutine.
        /// </summary>
        private IEnumerator ForceUpdateGuildInfo()
        {
            while (true)
            {
                long delta = Guild.UpdateInformation();
                if (delta > 0)
                {
                    yield return new WaitForSeconds(delta);
                }
                else
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Sends a fixed one-byte RPC code to the server on behalf of the current game player.
        /// </summary>
        public void SyncCharWasRemovedFromGuild()
        {
            GameManager.SendRPCToServer(GetCurrentGamePlayer(), (byte)46);
        }

        /// <summary>
        /// Without a guild it asks the server with another fixed RPC code. With a guild it always
        /// refreshes once, and only when that refresh returns a positive delay and forced is set
        /// does it start the repeating coroutine.
        /// </summary>
        public void UpdateGuildInfo(bool forced = false)
        {
            if(Guild == null)
            {
                // Если гильдии нет, то проверим наличие гильдии, может, её у нас отобрали
                GameManager.SendRPCToServer(GetCurrentGamePlayer(), (byte)43);
            }
            else if(Guild.UpdateInformation() > 0 && forced)
            {
                StartCoroutine(ForceUpdateGuildInfo());
            }
        }

        /// <summary>
        /// On success with a daily reward request, applies the mine or shield bonus at the
        /// request's scale. Month, day and status from the response are then copied into DailyBonus
        /// whatever the status, so DailyBonus must be loaded and the response must hold
        /// "daily_bonus".
        /// </summary>
        public void DailyBonusResponse(BaseRequest request)
        {
            if (request.m_Status == RequestStatus.Success)
            {
                var dbRequest = request as Network.Request.Planet.CollectDailyRewardRequest;
                if (dbRequest != null)
                {
                    switch (dbRequest.m_BonusType)
                    {
                        case global::DailyBonus.BonusType.Mines:
                            // Every building that is a BuildingMine gets the acceleration; other
                            // buildings are skipped.
                            foreach (var building in GameManager.m_BuildingManager.GetAllBuildings())
                            {
                                var buildingMine = building.Value as BuildingMine;
                                if (buildingMine != null)
                                {
                                    buildingMine.ActivateAccelerationFromDailyBonus(dbRequest.m_Scale);
                                }
                            }
                            break;
                        case global::DailyBonus.BonusType.Shield:
                            GameManager.ActivateShieldFromDailyBonus(dbRequest.m_Scale);
                            break;
                    }
                }
            }

            var log     = DailyBonus;
            var resp    = request.m_Responce["daily_bonus"].AsObject;
            log["month"]    .AsInt = resp["month"]    .AsInt;
            log["day"]      .AsInt = resp["day"]      .AsInt;
            log["status"]   .AsInt = resp["status"]   .AsInt;
        }

        public bool IsSameGameManager(BuildingBase building)
        {
            return m_Cbs.IsSameGameManager(building);
        }

        /// <summary>
        /// Time until energy is full: production rate times missing units, minus the time already
        /// elapsed since the last tick. Example: rate 300, capacity 5, energy 3, last tick 1000,
        /// now 1100 gives 300*2-1100+1000 = 500.
        /// </summary>
        public int GetTimeToChargeEnergy()
        {
            int price = (int) (CommonParameters.GetEnergyProductionRate() * (CommonParameters.GetEnergyCapacity() - Energy) - ServerTime.GetServerTime() + EnergyLastTime);
            return price;
        }

        /// <summary>
        /// Crystals are taken locally before the request is sent. The two callbacks are combined
        /// with delegate +, so EnergyChargedCallback runs before the GUI callback, and a null
        /// guiCallback leaves only the first.
        /// </summary>
        public InstanceErrors SpeedUpChargingEnergy(BaseRequest.EventCallback guiCallback = null)
        {
            int time = GetTimeToChargeEnergy();
            int price = CommonParameters.GetEnergySpeedUpPrice(time);

            var result = TryToTakeCrystals(price);

            if(result != InstanceErrors.NoError)
            {
                return result;
            }

            GameManager.m_RequestManager.ChargeEnergy(CurChar, EnergyChargedCallback + guiCallback);
            return InstanceErrors.NoError;
        }

        /// <summary>
        /// On success, analytics see the crystal balance after payment, then energy is filled and
        /// the timer is stopped with -1. On failure the server's value and time overwrite the local
        /// energy.
        /// </summary>
        void EnergyChargedCallback(BaseRequest request)
        {
            if (request.m_Status == RequestStatus.Success)
            {
                int time = GetTimeToChargeEnergy();
                int price = CommonParameters.GetEnergySpeedUpPrice(time);
                AnalyticsEvents.BuyEnergy(time, price, Crystals, MainHouseLevel);
                Energy = CommonParameters.GetEnergyCapacity();
                EnergyLastTime = -1;
            }
            else
            {
                Energy = request.m_Responce["value"].AsInt;
                EnergyLastTime = request.m_Responce["time"].AsLong;
            }
        }

        /// <summary>
        /// One energy unit is enough for an attack.
        /// </summary>
        public bool HasEnoughEnergyForAttack()
        {
            return Energy > 0;
        }

        /// <summary>
        /// Requires magic strictly above the opponent search price for the current main house
        /// level.
        /// </summary>
        public bool HasEnoughMagicForAttack()
        {
            return Magic > CommonParameters.GetPriceToLookForApponent(MainHouseLevel);
        }
        
        /// <summary>
        /// Spends one unit. The timer starts at the current server time when energy was at
        /// capacity, because regeneration was not running, or when no timer was set. Example:
        /// capacity 5 and energy 5 leave 4 and set EnergyLastTime to now.
        /// </summary>
        public InstanceErrors TakeEnergyForAttack()
        {
            var currnetEnergy = Energy;
            if(currnetEnergy < 1)
            {
                return InstanceErrors.NotEnoughEnergy;
            }
            
            Energy = currnetEnergy - 1;
            
            if(currnetEnergy == CommonParameters.GetEnergyCapacity() || EnergyLastTime <= 0)
            {
                EnergyLastTime = ServerTime.GetServerTime();
            }
            
            return InstanceErrors.NoError;
        }

        /// <summary>
        /// Subtracts the search price through the Magic setter only, so OnMagicChange fires but the
        /// spend and storage events raised by AddMagic do not.
        /// </summary>
        public InstanceErrors GetMagicForAttack()
        {
            int currnetMagic = CommonParameters.GetPriceToLookForApponent(MainHouseLevel);
            if(Magic < currnetMagic)
            {
                return InstanceErrors.NotEnoughMagic;
            }
            
            Magic -= currnetMagic;
            
            return InstanceErrors.NoError;
        }

        /// <summary>
        /// Credits whole elapsed production periods and carries the remainder. Example: rate 300,
        /// last tick 1000, now 1700, energy 2, capacity 5 gives 700/300 = 2 units, energy 4, and a
        /// new last tick of 1600. Reaching capacity sets the timer to -1.
        /// </summary>
        public void UpdateEnergy()
        {
            if(Energy < CommonParameters.GetEnergyCapacity())
            {
                // Посчитать прирост
                long delta = ServerTime.GetServerTime() - EnergyLastTime;

                delta = delta / CommonParameters.GetEnergyProductionRate();

                if(delta > 0)
                {
                    Energy = Math.Min(CommonParameters.GetEnergyCapacity(), Energy + (int) delta);

                    if(Energy < CommonParameters.GetEnergyCapacity())
                        EnergyLastTime = EnergyLastTime + delta * CommonParameters.GetEnergyProductionRate();
                    else
                        EnergyLastTime = -1;
                }
            }
        }

        /// <summary>
        /// Each property calls its delegate on every access rather than caching the result.
        /// </summary>
        public BuildingManager BuildingManager{ get { return m_Cbs.BuildingManager(); }}
        public GameManager GameManager{ get { return m_Cbs.GameManager(); }}
        /// <summary>
        /// The as cast returns null when the provider's user is not a ConnectedUser.
        /// </summary>
        public ConnectedUser User{ get { return m_Cbs.User() as ConnectedUser; }}

        public bool IsPlayerMine()
        {
            return m_Cbs.IsPlayerMine(PlayerId);
        }

        public MobFairy GetFairy()
        {
            return m_Cbs.MobFairy();
        }

        public GamePlayer GetCurrentGamePlayer()
        {
            return m_Cbs.CurrentGamePlayer();
        }

        public void StartCoroutine(IEnumerator coroutine)
        {
            m_Cbs.CoroutineStart(coroutine);
        }

        public void StopCoroutine(IEnumerator coroutine)
        {
            m_Cbs.CoroutineStop(coroutine);
        }

        public RequestManager RequestManager{ get { return m_Cbs.RequestManager(); }}

        /// <summary>
        /// The player counts as home on the planet, planet walking and planet attack test game
        /// types.
        /// </summary>
        public bool IsOnMyPlanet()
        {
            var type = GameType;
            return type == GameManager.GameType.Planet || type == GameManager.GameType.PlanetWalking ||
                   type == GameManager.GameType.PlanetAttackTest;
        }

        public UpdateType GetAchUpdateType ()
        {
            return UpdateType.Immediately;
        }

        /// <summary>
        /// Statistics update at once on the player's own planet and use Sync anywhere else.
        /// </summary>
        public UpdateType GetStatUpdateType ()
        {
            return IsOnMyPlanet() ? UpdateType.Immediately : UpdateType.Sync;
        }

        /// <summary>
        /// Returns the live dictionary, so callers that change it change this player's character
        /// set.
        /// </summary>
        public Dictionary<string, CharacterInfo> GetCharacters()
        {
            return m_Characters;
        }

        /// <summary>
        /// The only way to create an instance; it stores the callbacks and runs the first Update.
        /// </summary>
        public static PlayerInfo Parse(JSONClass data, CallBacks cbs)
        {
            return new PlayerInfo(data, cbs);
        }

        public string PlayerId { get; private set; }

        public FriendsInfo GetFriendsInfo()
        {
            return m_FriendsInfo;
        }


        public bool IsSpectator()
        {
            return m_Spectator;
        }

        public bool isMyPlayer (string playerId)
        {
            return string.Equals(playerId, PlayerId);
        }


        /// <summary>
        /// Order matters here: PlayerId is read before the CurChar check, public info before
        /// private info, ratings after characters so a top-level PVP_Rating wins, and pvp marks
        /// after both. Sub-objects such as league, friends, chests, bonuses and party are rebuilt
        /// on every call.
        /// </summary>
        private void Up(JSONClass data)
        {
            PlayerId = data["player_id"];

            if(data.ContainsKey("spectator") && data["spectator"].AsInt == 1)
            {
                m_Spectator = true;
            }

            // When the player id derived from the current character differs from this player's id,
            // the stored selection is discarded. Reading CurChar here can itself pick and persist
            // a character.
            if(!string.IsNullOrEmpty(PlayerId) && !string.Equals(Utils.GetPlayerId(CurChar), PlayerId))
            {
                // При нарушении идентификаторов - сбросить и подставить первого найденого
                ResetCurChar();
            }
            // Recreated on every Update; a "league" entry inside a character later replaces it
            // again.
            m_League = new PlayerLeagueInfo(this, data.ContainsKey("league") ? data["league"].AsObject : null);

            m_FriendsInfo = new FriendsInfo(this, data.ContainsKey("friends") ? data["friends"].AsObject : null);

            // Rebuilt on every Update, so pending scrolls from an earlier parse are dropped unless
            // the new data repeats them.
            m_ScrollsInfo = new Dictionary<int, ScrollsInfo>();
            if (data.ContainsKey("scrolls"))
            {
                Dictionary<string, SimpleJSONExt.JSONNode> scrollsDictionary = data["scrolls"].AsObject.GetDictionary();
                foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> heroType in scrollsDictionary)
                {
                    var scrollsInfo = heroType.Value.AsObject;
                    if(scrollsInfo == null)
                    {
                        continue;
                    }
                    string ht = heroType.Key;

                    // Keys are hero type names parsed into the enum; several names that map to one
                    // type merge into one ScrollsInfo through ParseScrolls.
                    HeroType htype = EnumHelper.ParseEnum<HeroType>(ht);
                    int hkey = (int)htype;
                    if (!m_ScrollsInfo.ContainsKey(hkey))
                    {
                        m_ScrollsInfo.Add(hkey, new ScrollsInfo());
                    }
                    m_ScrollsInfo[hkey].ParseScrolls(scrollsInfo);
                }
            }

            if (data.ContainsKey("skins"))
            {
                m_SkinsInfo = (data["skins"].AsObject);
            }

            // Makes sure data["private"]["chests"] holds an object, so PlayerChestsInfo never
            // receives a missing or null node.
            if (!data.ContainsKey("private") || !data["private"].AsObject.ContainsKey("chests") || data["private"]["chests"].AsObject == null)
            {
                data["private"]["chests"] = new JSONClass();
            }
				 
				
            ChestsInfo = new PlayerChestsInfo(data["private"]["chests"].AsObject);
            BonusesInfo = new BonusesInfo(data.ContainsKey("bonuses") ? data["bonuses"].AsObject : null);

            if (data.ContainsKey("planet"))
            {
                m_PlanetInfo = new PlanetInfo(data["planet"].AsObject);
            }

            if(data.ContainsKey("l"))
            {
                Level = data["l"].AsInt;
            }
            else
            {
                Level = 666;
            }

            // Statistics are replaced only when present; otherwise PlayerStatistics keeps its
            // earlier instance, which on the first parse is none.
            if (data.ContainsKey("statistics"))
            {
                m_StatisticsInfo = data["statistics"].AsObject;
                PlayerStatistics = new PlayerStatistics(this);
                PlayerStatistics.InitStatistics(m_StatisticsInfo);
            }

            if (data.ContainsKey("achievements"))
            {
                m_AchievementsInfo = data["achievements"].AsObject;

                PlayerAchievements = new PlayerAchievements(this);
                PlayerAchievements.InitAchievements(m_AchievementsInfo);
            }

            // A missing status defaults to Newbie, and an empty "badgesInfo" object is inserted
            // when absent. Badges are created only once per instance, so later updates keep the
            // first badge object.
            if (data.ContainsKey("public"))
            {
                m_PublicPlayerInfo = data["public"].AsObject;

                if(m_PublicPlayerInfo.ContainsKey("name"))
                {
                    m_PlayerName = (string)m_PublicPlayerInfo["name"];
                }

                if(m_PublicPlayerInfo.ContainsKey("skillLevel"))
                {
                    SkillLevel = EnumHelper.ParseEnum<PlayExperience>((string)m_PublicPlayerInfo["skillLevel"]);
                }

                if (!m_PublicPlayerInfo.ContainsKey("badgesInfo"))
                {
                    m_PublicPlayerInfo["badgesInfo"] = new JSONClass();
                }

                if (m_PublicPlayerInfo.ContainsKey("playerStatus"))
                {
                    m_PlayerPrivileges = new PlayerPrivileges(EnumHelper.ParseEnum<PlayerPrivileges.Status>((string)m_PublicPlayerInfo["playerStatus"]));
                }
                else
                {
                    m_PlayerPrivileges = new PlayerPrivileges(PlayerPrivileges.Status.Newbie);
                }

                if (m_BadgesInfo == null)
                {
                    m_BadgesInfo = new PlayerBadgesInfo(m_PublicPlayerInfo["badgesInfo"].AsObject, m_PlayerPrivileges);
                }
            }
            else
            {
                // Without public data the privileges come from the parameterless constructor, and
                // badges get a null JSON.
                m_PlayerPrivileges = new PlayerPrivileges();
                if(m_BadgesInfo == null)
                {
                    m_BadgesInfo = new PlayerBadgesInfo(null, m_PlayerPrivileges);
                }
            }



            // Replaces the private JSON that the resource properties read. Outside dungeons, a
            // missing main house level is filled now or after buildings are placed, and energy
            // defaults to full or is advanced by UpdateEnergy.
            if (data.ContainsKey("private"))
            {
                m_PrivatePlayerInfo = data["private"].AsObject;

                if(!GameManager.IsDungeon())
                {
                    if(!m_PrivatePlayerInfo.ContainsKey("mhlevel") && GameManager.IsPlanetBuilding())
                    {
                        if(BuildingManager.GetAllBuildings().Count > 0)
                        {
                            InitMainHouseLevel();
                        }
                        else
                        {
                            // Deferred until buildings exist; InitMainHouseLevel removes this
                            // subscription itself so it runs once.
                            BuildingManager.OnPlaceBuildings += InitMainHouseLevel;
                        }
                    }

                    if(!m_PrivatePlayerInfo.ContainsKey("energy"))
                    {
                        Energy = CommonParameters.GetEnergyCapacity();
                    }
                    else
                    {
                        UpdateEnergy();
                    }
                }
            }

            // Reads private["chat"]["party"] when private data exists; otherwise the party info
            // receives null.
            m_PartyInfo = new PartyInfo(this, data.ContainsKey("private") && data["private"]["chat"].AsObject.ContainsKey("party") ? data["private"]["chat"]["party"].AsObject : null);

            // Replaces the whole list when the key is present; without the key the current list is
            // kept.
            if (data.ContainsKey("ltalents"))
            {
                SimpleJSONExt.JSONArray lTalentsJsonArray = data["ltalents"].AsArray;
                m_LearningTalents.Clear();
                for (int i = 0, size = lTalentsJsonArray.Count; i < size; i++)
                {
                    m_LearningTalents.Add(new LearningTalent(lTalentsJsonArray[i].AsObject));
                }
            }

            // Without server data an empty task object with an empty "groups" object is used, so
            // LoadQuests always receives the expected shape.
            if (data.ContainsKey("ScrollTasks"))
            {
                m_ScrollTasks = data["ScrollTasks"].AsObject;
            }
            else
            {
                m_ScrollTasks = new JSONClass();
                m_ScrollTasks["groups"] = new JSONClass();
            }

            // PlayerQuests is created again only when "quests" is present. Without the key, empty
            // "completed" and "active" arrays are prepared and the old PlayerQuests instance
            // stays.
            if (data.ContainsKey("quests"))
            {
                PlayerQuests = new PlayerQuests(this);
                m_Quests = data["quests"].AsObject;
            }
            else
            {
                m_Quests = new JSONClass();
                m_Quests["completed"] = new JSONArray();
                m_Quests["active"] = new JSONArray();
            }

            if(data.ContainsKey("ranaway"))
            {
                m_RanAway = data["ranaway"].AsLong;
            }

            if(data.ContainsKey("daily_bonus"))
            {
                m_DailyBonus = data["daily_bonus"] as JSONClass;
            }

            // Each character may override the PVP rating, league and PlayerId. Characters already
            // known by "id" are updated in place and new ones are parsed and added.
            if (data.ContainsKey("characters"))
            {
                data["characters"].AsArray.Each((character) =>
                {
                    JSONClass ch = (JSONClass)character;
                    if(ch.ContainsKey("PVP_Rating"))
                    {
                        m_PvpRating = new Rating(ch["PVP_Rating"].AsObject);
                    }
                    if(ch.ContainsKey("league"))
                    {
                        m_League = new PlayerLeagueInfo(this, ch["league"].AsObject);
                    }
                    if(ch.ContainsKey("player_id"))
                    {
                        PlayerId = ch["player_id"];
                    }
                    if (m_Characters.ContainsKey(character["id"]))
                    {
                        m_Characters[character["id"]].Update(ch);
                    }
                    else
                    {
                        var character_ = CharacterInfo.Parse(ch);

                        m_Characters.Add(character_.GetCharacterId(), character_);
                    }
                });
            }

            if (data.ContainsKey("World_Rating"))
            {
                m_WorldRating = new Rating (data["World_Rating"].AsObject);
            }

            if (data.ContainsKey("PVP_Rating"))
            {
                m_PvpRating = new Rating (data["PVP_Rating"].AsObject);
            }

            // Explicit public "pvpMarks" wins; otherwise marks come from the rating's R value,
            // truncated by the int cast.
            if(m_PublicPlayerInfo != null && m_PublicPlayerInfo.ContainsKey("pvpMarks"))
            {
                m_PvpMarks = m_PublicPlayerInfo["pvpMarks"].AsInt;
            }
            else if(m_PvpRating != null)
            {
                m_PvpMarks = (int) m_PvpRating.m_R;
            }

            // The guild is created here only when none exists yet; later changes go through
            // TryToInitGuild and GuildInfoWasReceived.
            if(m_PublicPlayerInfo != null && m_PublicPlayerInfo.ContainsKey("guild") && m_PublicPlayerInfo["guild"] as JSONClass != null && Guild == null)
            {
                if(Guild == null)
                {
                    Guild = new Guild.Guild();
                }

                Guild.InitGuildInfo(m_PublicPlayerInfo["guild"] as JSONClass, this, false);

            }
        }

        /// <summary>
        /// Copies the placed main house level, drops the OnPlaceBuildings subscription, and when
        /// editor energy was never stored sets both value and max to the main house's m_MaxEnergy
        /// for that level.
        /// </summary>
        private void InitMainHouseLevel()
        {
            MainHouseLevel = BuildingManager.m_MainHouse.m_Level;
            m_Cbs.BuildingManager().OnPlaceBuildings -= InitMainHouseLevel;

            if(!m_PrivatePlayerInfo.ContainsKey("editor_energy") || !m_PrivatePlayerInfo["editor_energy"].AsObject.ContainsKey("value"))
            {
                EditorEnergyMax = EditorEnergy = ((BuildingsInfo.BuildingInfoMainHouse)BuildingsInfo.GetInfoForLevel(BuildingType.MainHouse, MainHouseLevel)).m_MaxEnergy;
            }
        }

        /// <summary>
        /// Callbacks are stored before Update because parsing needs them.
        /// </summary>
        private void Up(JSONClass data, CallBacks cbs)
        {
            m_Cbs = cbs;
            Update(data);
        }

        /// <summary>
        /// Returns this so callers can chain the refresh.
        /// </summary>
        public PlayerInfo Update(JSONClass data)
        {
            Up(data);
            return this;
        }

        /// <summary>
        /// Runs only on the player's own planet, for the player's own profile, with an
        /// uninitialised PlayerQuests. The JSON is handed over once and then nulled, and true is
        /// returned even when it was already consumed.
        /// </summary>
        public bool LoadQuests()
        {
            if (IsOnMyPlanet() && PlayerQuests != null && !PlayerQuests.IsInit && IsPlayerMine())
            {
                if (m_Quests != null || m_ScrollTasks != null)
                {
                    PlayerQuests.LoadQuestsFromJson(m_Quests, m_ScrollTasks);
                    m_Quests = null;
                    m_ScrollTasks = null;
                }
                return true;
            }
            return false;
        }

        public void ActivateMyQuests()
        {
            if (PlayerQuests != null)
            {
                PlayerQuests.ActivateMyQuests();
            }
        }

        /// <summary>
        /// Clears quest state only; every other part of the player info is left as it is.
        /// </summary>
        public void Clear()
        {
            if (PlayerQuests != null)
            {
                PlayerQuests.ClearInfo();
            }
        }

        /// <summary>
        /// True when any of the fixed quest ids below is active; it needs PlayerQuests and its
        /// active list to exist.
        /// </summary>
        public bool isTutorial()
        {
            return PlayerQuests != null && PlayerQuests.ActiveQuests != null &&
                   (PlayerQuests.HasActiveQuest(75108) ||
                    PlayerQuests.HasActiveQuest(73716) ||
                    PlayerQuests.HasActiveQuest(84776) ||
                    PlayerQuests.HasActiveQuest(73718) ||
                    PlayerQuests.HasActiveQuest(74506) ||
                    PlayerQuests.HasActiveQuest(84809) ||
                    PlayerQuests.HasActiveQuest(84804) ||
                    PlayerQuests.HasActiveQuest(85015) ||
                    PlayerQuests.HasActiveQuest(85009) ||
                    PlayerQuests.HasActiveQuest(85017) ||
                    PlayerQuests.HasActiveQuest(85018) ||
                    PlayerQuests.HasActiveQuest(84808));
        }

        /// <summary>
        /// Kept with the world rating ("shieldEnd" of its JSON), so the rating must be loaded.
        /// </summary>
        public void SetShieldEndTime(long time)
        {
            GetWorldRating().m_ShieldEnd = time;
        }

        public long GetShieldEndTime()
        {
            return GetWorldRating().m_ShieldEnd;
        }

        /// <summary>
        /// Cooldown end times are stored per shield name under private["shield"].
        /// </summary>
        public long GetShieldCooldownEndTime(string shield)
        {
            JSONClass json = GetPrivateInfo();
            return json["shield"][shield].AsLong;
        }

        public void SetShieldCooldownEndTime(string shield, long cooldownEnd)
        {
            JSONClass json = GetPrivateInfo();
            json["shield"][shield].AsLong = cooldownEnd;
        }
        /// <summary>
        /// Информация о ТЕКУЩЕМ рейтинге игрока. Если данный метод вызван до завершения загрузки планеты, то возвращается null.
        /// </summary>
        public Rating GetWorldRating()
        {
            return m_WorldRating;
        }

        public Rating GetPvpRating()
        {
            return m_PvpRating;
        }

        /// <summary>
        /// Reads "R" from the rating JSON and truncates it, so 1523.8 becomes 1523; the PVP rating
        /// must be loaded.
        /// </summary>
        public int GetPVPRatingValue()
        {
            return (int)GetPvpRating().GetJson()["R"].AsFloat;
        }

        /// <summary>
        /// Updates the existing rating in place and does nothing when no PVP rating is loaded.
        /// </summary>
        public void UpdatePVPRatingInJson(JSONClass rating)
        {
            Rating newRating = GetPvpRating();
            if(newRating != null)
            {
                newRating.Update(rating);
            }
        }

        public PlanetInfo PlanetInfo
        {
            get{ return m_PlanetInfo; }
            set{ m_PlanetInfo = value; }
        }

        /// <summary>
        /// Merges the character by id, then moves any pending scrolls for its hero type into the
        /// character and removes them from the pending map so they are added only once.
        /// </summary>
        public void AddCharacterInfo(JSONClass data)
        {
            if (m_Characters.ContainsKey(data["id"]))
            {
                m_Characters[data["id"]].Update(data);
            }
            else
            {
                var character_ = CharacterInfo.Parse(data);

                m_Characters.Add(character_.GetCharacterId(), character_);
            }

            // Add scrolls
            CharacterInfo ch = m_Characters[data["id"]];
            int htkey = (int)ch.GetPublicInfo().HeroType;
            if (m_ScrollsInfo.ContainsKey(htkey))
            {
                ch.GetPublicInfo().GetScrollsInfo().AddScrolls(m_ScrollsInfo[htkey].GetScrolls());
                m_ScrollsInfo.Remove(htkey);
            }
        }

        /// <summary>
        /// Does nothing for an unknown id; CurChar is not changed, even when it pointed at the
        /// removed character.
        /// </summary>
        public void DeleteCharacter(string charId)
        {
            if (m_Characters.ContainsKey(charId))
            {
                m_Characters.Remove(charId);
            }
        }

        public SimpleJSONExt.JSONClass GetStatisticsInfo ()
        {
            return m_StatisticsInfo;
        }

        public SimpleJSONExt.JSONClass GetAchievementsInfo()
        {
            return m_AchievementsInfo;
        }

        public SimpleJSONExt.JSONClass GetPublicInfo()
        {
            return m_PublicPlayerInfo;
        }

        /// <summary>
        /// Each key present is added through the usual Add methods, so callbacks and the magic
        /// clamp apply; PlayerStatistics must be loaded.
        /// </summary>
        public void OnPromocodeRedeemed(SimpleJSONExt.JSONClass data)
        {
            if (data.ContainsKey("Crystals"))
            {
                AddCrystals(data["Crystals"].AsInt);
            }

            if (data.ContainsKey("Unics"))
            {
                AddUnics(data["Unics"].AsInt);
            }
            if (data.ContainsKey("magic"))
            {
                AddMagic(data["magic"].AsInt);
            }

            PlayerStatistics.AddPromocodeRedeem();
        }

        public PartyInfo GetPartyInfo()
        {
            return m_PartyInfo;
        }

        public SimpleJSONExt.JSONClass GetPrivateInfo()
        {
            return m_PrivatePlayerInfo;
        }

        public bool HasRanAway()
        {
            return m_RanAway != -1;
        }

        public bool HasDailyBonus()
        {
            return m_DailyBonus != null;
        }

        public long RanAway { get { return m_RanAway; } set { m_RanAway = value; } }

        public JSONClass DailyBonus { get { return m_DailyBonus; } }

        /// <summary>
        /// Looks only at the current character resolved through CurChar.
        /// </summary>
        public bool TalentLearned(string talentid)
        {
            return GetCurrentCharacter().GetPublicInfo().GetScrollsInfo().IsKnownScroll(talentid);
        }

        /// <summary>
        /// Done means the current game player already counts the talent as learnt and no learning
        /// entry for it is still running.
        /// </summary>
        public bool TalentLearnDone(int talId)
        {
            return GetCurrentGamePlayer().isTalentAmongLearnt(talId) && !IsTalentLearning(talId);
        }

        /// <summary>
        /// Returns false for empty ids or an unknown character instead of throwing.
        /// </summary>
        public bool TalentLearnDone(string charId, string talId)
        {
            if(string.IsNullOrEmpty(charId) || string.IsNullOrEmpty(talId))
            {
                return false;
            }

            CharacterInfo ch = GetCharacter(charId);

            if(ch == null)
            {
                return false;
            }

            return ch.GetPublicInfo().GetScrollsInfo().IsKnownScroll(talId) && !IsTalentLearning(talId);
        }

        /// <summary>
        /// Scans every character's scrolls and stops at the first one that knows the talent.
        /// </summary>
        public bool AnyCharHasTalent(string talentid)
        {
            Dictionary<string, CharacterInfo>.Enumerator pairs = m_Characters.GetEnumerator();
            while (pairs.MoveNext())
            {
                ScrollsInfo scrInfo = pairs.Current.Value.GetPublicInfo().GetScrollsInfo();
                if (scrInfo.IsKnownScroll(talentid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the hero types listed here are shown in the GUI; every other type returns false.
        /// </summary>
        public static bool isCharacterShowInGUI(HeroType htype)
        {
            switch (htype)
            {
                case HeroType.Destruction:
                case HeroType.Electric:
                case HeroType.Frost:
                case HeroType.Monk:
                case HeroType.Blood:
                case HeroType.Mage:
                case HeroType.Druid:
                case HeroType.Archer:
                case HeroType.Warrior:
                case HeroType.Ninja:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A hero type that differs from its default type is always shown. A default type is hidden
        /// when its talent tree is None, Human or Water.
        /// </summary>
        public static bool isShowNewHero(HeroType ht)
        {
            HeroType _ht = TalentsManager.GetDefaultHeroType(ht);
            if (_ht != ht)
            {
                return true;
            }

            TalentTreeType _ttt = TalentsManager.GetTalentTypeFromHeroType(_ht);
            if (_ttt == TalentTreeType.None || _ttt == TalentTreeType.Human ||
                _ttt == TalentTreeType.Water)
            {
                return false;
            }
            return true;
        }

        public Dictionary<int, ScrollsInfo> GetScrollsInfo()
        {
            return m_ScrollsInfo;
        }

        public ScrollsInfo GetScrollInfo(HeroType ht)
        {
            int key = (int)ht;
            return m_ScrollsInfo.ContainsKey(key) ? m_ScrollsInfo[key] : null;
        }

        /// <summary>
        /// Applies every drop entry at once. Crystals and unicoins go through AddCrystals and
        /// AddUnics, so callbacks fire once per entry. Skins and talent scrolls go to the matching
        /// character, or to player-level storage when the player has no character of that hero
        /// type. The local dictionaries track per-hero and per-character scroll counts.
        /// </summary>
        public void GiveChestDrop(DropChests.DropInfo drop)
        {
            if(drop == null)
            {
                Debug.LogErrorFormat("GiveChestDrop: null drop for {0}", PlayerId);
                return;
            }

            if(drop.m_Drops == null || drop.m_Drops.Length == 0)
            {
                Debug.LogErrorFormat("GiveChestDrop: zero drop for {0}", PlayerId);
                return;
            }

            long serverTime = ServerTime.GetServerTime();
            var scrollsUpdateInfo = new Dictionary<int, Dictionary<int, int>>();
            var characterScrollsUpdateInfo = new Dictionary<string, Dictionary<int, int>>();
            var noCharacterSkins = new Dictionary<int, List<string>>();
            var characterSkins = new Dictionary<string, List<string>>();
            var charactersWithUpdatedScrolls = new List<ScrollsInfo>();

            int newCrystals = 0;
            int newUnicoins = 0;

            for (int i = 0; i < drop.m_Drops.Length; i++)
            {
                var info = drop.m_Drops[i];

                switch (info.m_Type)
                {
                    case DropChests.DropType.Crystals:
                        newCrystals += info.m_Count;
                        AddCrystals(info.m_Count);
                        break;
                    case DropChests.DropType.Unicoins:
                        newUnicoins += info.m_Count;
                        AddUnics(info.m_Count);
                        break;
                    case DropChests.DropType.Skin:
                        if(info.m_Metas == null)
                        {
                            Debug.LogError("GiveChestDrop: metas for skin drop is null");
                        }
                        else
                        {
                            string heroName = info.m_Metas["hero"];
                            string skinName = info.m_Metas["skin"];

                            var htype = EnumHelper.ParseEnum<HeroType>(heroName);
                            var htkey = (int)htype;
                            var skinInfo = new JSONClass();
                            skinInfo["t"].AsLong = serverTime;
                            var character = GetCharacter(htype);

                            if (character == null)
                            {
                                if (!noCharacterSkins.ContainsKey(htkey))
                                {
                                    noCharacterSkins.Add(htkey, new List<string>());
                                }
                                noCharacterSkins[htkey].Add(skinName);
                                // Hero types without a character keep the skin under the
                                // player-level skins JSON, stamped with the server time under "t".
                                m_SkinsInfo[heroName]["skins"][skinName] = skinInfo;
                            }
                            else
                            {
                                if (!characterSkins.ContainsKey(character.GetCharacterId()))
                                {
                                    characterSkins.Add(character.GetCharacterId(), new List<string>());
                                }
                                character.GetPublicInfo().Skins[skinName] = skinInfo;
                                characterSkins[character.GetCharacterId()].Add(skinName);
                            }
                        }
                        break;
                    case DropChests.DropType.Talent:
                        int id          = info.m_Id;
                        int count       = info.m_Count;

                        var talentBase  = TalentsManager.GetTalentByShortId(id);
                        if(talentBase == null)
                        {
                            Debug.LogFormat("GiveChestDrop: no such talent {0} for {1}", id, PlayerId);
                            // Skips this drop entry and continues the loop with the next one.
                            continue;
                        }

                        var hType = talentBase.m_HeroType;
                        var htKey = (int)hType;

                        var character_  = GetCharacter(talentBase.m_HeroType);

                        if (character_ == null)
                        {
                            if (!m_ScrollsInfo.ContainsKey(htKey))
                            {
                                m_ScrollsInfo.Add(htKey, new ScrollsInfo());
                            }
                            var scroll = m_ScrollsInfo[htKey].GetScroll(talentBase.m_TalentIntIdStr);
                            if (scroll == null)
                            {
                                scroll = m_ScrollsInfo[htKey].AddScroll(talentBase.m_TalentIntIdStr, count, 1);
                            }
                            else
                            {
                                scroll.GiveScrolls(count);
                            }

                            if (!scrollsUpdateInfo.ContainsKey(htKey))
                            {
                                scrollsUpdateInfo.Add(htKey, new Dictionary<int, int>());
                            }

                            // The first drop records the scroll's total after granting, and later
                            // drops of the same id add their counts. Example: 3 held plus 2
                            // dropped records 5, then a further drop of 1 makes 6.
                            if (!scrollsUpdateInfo[htKey].ContainsKey(id))
                            {
                                scrollsUpdateInfo[htKey].Add(id, scroll.GetCount());
                            }
                            else
                            {
                                scrollsUpdateInfo[htKey][id] += count;
                            }
                        }
                        else
                        {
                            var scroll =
                                character_.GetPublicInfo()
                                    .GetScrollsInfo()
                                    .GetScroll(talentBase.m_TalentIntIdStr);
                            if (scroll == null)
                            {
                                if (
                                    !charactersWithUpdatedScrolls.Contains(
                                        character_.GetPublicInfo().GetScrollsInfo()))
                                {
                                    charactersWithUpdatedScrolls.Add(character_.GetPublicInfo().GetScrollsInfo());
                                }

                                scroll =
                                    character_.GetPublicInfo()
                                        .GetScrollsInfo()
                                        .AddScroll(talentBase.m_TalentIntIdStr, count, 1);
                            }
                            else
                            {
                                scroll.GiveScrolls(count);
                            }

                            if (!characterScrollsUpdateInfo.ContainsKey(character_.GetCharacterId()))
                            {
                                characterScrollsUpdateInfo.Add(character_.GetCharacterId(), new Dictionary<int, int>());
                            }

                            if (!characterScrollsUpdateInfo[character_.GetCharacterId()].ContainsKey(id))
                            {
                                characterScrollsUpdateInfo[character_.GetCharacterId()].Add(id, scroll.GetCount());
                            }
                            else
                            {
                                characterScrollsUpdateInfo[character_.GetCharacterId()][id] += count;
                            }
                        }
                        break;
                }
            }

            // OnChanged is raised once for each character ScrollsInfo that gained a new scroll;
            // counts added to existing scrolls do not trigger it.
            for (int i = 0; i < charactersWithUpdatedScrolls.Count; i++)
            {
                charactersWithUpdatedScrolls[i].OnChanged();
            }
        }

        public SimpleJSONExt.JSONClass GetPlayerSkinsInfo()
        {
            return m_SkinsInfo;
        }

        /// <summary>
        /// Checks only the player-level skins JSON; skins stored on a character's own public info
        /// are not consulted.
        /// </summary>
        public bool DoIHaveSkin(HeroType heroType, string skin)
        {
            string heroName = heroType.ToString();
            if(m_SkinsInfo != null && m_SkinsInfo.ContainsKey(heroName))
            {
                JSONClass ht = m_SkinsInfo[heroName].AsObject;
                if(ht.ContainsKey("skins"))
                {
                    ht = ht["skins"].AsObject;
                    return ht.ContainsKey(skin);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Produces an object keyed by hero type name, the same shape that Up reads from "scrolls".
        /// </summary>
        public SimpleJSONExt.JSONClass GetPlayerScrollsInfo()
        {
            JSONClass json = new JSONClass();
            foreach (var pair in m_ScrollsInfo)
            {
                int htkey = pair.Key;
                JSONClass t = pair.Value.Serialize();
                json[((HeroType)htkey).ToString()] = t;
            }
            return json;
        }

        /// <summary>
        /// Matches the string talent id and counts only entries that are still learning.
        /// </summary>
        public bool IsTalentLearning(string id)
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(string.Equals(m_LearningTalents[i].GetTalentIdStr(), id) && m_LearningTalents[i].IsLearning())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTalentLearning(int id)
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(m_LearningTalents[i].GetTalentId()==id && m_LearningTalents[i].IsLearning())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the id of the first Finished entry, or -1 when there is none.
        /// </summary>
        public int GetFinishedTalent()
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(m_LearningTalents[i].GetState() == LearningTalentState.Finished)
                {
                    return m_LearningTalents[i].GetTalentId();
                }
            }
            return -1;
        }

        public LearningTalent GetTalentByState(LearningTalentState state)
        {
            for (int i = 0, size = m_LearningTalents.Count; i < size; i++)
            {
                if(m_LearningTalents[i].GetState() == state)
                {
                    return m_LearningTalents[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Marks the first entry in the Finished state as viewed and stops there.
        /// </summary>
        public void LearntTalentViewed(int id)
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(m_LearningTalents[i].GetState() == LearningTalentState.Finished)
                {
                    m_LearningTalents[i].Viewed();
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the first entry that is not learning, at most one, then appends the new learning
        /// entry.
        /// </summary>
        public void StartScrollUpgrading(int talentId, string charId, long time)
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(!m_LearningTalents[i].IsLearning())
                {
                    m_LearningTalents.RemoveAt(i);
                    break;
                }
            }
            m_LearningTalents.Add(new LearningTalent(talentId, charId, time));
        }

        public bool IsTalentLearning()
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(m_LearningTalents[i].IsLearning())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when the talent is not currently learning.
        /// </summary>
        public long GetTalentLearningFinishTime(int id)
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(m_LearningTalents[i].GetTalentId() == id && m_LearningTalents[i].IsLearning())
                {
                    return m_LearningTalents[i].GetFinishTime();
                }
            }
            return 0;
        }

        public LearningTalent GetLearningTalent(int id)
        {
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                if(m_LearningTalents[i].GetTalentId() == id && m_LearningTalents[i].IsLearning())
                {
                    return m_LearningTalents[i];
                }
            }
            return null;
        }

        public List<LearningTalent> GetLearningTalents()
        {
            return m_LearningTalents;
        }

        /// <summary>
        /// Serialises the entries in list order, one array element for each learning talent.
        /// </summary>
        public SimpleJSONExt.JSONArray GetLearningTalentsAsJson()
        {
            SimpleJSONExt.JSONArray array = new SimpleJSONExt.JSONArray();
            var size = m_LearningTalents.Count;
            for (int i = 0; i < size; i++)
            {
                array[i] = m_LearningTalents[i].Serialize();
            }

            return array;
        }

        // Cache friends list
        public void OnRefreshFriendsCache(List<string> friends)
        {
            m_Cbs.FriendsListener().OnRefreshFriendsCache(friends);
        }

        public void OnFriendsFullInfoLoaded(List<FriendInfo> friends, List<FriendInfo> requests)
        {
            m_Cbs.FriendsListener().OnFriendsFullInfoLoaded(friends, requests);
        }

        #region Transfer

        /// <summary>
        /// Free while the recorded transfer count is below the configured number of free transfers.
        /// </summary>
        public bool CanTransferForFree()
        {
            return PlayerStatistics.GetTransfersCount() < CommonParameters.GetTransferInfo().GetFreeTransfersCount();
        }

        public bool CanHaveMultipleProfiles()
        {
            return GetPlayerPrivileges().CanHaveMultipleProfiles();
        }

        /// <summary>
        /// Compares statuses by their enum order against the minimum status configured for
        /// transfers.
        /// </summary>
        public bool CanTransfer()
        {
            return GetPlayerPrivileges().GetStatus() >= CommonParameters.GetTransferInfo().GetMinStatus();
        }

        #endregion
    }
}
