/// <summary>
/// Holds short identifier strings as public fields, grouped in regions by screen or feature, most
/// of them lowercase underscore-joined keys, plus bracketed tokens, a few literal English phrases
/// and Roman numerals. The class runs no code, so there is no shared state and no call order to
/// respect. Callers read the fields by name. Most fields are const, which C# copies into each
/// calling assembly at compile time, so changing a value means rebuilding every assembly that uses
/// it. Seven are static fields instead; these are read at run time and can be reassigned. Several
/// pairs of fields share one value.
/// </summary>
public class LocalizeConstants
{
    #region Localize id constants
    /// <summary>
    /// Names are an upper-case shorthand that often does not spell out the value, so trace usage by
    /// the value string as well as by the field name.
    /// </summary>
    public const string WIN_TAP = "win_tap";
    public const string FSH_SS = "fsh_ss";
    public const string FSH_SF = "fsh_sf";
    public const string FSH_1 = "fsh_1";
    /// <summary>
    /// These four buff ids carry an ARN name prefix, but their values start with scm_b_ followed by
    /// one letter each (h, a, d, s). The letter is the only part that tells them apart.
    /// </summary>
    public const string ARN_BUFF_HEAL = "scm_b_h";
    public const string ARN_BUFF_ARMOR = "scm_b_a";
    public const string ARN_BUFF_DAMAGE = "scm_b_d";
    public const string ARN_BUFF_SPEED = "scm_b_s";
    public const string SCM_ACH_NGET = "scm_ach_nget";
    public const string SCM_CANT_LAND_SO_CLOSE = "scm_cant_land";
    /// <summary>
    /// The name uses the SCM prefix, but the value follows the w_ple_ pattern used by the planets
    /// group further down. Any rename of the field must leave the value w_ple_save_to_build
    /// unchanged.
    /// </summary>
    public const string SCM_SAVE_TO_BUILD = "w_ple_save_to_build";
    public const string SCM_HPF = "scm_hpf"; //Your health is full
    public const string BLD_ALLBUSY = "bld_allbusy";
    public const string BLD_MAXBLDS = "bld_maxblds";
    /// <summary>
    /// BLD_UPG and BLD_UPG_T differ only by the _t suffix, so they are two separate keys, not one.
    /// </summary>
    public const string BLD_UPG = "bld_upg";
    public const string BLD_UPG_T = "bld_upg_t";

    #region Announcements

    /// <summary>
    /// Both cases in the trailing comment go through this single key, so any ally or enemy
    /// difference has to come from the value supplied for {0}.
    /// </summary>
    public const string ANNOUNCE_ACE = "scm_a_ac";//{0} is ACE SQUAD, {0} is ENEMY ACE SQUAD
    public const string ANNOUNCE_DEFEAT = "scm_a_de";

    /// <summary>
    /// ANNOUNCE_DOUBLE_KILL and ANNOUNCE_DOUBLE_KILL_ENEMY hold the same string, scm_a_dk, so both
    /// resolve to one entry. Giving the enemy field its own value would make it look up a separate
    /// entry, and that entry would then have to exist.
    /// </summary>
    public const string ANNOUNCE_DOUBLE_KILL = "scm_a_dk";//{0} is {Name}
    public const string ANNOUNCE_DOUBLE_KILL_ENEMY = "scm_a_dk";//{0} is {enemy}{Name}

    /// <summary>
    /// The domination pair also shares one value, scm_a_do. Choosing either field yields the same
    /// key.
    /// </summary>
    public const string ANNOUNCE_DOMINATION = "scm_a_do";//{0} is {Name} and {2}
    public const string ANNOUNCE_DOMINATION_ENEMY = "scm_a_do";//{0} is {Name} and {2}

    public const string ANNOUNCE_DRAW = "scm_a_dr";

    /// <summary>
    /// First blood has a single key. There is no separate enemy field, unlike the multi-kill
    /// announcements.
    /// </summary>
    public const string ANNOUNCE_FIRST_BLOOD = "scm_a_fb";//{0} is {Name}

    /// <summary>
    /// Per the existing comment, one key serves every team. The team name arrives as the format
    /// argument.
    /// </summary>
    public const string ANNOUNCE_FLAWLESS_VICTORY = "scm_a_fv";//{0} for teamname


    /// <summary>
    /// Unlike the multi-kill pairs, these four kill announcements have distinct values: scm_a_sl,
    /// scm_a_sl_e, scm_a_sl_y and scm_a_sl_ye. Each one is a separate entry.
    /// </summary>
    public const string ANNOUNCE_ALLY_KILLED = "scm_a_sl";//{0} is {Hero}, {1} is {Name}
    public const string ANNOUNCE_ENEMY_KILLED = "scm_a_sl_e";//{0} is Enemy.
    public const string ANNOUNCE_YOU_KILLED = "scm_a_sl_y";//{0} is {Name} {1} is {your}
    public const string ANNOUNCE_YOU_KILL = "scm_a_sl_ye";

    /// <summary>
    /// The triple kill pair repeats the double kill arrangement: both fields hold scm_a_tk.
    /// </summary>
    public const string ANNOUNCE_TRIPLE_KILL = "scm_a_tk";//{0} is {Name}
    public const string ANNOUNCE_TRIPLE_KILL_ENEMY = "scm_a_tk";//{0} is {Name}

    /// <summary>
    /// ANNOUNCE_UNNYGOD and the enemy field share scm_a_ug, while the _YOU field has its own value,
    /// scm_a_ug_y. The enemy field's name is spelled UNNUGOD, so a search for UNNYGOD does not find
    /// it.
    /// </summary>
    public const string ANNOUNCE_UNNYGOD = "scm_a_ug";//{0} is {Name}
    public const string ANNOUNCE_UNNUGOD_ENEMY = "scm_a_ug";//{0} is {Name}
    public const string ANNOUNCE_UNNYGOD_YOU = "scm_a_ug_y";

    /// <summary>
    /// The unstoppable pair shares scm_a_un, so both fields pick the same entry.
    /// </summary>
    public const string ANNOUNCE_UNSTOPPABLE = "scm_a_un";//{0}
    public const string ANNOUNCE_UNSTOPPABLE_ENEMY = "scm_a_un";//{0}

    /// <summary>
    /// Victory, welcome and draw each have one key, with no enemy or you variant.
    /// </summary>
    public const string ANNOUNCE_VICTORY = "scm_a_vi";

    public const string ANNOUNCE_WELCOME = "scm_a_we";

    /// <summary>
    /// The four flag announcements use longer scm_a_flag_ values with word suffixes, instead of the
    /// two-letter codes above.
    /// </summary>
    public const string ANNOUNCE_DELIVER_THE_FLAG = "scm_a_flag_deliver";

    public const string ANNOUNCE_CANT_BRING_THE_FLAG = "scm_a_flag_tower";

    public const string ANNOUNCE_FLAG_WAS_RETURNED = "scm_a_flag_return";

    public const string ANNOUNCE_FLAG_GET_YOUR_FLAG = "scm_a_flag_noflag";

    #endregion Announcements

    /// <summary>
    /// The br_ prefix appears again later under fields named WIN_EX_HINT and WIN_D_REV. Grouping by
    /// value therefore differs from grouping by field name.
    /// </summary>
    public const string BATTLE_ROYALE_WARN = "br_warn";
    public const string BATTLE_ROYALE_PLAGUE = "br_plague";

    /// <summary>
    /// PLAYERS_LEFT also uses the br_ value prefix, even though its name has no BR part.
    /// </summary>
    public const string PLAYERS_LEFT = "br_left";

