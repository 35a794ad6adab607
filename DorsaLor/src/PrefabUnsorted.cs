/// <summary>
/// Enumerates named UI and icon entries, grouped by blank lines mostly by prefix or spell school.
/// No member has an explicit value, so values run consecutively from None at 0. The closing Count
/// member therefore equals the number of members before it, which lets it serve as a size or loop
/// bound over the entries. Blank lines only group entries and have no effect on numbering.
/// </summary>
public enum PrefabUnsorted
{
	/// <summary>
	/// None takes 0, so a default-initialized field of this type reads as None rather than as a
	/// real entry.
	/// </summary>
	None,

	/// <summary>
	/// LoaderSplash2 is 1, the first real entry; the Loader group covers values 1 through 10.
	/// </summary>
	LoaderSplash2,
	LoaderArenaSnow,
	LoaderArenaField,
	LoaderMineGold,
	LoaderMineAqvium,
	LoaderAttackPlanet,
	LoaderArenaMoba,
	LoaderArenaTrain,
	LoaderArenaFlag,
	LoaderArenaBattleRoyal,

	ScrBarTerrArena,
	ScrBarFlagArena,
	ScrArenaTeamDeathBar,

	BtnActive,
	BtnResources,
	BtnShields,
	BtnChgName,
    BtnBuilder,
	BtnJoystick,
	BtnSpell,
	BtnAction,
	BtnPopup,
	BgPlayerInfoEven,
	BgPlayerInfoOdd,
	BgPlayerInfoMy,
	DialogBubble,

	ChatButton,
	Timer,
	Request,
	PnlRequest,
	PnlActions,
	PnlTalents,
	PnlGroupInvite,
	PnlAchievementComplete,
	PnlPopup,
	ArenaPlayerInfo,

	ChatUserInfo,
	GuildPlayerInfo,
	GuildInfo,
	GuildBonusInfo,

	QuestInfo,
	QuestTask,
	QuestReward,

	ArenaIcon,
	MobPocket,

	IcoBuffEat,
	IcoMapBuffSpeed,
	IcoMapBuffArmor,
	IcoMapBuffDamage,
	IcoMapBuffRenew,

	IcoArcherRangeAttack,
	IcoArcherMassArrows,
	IcoArcherJumpShot,
	IcoArcherTrap,
	IcoArcherEvasion,
	IcoArcherDetonation,
	IcoArcherVolley,
	IcoArcherChains,
	IcoArcherSniperShot,
	IcoArcherShadowHunter,

	IcoThirstOfBlood,
	IcoBloodLifeSteal,
	IcoBloodScream,
	IcoBloodLink,
	IcoBloodShield,
	IcoBloodBats,
	IcoBloodBoil,
	IcoBloodWave,
	IcoBloodControl,
	IcoBloodVampire,

	/// <summary>
	/// IcoFireBall is 71, and this group ends with IcoFireSpray at 83.
	/// </summary>
	IcoFireBall,
	IcoFireWall,
	IcoFireWave,
	IcoFireBoost,
	IcoFireRings,
	IcoFireShield,
    IcoFireMortar,
    IcoFirePillarOfFlame,
    IcoFirePhoenix,
    IcoFireBeam,
    IcoFirePyroblast,
	IcoDragon,
	IcoFireSpray,

	IcoElectricBall,
	IcoElectricLightning,
	IcoElectricRush,
	IcoElectricCage,
	IcoElectricTower,
	IcoElectricRing,
	IcoElectricSpear,
	IcoElectricGun,
	IcoElectricClone,
	IcoElectricWave,
	IcoElectricShield,
	IcoElectricPush,

	IcoFrostBall,
	IcoFrostVolleyOfIce,
	IcoFrostIceWall,
	IcoFrostIceRoad,
	IcoFrostShield,
	IcoFrostCrystalization,
	IcoFrostIceStorm,
	IcoFrostIceBomb,
	IcoFrostNova,
	IcoFrostBlizzard,
	IcoFrostSnowBall,
	IcoFrostMassCrystalization,
	
	IcoNinjaAttack,
	IcoNinjaAutoAttack,
	IcoNinjaAttackPoison,
	IcoNinjaSecondAttack,
	IcoNinjaStealth,
	IcoNinjaBladeDance,
	IcoNinjaSmokeGrenade,
	IcoNinjaShuriken,
	IcoNinjaSomersault,
	IcoNinjaStealth2,
	IcoNinjaShadowAttack,
	IcoNinjaJudgment,
	IcoNinjaKick,
	IcoNinjaMassStealth,
	
