/*
 * Turns game enums, ids and names into display text by building string keys from fixed prefixes
 * and suffixes and looking them up in one JSON table held in a static field. PrepareLocalization
 * must run first: it stores the table, then fills cached common strings (time units, buttons,
 * sharing texts), builds the spell cooldown number tables and, only on its first run, the native
 * language names. Every text lookup goes through GetLocalization, which returns a fixed message
 * when no table is loaded and "!!!" plus the key when a key is missing, so gaps show up on screen
 * instead of throwing. Quest task descriptions choose among key variants by task type, counts and
 * hero flags, then pass values to string.Format. Splash hints pick a random numbered key from a
 * fixed range for each loader.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SimpleJSONExt;

using DorsaLor.Quests.Tasks;
using DorsaLor.Quests.Info;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Network.API;
using DorsaLor.Network.Chat;
using DorsaLor.League;

    /// <summary>
    /// Static only, with no instance state: every member reads the shared table and caches set by
    /// PrepareLocalization, so all callers see the same language until PrepareLocalization is
    /// called again with a new table.
    /// </summary>
    public class LocalizationManager
    {
        /// <summary>
        /// Key prefixes and suffixes are joined around an enum name, id or string to form a lookup
        /// key, for example Prefix_B + building name + Suffix_D gives "b_&lt;name&gt;_d". Changing
        /// one of these values changes which keys are read for every member that uses it.
        /// </summary>
        private const string Prefix_T = "t_";
        private const string Prefix_B = "b_";
        private const string Prefix_A = "a_";
        private const string Prefix_Q = "q_";
        private const string Prefix_S = "s_";
        private const string Prefix_CHR = "chr_";
        private const string Prefix_RS = "rs_";
        private const string Prefix_BA = "ba_";
        private const string Prefix_BAT = "bat_";
        private const string Prefix_CR = "cr_";
        private const string Prefix_AV = "av_";
        private const string Prefix_GL = "gl_";
        private const string Prefix_PA = "pa_";
        private const string Prefix_LS = "ls_";
        private const string Prefix_DP = "dp_";
        private const string Prefix_SK = "sk_";
        private const string Prefix_BT = "bt_";
        private const string Prefix_SDMT = "win_st_";
        private const string Prefix_SB = "sb_";
        private const string Prefix_LG = "lg_";
        private const string Prefix_NOTIF = "notif_";
        public const string Prefix_X = "x";
        private const string Prefix_GT = "gt_";
        private const string Prefix_RK = "rk_";
        private const string Prefix_RT = "rt_";
        private const string Prefix_CP = "cp_";
        private const string Prefix_HA = "ha_";
        private const string Prefix_Ping = "ping_";
        private const string Prefix_SkillWin = "win_skill_";
        private const string Prefix_PlEdit = "w_ple_";
        private const string Prefix_SSM_PA = "ssm_pa";
        private const string Prefix_SSM_CM = "ssm_cm";
        private const string Prefix_SSM_PH = "ssm_ph";
        private const string Prefix_SSM_AR = "ssm_ar";
        /// <summary>
        /// Suffixes go after the variable part of a key; Suffix_MB, Suffix_TR, Suffix_FL and
        /// Suffix_BR are used only to build splash hint keys.
        /// </summary>
        private const string Suffix_MB = "_mb";
        private const string Suffix_TR = "_tr";
        private const string Suffix_FL = "_fl";
        private const string Suffix_BR = "_br";
        private const string Suffix_D = "_d";
        private const string Suffix_TD = "_td";
        private const string Suffix_SD = "_sd";
        private const string Suffix_AS_CHAR = "_as_char";
        private const string Suffix_ON_CHAR = "_on_char";
        private const string Suffix_M = "_m";
        private const string Suffix_PC = "_pc";
        /// <summary>
        /// Short code returned by GetLanguageShort for any language missing from m_LanguageShort.
        /// </summary>
        public const string DEFFAULT_LANGUAGE_SHORT = "EN";

        /// <summary>
        /// The whole loaded table. It stays null until PrepareLocalization runs, and while it is
        /// null GetLocalization returns a fixed message instead of any text.
        /// </summary>
        private static JSONClass m_Localizations = null;

        /// <summary>
        /// MN_SP_CLD_TM is both the loop bound and the divisor in PrepareSpellCooldowns, so the
        /// first cooldown table covers keys 0 to 99 read as tenths. It also marks where the second
        /// table starts, which ends before MX_SP_CLD_TM.
        /// </summary>
        public const int MN_SP_CLD_TM = 10;
        public const int MX_SP_CLD_TM = 60;

        /// <summary>
        /// Cooldown texts precomputed once per PrepareLocalization call, so GetSpellCooldownTime
        /// returns a stored string without formatting a number each time it is called.
        /// </summary>
        private static Dictionary<int, string> m_CooldownToString;
        private static Dictionary<int, string> m_CooldownAfter10ToString;

        /// <summary>
        /// Cached texts filled by the Prepare methods. Each is null until PrepareLocalization runs
        /// and keeps the value from the table that was loaded last.
        /// </summary>
        public static string c_MSec = null;
        public static string c_Sec = null;
        public static string c_Min = null;
        public static string c_Hour = null;
        public static string c_Day = null;
        public static string c_Week = null;
        public static string c_Ago = null;

        public static string c_FbShareMessage = null;
        public static string c_FbShareSuccess = null;
        public static string c_FbShareFail = null;
        public static string c_FbShare = null;

        public static string c_Ok = null;
        public static string c_Yes = null; 
        public static string c_No = null;

        public static string c_Info = null;
        public static string c_Free = null;
        public static string c_Warn = null;

        public static string c_CantInParty = null;

        public static string c_Play = null; 
        public static string c_Cancel = null;
        public static string c_Save = null;
        public static string c_ComSoon = null;

        public static string c_SpeedUp = null;

        public static string c_Buy = null;
        public static string c_Buy_Common = null;

        public static string c_Gratz = null;

        /// <summary>
        /// Native language names keyed by language; created on the first PrepareLocalization call
        /// and never rebuilt afterwards.
        /// </summary>
        private static Dictionary<SystemLanguage, string> m_LanNativeNames = null;

        /// <summary>
        /// Maps supported languages to short codes. The same codes are passed to CultureInfo in
        /// PrepareLanguageNativeNames, so each entry must be a culture name that CultureInfo
        /// accepts.
        /// </summary>
        public static Dictionary<SystemLanguage, string> m_LanguageShort = new Dictionary<SystemLanguage, string>()
        {
            { SystemLanguage.English,             "EN"      },
            { SystemLanguage.Russian,             "RU"      },
            { SystemLanguage.Turkish,             "TR"      },
            { SystemLanguage.Portuguese,          "PT"      },
            { SystemLanguage.Spanish,             "ES"      },
            { SystemLanguage.Italian,             "IT"      },
            { SystemLanguage.German,              "DE"      },
            { SystemLanguage.ChineseSimplified,   "ZH-Hans" },
            { SystemLanguage.ChineseTraditional,  "ZH-Hant" },
        };
        /// <summary>
        /// Hours and minutes pattern used by GetTime, with each part already zero-padded.
        /// </summary>
        private const string c_TimeFormat = "{0}:{1}";

        public static string GetLanguageShort(SystemLanguage language)
        {
            // Any language not in the map falls back to "EN"; for example SystemLanguage.French
            // returns "EN".
            return m_LanguageShort.ContainsKey(language) ? m_LanguageShort[language] : LocalizationManager.DEFFAULT_LANGUAGE_SHORT;
        }

        public static void PrepareLocalization(JSONClass json)
        {
            // The table has to be stored before the Prepare calls below, because they read through
            // GetLocalization; otherwise the caches would hold the "No Localization File Found"
            // text.
            m_Localizations = json;
            // The cooldown tables do not depend on the JSON, but they are built here so that they
            // exist before GetSpellCooldownTime is first used.
            PrepareSpellCooldowns();
            PrepareTime();
            PrepareCommon();
            PrepareFacebook();
            PrepareLanguageNativeNames();
        }

        private static void PrepareSpellCooldowns()
        {
            // New dictionaries are created on every call, so calling PrepareLocalization again
            // does not hit duplicate-key errors from Add.
            m_CooldownToString = new Dictionary<int, string>();

            m_CooldownAfter10ToString = new Dictionary<int, string>();

            for (int i = 0; i < MN_SP_CLD_TM; i++)
            {
                for (int j = 0; j < MN_SP_CLD_TM; j++)
                {
                    // Key i*10+j holds the text for i + j/10 with one decimal place. For example
                    // i=3, j=7 gives key 37 and "3.7". ToString("F1") uses the current culture, so
                    // the decimal separator can be a comma.
                    m_CooldownToString.Add((i * MN_SP_CLD_TM + j), (i + (float)j / MN_SP_CLD_TM).ToString("F1"));
                }
            }

            // The second table maps whole numbers 10 through 59 to their plain integer text, with
            // no decimal part.
            for (int j = MN_SP_CLD_TM; j < MX_SP_CLD_TM; j++)
            {
                m_CooldownAfter10ToString.Add(j, j.ToString());
            }
        }

        private static void PrepareTime()
        {
            c_MSec = LocalizationManager.GetLocalization("win_msec");
            c_Sec = LocalizationManager.GetLocalization("win_sec");
            c_Min = LocalizationManager.GetLocalization("win_min");
            c_Hour = LocalizationManager.GetLocalization("win_hrs");
            c_Day = LocalizationManager.GetLocalization("win_days");
            c_Week = LocalizationManager.GetLocalization("win_week");
            c_Ago = LocalizationManager.GetLocalization("win_ago");
        }

        private static void PrepareCommon()
        {
            c_Ok = LocalizationManager.GetLocalization("win_ok");
            c_Yes = LocalizationManager.GetLocalization("win_yes");
            c_No = LocalizationManager.GetLocalization("win_no");

            c_Info = LocalizationManager.GetLocalization("w_info");
            c_Free = LocalizationManager.GetLocalization("win_fr");
            c_Warn = LocalizationManager.GetLocalization("win_warn");

            c_CantInParty = LocalizationManager.GetLocalization("w_inparty");

            c_Play = LocalizationManager.GetLocalization("win_play");
            c_Cancel = LocalizationManager.GetLocalization("win_cancel");
            c_Save = LocalizationManager.GetLocalization("w_save");
            c_ComSoon = LocalizationManager.GetLocalization("win_coms");

            c_SpeedUp = LocalizationManager.GetLocalization("win_spdup");

            c_Buy = LocalizationManager.GetLocalization("win_buy");
            c_Buy_Common = LocalizationManager.GetLocalization("w_buy_c");

            c_Gratz = LocalizationManager.GetLocalization("win_gratz");
        }

        private static void PrepareFacebook()
        {
            c_FbShareMessage = LocalizationManager.GetLocalization("fsh_1");
            c_FbShareSuccess = LocalizationManager.GetLocalization("fsh_ss");
            c_FbShareFail = LocalizationManager.GetLocalization("fsh_sf");
            c_FbShare = LocalizationManager.GetLocalization("win_shr");
        }

        private static void PrepareLanguageNativeNames()
        {
            // Native names come from .NET culture data and not from the JSON, so the table is
            // built only once, even when the language table is reloaded.
            if (m_LanNativeNames == null)
            {
                m_LanNativeNames = new Dictionary<SystemLanguage, string>();
                System.Globalization.CultureInfo ci = null;
                foreach (KeyValuePair<SystemLanguage, string> kv in m_LanguageShort)
                {
                    // GetLanguageShort returns the mapped code for every key in the map, so the
                    // code passed here always comes from m_LanguageShort; for example Russian
                    // gives "RU" and its CultureInfo NativeName.
                    ci = new System.Globalization.CultureInfo(GetLanguageShort(kv.Key));
                    m_LanNativeNames.Add(kv.Key, ci.NativeName);
                }
            }
        }

        public static string GetNativeLanguageName(SystemLanguage language)
        {
            // m_LanNativeNames is created only inside PrepareLocalization, so this lookup needs
            // PrepareLocalization to have run first. Languages outside m_LanguageShort give null.
            if (!m_LanNativeNames.ContainsKey(language))
            {
                return null;
            }

            return m_LanNativeNames[language];
        }

        #region COMMON

        public static string GetErrorLocalization(InstanceErrors error)
        {
            // Only the three listed errors have localized keys, "ie_" plus the enum name. Any
            // other error returns its raw enum name, so adding a localized error needs a new case
            // here.
            switch (error)
            {
                case InstanceErrors.ThereIsNoPath:
                case InstanceErrors.PathIsTooLong:
                case InstanceErrors.YouCantLockBuildings:
                    return GetLocalization("ie_" + error);
                default:
                    return error.ToString();
            }
        }

        public static string GetBuildingDescriptionLocalization(BuildingType type)
        {
            // The building name from StringBuffer sits between "b_" and "_d";
            // GetBuildingTinyDescriptionLocalization uses "_td" and GetBuildingLocalization uses
            // no suffix, so all three share one building name in their keys.
            return GetLocalization(Prefix_B + StringBuffer.GetStringFromEnum(type) + Suffix_D);
        }

        public static string GetBuildingTinyDescriptionLocalization(BuildingType type)
        {
            return GetLocalization(Prefix_B + StringBuffer.GetStringFromEnum(type) + Suffix_TD);
        }

        public static string GetBuildingLocalization(BuildingType type)
        {
            return GetLocalization(Prefix_B + StringBuffer.GetStringFromEnum(type));
        }

        public static string FormatLocal(string key, params object[] args)
        {
            // The localized text is the format pattern and args fill {0}, {1} and so on in order.
            // A missing key gives "!!!key", which has no placeholders, so the args are then
            // dropped.
            return string.Format(GetLocalization(key), args);
        }

        public static string GetLocalization(string key)
        {
            // Checked before the key lookup so that calls made before PrepareLocalization return
            // readable text instead of throwing.
            if (m_Localizations == null)
            {
                return "No Localization File Found";
            }

            if (!m_Localizations.ContainsKey(key))
            {
                // The "!!!" marker makes a missing key visible in the UI and shows which key was
                // asked for.
                return "!!!" + key;
            }

            return (string)m_Localizations[key];
        }

        public static string GetResourceLocalization(PriceType ptype)
        {
            // Converts the shop price type to its UI price type first, so both overloads read the
            // same "rs_" keys.
            return GetResourceLocalization(FENNOVO.GUICanvasShop.PriceToUI(ptype));
        }

        public static string GetResourceLocalization(FENNOVO.GUICanvasShop.UIPriceType ptype)
        {
            return GetLocalization(StringBuffer.GetConcatString(Prefix_RS, StringBuffer.GetStringFromEnum(ptype)));
        }
        #endregion

        public static string GetItemLocalization(int itemID)
        {
            // Items are keyed by numeric id, for example item 42 reads "i_42".
            return GetLocalization("i_" + itemID.ToString());
        }

        #region ACHIEVEMENTS

        public static string GetAchieveLocalization(AchievementGroup achievement)
        {
            // The achievement supplies its own key fragment; the title key is "a_" plus that
            // fragment, and the description key adds "_d".
            return GetLocalization(Prefix_A + achievement.GetTitleLocalizationKey());
        }

        public static string GetAchieveDescriptionLocalization(AchievementGroup achievement)
        {
            return GetLocalization(Prefix_A + achievement.GetDescriptionLocalizationKey() + Suffix_D);
        }
        #endregion

        #region QUESTS
        public static string GetQuestLocalization(int questId)
        {
            return GetLocalization(Prefix_Q + questId.ToString());
        }

        public static string GetTaskShortDescriptionLocalization(BaseTaskInfo info)
        {
            // Each task type chooses its key family. Types without a case use a per-task key, "t_"
            // + task Id + "_sd".
            switch (info.TaskType)
            {
                case TaskType.Construct:
                    ConstructBuildingTaskInfo buildTask = info as ConstructBuildingTaskInfo;
                    // Count 1 uses the singular pattern with the building name only. Any other
                    // count uses the plural pattern, with the count as {0} and the building name
                    // as {1}.
                    if (buildTask.Count == 1)
                    {
                        return LocalizationManager.FormatLocal("t_build_single_sd", GetQuestBuildingLocalization(buildTask.BuildingType));
                    }
                    else
                    {
                        return LocalizationManager.FormatLocal("t_build_multiple_sd", buildTask.Count, GetQuestBuildingLocalization(buildTask.BuildingType, buildTask.Count));
                    }

                case TaskType.Upgrade:
                    UpgradeBuildingTaskInfo upgradeTask = info as UpgradeBuildingTaskInfo;
                    if (upgradeTask.Count == 1)
                    {
                        // The upgrade patterns take the target level after the building name: {1}
                        // in the singular form and {2} in the plural form.
                        return LocalizationManager.FormatLocal("t_upgrade_single_sd", GetQuestBuildingLocalization(upgradeTask.BuildingType), upgradeTask.Level);
                    }
                    else
                    {
                        return LocalizationManager.FormatLocal("t_upgrade_multiple_sd", upgradeTask.Count, GetQuestBuildingLocalization(upgradeTask.BuildingType, upgradeTask.Count), upgradeTask.Level);
                    }

                case TaskType.Get:
                    return GetTaskShortDescriptionLocalization(info as GetTaskInfo);

                case TaskType.Learn:
                    LearnTaskInfo learnTask = info as LearnTaskInfo;
                    // Count 0 reads the "all" key, 1 the single key and anything else the plural
                    // key. Only Level is passed, so the count itself never appears in the text.
                    switch (learnTask.Count)
                    {
                        case 0:
                            return LocalizationManager.FormatLocal("t_learn_all_talenets_sd", learnTask.Level);
                        case 1:
                            return LocalizationManager.FormatLocal("t_learn_talenet_sd", learnTask.Level);
                        default:
                            return LocalizationManager.FormatLocal("t_learn_talenets_sd", learnTask.Level);
                    }

                case TaskType.Action:
                    return GetActionTaskShortDescriptionLocalization(info as ActionTaskInfo);

                default:
                    // For example a task with Id 15 whose type has no case reads "t_15_sd".
                    return GetLocalization(Prefix_T + info.Id + Suffix_SD);
            }
        }

        private static string GetQuestBuildingLocalization(BuildingType type, int count = 1)
        {
            // All hero house building types share the single "b_HeroHouse" key. Every other type
            // uses its own building name key.
            if (BuildingManager.IsHeroHouse(type))
            {
                return GetLocalization(Prefix_B + "HeroHouse");
            }
            else
            {
                return GetBuildingLocalization(type);
            }
        }

        private static string GetTaskShortDescriptionLocalization(GetTaskInfo info)
        {
            // The key is built from the task's Name, so a new Get task works without code changes
            // as long as "t_get_<name>_sd" exists in the table, plus "_as_char_sd" when it is tied
            // to a specific hero.
            switch (info.Name)
            {
                case "kills":
                    // The cast assumes that every task named "kills" is a GetKillsTaskInfo; any
                    // other type here throws InvalidCastException.
                    GetKillsTaskInfo killsTaskInfo = (GetKillsTaskInfo)info;
                    if (info.WithSpecificHero && killsTaskInfo.WithSpecificEnemyHero)
                    {
                        // When both heroes are set, the enemy hero fills {0} and the player's hero
                        // fills {1}, so the translated pattern must use that order.
                        return LocalizationManager.FormatLocal("t_get_" + info.Name + "_as_char_on_char_sd", GetHeroLocalization(killsTaskInfo.EnemyHeroType), GetHeroLocalization(info.HeroType));
                    }
                    else if (info.WithSpecificHero)
                    {
                        return LocalizationManager.FormatLocal("t_get_" + info.Name + "_as_char_sd", GetHeroLocalization(info.HeroType));
                    }
                    else if (killsTaskInfo.WithSpecificEnemyHero)
                    {
                        return LocalizationManager.FormatLocal("t_get_" + info.Name + "_on_char_sd", GetHeroLocalization(killsTaskInfo.EnemyHeroType));
                    }
                    else
                    {
                        // With neither hero set, for example, the key is "t_get_kills_sd" and no
                        // arguments are used.
                        return GetLocalization("t_get_" + info.Name + Suffix_SD);
                    }

                default:
                    if (info.WithSpecificHero)
                    {
                        return LocalizationManager.FormatLocal("t_get_" + info.Name + "_as_char_sd", GetHeroLocalization(info.HeroType));
                    }
                    else
                    {
                        return GetLocalization("t_get_" + info.Name + Suffix_SD);
                    }
            }
        }

        private static string GetActionTaskShortDescriptionLocalization(ActionTaskInfo info)
        {
            // Chooses by the task's Class string; unlisted classes fall back to the per-task "t_"
            // + Id + "_sd" key.
            switch (info.Class)
            {
                case "TaskWinInArena":
                    WinInArenaTaskInfo winArenaInfo = (WinInArenaTaskInfo)info;
                    // The four arena keys combine the flawless and deathless flags, with both
                    // flags checked first; the "_as_char" variants add the hero name as {0}.
                    if (info.WithSpecificHero)
                    {
                        if (winArenaInfo.Flawless && winArenaInfo.Deathless)
                        {
                            return LocalizationManager.FormatLocal("t_win_in_arena_as_char_flawless_deathless_sd", GetHeroLocalization(info.HeroType));
                        }
                        else if (winArenaInfo.Flawless)
                        {
                            return LocalizationManager.FormatLocal("t_win_in_arena_as_char_flawless_sd", GetHeroLocalization(info.HeroType));
                        }
                        else if (winArenaInfo.Deathless)
                        {
                            return LocalizationManager.FormatLocal("t_win_in_arena_as_char_deathless_sd", GetHeroLocalization(info.HeroType));
                        }
                        else
                        {
                            return LocalizationManager.FormatLocal("t_win_in_arena_as_char_sd", GetHeroLocalization(info.HeroType));
                        }
                    }
                    else
                    {
                        if (winArenaInfo.Flawless && winArenaInfo.Deathless)
                        {
                            return GetLocalization("t_win_in_arena_flawless_deathless_sd");
                        }
                        else if (winArenaInfo.Flawless)
                        {
                            return GetLocalization("t_win_in_arena_flawless_sd");
                        }
                        else if (winArenaInfo.Deathless)
                        {
                            return GetLocalization("t_win_in_arena_deathless_sd");
                        }
                        else
                        {
                            return GetLocalization("t_win_in_arena_sd");
                        }
                    }

                case "TaskWinInPlanetAttack":
                    WinInPlanetAttackTaskInfo winPlanetInfo = (WinInPlanetAttackTaskInfo)info;
                    // Count 1 uses keys without a count. Otherwise the "_multiple" keys take the
                    // count as {0}, followed by the hero name as {1} when a hero is set.
                    if (winPlanetInfo.Count == 1)
                    {
                        return winPlanetInfo.WithSpecificHero ? LocalizationManager.FormatLocal("t_win_in_planet_attack_as_char_sd", GetHeroLocalization(winPlanetInfo.HeroType)) : GetLocalization("t_win_in_planet_attack_sd");
                    }
                    else
                    {
                        return winPlanetInfo.WithSpecificHero ? LocalizationManager.FormatLocal("t_win_in_planet_attack_multiple_as_char_sd", winPlanetInfo.Count, GetHeroLocalization(winPlanetInfo.HeroType)) : LocalizationManager.FormatLocal("t_win_in_planet_attack_multiple_sd", winPlanetInfo.Count);
                    }

                case "TaskBindEmail":
                    return GetLocalization("t_bind_email_sd");

                case "TaskConfirmEmail":
                    return GetLocalization("t_confirm_email_sd");

                default:
                    return GetLocalization(Prefix_T + info.Id + Suffix_SD);
            }
        }

        public static string GetQuestShortDescriptionInfo(QuestCommonInfo info)
        {
            // Keyed by quest id, so quest 7 reads "q_7_sd".
            return GetLocalization(Prefix_Q + info.QuestId + Suffix_SD);
        }
        #endregion

        #region TALENTS
        public static string GetTalentLocalization(TalentBase talent)
        {
            // A talent that grants a spell shows that spell's description text instead of a talent
            // key.
            if (talent is TalentNewSpell)
            {
                return GetSpellDescriptionLocalization((talent as TalentNewSpell).m_SpellType);
            }
            // Other talents are keyed by the full name of their runtime type, which is what
            // Type.ToString returns, so renaming or moving a talent class changes its key.
            return GetLocalization(Prefix_T + talent.GetType());
        }

        public static string GetTalentDescriptionLocalization(TalentBase talent)
        {
            return GetTalentDescription(talent);
        }

        public static string GetTalentDescription(TalentBase talent)
        {
            // Descriptions are keyed by the talent's integer id rather than its type, for example
            // id 12 reads "t_12_d".
            return GetLocalization(Prefix_T + talent.m_TalentIntId + Suffix_D);
        }

        #endregion

        #region SPELLS
        public static string GetSpellLocalization(SpellType type)
        {
            // The spell name key is "s_" plus the enum name; GetSpellDescriptionLocalization adds
            // "_d" to the same key.
            return GetLocalization(Prefix_S + StringBuffer.GetStringFromEnum(type));
        }

        public static string GetSpellDescriptionLocalization(SpellType type)
        {
            return GetLocalization(Prefix_S + StringBuffer.GetStringFromEnum(type) + Suffix_D);
        }
        #endregion

        #region CHARACTERS
        public static string GetPlanetCharLocalization(PrefabPlanetCharacters type)
        {
            // Planet characters and heroes both use the "chr_" prefix, so an enum name found in
            // both reads the same text.
            return GetLocalization(Prefix_CHR + StringBuffer.GetStringFromEnum(type));
        }

        public static string GetHeroLocalization(HeroType type)
        {
            return GetLocalization(Prefix_CHR + StringBuffer.GetStringFromEnum(type));
        }


        public static string GetLocalization(CommonParameters.StatisticsInfo.StatisticDamageType type)
        {
            // The statistics damage type uses the enum's ToString name after "win_st_", not the
            // StringBuffer conversion.
            return GetLocalization(Prefix_SDMT + type.ToString());
        }

        public static string GetHeroMageLocalization(HeroType type)
        {
            // The hero key with "_m" added; GetHeroDescriptionLocalization adds "_d" to the same
            // hero key instead.
            return GetLocalization(Prefix_CHR + StringBuffer.GetStringFromEnum(type) + Suffix_M);
        }

        public static string GetHeroDescriptionLocalization(HeroType type)
        {
            return GetLocalization(Prefix_CHR + StringBuffer.GetStringFromEnum(type) + Suffix_D);
        }
        #endregion

        public static string GetBattleActivitiesLocalization(FENNOVO.GUICanvasLeague.BattleActivities type)
        {
            return GetLocalization(Prefix_BA + StringBuffer.GetStringFromEnum(type));
        }

        public static string GetBattleTypeLocalization(FENNOVO.GUICanvasPreArena.BattleType type)
        {
            return GetLocalization(Prefix_BAT + StringBuffer.GetStringFromEnum(type));
        }

        public static string GetTime(int hours, int minutes)
        {
            // For example GetTime(7, 5) gives "07:05".
            return string.Format(c_TimeFormat, GetFormatedTime(hours), GetFormatedTime(minutes));
        }

        private const int c_TimeMinBorder = 9;

        public static string GetFormatedTime(int time)
        {
            // Values up to 9 get a leading "0", so 5 gives "05" and 12 stays "12".
            return time <= c_TimeMinBorder ? "0" + time : time.ToString();
        }

        public static string GetTimeLocalization(long time)
        {
            // Negative durations give an empty string.
            if (time < 0)
            {
                return String.Empty;
            }

            long t;
            string res = string.Empty;

            // Splits the seconds into weeks, days, hours, minutes and seconds from the smallest
            // unit up. Each nonzero part is put in front of the result, and zero parts are left
            // out.
            t = time % 60;
            if (t > 0)
            {
                res = t.ToString() + c_Sec;
            }

            // From here time holds whole minutes. For example 3725 seconds leaves 5 seconds and 62
            // minutes, which later becomes 1 hour and 2 minutes, giving "1" + hour + " 2" + minute
            // + " 5" + second.
            time = time / 60;
            if (time != 0)
            {
                t = time % 60;
                if (t > 0)
                {
                    res = t.ToString() + c_Min + " " + res;
                }

                time = time / 60;
                if (time != 0)
                {
                    t = time % 24;
                    if (t > 0)
                    {
                        res = t.ToString() + c_Hour + " " + res;
                    }

                    time = time / 24;
                    if (time != 0)
                    {
                        t = time % 7;
                        if (t > 0)
                        {
                            res = t.ToString() + c_Day + " " + res;
                        }

                        // Weeks are the last unit and are not wrapped, so 8 days gives 1 week and
                        // 1 day, and larger values keep adding weeks.
                        time = time / 7;
                        if (time != 0)
                        {
                            res = time.ToString() + c_Week + " " + res;
                        }
                    }
                }
            }
            else if (time == 0 && t == 0)
            {
                return "0" + c_Sec;
            }

            return res;
        }

        public static string GetHpLocalization(int hitpoints)
        {
            // Negative hit points show as 0.
            hitpoints = hitpoints < 0 ? 0 : hitpoints;
            // Thousands are truncated, not rounded: 1999 shows "1k", 25400 shows "25k", and 999
            // shows "999".
            return hitpoints >= 1000 ? ((int)(hitpoints / 1000f)) + "k" : hitpoints.ToString();
        }

        public static string GetTeamLocalization(BaseObject.MobTag eTag)
        {
            // The key uses the tag's enum name, for example "tm_" followed by the MobTag value
            // name.
            return GetLocalization("tm_" + eTag);
        }

        public static string GetTalentTypeLocalization(TalentType type)
        {
            return GetLocalization(Prefix_T + type.ToString());
        }

        public static string GetMobLocalization(MobType type)
        {
            return GetLocalization("m_" + type.ToString());
        }

        public static string GetInAppLocalization(string name)
        {
            return GetLocalization("ia_" + name);
        }

        public static string GetShieldLocalization(string name)
        {
            return GetLocalization("sh_" + name);
        }

        public static string GetCharacteristicLocalization(CharacteristicType type)
        {
            // Characteristic names use "c_" plus the enum name; the description in the next method
            // adds "_d".
            return GetLocalization("c_" + type.ToString());
        }

        public static string GetCharacteristicDescriptionLocalization(CharacteristicType type)
        {
            return GetLocalization("c_" + type.ToString() + Suffix_D);
        }

        public static string GetArenaResultLocalization(ArenaResult res)
        {
            return GetLocalization("mr_" + res.ToString());
        }

        public static string GetArenaLocalization(string arena)
        {
            // The arena string is used as the key itself with no prefix; the description adds only
            // "_d".
            return GetLocalization(arena);
        }

        public static string GetArenaDescriptionLocalization(string arena)
        {
            return GetLocalization(arena + Suffix_D);
        }

        public static string GetSkinNameLocalization(string name)
        {
            return GetLocalization(Prefix_SK + name);
        }

        public static string GetGuildTypeLocalization(GuildApi.GuildType type)
        {
            return GetLocalization(Prefix_GT + type);
        }

        public static string GetReasonLocalization(DeclineReason type)
        {
            // Keyed by the numeric enum value and not its name, so reordering or renumbering
            // DeclineReason changes which text is shown.
            return GetLocalization("reason_" + (int)type);
        }

        public static string GetActionPanelLocalization(FENNOVO.PnlActions.BubbleAction type)
        {
            return GetLocalization(Prefix_PA + type.ToString());
        }

        public static string GetBindTypeLocalization(BindType type)
        {
            return GetLocalization(Prefix_BT + type);
        }

        public static string GetNotificationBody(IxvotraNotifications.IxvotraNotificationType type)
        {
            // Body and action texts for one notification type share a key stem and differ only in
            // the "_b" or "_a" ending.
            return GetLocalization(Prefix_NOTIF + StringBuffer.GetStringFromEnum(type) + "_b");
        }

        public static string GetNotificationAction(IxvotraNotifications.IxvotraNotificationType type)
        {
            return GetLocalization(Prefix_NOTIF + StringBuffer.GetStringFromEnum(type) + "_a");
        }

        public static string GetBuildingUpgLocalization(BuildingType type, int level, bool tiny)
        {
            // Reads a template and swaps in the tokens "[b_type]" and "[l]"; tiny selects the
            // "bld_upg_t" template. Tokens missing from the template are left unused, and extra
            // tokens stay as written.
            string res = GetLocalization(tiny ? "bld_upg_t" : "bld_upg");

            string b_type = GetBuildingLocalization(type);

            res = res.Replace("[b_type]", b_type);
            res = res.Replace("[l]", level.ToString());

            return res;
        }

        public static string GetChatRoomTypeLocalization(ChatRoom.ChatType ctype)
        {
            return GetLocalization(Prefix_CR + ctype.ToString());
        }

        public static string GetArmyViewTypeLocalization(FENNOVO.GUICanvasArmyView.ViewType vtype)
        {
            return GetLocalization(Prefix_AV + vtype.ToString());
        }

        public static string GetMosaicActionLocalization(MosaicButton.MosaicAction mtype)
        {
            return GetLocalization("ma_" + mtype.ToString());
        }

        public static string GetMosaicPageTypeLocalization(FENNOVO.MosaicPage.PageType ptype)
        {
            return GetLocalization("sp_" + ptype.ToString());
        }

        public static string GetArenaLabelLocalization(FENNOVO.GUICanvasPreArena.LabelState lstate)
        {
            return GetLocalization(Prefix_LS + lstate.ToString());
        }

        public static string GetSpellCastErrorLocalization(BaseObject.ErrorType etype)
        {
            return GetLocalization("se_" + etype.ToString());
        }

        public static string GetServerLocalization(string type, bool shortName = false)
        {
            // shortName selects the "srv_short_" key family; otherwise "srv_" plus the type.
            return shortName ? GetLocalization("srv_short_" + type) : GetLocalization("srv_" + type);
        }

        public static string GetRomanNumber(int arabNum)
        {
            // Only 1 to 3 have numerals; any other value, including 0 and negatives, gives an
            // empty string.
            switch (arabNum)
            {
                case (1):
                    return "I";
                case (2):
                    return "II";
                case (3):
                    return "III";
                default:
                    return String.Empty;
            }
        }

        public static string GetSplashScreenHint(PrefabUnsorted pu)
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so each "N +
            // 1" bound includes N. Loaders not listed return null, which callers must handle.
            switch (pu)
            {
                case PrefabUnsorted.LoaderSplash2:
                    // Chooses between the two hint families with equal odds, then picks "ssm_cm_1"
                    // to "ssm_cm_4" or "ssm_ph_1" to "ssm_ph_11".
                    int rn0 = UnityEngine.Random.Range(0, 2);
                    int num0 = 0;
                    if (rn0 == 0)
                    {
                        num0 = UnityEngine.Random.Range(1, 5);
                        return GetLocalization(Prefix_SSM_CM + StringBuffer.GetConcatString("_", num0.ToString()));
                    }
                    else
                    {
                        num0 = UnityEngine.Random.Range(1, 12);
                        return GetLocalization(Prefix_SSM_PH + StringBuffer.GetConcatString("_", num0.ToString()));
                    }

                case PrefabUnsorted.LoaderArenaMoba:
                    // Picks "ssm_ar_mb_1" through "ssm_ar_mb_8".
                    int rn1 = UnityEngine.Random.Range(1, 8 + 1);
                    string num1 = StringBuffer.GetConcatString("_", rn1.ToString());
                    return GetLocalization(Prefix_SSM_AR + Suffix_MB + num1);

                case PrefabUnsorted.LoaderAttackPlanet:
                    // Picks "ssm_pa_1" through "ssm_pa_7"; this family has no mode suffix.
                    int rn2 = UnityEngine.Random.Range(1, 7 + 1);
                    string num2 = StringBuffer.GetConcatString("_", rn2.ToString());
                    return GetLocalization(Prefix_SSM_PA + num2);

                case PrefabUnsorted.LoaderArenaTrain:
                    // Training and flag loaders each pick from five keys, "ssm_ar_tr_1" to "_5"
                    // and "ssm_ar_fl_1" to "_5".
                    int rn3 = UnityEngine.Random.Range(1, 5 + 1);
                    string num3 = StringBuffer.GetConcatString("_", rn3.ToString());
                    return GetLocalization(Prefix_SSM_AR + Suffix_TR + num3);

                case PrefabUnsorted.LoaderArenaFlag:
                    int rn4 = UnityEngine.Random.Range(1, 5 + 1);
                    string num4 = StringBuffer.GetConcatString("_", rn4.ToString());
                    return GetLocalization(Prefix_SSM_AR + Suffix_FL + num4);
                case PrefabUnsorted.LoaderArenaBattleRoyal:
                    // This loader has only one hint, so its key is always "ssm_ar_br_1".
                    int rn5 = 1;
                    string num5 = StringBuffer.GetConcatString("_", rn5.ToString());
                    return GetLocalization(Prefix_SSM_AR + Suffix_BR + num5);                    

                default:
                    return null;
            }
        }

        public static string GetRankLocalization(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
        {
            return LocalizationManager.GetLocalization(Prefix_RK + StringBuffer.GetStringFromEnum(rank));
        }

        public static string GetDiscPackLocalization(string name)
        {
            return GetLocalization(Prefix_DP + name);
        }

        public static string GetGuildBonusLocalization(CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus type)
        {
            return GetLocalization(Prefix_GL + StringBuffer.GetStringFromEnum(type));
        }

        public static string GetLeagueNameLocalization(League lt)
        {
            return GetLocalization(Prefix_LG + StringBuffer.GetStringFromEnum(lt));
        }

        public static string GetSpellCooldownTime(int time, bool aboveMin)
        {
            // aboveMin reads the 10 to 59 whole-number table; otherwise time is read as tenths
            // from 0 to 99, so 37 gives "3.7". Values outside the chosen table, such as 125 with
            // aboveMin false, give null.
            if (aboveMin)
            {
                if (m_CooldownAfter10ToString.ContainsKey(time))
                {
                    return m_CooldownAfter10ToString[time];
                }
            }
            else
            {
                if (m_CooldownToString.ContainsKey(time))
                {
                    return m_CooldownToString[time];
                }
            }

            return null;
        }

        public static string GetScrollRarityLocalization(ScrollRarity rarity)
        {
            // Scroll rarities and room types both use the "rt_" prefix, so a name found in both
            // enums reads the same text.
            return GetLocalization(Prefix_RT + StringBuffer.GetStringFromEnum(rarity));
        }

        public static string GetRoomTypeLocalization(Room.RoomType roomType)
        {
            return GetLocalization(Prefix_RT + StringBuffer.GetStringFromEnum(roomType));
        }

        public static string GetPassiveBuff(string type)
        {
            // Passive buffs are keyed by a plain string after "sb_"; the description adds "_d".
            return GetLocalization(Prefix_SB + type);
        }

        public static string GetPassiveBuffDescription(string type)
        {
            return GetLocalization(Prefix_SB + type + Suffix_D);
        }

        public static string GetCharacteristicsPrmLocalization(FENNOVO.CharacteristicInfo.ParamType rtype)
        {
            return GetLocalization(Prefix_CP + StringBuffer.GetStringFromEnum(rtype));
        }

        public static string GetLanguageLocalization(SystemLanguage language)
        {
            // The enum name is lowercased, so ChineseSimplified reads
            // "win_ls_l_chinesesimplified".
            return GetLocalization("win_ls_l_" + language.ToString().ToLower());
        }

        public static string GetLanguageThxLocalization(SystemLanguage language)
        {
            string key = "win_ls_l_thx_" + language.ToString().ToLower();
            // Checks the table directly so that a missing key gives an empty string instead of the
            // "!!!" marker. It reads m_Localizations itself, so the table must already be loaded.
            if (!m_Localizations.ContainsKey(key))
            {
                return string.Empty;
            }

            return GetLocalization(key);
        }

        public static string GetPlayerExperienceLocalization(PlayExperience ptype)
        {
            // Same empty-on-missing pattern, using the lowercased experience name after
            // "win_skill_".
            string key = Prefix_SkillWin + StringBuffer.GetStringFromEnum(ptype).ToLower();
            if (!m_Localizations.ContainsKey(key))
            {
                return string.Empty;
            }

            return GetLocalization(key);
        }

        public static string GetHeroAchievementLocal(HeroType ht)
        {
            return GetLocalization(Prefix_HA + StringBuffer.GetStringFromEnum(ht));
        }

        public static string GetPingLocal(ArenaManager.ClientArenaMessageType type)
        {
            return GetLocalization(Prefix_Ping + type.ToString());
        }

        public static string GetEditModeLocalization(HexGridEditable.EditMode emode, bool isPlatformPC = false)
        {
            // Only on PC, and only for modes other than None, LandscapeAlt and RemoveTree, does
            // the key get "_pc". With isPlatformPC false every mode uses the base "w_ple_" key.
            bool isPC = false;
            if (isPlatformPC)
            {
                switch (emode)
                {
                    case HexGridEditable.EditMode.None:
                    case HexGridEditable.EditMode.LandscapeAlt:
                    case HexGridEditable.EditMode.RemoveTree:
                        isPC = false;
                        break;
                    default:
                        isPC = true;
                        break;
                }
            }

            if (isPC)
            {
                return GetLocalization(Prefix_PlEdit + StringBuffer.GetStringFromEnum(emode) + Suffix_PC);
            }
            else
            {
                return GetLocalization(Prefix_PlEdit + StringBuffer.GetStringFromEnum(emode));
            }
        }

        public static string GetEditErrorLocalization(HexGridEditable.Errors error)
        {
            // Edit errors share the "w_ple_" prefix with edit modes, so error names and mode names
            // share one key space.
            return GetLocalization(Prefix_PlEdit + StringBuffer.GetStringFromEnum(error));
        }
    }