    /// <summary>
    /// Keys in the scm_g_, scm_sc_, scm_pa_, scm_tl_ and scm_ch_ families follow; the existing
    /// comments give the English text for some of them.
    /// </summary>
    public const string SCM_G_D = "scm_g_d"; //has disconnected from the battle
    public const string SCM_G_CL = "scm_g_cl"; //has closed the battle
    public const string SCM_SC_CF = "scm_sc_cf"; //Failed to retrieve battle data
    public const string SCM_SC_UG = "scm_sc_ug";
    public const string SCM_PA_NGT = "scm_pa_ngt";
    public const string SCM_PA_MIS = "scm_pa_mis";
    public const string SCM_TL_UH = "scm_tl_uh";//Sorry, item is currently unhandled
    public const string SCM_CH_MR = "scm_ch_mr";//too often messages. Please try again later
    /// <summary>
    /// The field name spells out CHAT_NO_PARTY, but the value is the short form scm_ch_np.
    /// </summary>
    public const string SCM_CHAT_NO_PARTY = "scm_ch_np"; //You are not in party
    public const string SCM_CH_JI = "scm_ch_ji"; //Joined with invite code:
    #region scm guilds
    /// <summary>
    /// The guild window keys mix two value prefixes, win_gm_guild... and win_gm_cr_... The CREATE
    /// field holds win_gm_cr_create, not a guildcr_ value like its header neighbour.
    /// </summary>
    public const string WIN_GM_GUILDSR_HDR = "win_gm_guildsr_hdr";
    public const string WIN_GM_GUILDSR_LHT = "win_gm_guildsr_lht";
    public const string WIN_GM_GUILDCR_CREATE = "win_gm_cr_create";
    public const string WIN_GM_GUILDCR_HDR = "win_gm_guildcr_hdr";
    public const string WIN_GM_GUILDED_HDR = "win_gm_guilded_hdr";
    public const string WIN_GM_GUILDED_LR = "win_gm_guilded_lr";
    public const string WIN_GM_GUILDED_GT = "win_gm_guilded_gt";
    public const string WIN_GM_GUILDED_GN = "win_gm_guilded_gn";
    public const string WIN_GM_GUILDED_GD = "win_gm_guilded_gd";
    public const string WIN_GM_GUILDCR_BN = "win_gm_guildcr_bn";
    public const string WIN_GM_GUILDCR_CN = "win_gm_guildcr_cn";
    /// <summary>
    /// WIN_GM_CR_FN and WIN_GM_CR_FD differ by one letter, which matches the name and description
    /// pairing in their comments.
    /// </summary>
    public const string WIN_GM_CR_FN = "win_gm_cr_fn"; //fund samples
    public const string WIN_GM_CR_FD = "win_gm_cr_fd"; //fund sample descriptions
    public const string WIN_GM_GUILDMY_HDR = "win_gm_guildmy_hdr";
    /// <summary>
    /// The three statistics keys share the win_gm_mg_ prefix and differ only in the last segment.
    /// </summary>
    public const string WIN_GM_MG_EX = "win_gm_mg_ex"; //expirience gained
    public const string WIN_GM_MG_PVP = "win_gm_mg_pvp"; //pvp games won
    public const string WIN_GM_MG_PVE = "win_gm_mg_pve"; //pve meseion won

    #endregion

    #region Guild battle

    /// <summary>
    /// The guild battle keys all start with win_gb_. The trailing comments give the English text
    /// for each key.
    /// </summary>
    public const string WIN_GB_H = "win_gb_h"; //Guild Battle
    public const string WIN_GB_BET = "win_gb_bet"; //Bet
    public const string WIN_GB_EE = "win_gb_ee"; //Enter for entryFee
    public const string WIN_GB_HR = "win_gb_hr"; //Players can join guild battle from [start] to [stop]. 
    public const string WIN_GB_BEX = "win_gb_bex"; //guild exp
    public const string WIN_GB_DLEX = "win_gb_dlex"; // personal exp

    #endregion

    /// <summary>
    /// This field sits outside the friends region and holds win_friends, whereas the keys inside
    /// the region use win_fr_.
    /// </summary>
    public const string WIN_GM_FRIENDS_HDR = "win_friends";
    #region friends
    public const string WIN_GM_FRIEND_LIST_HDR = "win_fr_mf";
    public const string WIN_GM_FRIEND_INVITE_DESC = "win_fr_fi";
    public const string WIN_GM_FRIEND_INVITE_BUTTON = "win_fr_inv";
    public const string WIN_GM_FRIEND_INVITE_FB_MESSAGE = "win_fr_fbm";
    #endregion
    /// <summary>
    /// The value uses the win_gr_ prefix, not the win_gm_ prefix that the field name suggests.
    /// </summary>
    public const string WIN_GM_PROFILE_HDR = "win_gr_prf";

    #region win usecrystals
    /// <summary>
    /// The region mixes two value prefixes for crystal use: win_usecrys_ and the shorter win_uc_.
    /// </summary>
    public const string WIN_USECRYS_HDR_B = "win_usecrys_hdr_b";
    public const string WIN_USECRYS_MS_UC = "win_usecrys_ms_uc";
    
    public const string WIN_UC_HDR_BB = "win_uc_hdr_bb"; // boost battle
    public const string WIN_UC_HDR_CS = "win_uc_hdr_cs"; // change stats
    /// <summary>
    /// The name says BUY_EXP, but the value ends in _be.
    /// </summary>
    public const string WIN_UC_HDR_BUY_EXP = "win_uc_hdr_be";
    public const string WIN_UC_HDR_HS = "win_uc_hdr_hs"; //halt skill

    /// <summary>
    /// WIN_UC_M_ST and WIN_UC_HDR_CS carry the same trailing note but hold different keys
    /// (win_uc_m_st and win_uc_hdr_cs), so they are not interchangeable.
    /// </summary>
    public const string WIN_UC_M_ST = "win_uc_m_st"; // change stats

    public const string WIN_UC_CH = "win_uc_ch"; //chests
    #endregion

    #region win buy chest
    /// <summary>
    /// The message key uses win_bch_, while the other buy chest keys use win_bc_ with two-letter
    /// suffixes.
    /// </summary>
    public const string WIN_BUYCHEST_MSG = "win_bch_msg";
    public const string WIN_BC_HU = "win_bc_hu";
    public const string WIN_BC_HD = "win_bc_hd";
    public const string WIN_BC_HS = "win_bc_hs";
    public const string WIN_BC_CH = "win_bc_ch";
    #endregion

    #region win daily tasks
    public const string WIN_DT_TITLE = "win_dt_title";
    public const string WIN_DT_TASKS = "win_dt_tasks";//daily tasks
    /// <summary>
    /// The value is plural (win_dt_rewards) although the field name is singular. WIN_DT_R is a
    /// different, shorter key.
    /// </summary>
    public const string WIN_DT_REWARD = "win_dt_rewards";//{x} dt - amount
    public const string WIN_DT_R = "win_dt_r";//{x} dt - amount //Getting daily task reward
    /// <summary>
    /// The field is WIN_DT_C, but the value ends in con, not c.
    /// </summary>
    public const string WIN_DT_C = "win_dt_con"; //Congrats! You’ve got the daily reward for completed tasks!
    public const string WIN_DT_A = "win_dt_a";
    public const string WIN_DT_CT = "win_dt_ct";
    public const string WIN_DT_FC = "win_dt_fc";
    public const string WIN_DT_FCT = "win_dt_fct";
    public const string WIN_DT_NT = "win_dt_nt";
    public const string WIN_DT_NR = "win_dt_nr";
    /// <summary>
    /// WIN_DT_CHANGE and WIN_DT_CHG are two separate keys, win_dt_change and win_dt_chg.
    /// </summary>
    public const string WIN_DT_CHANGE = "win_dt_change";
    public const string WIN_DT_PLSCOM = "win_dt_plscom";
    public const string WIN_DT_CHG = "win_dt_chg"; //{x} dt - amount
    #endregion