	/// <summary>
	/// IcoIncSpeedPassive stands alone at 122, between the Ninja group ending at 121 and the
	/// Warrior group starting at 123.
	/// </summary>
	IcoIncSpeedPassive,
	
	IcoWarriorAttack,
	IcoWarriorSpearThrow,
	IcoWarriorCharge,
	IcoWarriorShieldBash,
	IcoWarriorShieldCover,
	IcoWarriorLastStand,
	IcoWarriorReflection,
	IcoWarriorOnslaught,
	IcoWarriorScream,
	IcoWarriorRush,
	IcoWarriorHymn,
	IcoWarriorRegeneration,
    IcoWarriorBlock,
	
	IcoWaterBall,
	IcoWaterWave,
	IcoWaterSphere,
	IcoWaterWaveForm,
    IcoWaterCleanse,
	IcoWaterShield,
	IcoWaterKarmaShield,
	IcoWaterCloud,
	IcoWaterBomb,
	IcoWaterSpray,
	IcoWaterHealingWave,
    IcoWaterHealingRain,

    /// <summary>
    /// The Earth group is the largest block, with 19 entries numbered 148 to 166.
    /// </summary>
    IcoEarthBalls,
    IcoEarthLoosen,
    IcoEarthPush,
    IcoEarthUndergroundWalk,
    IcoEarthShield,
    IcoEarthFall,
    IcoEarthStones,
    IcoEarthStoneRun,
    IcoEarthLastWord,
    IcoEarthShake,
    IcoEarthShakeStun,
    IcoEarthStonesStun,
    IcoEarthCocoon,
    IcoEarthCocoonSlowdown,
    IcoEarthCactus,
    IcoEarthRoots,
    IcoEarthRootsDebuff,
	IcoEarthRun,
	IcoEarthWorm,

    IcoDruidBodyguard,
    IcoDruidEarthShield,
    IcoDruidGladeOfFlowers,
    IcoDruidLeaves,
    IcoDruidLifeLink,
    IcoDruidPollen,
    IcoDruidRoots,
    IcoDruidTreeOfLife,
    IcoDruidVine,
    IcoDruidAttack,

	IcoReturnToTheShip,
	
	IcoCrystals,
	IcoTrap,
	IcoTime,
	IcoFire,
	IcoWater,
	IcoHuman,
	
	WinOpen,
	WinClose,
	
	BtnShop,
	
	MobWave,
	MobWaveNew,
	ChatMessage,
	
	BtnTalLearn,
	
	IcoSpell,
	IcoSpellSomersault,
	IcoSpellCharge,
	IcoSpellPrice,
	IcoBuff,
	
	PnlPartyIsReady,
	PnlForumMessage,
	
	TglChar,
	TglCharSmall,
	
	MobInfo,
	PickCharInfo,
	IcoEnergy,
	ObjLifeStripe,
	
	Tutorial,
	
	TalentGridNew,
	VisualGridNew,
	TalentArrowNew,
	
	BtnTalent,
	BtnMateChat,
	
	GUIGestures,
	
	LeaguePlayerInfo,
	LeagueGuildInfo,
	LeaguePVEInfo,
	
	ArenaMapDefense,
	ArenaMapMob,
	ArenaMapChar,
	ArenaMapGobHouse,
	ArenaMapCart,
	ArenaMapStatStr,
	ArenaMapStatFn,
	ArenaMapFlag,
	
	GUIPing,
	
	GuiFriendEntry,
	GuiFriendEntrySmall,
	GuiGuildmateEntrySmall,
	
	BattleAnnounce,
	GuiMessageStack,
	LanguageSelect,
	ResolutionSelect,
	AccountSelect,
	ChatRoomSelectInfo,
	
	AchievementInfo,
	TglAchievementGroup,
	ArenaSelectInfo,
	
	ProfileHeroStat,
	AchievementPanel,
	
	/// <summary>
	/// Count is 237, covering 236 real entries plus None at 0. Adding a member anywhere above
	/// raises Count by one. Inserting it anywhere other than just before Count also shifts the
	/// value of every later member by one.
	/// </summary>
	Count,

}