    #region achievement offer
    /// <summary>
    /// The achievement offer keys all use win_ao_ with short suffixes. The comments on some of them
    /// give their English text.
    /// </summary>
    public const string WIN_AO_SS = "win_ao_ss";
    public const string WIN_AO_TD = "win_ao_td";//{0} = count
    public const string WIN_AO_PR = "win_ao_pr";//{0} - reward
    public const string WIN_AO_DUR = "win_ao_dur";
    public const string WIN_AO_JG = "win_ao_jg"; //full heal was purchased
    public const string WIN_AO_P = "win_ao_p"; //{0} purchased
    public const string WIN_AO_FBA = "win_ao_fba"; //Win the fight - this must be the twist!
    public const string WIN_AO_WWF = "win_ao_wwf";
    public const string WIN_AO_HU = "win_ao_hu";
    public const string WIN_AO_SRH = "win_ao_srh"; //Like it? Share with your Facebook friends to help other promatters!
    #endregion

    #region parameters
    /// <summary>
    /// The values in this region are bracketed tokens rather than lookup keys. The square brackets
    /// are part of each string, so any copy of a token must include them.
    /// </summary>
    public const string PRM_HERO_TYPE = "[h_type]";
    public const string PRM_BLD_TYPE = "[b_type]";
    public const string PRM_SPELL = "[spell]";
    public const string PRM_DAMAGE = "[damage]";
    public const string PRM_DAMAGE2 = "[damage2]";
    public const string PRM_HITPOINTS = "[hitpoints]";
    public const string PRM_COOLDOWN = "[cooldown]";
    public const string PRM_TIME = "[time]";
    public const string PRM_DURATION = "[duration]";
    public const string PRM_PERIOD = "[period]";
    public const string PRM_RESOURCE = "[resource]";
    public const string PRM_AMOUNT = "[amount]";
    /// <summary>
    /// The field name is abbreviated, but the token spells out the full word: [damagepercentage].
    /// </summary>
    public const string PRM_DAMPERC = "[damagepercentage]";
    public const string PRM_CHARGES = "[charges]";
    /// <summary>
    /// The field name is mixed case (PRM_Condition) while the token is lowercase [condition].
    /// </summary>
    public const string PRM_Condition = "[condition]";
    public const string PRM_NAME = "[name]";
    public const string PRM_PERCENT = "[percent]";
    public const string PRM_AQICO = "[aq_ico]";//аква-коинс-иконка
    public const string PRM_EFVAL = "[effectvalue]";
    public const string PRM_EFVAL2 = "[effectvalue2]";
    /// <summary>
    /// The token keeps an upper-case T ([effectTime]), unlike the all-lowercase tokens around it.
    /// </summary>
    public const string PRM_EFTIME = "[effectTime]";
    public const string PRM_CODE = "[code]";
    public const string PRM_QUEST_ID = "[q_id]";
    public const string PRM_LEAGUE = "[league]";
    #region achievement parameters
    /// <summary>
    /// The achievement tokens are shorter. The level token is a single letter inside brackets, [l].
    /// </summary>
    public const string ACH_PRM_COUNT = "[count]";
    public const string ACH_PRM_LVL = "[l]";
    #endregion

    /// <summary>
    /// These tokens have no PRM prefix in their names but keep the same bracketed form.
    /// </summary>
    public const string PROMO = "[promo]";
    public const string DEMO = "[demo]";
    public const string ACHIEVEMENT_PARAMETER_ARENA = "[arena]";
    public const string ACHIEVEMENT_PARAMETER_ENEMY_HEROCLASS = "[enemy_heroclass]";
    public const string BTN_CHECK = "[btn_check]";
    public const string EMAIL = "[email]";
    /// <summary>
    /// REG1 and REG2 map to [region1] and [region2]. Only the digit separates the two tokens.
    /// </summary>
    public const string REG1 = "[region1]";
    public const string REG2 = "[region2]";
    #endregion

    /// <summary>
    /// The settings keys use win_set_ followed by a readable word.
    /// </summary>
    public const string WIN_SET_LEAVE = "win_set_leave";
    public const string WIN_SET_SETTINGS = "win_set_settings";
    public const string WIN_SET_CONNECT = "win_set_connect";
    public const string WIN_SET_EXIT_GAME = "win_set_exit_game";
    public const string WIN_SET_REG = "win_set_reg";
    public const string WIN_SET_ID = "win_set_id";
    public const string WIN_SET_SID = "win_set_sid";
    public const string WIN_SET_TTD = "win_set_ttd";
    public const string WIN_SET_ON = "win_set_on";
    public const string WIN_SET_OFF = "win_set_off";
    public const string WIN_SET_MUSIC = "win_set_music";
    public const string WIN_SET_SOUND = "win_set_sound";
    public const string WIN_SET_OPEN_EXTERNAL = "win_set_open_external";
    public const string WIN_SET_UNBIND = "win_set_unbind_email";
    public const string WIN_SET_LOGS = "win_set_logs";
    /// <summary>
    /// The W_ST_HTO and W_ST_MTO comments are identical, but the values differ in one letter (hto
    /// and mto), so they are two keys.
    /// </summary>
    public const string W_ST_HTO = "w_st_hto";// turn off pvp protection
    public const string W_ST_MTO = "w_st_mto";// turn off pvp protection
    public const string W_ST_TRS = "w_st_trs";
    public const string W_ST_CHG = "w_st_chg";
    /// <summary>
    /// The crystal transfer pair differs only by hd versus ms in the value.
    /// </summary>
    public const string W_ST_HD_TRFCRYS = "w_st_hd_trfcrys";
    public const string W_ST_MS_TRFCRYS = "w_st_ms_trfcrys";
    
    public const string WIN_STR_MP = "win_str_mp";
    /// <summary>
    /// The value is win_pl_dr. This is a different prefix from the w_pl_ planet keys further down.
    /// </summary>
    public const string WIN_PL_DR = "win_pl_dr";

    public const string SKIN_WARNING = "skin_warning";

    #region Unlock requirements
    /// <summary>
    /// The three unlock keys spell out what is unlocked (arenas, buildings, heroes), while the
    /// header and tm keys stay abbreviated.
    /// </summary>
    public const string WIN_BLD_HDR = "win_bld_hdr";//Unlock at Portal {x}
    public const string WIN_BLD_TM = "win_bld_tm";
    public const string WIN_BLD_UN_A = "win_bld_unlock_arenas";
    public const string WIN_BLD_UN_B = "win_bld_unlock_buildings";
    public const string WIN_BLD_UN_H = "win_bld_unlock_heroes";
    #endregion

    #region music window
    /// <summary>
    /// The audio window keys all start with win_au_ and end in one letter.
    /// </summary>
    public const string WIN_AU_HDR = "win_au_hdr";
    public const string WIN_AU_G = "win_au_g";
    public const string WIN_AU_F = "win_au_f";
    public const string WIN_AU_M = "win_au_m";
    public const string WIN_AU_S = "win_au_s";
    #endregion

    #region win select chest
    /// <summary>
    /// The chest selection keys share win_cht_ with the create battle keys below, so only the
    /// suffix tells the two groups apart.
    /// </summary>
    public const string WIN_CHT_JG = "win_cht_jg";//chest cells
    public const string WIN_CHT_LG = "win_cht_lg";//len
    public const string WIN_CHT_K = "win_cht_k";
    public const string WIN_CHT_OP = "win_cht_op";
    public const string WIN_CHT_CMI = "win_cht_cmi";//can't open more
    public const string WIN_CHT_GM = "win_cht_gm";//got more
    /// <summary>
    /// The existing comment shows that this entry's text carries color markup around its numbers.
    /// </summary>
    public const string WIN_CHT_NG = "win_cht_ng"; //Got {crystall_count + Aqua_count}</color> and <color=yellow>200% exp</color> gained
    #endregion

    #region win achievements localize
    /// <summary>
    /// This achievement header also uses the win_cht_ prefix, even though it has its own region.
    /// </summary>
    public const string WIN_CHT_ACH = "win_cht_ach";//hdr
    #endregion

    #region create battle window
    /// <summary>
    /// The fields named WIN_CHAT_... hold win_cht_... values, not win_chat_..., so a search for
    /// "chat" in values finds none of them.
    /// </summary>
    public const string WIN_CHT_MP = "win_cht_mp";//max players
    public const string WIN_CHT_RP = "win_cht_rp";//required por 
    public const string WIN_CHT_RF = "win_cht_rf";//required friends
    public const string WIN_CHT_FO = "win_cht_fo";//for friends only 
    public const string WIN_CHAT_CREATE_MATCH = "win_cht_cm";
    public const string WIN_CHAT_ENTRY_FEE = "win_cht_ef";//Entry fee title
    public const string WIN_CHAT_PRIZE = "win_cht_vp";//Victory prize title
    public const string WIN_CHAT_LOSING_PRIZE = "win_cht_lp";//Defeat prize title
    public const string WIN_CHAT_JOIN = "win_cht_j";//join button title
    /// <summary>
    /// The value win_cht_yb is distinct from every chest key above, even though it shares their
    /// prefix.
    /// </summary>
    public const string WIN_CHT_YB = "win_cht_yb";//you bought
    #endregion

    #region win_update
    /// <summary>
    /// The field names use N, but the values use win_a_, so the two do not line up.
    /// </summary>
    public const string WIN_N_H = "win_a_h";
    public const string WIN_N_M = "win_a_m";
    #endregion

    #region win confirmation
    /// <summary>
    /// The confirmation keys share win_cf_. The hdr, hdrp and hdrc values differ only by their
    /// final letter.
    /// </summary>
    public const string WIN_CF_HDR = "win_cf_hdr";
    public const string WIN_CF_HT = "win_cf_ht";
    public const string WIN_CF_HDRP = "win_cf_hdrp";
    public const string WIN_CF_HDRC = "win_cf_hdrc";
    public const string WIN_CF_PAC = "win_cf_pac";
    public const string WIN_CF_CAC = "win_cf_cac";
    public const string WIN_CF_WARN = "win_cf_warn";
    #endregion

    #region Loading progress statuses
    /// <summary>
    /// Unlike nearly every other field, these seven values are literal English text, not keys. Four
    /// of them end with a colon and a space (SSM_LG, SSM_DA, SSM_CU, SSM_PG), and three end with no
    /// punctuation.
    /// </summary>
    public const string SSM_LG = "Loading the game: ";
    public const string SSM_DA = "Downloading new assets: ";
    public const string SSM_CU = "Checking for the updates: ";
    public const string SSM_CS = "Connecting to the server";
    public const string SSM_NP = "Loading nice pictures";
    public const string SSM_PG = "Preparing the game: ";
    public const string SSM_SP = "Searching for an opponent";
    #endregion

    #region Loading
    /// <summary>
    /// The two loading keys end in the digit 0 as part of the value, win_sdg_hdr0 and win_sdg_ms0.
    /// </summary>
    public const string WIN_SDG_HDR0 = "win_sdg_hdr0";
    public const string WIN_SDG_MS0 = "win_sdg_ms0";
    #endregion

    #region amoeba battle specific
    public const string WIN_B_B = "win_b_b";
    #endregion

    #region time periods
    /// <summary>
    /// WIN_DAY holds the plural win_days while WIN_WEEK holds the singular win_week. The values
    /// must be kept exactly as written.
    /// </summary>
    public const string WIN_WEEK = "win_week";
    public const string WIN_DAY = "win_days";
    public const string WIN_HRS = "win_hrs";
    public const string WIN_MIN = "win_min";
    public const string WIN_SEC = "win_sec";
    public const string WIN_MSEC = "win_msec";
    public const string WIN_AGO = "win_ago";
    /// <summary>
    /// The existing comment shows a number followed by a minute or second unit.
    /// </summary>
    public const string WIN_MIN_LS = "win_min_ls";// localize {x} {m or s}
    #endregion

    #region achievements
    /// <summary>
    /// This first achievements region uses win_am_ and win_a_ values. A second achievements region
    /// further down uses w_ac_.
    /// </summary>
    public const string WIN_AM_SL = "win_am_sl";
    public const string WIN_AM_W = "win_am_w";
    public const string WIN_A_AR = "win_a_ar";
    public const string WIN_A_AT = "win_a_at";
    public const string WIN_A_ES = "win_a_es";
    public const string WIN_A_GH = "win_a_gh";
    public const string WIN_A_VL = "win_a_vl";
    #endregion

    #region group invite
    /// <summary>
    /// The group invite keys use the gin_ prefix, unlike the win_ and w_ families elsewhere.
    /// </summary>
    public const string GROUP_INVITE_HDR = "gin_hdr";
    public const string GROUP_INVITE_NO_GUILDMATES = "gin_g_no";
    public const string GROUP_INVITE_NO_FRIENDS = "gin_f_no";
    public const string GROUP_INVITE_INVITE_OTHER_FRIENDS = "gin_f_ot";
    #endregion

    public const string WIN_TL_RS = "win_tl_rs";

    #region hero promo
    /// <summary>
    /// The hero promo keys use the e_ prefix with full words; the first one is e_available_only.
    /// </summary>
    public const string E_AVALIBLE = "e_available_only";
    public const string E_ACTIVATION = "e_days_for_activation";
    #endregion
    #region hero rent
    /// <summary>
    /// The rent keys use win_hr_, and the skin unlock key shortens its middle words to unl_sk.
    /// </summary>
    public const string WIN_HR_LM = "win_hr_lm";
    public const string WIN_HR_UNLOCK_SKIN = "win_hr_unl_sk";
    public const string WIN_HR_DSC = "win_hr_dsc";
    #endregion
    #region pre arena
    /// <summary>
    /// The pre arena keys mix the win_pa_ and w_pa_ value prefixes regardless of whether the field
    /// name starts with WIN or W.
    /// </summary>
    public const string WIN_PA_NA = "win_pa_na";//1* arena
    public const string WIN_PA_M = "win_pa_m";//minutes

    public const string WIN_PA_O = "win_pa_o";
    public const string W_PA_WFP = "w_pa_wfp";
    public const string WIN_PA_K = "win_pa_k";
    public const string WIN_PA_L = "win_pa_l";
    public const string WIN_PA_NP = "win_pa_np";
    public const string WIN_PA_WP = "win_pa_wp";
    public const string WIN_PA_IR = "win_pa_ir";
    /// <summary>
    /// WIN_PA_LOOT holds win_pa_lt, while the field named WIN_PA_LT holds w_pa_ltal. The name
    /// WIN_PA_LT therefore does not map to the value win_pa_lt.
    /// </summary>
    public const string WIN_PA_LOOT = "win_pa_lt";
    public const string WIN_PA_EN = "win_pa_en";
    public const string WIN_PA_FL = "win_pa_fl"; //faction limitation
    public const string WIN_PA_AT = "win_pa_at";
    /// <summary>
    /// The name carries the WIN prefix, but this value and WIN_PA_BA's both start with w_pa_.
    /// </summary>
    public const string WIN_PA_LT = "w_pa_ltal";
    public const string WIN_PA_BA = "w_pa_ba";
    public const string WIN_PA_SP = "win_pa_sp";
    public const string WIN_PA_SK = "win_pa_sk";
    public const string WIN_PA_A = "win_pa_a";
    public const string WIN_PA_NRCM = "win_pa_nrcm";
    public const string WIN_PA_NRBP = "win_pa_nrbp";
    public const string WIN_PA_WPQ = "win_pa_wpq";
    public const string WIN_PA_CM = "win_pa_cm";
    public const string WIN_PA_CM_E = "win_pa_cm_e";
    /// <summary>
    /// The enemy team title key, win_pa_en_t, is separate from WIN_PA_EN, whose value has no _t.
    /// </summary>
    public const string WIN_PREARENA_ENEMY_TEAM_TITLE = "win_pa_en_t";
    public const string WIN_PA_CM_EC = "win_pa_cm_ec";
    public const string WIN_PA_CM_ECD = "win_pa_cm_ecd";
    public const string WIN_PA_IS = "win_pa_is";
    public const string WIN_PA_IG = "win_pa_ig";
    public const string WIN_PA_IA = "win_pa_ia";

    // team battle
    public const string WIN_PREARENA_CUSTOM_MATCH_CHANGE_TEAMS = "win_pa_ct";
    /// <summary>
    /// These custom match team keys share the win_pa_ prefix; the suffixes ii and ei stand for
    /// invite by id and enter id.
    /// </summary>
    public const string WIN_PREARENA_CUSTOM_MATCH_INVITE_BYID = "win_pa_ii";
    public const string WIN_PREARENA_CUSTOM_MATCH_ENTER_ID = "win_pa_ei";
    public const string WIN_PREARENA_CUSTOM_MATCH_REUIRED_PORTAL_LEVEL = "win_pa_rpl";    // ur required portal level 10 to enter the battle
    public const string WIN_PA_CMB = "win_pa_cmb";  // give me battle
    /// <summary>
    /// Per the existing comment, {0} takes the team that lacks participants.
    /// </summary>
    public const string WIN_PREARENA_CUSTOM_MATCH_NOT_ENOUGH_MEMBERS = "win_pa_nem";    // team {0} not enough participants

    /// <summary>
    /// The two queue keys again mix the win_pa_ and w_pa_ prefixes.
    /// </summary>
    public const string WIN_PA_FQT = "win_pa_fqt";
    public const string W_PA_QWT = "w_pa_qwt";
    
    #endregion

    #region win select arena
    /// <summary>
    /// The select arena keys all use win_sa_; the long field names map to two- or three-letter
    /// suffixes.
    /// </summary>
    public const string WIN_SELECT_ARENA_CREATE = "win_sa_st";
    public const string WIN_SELECT_ARENA_ENTRY_FEE = "win_sa_fee";
    public const string WIN_SELECT_ARENA_VICTROY_REWARD = "win_sa_vr";
    public const string WIN_SELECT_ARENA_LOSE_REWARD = "win_sa_lr";//"LOSING PRIZE";
    public const string WIN_SELECT_ARENA_CHANGE_RESOURCE = "win_sa_cr";
    public const string WIN_SELECT_ARENA_NAME_SELECT = "win_sa_ns";
    #endregion

    #region assembleteam

    /// <summary>
    /// The assemble team keys use win_at_. They are distinct from the w_at_ keys in the battle
    /// region below.
    /// </summary>
    public const string WIN_ASSEMBLETEAM_ALL_PLAYERS = "win_at_ap";
    public const string WIN_ASSEMBLETEAM_BECOME_SPECTRATOR = "win_at_bs";
    public const string WIN_ASSEMBLETEAM_INVITE_SPECTRATOR = "win_at_is";

    #endregion

    #region win select resource
    /// <summary>
    /// The resource selection keys pair h and m with htr and mtr variants, each a distinct value.
    /// </summary>
    public const string WIN_SR_H = "win_sr_h";
    public const string WIN_SR_M = "win_sr_m";
    public const string WIN_SR_HTR = "win_sr_htr";
    public const string WIN_SR_MTR = "win_sr_mtr";
    public const string WIN_SR_CFM = "win_sr_cfm"; // you r about to rebuy you r hero
    public const string WIN_SR_TRS = "win_sr_trs"; // not enough

    #endregion



    #region win profile
    /// <summary>
    /// This profile region uses win_pc_ values; the second win profile region further down uses
    /// win_pr_.
    /// </summary>
    public const string WIN_PC_H = "win_pc_h";
    public const string WIN_PC_US = "win_pc_us";
    public const string WIN_PC_EP = "win_pc_ep";
    public const string WIN_PC_UL = "win_pc_ul";
    #endregion

    #region win email agreement
    /// <summary>
    /// The email agreement keys mostly use short suffixes, but the confirm key spells the full
    /// word.
    /// </summary>
    public const string WIN_EA_H = "win_ea_h";
    public const string WIN_EA_EM = "win_ea_em";
    public const string WIN_EA_PSW = "win_ea_psw";
    public const string WIN_EA_R = "win_ea_r";
    public const string WIN_EA_CONFIRM = "win_ea_confirm";
    #endregion

    #region win refund coins
    public const string WIN_RC_M = "win_rc_m";
    #endregion

    #region referall
    /// <summary>
    /// The referral keys share win_rp_ and differ in their final two letters.
    /// </summary>
    public const string WIN_RP_TW = "win_rp_tw";
    public const string WIN_RP_REF = "win_rp_ref";
    public const string WIN_RP_SR = "win_rp_sr";
    public const string WIN_RP_PP = "win_rp_pp";
    public const string WIN_RP_PS = "win_rp_ps";
    public const string WIN_RP_PH = "win_rp_ph";
    #endregion
    #region win research
    /// <summary>
    /// The research window keys use win_rsc_. A separate research region further down uses win_re_.
    /// </summary>
    public const string WIN_RSC_N = "win_rsc_n";
    public const string WIN_RSC_UA = "win_rsc_ua";
    #endregion
    #region buildings aptitude
    /// <summary>
    /// The building aptitude keys use win_ba_, not the ba_ prefix seen in WIN_ST_H.
    /// </summary>
    public const string WIN_BA_HN = "win_ba_hn";
    public const string WIN_BA_LU = "win_ba_lu";
    public const string WIN_BA_UP = "win_ba_up";
    public const string WIN_BA_DW = "win_ba_dw";
    public const string WIN_BA_IP = "win_ba_ip";
    #endregion

    #region win info list

    /// <summary>
    /// The info list keys share win_il_; the b_h suffix makes WIN_IL_B_H distinct from WIN_IL_H.
    /// </summary>
    public const string WIN_IL_H = "win_il_h";
    public const string WIN_IL_FAQ = "win_il_faq";
    public const string WIN_IL_GO = "win_il_go";
    public const string WIN_IL_B_H = "win_il_b_h";

    #endregion info list
    #region win leagues
    public const string WIN_LI_H = "win_li_h";
    public const string WIN_LI_MS = "win_li_ms";
    #endregion
    #region win league description
    /// <summary>
    /// win_ld_h shares its opening with the LDscenarios keys (win_ld_cd_, win_ld_lod_, win_ld_lnd_)
    /// but is a separate key.
    /// </summary>
    public const string WIN_LD_H = "win_ld_h";
    #endregion
    #region win leaves

    public const string WIN_LU_HT = "win_lu_ht";

    #endregion win leaves
    #region win league upgrade

    /// <summary>
    /// The league upgrade keys use win_l_ followed by two or three letters.
    /// </summary>
    public const string WIN_L_HN = "win_l_hn";
    public const string WIN_L_HDM = "win_l_hdm";
    public const string WIN_L_MPR = "win_l_mpr";
    public const string WIN_L_MN = "win_l_mn";
    public const string WIN_L_MDM = "win_l_mdm";
    #endregion

    #region chat notification
    /// <summary>
    /// The field is WIN_CN_LB, but its value ends in lbl.
    /// </summary>
    public const string WIN_CN_HW = "win_cn_hw";
    public const string WIN_CN_LB = "win_cn_lbl";
    public const string WIN_CN_BN = "win_cn_bn";
    public const string WIN_CN_SN = "win_cn_sn";
    public const string WIN_CN_UL = "win_cn_ul";
    #endregion chat notification

    /// <summary>
    /// Unlike its neighbours, this value ends with an underscore. Since matching is on the whole
    /// string, that trailing character must be kept.
    /// </summary>
    public const string WIN_TR_ER = "win_tr_er_";
    public const string WIN_TR_SUB = "win_tr_sub";
    public const string WIN_TR_EE = "win_tr_ee";
    public const string WIN_TR_TXT = "win_tr_txt";
    public const string WIN_TR_H = "win_tr_h";
    public const string WIN_TR_R = "win_tr_r";
    /// <summary>
    /// The existing comment gives the text; the key is win_tr_pf.
    /// </summary>
    public const string WIN_TR_PF = "win_tr_pf"; //Run the game on a Facebook link!



    #region profile info popup
    public const string WIN_NC_H = "win_nc_h";
    #endregion

    #region achievements
    /// <summary>
    /// This second achievements region uses w_ac_ values. These do not overlap with the win_am_ or
    /// win_a_ keys above.
    /// </summary>
    public const string ACHIEVEMENT_GROUP_COMMON = "w_ac_gcm";
    public const string ACHIEVEMENT_COMPLETE = "w_ac_cmp";
    public const string W_AC_HAC = "w_ac_hac";
    #endregion
    #region window delete progress / ace battle window
    /// <summary>
    /// The region covers two windows per its title, but all four keys share win_dp_.
    /// </summary>
    public const string WIN_DP_H = "win_dp_h";
    public const string WIN_DP_DS = "win_dp_ds";
    public const string WIN_DP_OB = "win_dp_ob";
    public const string WIN_DP_CS = "win_dp_cs";

    #endregion window delete progress
    #region Rank statuses
    public const string RS_BUILDER = "rs_builder";
    #endregion
    #region Button texts
    /// <summary>
    /// W_SAVE holds w_save, which is separate from WIN_SAVE's win_save in the general region below.
    /// </summary>
    public const string W_SAVE = "w_save";
    #endregion
    #region tooltips, info & etc
    public const string W_INPARTY = "w_inparty";
    #endregion
    #region tooltips, info & etc
    /// <summary>
    /// The general keys hold reusable words. A region with the same title sits just above it; the
    /// duplicate title has no effect on the fields.
    /// </summary>
    public const string WIN_PRICE = "win_price";
    public const string WIN_SHR = "win_shr";
    public const string WIN_STAT = "win_stat";
    public const string WIN_CONN = "win_conn";
    public const string WIN_YES = "win_yes";
    public const string WIN_NO = "win_no";
    public const string WIN_OK = "win_ok";
    public const string WIN_SWT = "win_swt";
    /// <summary>
    /// The field is abbreviated, but the value is the full word win_error; WIN_ERR_CODE extends it
    /// with _code.
    /// </summary>
    public const string WIN_ERR = "win_error";
    public const string WIN_ERR_CODE = "win_error_code";
    public const string WIN_WARN = "win_warn";
    public const string WIN_CL = "win_cl";
    public const string WIN_FR = "win_fr";
    public const string WIN_MX_S = "win_mx_s";
    public const string WIN_MN_S = "win_mn_s";
    public const string WIN_LVL = "win_lvl";
    /// <summary>
    /// WIN_LVL and WIN_LEVEL are two distinct keys, win_lvl and win_level.
    /// </summary>
    public const string WIN_LEVEL = "win_level";
    public const string WIN_LVL_MX = "win_lvl_mx";
    public const string WIN_TDAY = "win_tday";
    public const string WIN_TWEK = "win_twek";
    public const string WIN_HELLO = "win_hello";
    public const string WIN_CONTINUE = "win_continue";
    public const string WIN_DEFEAT = "win_defeat";
    public const string WIN_LOAD = "win_load";
    public const string WIN_BIND = "win_bind";
    public const string WIN_UNBIND = "win_unbind";
    public const string WIN_VICTORY = "win_victory";
    public const string WIN_PLAY = "win_play";
    public const string WIN_LOGIN = "win_login";
    public const string WIN_SAVE = "win_save";
    public const string WIN_EXP = "win_exp";
    public const string WIN_SHOW = "win_show";
    /// <summary>
    /// WIN_ULOCK and WIN_UNLOCK further down both hold win_ulock, so either field resolves to the
    /// same entry.
    /// </summary>
    public const string WIN_ULOCK = "win_ulock";
    public const string WIN_NAME = "win_name";
    public const string WIN_REWARD = "win_reward";
    public const string WIN_CANCEL = "win_cancel";
    public const string WIN_GRATZ = "win_gratz";
    public const string WIN_NEXT = "win_next";
    public const string WIN_SPDUP = "win_spdup";
    public const string WIN_BUY = "win_buy";
    public const string W_BUY_C = "w_buy_c";
    public const string WIN_CAP = "win_cap";//Capacity
    public const string WIN_GLD_TYPE = "win_glt";//Guild type
    public const string WIN_SCORE = "win_scr";
    public const string WIN_BCK = "win_bck";
    public const string WIN_NTF = "win_ntf";
    public const string WIN_RANK = "win_rank"; //rank promotion
    public const string WIN_UPG = "win_upg";
    public const string W_CLAIM = "w_claim"; //claim
    public const string W_SEND = "w_send";
    public const string W_CHECK = "w_check"; //check
    public const string W_INFO = "w_info"; //INFO
    public const string W_HELP = "w_help";
    public const string WIN_SERVER = "win_server";
    public const string WIN_DESCRIPTION = "win_desc";
    public const string WIN_SELECT = "win_sel";
    /// <summary>
    /// This field shares the value win_ulock with WIN_ULOCK. Changing one value would split them
    /// into two lookups.
    /// </summary>
    public const string WIN_UNLOCK = "win_ulock";
    public const string WIN_UPDATE = "win_update";
    public const string WIN_SOME = "win_some";
    public const string WIN_COMS = "win_coms";

    /// <summary>
    /// These three values are literal Roman numerals, not keys.
    /// </summary>
    public const string R_ONE = "I";
    public const string R_TWO = "II";
    public const string R_THREE = "III";
    #endregion
    #region Upgrade window
    public const string WIN_PS_HDR = "win_ps_hdr";
    public const string WIN_PS_MSG = "win_ps_msg";
    #endregion
    #region win_planets
    /// <summary>
    /// The planet keys use the wg_ prefix, each with an h and m pair per topic (nr, ex, rg).
    /// </summary>
    public const string WG_ACF_M = "wg_acf_m";
    public const string WG_NR_H = "wg_nr_h";
    public const string WG_NR_M = "wg_nr_m";
    public const string WG_EX_H = "wg_ex_h";
    public const string WG_EX_M = "wg_ex_m";
    public const string WG_RG_H = "wg_rg_h";
    public const string WG_RG_M = "wg_rg_m";

    /// <summary>
    /// The remaining planet keys use w_pl_; the first and third segments of W_PL_FATSM are
    /// explained by its comment.
    /// </summary>
    public const string WIN_PS_SW = "win_ps_sw"; // Unlock new area
    public const string W_PL_RW = "w_pl_rw";
    public const string W_PL_RE = "w_pl_re";
    public const string W_PL_U = "w_pl_u";
    public const string W_PL_UPG = "w_pl_upg";
    public const string W_PLANET_LEARNNEXT = "w_pl_ln";
    public const string W_PL_FTH = "w_pl_fth"; //first time hint header
    public const string W_PL_FTM = "w_pl_ftm"; //first time hint message
    public const string W_PL_FATSM = "w_pl_fatsm"; //first area third section (tasks) message
    #endregion
    #region wait for answer

    /// <summary>
    /// These two fields use PascalCase names, unlike the rest of the class. Their values still
    /// follow the lowercase key form.
    /// </summary>
    public const string WinAnotherClient = "win_another_client";
    public const string WinReload = "win_reload";
    public const string W_W_H = "w_w_h";
    public const string W_W_M = "w_w_m";

    #endregion
    #region Log sender & reporter
    /// <summary>
    /// The log sender keys use win_ls_; win_ls_m2 is a separate key from win_ls_m.
    /// </summary>
    public const string WIN_LS_H = "win_ls_h";
    public const string WIN_LS_L = "win_ls_l";
    public const string WIN_LS_L_THX = "win_ls_l_thx";
    public const string WIN_LS_M = "win_ls_m";
    public const string WIN_LS_M2 = "win_ls_m2";
    /// <summary>
    /// The reporter keys use win_rs_. They do not overlap with the win_r_ values further down.
    /// </summary>
    public const string WIN_RS_H = "win_rs_h";
    public const string WIN_RS_WAR = "win_rs_war";
    public const string WIN_RS_F = "win_rs_f";
    public const string WIN_RS_FPS = "win_rs_fps";
    public const string WIN_RS_R = "win_rs_r";
    #endregion
    #region send button stuff
    /// <summary>
    /// The send keys use win_sfa_; qth and qthh are separate keys, as are qtm and qthm.
    /// </summary>
    public const string WIN_SFA_PC = "win_sfa_pc";
    public const string WIN_SFA_QTH = "win_sfa_qth";
    public const string WIN_SFA_QTM = "win_sfa_qtm";
    public const string WIN_SFA_QTHH = "win_sfa_qthh";
    public const string WIN_SFA_QTHM = "win_sfa_qthm";
    public const string WIN_SFA_ALL = "win_sfa_all";
    public const string WIN_SFA_DATA = "win_sfa_data";
    #endregion
    #region confirm re-log
    public const string WIN_CR_H = "win_cr_h";
    public const string WIN_CR_M = "win_cr_m";
    #endregion
    #region barracks
    /// <summary>
    /// The barracks keys use win_am_ as the first achievements region does. The suffixes ch, d, s,
    /// n, o and ub keep them distinct from sl and w.
    /// </summary>
    public const string WIN_AM_CH = "win_am_ch";
    public const string WIN_AM_D = "win_am_d";
    public const string WIN_AM_S = "win_am_s";
    public const string WIN_AM_N = "win_am_n";
    public const string WIN_AM_O = "win_am_o";
    public const string WIN_AM_UB = "win_am_ub"; //unlock button
    #endregion barracks
    #region mailbox
    /// <summary>
    /// The mailbox keys split between win_mail_b_ and win_inb_; the custom, br and starter entries
    /// each come as an h and m pair.
    /// </summary>
    public const string WIN_MAIL_B_INBOX = "win_mail_b_inbox";
    public const string WIN_MAIL_B_PLANET = "win_mail_b_planet";
    public const string WIN_INB_S = "win_inb_s"; // subject field
    public const string WIN_INB_TXT = "win_inb_txt"; // message field
    public const string WIN_INB_FU = "win_inb_fu"; // from user
    public const string WIN_INB_CUSTOM_H = "win_inb_custom_h";
    public const string WIN_INB_CUSTOM_M = "win_inb_custom_m";
    public const string WIN_INB_BR_H = "win_inb_br_h";
    public const string WIN_INB_BR_M = "win_inb_br_m";
    public const string WIN_INB_STARTER_PACK_H = "win_inb_starter_h";
    public const string WIN_INB_STARTER_PACK_M = "win_inb_starter_m";
    public const string WIN_INB_CR = "win_inb_cr"; // scenario received
    #endregion mailbox

    #region LDscenarios
    /// <summary>
    /// The scenario keys use three sub-prefixes, win_ld_cd_, win_ld_lod_ and win_ld_lnd_.
    /// </summary>
    public const string WIN_LD_CD_BN = "win_ld_cd_bn";
    public const string WIN_LD_CD_BO = "win_ld_cd_bo";
    public const string WIN_LD_CD_HD = "win_ld_cd_hd";
    public const string WIN_LD_CD_ND = "win_ld_cd_nd";
    public const string WIN_LD_CD_OD = "win_ld_cd_od";
    public const string WIN_LD_LOD_CV = "win_ld_lod_cv"; //lodcv
    public const string WIN_LD_LOD_HD = "win_ld_lod_hd";
    public const string WIN_LD_LOD_LTD = "win_ld_lod_ltd";
    public const string WIN_LD_LOD_WR = "win_ld_lod_wr";
    public const string WIN_LD_LND_HD = "win_ld_lnd_hd";
    public const string WIN_LD_LND_L = "win_ld_lnd_l";
    public const string WIN_LD_LND_LTOD = "win_ld_lnd_ltod";
    public const string WIN_LD_LND_WR = "win_ld_lnd_wr";
    public const string WIN_LD_LND_LC = "win_ld_lnd_lc";
    public const string WIN_LD_LND_WC = "win_ld_lnd_wc";
    #endregion LDscenarios
    #region R M F NF Sb Ss
    /// <summary>
    /// Each of the r_m, r_f and r_nf groups has h, m and b variants. win_s_ni stands apart from
    /// them.
    /// </summary>
    public const string WIN_R_M_H = "win_r_m_h";
    public const string WIN_R_M_M = "win_r_m_m";
    public const string WIN_R_M_B = "win_r_m_b";
    public const string WIN_R_F_H = "win_r_f_h";
    public const string WIN_R_F_M = "win_r_f_m";
    public const string WIN_R_F_B = "win_r_f_b";
    public const string WIN_R_NF_H = "win_r_nf_h";
    public const string WIN_R_NF_M = "win_r_nf_m";
    public const string WIN_R_NF_B = "win_r_nf_b";
    public const string WIN_S_NI = "win_s_ni";
    #endregion R M F NF Sb Ss
    #region WIN_SH_
    /// <summary>
    /// The shop title and message keys use w_sh_, while bonus and disable use win_sh_.
    /// </summary>
    public const string W_SH_BLD = "w_sh_bld"; // shop builidngs title
    public const string W_SH_MB = "w_sh_mb"; // shop messages (skills. hp etc.)
    public const string WIN_SH_BON = "win_sh_bon"; // bonus
    public const string WIN_SH_DIS = "win_sh_dis"; // disable
    #endregion WIN_SH_
    #region decors strings
    /// <summary>
    /// The value keeps upper-case letters (b_Decoration_Warning), so it must be copied with the
    /// same capitalisation.
    /// </summary>
    public const string B_DECORATION_WARNING = "b_Decoration_Warning";
    #endregion

    #region WIN_SH_
    /// <summary>
    /// The value is ba_StatisticForAll, mixed case with a ba_ prefix, unlike the win_st_ keys that
    /// follow. The region reuses the WIN_SH_ title from above.
    /// </summary>
    public const string WIN_ST_H = "ba_StatisticForAll"; //statistic battle
    public const string WIN_ST_HR = "win_st_hr";//copied from leaderboards
    public const string WIN_ST_LG = "win_st_lg";
    public const string WIN_ST_KS = "win_st_ks"; 
    public const string WIN_ST_DS = "win_st_ds";
    public const string WIN_ST_DM = "win_st_dm";
    public const string WIN_ST_HL = "win_st_hl";
    public const string WIN_ST_SP = "win_st_sp";
    #endregion WIN_SH_
    #region GenericMessages
    /// <summary>
    /// The generic message keys use three-letter forms with gld_, pt_ and fr_ prefixes. The
    /// comments give the text with its {0} and {1} slots.
    /// </summary>
    public const string GLD_AC = "gld_ac"; //Accepted your request to guild's friends."
    public const string GLD_DC = "gld_dc"; //Declined your request to guild's friends."
    public const string GLD_IV = "gld_iv"; //Guild friends {0} invites you to do scenarios together."
    public const string PT_NO = "pt_no"; //You've not been invited to parties"
    public const string PT_IV = "pt_iv"; //Hero {0} invites you to party {1}. Do you wish to join?
    public const string PT_OF = "pt_of"; //You were removed from the party by {0}
    /// <summary>
    /// The existing comments show line breaks and a party code inside the join and leave messages.
    /// </summary>
    public const string PT_JN = "pt_jn"; //Hero {0} joined your party \n Code:{1}
    public const string PT_LF = "pt_lf"; //Hero {0} left your party \n Code: {1}
    public const string PT_RJ = "pt_rj"; //You've been removed from the party by leader.
    public const string FR_ACCEPTED = "fr_accepted";
    public const string FR_INVITE = "fr_invite"; //{user} wants to be your friend, would you like to accept the invite?
    #endregion
    #region tips
    public const string WIN_TRY_AGAIN = "win_try";
    public const string WIN_YOU = "win_you";
    #endregion
    #region build shop
    /// <summary>
    /// The value uses the tut_ prefix, even though the field name is TU_WSAD.
    /// </summary>
    public const string TU_WSAD = "tut_wsad"; //Please, press (w,s,a,d) to position building. Press mouse left button to span building.
    public const string WIN_BUILDSHOP_BUILDINGS = "win_bs_bd"; // Buildings
    public const string WIN_BLDSHOP_EDIT = "win_bs_ed"; // Edit
    public const string WIN_BUILDSHOP_PLACE_ON_GREEN_SQUARE = "win_bs_plg";
    /// <summary>
    /// The no cells key uses w_bs_ while its neighbours use win_bs_.
    /// </summary>
    public const string WIN_BUILDSHOP_NOCELLS = "w_bs_nc";
    #endregion
    #region planets
    public const string W_PLE_SPEC = "w_ple_spec";
    public const string W_PLE_CNLC = "w_ple_cnlc";//cant load newly created planet
    /// <summary>
    /// These three keys keep mixed case in the middle segment (ShowelsGet), which must be copied
    /// exactly.
    /// </summary>
    public const string W_PLE_SHOWELSGET_D = "w_ple_ShowelsGet_d";//ShowelsGet_m You would receive {0} crystals for this sales request. Once it will be signed, the tile, you’ve ordered, would renovate.
    public const string W_PLE_SHOWELSGET_H = "w_ple_ShowelsGet_h";//Showels Get
    public const string W_PLE_SHOWELSGET_A = "w_ple_ShowelsGet_a";//Sell area
    #endregion
    #region research
    public const string WIN_RE_H = "win_re_h";
    public const string WIN_RE_D = "win_re_d";
    #endregion
    #region battle
    /// <summary>
    /// The battle keys use win_bg_ for the window and w_at_ for the confirmation keys; WIN_AT_W
    /// uses win_at_.
    /// </summary>
    public const string WIN_BG_H = "win_bg_h";
    public const string WIN_BG_QI = "win_bg_qi"; //Quick Invite
    public const string WIN_BG_YOURS = "win_bg_yours";
    public const string WIN_BG_S = "win_bg_s";
    public const string WIN_BG_CONF = "win_bg_conf";
    public const string W_AT_RF = "w_at_rf";
    public const string W_AT_CF = "w_at_cf";
    public const string W_AT_NCF = "w_at_ncf";
    public const string WIN_AT_W = "win_at_w";
    #endregion battle
    #region Win/Loss
    public const string W_AT_ERR = "w_at_err";
    #endregion
    #region delete scenario
    /// <summary>
    /// The delete scenario keys use w_gc_, and the field names give no hint of that prefix.
    /// </summary>
    public const string W_GC_M = "w_gc_m";
    public const string W_GC_H = "w_gc_h";
    #endregion
    #region reset user
    public const string W_RU_H = "w_ru_h";
    #endregion
    #region bind user social
    public const string W_GU_H = "w_gu_h";
    #endregion
    #region win statistic
    public const string W_ST_S = "w_st_s";
    #endregion
    #region win live help
    public const string W_LH_BS = "w_lh_bs";
    public const string W_LH_PB = "w_lh_pb";
    public const string W_LH_IU = "w_lh_iu"; // invite user
    #endregion
    #region win large tutorial
    public const string W_LT_UP = "w_lt_up";
    public const string W_LT_DHT = "w_lt_dht";
    #endregion
    #region win skill change
    /// <summary>
    /// The skill keys spell out the level in full words (expert, medium, newbie), while the header
    /// and t keys stay short.
    /// </summary>
    public const string WIN_SKILL_EXPERT = "win_skill_expert";
    public const string WIN_SKILL_MEDIUM = "win_skill_medium";
    public const string WIN_SKILL_NEWBIE = "win_skill_newbie";
    public const string WIN_SKILL_H = "win_skill_h";
    public const string WIN_SKILL_T = "win_skill_t";
    #endregion
    #region win profile
    /// <summary>
    /// This second profile region uses win_pr_. The first profile region uses win_pc_, so the two
    /// groups do not overlap.
    /// </summary>
    public const string WIN_PROFILE_ARENA_WINS = "win_pr_wins";
    public const string WIN_PROFILE_WINDOW_HEADER = "win_pr_wh";
    public const string WIN_PROFILE_HEADER = "win_pr_h";
    #endregion
    #region self training
    public const string WIN_EX_ST = "win_ex_st";
    public const string WIN_EX_STM = "win_ex_stm";
    public const string WIN_EX_PA = "win_ex_pa";
    /// <summary>
    /// The value is br_tut, sharing the battle royale prefix even though the field name starts with
    /// WIN_EX.
    /// </summary>
    public const string WIN_EX_HINT = "br_tut";

    #endregion

    /// <summary>
    /// This is a static field rather than const, so it is read at run time and any code may
    /// reassign it. It also cannot be used where C# requires a constant, such as a case label or an
    /// attribute argument.
    /// </summary>
    public static string WIN_CHR_RS = "win_chr_rs";

    #region win battle history
    /// <summary>
    /// The battle history keys use w_bh_ with short suffixes. The yl, yw, ydl and ydw values form
    /// two related pairs.
    /// </summary>
    public const string W_BH_YDL = "w_bh_ydl";
    public const string W_BH_YDW = "w_bh_ydw";
    public const string W_BH_YL = "w_bh_yl";
    public const string W_BH_YW = "w_bh_yw";
    public const string W_BH_A = "w_bh_a";
    public const string W_BH_PA = "w_bh_pa";
    public const string W_BH_PD = "w_bh_pd";
    public const string W_BH_AV = "w_bh_av";
    public const string W_BH_ALV = "w_bh_alv";
    public const string W_BH_PLY = "w_bh_ply";
    public const string W_BH_PLN = "w_bh_pln";
    public const string W_BH_RES = "w_bh_res";
    #endregion

    #region win save game
    /// <summary>
    /// The save game keys and the smashing window keys below both use w_sg_ but have different
    /// suffixes.
    /// </summary>
    public const string W_SG_H = "w_sg_h";
    public const string W_SG_M = "w_sg_m";
    public const string W_SG_MC = "w_sg_mc";
    #endregion

    /// <summary>
    /// These four are static fields, not const, so their values are read at run time and can be
    /// changed. WIN_D_REV holds br_res, not a win_d_ value.
    /// </summary>
    public static string WIN_D_RES = "win_d_res";
    public static string WIN_D_PEN = "win_d_penalty";
    public static string WIN_D_REV = "br_res";
    public static string WIN_D_SMASH = "win_d_smash";

    #region Detected smashing window
    public const string W_SG_SKT = "w_sg_skt";
    public const string W_SG_STT = "w_sg_stt";
    #endregion
    #region win slots
    /// <summary>
    /// The slot keys all use w_so_ with two-letter suffixes.
    /// </summary>
    public const string W_SO_SE = "w_so_se";
    public const string W_SO_RL = "w_so_rl";
    public const string W_SO_RW = "w_so_rw";
    public const string W_SO_NB = "w_so_nb";
    #endregion
    #region win_decorated_kill
    /// <summary>
    /// This is a static field whose value keeps an upper-case D (win_dk_Default). Its start matches
    /// the WIN_DK value below.
    /// </summary>
    public static string WIN_DK_DEFAULT = "win_dk_Default";
    #endregion

    #region win_dk
    /// <summary>
    /// This is a static field as well. Its value, win_dk, is exactly the leading part of
    /// WIN_DK_DEFAULT's value.
    /// </summary>
    public static string WIN_DK = "win_dk";
    #endregion
    #endregion
}
