/*
 * Turns game enum values into the strings used as prefab names, asset and window paths, and
 * display or lookup keys, and joins short strings through one reused builder. Each lookup method
 * casts its enum argument to int and reads one static string array, and no method here writes to
 * those arrays, so lookups share nothing but the tables themselves. The GetConcatString overloads
 * all share m_Builder: each clears it, appends its pieces, and returns a copy. The int overloads
 * convert the number and then forward to a string overload. Hero paths are either read from a
 * table or built from text at call time. The Replace helpers work on a private builder for each
 * call, so they never touch the shared one.
 */
using System.Text;
using DorsaLor.Network;

/// <summary>
/// Maps game enums to their display, prefab or asset names through parallel string tables, and
/// joins strings in one shared buffer. Every table is indexed by casting the enum to int. Entry
/// order must match the enum's declared order, and inserting or removing an entry shifts every name
/// after it. A value below 0 or at or past the table length throws IndexOutOfRangeException.
/// </summary>
public static class StringBuffer
{
    /// <summary>
    /// One builder shared by all GetConcatString overloads. Only one call may use it at a time:
    /// calls from two threads at once would clear and fill it between each other and mix their
    /// pieces. The 300 is only a starting capacity, and longer results make it grow.
    /// </summary>
    static StringBuilder m_Builder = new StringBuilder(300);

    /// <summary>
    /// Indexed by PrefabSpellsCommon. Names are grouped by school with each "Enemy" variant next to
    /// its base name, but they are not looked up by pairing. Only the position counts, so keep new
    /// names in step with the enum. The trailing "Count" entry means a Count member in the last
    /// position of the enum still yields a string instead of throwing.
    /// </summary>
    static string[] m_PrefabSpellsCommon = new string[]
    {
        "MobAppearEffect", 
        "Teleport_Effect",
        "Teleport_Effect_Sound",
        "Teleport_Effect_UI",
        "MobAppearSoundStart", 
        "MobAppearSoundEnd", 

        "FireBall", 
        "FireBallEnemy",
        "FireWall", 
        "FireWallEnemy", 
        "BoostSprint", 
        "BoostSprintEnemy", 
        "BoostSlash", 
        "BoostSlashEnemy", 
        "FireShield", 
        "FireShieldEnemy", 
        "FireDebuff", 
        "FireDebuffEnemy", 
        "FireBallHitMob", 
        "FireBallHitMobEnemy", 
        "FireBallHitMobDirected", 
        "FireBallHitMobDirectedEnemy", 
        "FireBallHitNoSound", 
        "FireBallHitNoSoundEnemy", 

        "FireWaveImpact", 
        "FireSpray", "FireSprayEnemy", 
        "FireWave", "FireWaveEnemy", 
        "FireRings", "FireRingsEnemy", 
        "MortarEffect", "MortarEffectEnemy", 
        "MortarShell", 
        "MortarExplosion", 
        "PillarOfFlameEffect", 
        "PillarOfFlame", "PillarOfFlameEnemy", 
        "Phoenix_Preparation", 
        "Phoenix_Explosion", 
        "FireZone", 
        "FireBeam", "FireBeamEnemy", 
        "FireBeamEffect", "FireBeamEffectEnemy", 

        "PillarWarningRing", "PillarWarningRingEnemy", 
        "PhoenixWarningRing", "PhoenixWarningRingEnemy", 
        "MortarWarningRing", "MortarWarningRingEnemy", 

        "FirePyroblastExplosion", 
        "FirePyroblastGlow", 
        "FirePyroblastProjectile", 
        "FirePyroblastRingEnemy",
        "FirePyroblastEffect", 
        "ElectricBall", 
        "ElectricBallEnemy",
        "EB_Hit",
        "EB_Explosion", 
        "Lightning", 
        "LightningEnemy", 

        "ElectricRush", 
        "ElectricRushEnemy", 

        "ElectricCage", 
        "ElectricCageEnemy", 
        "ElectricCageEffect", 
        "ElectricTower", 
        "ElectricTowerEnemy", 
        "ElectricTowerCharge", 
        "ElectricTowerChargeEnemy", 
        "ET_Place", 
        "ET_PlaceEnemy", 
        "ElectricRing", 
        "ElectricRingEnemy", 
        "ElectricRingEffect", 
        "ElectricRingEffectEnemy", 
        "ElectricSpear", 
        "ElectricSpearEnemy",
        "ElectricSpearCharge", 
        "ElectricSpearChargeEnemy",
        "ElectricSpearStun", 
        "ElectricSpearStunEnemy",
        "ElectricGun", 
        "ElectricGunShoot",
        "ElectricGunDisappear",
        "ElectricGunEnemy", 
        "ElectricGunShootEnemy",
        "EG_Hit",
        "EG_Explosion", 
        "ElectricClone", 
        "ElectricCloneDisappear", 
        "ElectricCloneDisappearEnemy", 
        "ElectricCloneEffect", 
        "ElectricCloneEffectEnemy",
        "ElectricCloneEffectCopy",
        "ElectricCloneEffectCopyEnemy", 
        "ElectricEffect", 
        "ElectricWave", 
        "ElectricWaveEnemy", 
        "ElectricMuzzle", 
        "ElectricShield", 
        "ElectricBigSpark", 
        "ElectricBigSparkLoop",
        "ElectricPush", 
        "ElectricPushEnemy",
        "ElectricWaterEffect", 

        "ArcherOneArrow", "ArcherOneArrowEnemy", 
        "ArcherBigArrow", "ArcherBigArrowEnemy", 
        "ArcherArrowExplosion", "ArcherArrowExplosionEnemy", 
        "ArcherChains", "ArcherChainsEnemy", 
        "ArcherChainsEffect", "ArcherChainsEffectEnemy", 
        "ArcherSniperBall", "ArcherSniperBallEnemy", 
        "ArcherSniperShot", "ArcherSniperShotEnemy", 
        "ArcherTrap", 
        "ArcherTrapExplosion", 
        "ArcherVolleyArrow", "ArcherVolleyArrowEnemy", 
        "ArcherVolleyZone", "ArcherVolleyZoneEnemy", 
        "ArcherVolleyBall", 
        "ArcherVolleyEffect", "ArcherVolleyEffectEnemy", 
        "ArcherSniperHit", "ArcherSniperHitEnemy", 
        "ArcherEvasion", 
        "ArcherDetonationExplosion", "ArcherDetonationExplosionEnemy", 
        "ArcherDetonationEffect", "ArcherDetonationEffectEnemy", 
        "Archer_SplashGreen", "Archer_SplashGreenEnemy", 
        "Archer_SplashYellow", "Archer_SplashYellowEnemy", 
        "ArcherVolleyWarnRing", "ArcherVolleyWarnRingEnemy", 
        "Archer_Jumpshot_Hit", "Archer_Jumpshot_HitEnemy", 
        "ArcherMassArrow", "ArcherMassArrowEnemy", 
        "ArcherTrapRing", "ArcherTrapRingEnemy", 
        "ShadowDebuff", 
        "ArrowHitTargetSound", 

        "WarriorSpear", "WarriorSpearEnemy",
        "WarriorAggroRing", "WarriorAggroRingEnemy",
        "WarriorScreamEffect", "WarriorScreamEffectEnemy",
        "Warrior_Onslaught",
        "Warrior_OnslaughtHit",
        "Warrior_Charge",
        "Warrior_Reflection", "Warrior_ReflectionEnemy",
        "Warrior_Hymn",
        "Warrior_Scream",
        "Warrior_LastStand", "Warrior_LastStandEnemy",
        "WarriorHitEffect", "WarriorHitEffectEnemy",
        "WarriorShieldHitEffect", "WarriorShieldHitEffectEnemy",
        "WarriorShieldReflectEffect", "WarriorShieldReflectEffectEnemy",
        "WarriorShieldWave", "WarriorShield", "WarriorShieldEnemy",
        "WarriorHymnEffect",
        "WarriorAutoAttackSound",

        "MobMeleeEffect", 
        "MobSiegeEffect",

        "TreeStone",
        "ThrowingStone", 

        "NinjaBlink",

        "SecondAttack", "SecondAttackEnemy", 

        "SmokeGrenade",
        "AttackSound1", "AttackSound2", "AttackSound3",
        "StealthSound",
        "SAReturnSound",
        "ShurikenHit", 
        "ShurikenAim", 
        "ShurikenAimHit", 
        "SmokeGrenadeExplosion", 
        "BladeDance", "BladeDanceEnemy", 
        "ShadowAttack", "ShadowAttackHit", "ShadowAttackEnemy", "ShadowAttackHitEnemy", 
        "Judgment", 
        "Somersault", "SomersaultEffect", 
        "InvisibleRing", 
        "JudgementShadowRing", 
        "NinjaAttack1Effect", "NinjaAttack2Effect", "NinjaAttack3Effect", 
        "NinjaAttack1EffectEnemy", "NinjaAttack2EffectEnemy", "NinjaAttack3EffectEnemy",
        "NinjaAutoAttackSound",
        "NinjaHitEffect", "NinjaHitEffectEnemy",
        "NinjaUltraHit", "NinjaUltraHitEnemy",
        "NinjaHitEffectJudgment", "NinjaHitEffectJudgmentEnemy",
        "PoisonEffect",
        "NinjaKickProjectile", 
        "NinjaKickGlow", "NinjaKickGlowEnemy", 

        "FrostBall",
        "FrostBallEnemy",
        "FrostBallExplosion", 
        "FrostBallExplosionDirected",
        "FrostBallExplosionNoSound", 
        "FrostBallDisappear",
        "FrostNova", 
        "FrostSnowBall",
        "FrostSnowBallAppear",
        "FrostSnowBallExplosion",
        "IceWall",
        "FrostIceWallCrackAnimation",
        "IceWallMeltVape",
        "FrostIce",
        "FrostIceEnemy",
        "FrostBlizzard",
        "FrostBlizzardNoSound",
        "FrostBlizzardRing",
        "FrostBlizzardRingEnemy",
        "FrostValleyIcicle",
        "FrostValleyIcicleEnemy",
        "FrostValleyIcicleDisappear", 
        "FrostValleyIcicleExplosion",
        "FrostValleyIcicleExplosionDirected",
        "FrostValleyIcicleExplosionNoSound",
        "FrostValleyIcicleFake",
        "FrostVolleyArrow",
        "FrostShield",
        "FrostShieldAppear",
        "FrostShieldExplosion",
        "FrostShieldEnemy",
        "FrostShieldAppearEnemy",
        "FrostShieldExplosionEnemy",
        "FrostIceStorm", 
        "FrostIceStormSpellRing",
        "FrostIceStormWarnRing",
        "FrostIceStormWarnRingEnemy",
        "FrostBomb",
        "FrostBombExplosion",
        "FrostBombPlace",
        "FrostCrystallization",
        "FrostCrystallizationEnemy",
        "FrostCrystallizationAppear", 
        "FrostCrystallizationDisappear",
        "FrostCrystallizationDisappearEnemy",
        "Freeze",
        "FreezeExpl",
        "MassCrystallizationIce",
        "MassCrystallizationVape",
        "MassCrystallizationBomb",
        "MassCrystallizationExplosion",
        "MassCrystallizationPlace",
        "FrostHail",
        "FrostHailPart",
        "FrostHailPartExpl",

        "WaterBall", 
        "WaterBallEnemy",
        "WaterBallExplosion", 
        "WaterBallExplosionEnemy",
        "WaterBallExplosionDirected", 
        "WaterBallExplosionDirectedEnemy",
        "WaterBallExplosionNoSound", 
        "WaterBallExplosionNoSoundEnemy",
        "WaterHeal", 
        "WaterHealEnemy",
        "WaterCharge",
        "WaterSlowdown", 
        "WaterSlowdownEnemy",
        "WaterWave", 
        "WaterWaveEnemy",
        "WaterWaveForm", 
        "WaterWaveFormEnemy",
        "WaterArmor",
        "WaterSpray", 
        "WaterSprayEnemy",
        "WetEffect",
        "WaterSphere", "WaterSphereBall", "WaterSphereBallEnemy",
        "WaterSphereDebuff", "WaterSphereDebuffEnemy",
        "KarmaShield", 
        "Cloud", 
        "CloudEnemy",
        "WaterBombEffect", 
        "WaterBombEffectEnemy",
        "WaterBombExplosion", 
        "WaterBombExplosionEnemy",
        "WaterZone", 
        "WaterZoneEnemy",
        "WaterSphereZone", 
        "WaterSphereZoneEnemy",
        "CleanseZone", 
        "CleanseZoneEnemy",
        "HealingRainCollider",
        "WaterHealingRain_Effect",
        "WaterHealingRain_Rain",
        "WaterHealingRain_RainSphere",
        "Water_HealingWave", 
        "Water_HealingWaveEnemy",
        "WaterWaveRing",

        "EarthPush", 
        "EarthPushEnemy", 
        "EarthBall_Big", 
        "EarthBall_BigEnemy", 
        "EarthBall", 
        "EarthBallEnemy",
        "EarthBall_Fake", 
        "EarthBall_FakeEnemy", 
        "EarthBallRun", 
        "EarthBallRunEnemy",
        "EarthStone",
        "EarthStoneAppear",
        "EarthStoneAppearEnemy",
        "EarthStonesRing",
        "EarthStonesRingEnemy",
        "EarthStoneDisappear",
        "EarthStoneRunDisappear",
        "EarthBallDisappear",
        "EarthBallDisappearBig",
        "EarthBallExplosion", 
        "EarthBallExplosionEnemy",
        "EarthBallExplosionBig", 
        "EarthBallExplosionBigEnemy",
        "EarthBallExplosionDirected", 
        "EarthBallExplosionDirectedEnemy",
        "EarthBallAppearLoosen",
        "EarthBallAppearLoosenEnemy",
        "EarthBallAppearEarthFallFirst",
        "EarthBallAppearEarthFallFirstEnemy",
        "EarthBallAppearEarthFallSecond",
        "EarthBallAppearEarthFallSecondEnemy",
        "EarthLastWordEffect", 
        "EarthLastWordEffectEnemy", 
        "EarthLoosenAnimation", 
        "EarthFallAnimation", 
        "Mage_Underground",
        "EarthRunEffect", "EarthRunEffectEnemy", "EarthRunAppear", "EarthRunAppearEnemy",
        "EarthUndergroundWalkEffectIn", "EarthUndergroundWalkEffectOut", "EarthUndergroundWalkEffectInEnemy", "EarthUndergroundWalkEffectOutEnemy",
        "EarthFallWarnRing", "EarthFallWarnRingEnemy", "EarthRunStone",
        "WormTrigger",
        "EarthWormHead", "EarthWormBody", "EarthWormTail", "EarthWormAppear", "EarthWormDisappear",
        "EarthWormHeadEnemy", "EarthWormBodyEnemy", "EarthWormTailEnemy", "EarthWormAppearEnemy",  "EarthWormDisappearEnemy",
        "EarthBallLava", "EarthBallLavaExplosion",  "EarthBall_BigLava", "EarthBall_BigLavaExplosion",  "EarthBallRunLava", "EarthStoneRunDisappearLava",
       
        "Lamia_Bats", 
        "Lamia_BloodBoil", "Lamia_BloodBoilEffect", 
        "Lamia_BloodControl", 
        "Lamia_BloodLink_Ring", "Lamia_BloodLink_Stream",
        "Lamia_BloodShield", 
        "Lamia_HandEffect", "Lamia_LifeSteal", "Lamia_LifeStealProjectile",
        "Lamia_PassiveBuff", 
        "Lamia_Scream", 
        "Lamia_Vampire", 
        "Lamia_Wave", "Lamia_WaveFollow",
        "Lamia_Ring",
        "BloodCharge",
        "BloodBats", 
        "BloodVampire", "BloodVampireEnemy",
        "HealArea", "HealAreaSphere", 
        "Thorn", 

        "Druid_Ring", 
        "Druid_LifeLink", "Druid_LifeLinkStream", 
        "Druid_FlyingLeaves",
        "Druid_GladeOfFlowers_Flowers","Druid_GladeOfFlowers_Ring",
        "Druid_NatureShield",
        "Druid_Pollen", "Druid_Pollen_onEnemy", 
        "Druid_Roots", "Druid_Roots_Ring", 
        "Druid_TreeOfLife",  "Druid_TreeOfLife_Ring", 
        "Druid_Vine_Projectile", 
        "Druid_BallFake", "Druid_Ball", 

        "DruidFlyingFlower",
        "DruidBuffFlower", "DruidBuffFlowerEnemy",
        "Druid_Heal",
        "Druid_Damage",

        "Tornado",
        "AirBlow",
        "FrostArea",
        "MortairBall", "MortairPuff", 
        "MagicBall", 
        "MagicBallExplosion", 
        "MagicBallExplosionDirected",
        "ExplosionTrace",
        "BuildingExplosion", 
        "Ice_1", "Ice_2", "Ice_3",
        "FrostShot",
        "Vape",
        "VapeFrost",
        "VapeFrostNoSound",
        "VapeNoSound",
        "DebuffFrostSlowdown",
        "VapeBlood",
        "MOBA_TowerAttack", "MOBA_TowerAttackEnemy",

        "Goblin_Explosion", 
        "Goblin_Afterburner",
        "Goblin_Attack",
        
        "CastingSpell", 
        "Jump", "JumpStart", 
        "AOE_Circle_Blue",
        "AOE_Circle_Red",
        "AoE_Fire_Arrow_Enemy",
        "AoE_Fire_Arrow_Friend",
        "Aoe_Tracker_Arrow_Blue",
        "Aoe_Tracker_Arrow_Red",
        "Aoe_Tracker_Circle_And_Line_Blue",
        "Aoe_Tracker_Circle_And_Line_Red",
        "Aoe_Tracker_Circle_Blue",
        "Aoe_Tracker_Circle_Red",
        "ArcherJumpShotCharging",
        "ArcherJumpShotChargingEnemy",
        "ArcherJumpShotExplosion",
        "ArcherJumpShotExplosionEnemy",
        "ArcherOneArrowBangStone",
        "ArcherOneArrowBangStoneEnemy",
        "ArcherSnipeShotAim",
        "ArcherSnipeShotAimEnemy",
        "ArcherSnipeShotExplosion",
        "ArcherSnipeShotExplosionEnemy",
        "Druid_Fake",
        "EarthBallImpact",
        "EarthBallImpactEnemy",
        "EarthBallStoneExplosion",
        "EarthBallStoneExplosionEnemy",
        "EarthBall_BigExplosion",
        "EarthBall_BigExplosionEnemy",
        "EarthBall_Explosion",
        "EarthBall_ExplosionEnemy",
        "EarthBall_Hit",
        "EarthBall_HitEnemy",
        "EarthFall",
        "EarthFallEnemy",
        "EarthPurge",
        "EarthPurgeEnemy",
        "EarthRaiseShield",
        "EarthRaiseShieldEnemy",
        "EarthRobberRock",
        "EarthRobberRockEnemy",
        "EarthStoneChargeEffect",
        "EarthStoneChargeEffectEnemy",
        "EarthStoneChargeMagic",
        "EarthStoneChargeMagicEnemy",
        "EarthStoneForceField",
        "EarthStoneForceFieldEnemy",
        "EarthStoneMagicCircle",
        "EarthStoneMagicCircleEnemy",
        "EarthStoneRunDestroy",
        "EarthStoneRunDestroyEnemy",
        "EarthStoneRunHit",
        "EarthStoneRunHitEnemy",
        "EarthStone_Fake",
        "EarthStone_FakeFriend",
        "FrostCrystal1",
        "HealingRainCanvas",
        "HealingRainCanvas_Circle",
        "HunterArcherTrapEffect",
        "HunterArcherTrapEffectEnemy",
        "Ice_AoE_Blue",
        "Ice_AoE_Red",
        "Lamia_BloodGun_Blue",
        "Lamia_BloodGun_Red",
        "Lamia_BloodWave_Blue",
        "Lamia_BloodWave_Red",
        "MOBATowerBeamLaser",
        "MOBATowerBeamLaserEnemy",
        "Monk_Water_Circle_Blue",
        "Monk_Water_Circle_Red",
        "Monk_Water_Sphere_Aoe_Blue",
        "Monk_Water_Sphere_Aoe_Red",
        "Sacred_Spear_Blue_01",
        "Sacred_Spear_Red_01",
        "SpawnDecisionLeftArrow",
        "SpawnDecisionRightArrow",
        "StoneEarthInstantDisappear",
        "StoneEarthLargeInstantDisappear",
        "StoneEarthLargeLava",
        "StoneEarthLargeLavaStay",
        "StoneEarthLava",
        "StoneEarthLavaStay",
        "WarriorSpearFeedbackHit",
        "WarriorSpearFeedbackHitEnemy",
        "WaterAreaSpell",
        "WaterBomb_Aoe_Blue",
        "WaterBomb_Aoe_Red",
        "Count",
    };

    /// <summary>
    /// Indexed by PrefabPlayerClient. It ends with "Count" for the same reason as the spell table.
    /// </summary>
    static string[] m_PrefabPlayerClient = new string[]
    {
        "CellEnabled", 
        "CellDisabled", 
        "CellWhite", 
        "Ripples", 
        "Rain", 
        "SnowFall",
        "SnowStorm", 
        "BuildingComplete", 
        "Builder",
        "WaterInMedium", 
        "WaterOutMedium", 
        "WaterInBig", 
        "WaterOutBig", 
        "SpaceSphere",  
        "PlanetAmbientSounds", 
        "PABackgroundMusic", 
        "BackgroundMusic",
        "ResurrectionAnimation", 
        "AttackLong",
        "AttackShort",
        "PlanetTeleport", 
        "BlobShadowProjector",
        "BlobShadowProjector_Plane",
        "NewGestures", 
        "TapEffect", 
        "Planets",
        "SelectArrow",

        "TutorialArrows", 
        "TutorialRing", 

        "HelperGreen", 
        "HelperRed", 
        "ZoneDanger", 
        "ZoneEnemy", 
        "ZoneFriend", 

        "Fireworks_BuySkin",

        "Victory", 
        "Defeat", 
        "Draw", 
        "FlawlessVictory",

        "DigitsCountdown",

        "GetAqiumAnim",
        "GetCrystalAnim",
        "GetIxvotraCoinsAnim",
        "Get_MineResources",
        
        "StoneSpark",

        "Train_Rocket",
        "CartProgress",

        "AutoAttackRing", 
        "AutoAttackAim", 

        "GUIBackground", 
        "BuildBuildingEffect", 

        "GameOverCamera", 
        "WinCamAnim", 
        "DefeatCamAnim", 

        "GUIChestBackground", 

        "AchieveEffect",

        "Death_Effect",
        "GemBuyEffect",
        "DeathFinal_Effect",
        "Resurrect_Effect",
        "Count"
    };

    /// <summary>
    /// Indexed by HeroType. It must keep the same length and order as m_HeroTypeAssets, because
    /// both are read with the same cast.
    /// </summary>
    static string[] m_HeroType = new string[]
    {
        "Destruction", 
        "Electric", 
        "Glitch", 
        "Frost", 
        "Monk", 
        "Blood",
        "Mage",
        "Druid",
        "Summoner",
        "Archer",
        "Warrior",
        "Ninja",
        "AirMaster",
        "Telekinesis",
        "Smoke",
        "Count"
    };

    /// <summary>
    /// Asset paths for each HeroType, in step with m_HeroType. Each entry has the "heroes/hero_" +
    /// lower-case name form that GetHeroAssetsForSkin builds, for example "heroes/hero_frost". The
    /// two must agree if skins reuse the hero name.
    /// </summary>
    static string[] m_HeroTypeAssets = new string[]
    {
        "heroes/hero_destruction", 
        "heroes/hero_electric", 
        "heroes/hero_glitch", 
        "heroes/hero_frost", 
        "heroes/hero_monk", 
        "heroes/hero_blood", 
        "heroes/hero_mage", 
        "heroes/hero_druid", 
        "heroes/hero_summoner", 
        "heroes/hero_archer", 
        "heroes/hero_warrior", 
        "heroes/hero_ninja", 
        "heroes/hero_airmaster", 
        "heroes/hero_telekinesis", 
        "heroes/hero_smoke", 
        "heroes/hero_count"
    };

    /// <summary>
    /// Indexed by SpellType, with "None" at index 0. Several names such as "TreeStone" and
    /// "Trap_Spikes" also appear in other tables, but each table has its own indices, so an equal
    /// string does not mean an equal position.
    /// </summary>
    static string[] m_SpellType = new string[]
    {
        "None", 

        "MagicBall", "Punch", "Charge", "MegaBombCustom", "BallCustom", "SiegeBall", "Explosion", "TreeStone", "ThrowingStone", "TreePunch",

        "Food",

        "ReturnToTheShip", 
        "Teleport", 
        "Resurrection", 

        "FireBall", "FireNova", "FireWall", "FireBoost", "FireShield", "FireComet", "FireWave", "FireRings", "FireSpray", "Mortar", "PillarOfFlame", "FireBeam", "Phoenix", "Pyroblast", "Dragon", 

        "ElectricBall", "ElectricLightning", "ElectricShield", "ElectricGun", "ElectricRush", "ElectricRing", "ElectricTower", "ElectricSpear", "ElectricClone", "ElectricCage", "ElectricWave", "ElectricPush",

        "ArcherRangeAttack", "ArcherMassArrows", "ArcherJumpShot", "ArcherVolley", "ArcherSniperShot", "ArcherChains", "ArcherTrap", "ArcherEvasion", "ArcherDetonation",

        "WarriorAttack", "WarriorSpearThrow", "WarriorCharge", "WarriorShieldBash", "WarriorShieldCover", "WarriorLastStand", "WarriorReflection", "WarriorOnslaught", "WarriorScream", "WarriorRush", "WarriorHymn",

        "NinjaAttack", "NinjaAutoAttack", "NinjaSecondAttack", "NinjaSmokeGrenade", "NinjaMassStealth", 
        "Shuriken", "ShurikenFastMovement", "Somersault", "Stealth", "Stealth2", "BladeDance", "ShadowAttack", "Judgment", 
        "Kick", 

        "FrostBall", "FrostIceRoad", "IceStorm", "IceWall", "Crystalization", "IceBomb", "FrostSnowBall", "FrostNova", "VolleyOfIce", "FrostShield", "Blizzard", "IceMassCrystalization", "FrostHail", 

        "WaterBall", "WaterSpray", "MonkWaterShield", "MonkWaterWave", "MonkWaveForm", "MonkWaterSphere", "MonkCleanse", "MonkHealingRain", "KarmaShield", "Cloud", "WaterBomb", "HealingWave", 

        "BloodLifeSteal", "BloodScream", "BloodLink", "BloodShield", "BloodBats", "BloodBoil", "BloodWave", "BloodControl", "BloodVampire",

        "DruidAttack", "DruidVine", "DruidPollen", "DruidLifeLink", "DruidGladeOfFlowers", "DruidEarthShield", "DruidBodyguard", "DruidLeaves", "DruidTreeOfLife", "DruidRoots",

        "EarthBalls", "EarthShield", "EarthPush", "EarthLoosen", "EarthFall", "EarthStones", "LastWord", "StoneRun", "UndergroundWalk", "EarthRun", "EarthWorm", 

        "Mob_Charge", "Mob_MassAttack", "Mob_Area", 

        "Trap_Spikes","Trap_Bomb","Trap_Trampoline", "Trap_Trap", 

        "MindControl", "DeathBite", "HealBeam", "HealArea", "Renew","AirBlow", "Levitation", "Tornado", "HealTarget", "GroundWall", "Reflection", "MegaBall", 

        "EarthRoots", "Immunity",

        "Count"
    };

    /// <summary>
    /// Indexed by BuildingType. The trap names here are separate from the identically spelled
    /// SpellType entries.
    /// </summary>
    static string[] m_BuildingType = new string[]
    {
        "MainHouse",
        "GoldMine",
        "MagicMine",
        "HeroAltar",
        "CreaturesPortal",
        "House",
        "ArenaPortal",
        "Rocket",
        "MagicWall",
        "Tower",
        "Mortair",
        "FrostTower",

        "Decorations",
        "Obstacle",

        "Wall",
        "Gates",
        "MagicCore",

        "AntimageHouse",
        "FireHouse",
        "WaterHouse",
        "EarthHouse",
        "AirHouse",

        "Laboratory",
        "Market",
        "MOBA_Tower",
        "MOBA_Base",
        "Team_Boss",
        "TowerBasement",
        "MailBox",
        "LandingPoint",

        "Env_Halloween1",
        "Env_Halloween2",
        "Env_Christmas1",
        "Env_Christmas2",

        "Trap_Spikes",
        "Trap_Bomb",
        "Trap_Trampoline",
        "Trap_Trap",
        "PVP_Gold",
        "PVP_Platinum",
        "PVP_Champion",

        "Count"
    };

    /// <summary>
    /// Indexed by TalentTreeType. Valid indices are 0 to 5, where 5 is "Count".
    /// </summary>
    static string[] m_TalentTreeType = new string[] 
    {
        "Fire", "Water", "Air", "Earth", "Human", "Count"
    };

    /// <summary>
    /// Indexed by PrefabArenaStuff, ending in "Count" like the other prefab tables.
    /// </summary>
    static string[] m_PrefabArenaStuff = new string[] 
    { "Flag_Blue", "Flag_Red", "FlagFollowHelper", "FlagTurtle", "FlagTurtle_Model", "TurtlesLogic", "Buff_Armor", "Buff_IncDamage", "Buff_Renew", "Buff_Speed",
        "Buff_Armor_Visual", "Buff_IncDamage_Visual", "Buff_Speed_Visual", "Trampoline", "Buff_Animation_Shield", "Buff_Animation_Speed", "Buff_Animation_Power", "Buff_Animation_Health", "BuffBaseShield",
        "Plague_Infected", "Plague_Progress", "GeneratedNumber", "Count" };
    /// <summary>
    /// Indexed by PrefabPlanetCharacters through its GetStringFromEnum overload. It has eight
    /// entries, so values 0 to 7 are valid, with "Count" at 7 in the same trailing position the
    /// other prefab tables use. For example, value 1 gives "Baron" and value 8 throws.
    /// </summary>
    static string[] m_PrefabPlanetCharacters = new string[] { "Fairy", "Baron", "Captain", "Collector", "Evil", "Scientist", "Gladiator", "Count" };
    /// <summary>
    /// Indexed by MobType. It has seven entries: 0 gives "Melee", 5 gives "PumpkinBoss", and 6 is
    /// the trailing "Count". Any value of 7 or more throws IndexOutOfRangeException.
    /// </summary>
    static string[] m_MobType = new string[] { "Melee", "Mage", "Siege", "Explode", "Goblin", "PumpkinBoss", "Count" };

    /// <summary>
    /// Indexed by PrefabWindow and returned by GetWindowPath. Index 0 gives the "none" path, so the
    /// zero enum value still maps to a path string rather than failing. This table has no trailing
    /// "Count" entry.
    /// </summary>
    static string[] m_PrefabWindowPath = new string[]
    {
        "UI/Windows/none",
        "UI/Windows/winmain",
        "UI/Windows/winstore",
        "UI/Windows/winworld",
        "UI/Windows/winworldbuilding",
        "UI/Windows/winarena",
        "UI/Windows/wincharhome",
        "UI/Windows/wincharattack",
        "UI/Windows/winbuilding",
        "UI/Windows/winusecrystals",
        "UI/Windows/winsettings",
        "UI/Windows/winstatistics",
        "UI/Windows/winpickuparena",
        "UI/Windows/wingeneric",
        "UI/Windows/winchat",
        "UI/Windows/winparty",
        "UI/Windows/wincritical",
        "UI/Windows/winguildmanager",
        "UI/Windows/winmobmanager",
        "UI/Windows/winmessage",
        "UI/Windows/winattack",
        "UI/Windows/winachievements",
        "UI/Windows/winloader",
        "UI/Windows/wincreatechar",
        "UI/Windows/winpickupchar",
        "UI/Windows/wintalentstone",
        "UI/Windows/winbuytalent",
        "UI/Windows/winherolvlup",
        "UI/Windows/winarenavictory",
        "UI/Windows/winarenadefeat",
        "UI/Windows/winarenadraw",
        "UI/Windows/winplanetvictory",
        "UI/Windows/winplanetdefeat",
        "UI/Windows/winrocket",
        "UI/Windows/winquests",
        "UI/Windows/winratingmanager",
        "UI/Windows/winchangename",
        "UI/Windows/winpush",
        "UI/Windows/winwait",
        "UI/Windows/winstarter",
        "UI/Windows/winbattlemanager",
        "UI/Windows/winstuffmanager",
        "UI/Windows/winachieveevents",
        "UI/Windows/windialogbubble",
        "UI/Windows/winauthorize",
        "UI/Windows/winconflict",
        "UI/Windows/winbans"
    };

    /// <summary>
    /// Indexed by PrefabUnsorted through GetUnsortedPath. Index 0 is "none", and the last entry is
    /// the lower-case "count" path.
    /// </summary>
    static string[] m_PrefabUnsortedPath = new string[]
    {
        "UI/Unsorted/none",
        "UI/Unsorted/loadersplash2",
        "UI/Unsorted/loaderarenasnow",
        "UI/Unsorted/loaderarenafield",
        "UI/Unsorted/loaderminegold",
        "UI/Unsorted/loadermineaqvium",
        "UI/Unsorted/loaderattackplanet",
        "UI/Unsorted/loaderarenamoba",
        "UI/Unsorted/loaderarenatrain",
        "UI/Unsorted/loaderarenaflag",
        "UI/Unsorted/loaderarenabattleroyal",
        "UI/Unsorted/scrbarterrarena",
        "UI/Unsorted/scrbarflagarena",
        "UI/Unsorted/scrarenateamdeathbar",
        "UI/Unsorted/btnactive",
        "UI/Unsorted/btnresources",
        "UI/Unsorted/btnshields",
        "UI/Unsorted/btnchgname",
        "UI/Unsorted/btnbuilder",
        "UI/Unsorted/btnjoystick",
        "UI/Unsorted/btnspell",
        "UI/Unsorted/btnaction",
        "UI/Unsorted/btnpopup",
        "UI/Unsorted/bgplayerinfoeven",
        "UI/Unsorted/bgplayerinfoodd",
        "UI/Unsorted/bgplayerinfomy",
        "UI/Unsorted/dialogbubble",
        "UI/Unsorted/chatbutton",
        "UI/Unsorted/timer",
        "UI/Unsorted/request",
        "UI/Unsorted/pnlrequest",
        "UI/Unsorted/pnlactions",
        "UI/Unsorted/pnltalents",
        "UI/Unsorted/pnlgroupinvite",
        "UI/Unsorted/pnlachievementcomplete",
        "UI/Unsorted/pnlpopup",
        "UI/Unsorted/arenaplayerinfo",
        "UI/Unsorted/chatuserinfo",
        "UI/Unsorted/guildplayerinfo",
        "UI/Unsorted/guildinfo",
        "UI/Unsorted/guildbonusinfo",
        "UI/Unsorted/questinfo",
        "UI/Unsorted/questtask",
        "UI/Unsorted/questreward",
        "UI/Unsorted/arenaicon",
        "UI/Unsorted/mobpocket",
        "UI/Unsorted/icobuffeat",
        "UI/Unsorted/icomapbuffspeed",
        "UI/Unsorted/icomapbuffarmor",
        "UI/Unsorted/icomapbuffdamage",
        "UI/Unsorted/icomapbuffrenew",
        "UI/Unsorted/icoarcherrangeattack",
        "UI/Unsorted/icoarchermassarrows",
        "UI/Unsorted/icoarcherjumpshot",
        "UI/Unsorted/icoarchertrap",
        "UI/Unsorted/icoarcherevasion",
        "UI/Unsorted/icoarcherdetonation",
        "UI/Unsorted/icoarchervolley",
        "UI/Unsorted/icoarcherchains",
        "UI/Unsorted/icoarchersnipershot",
        "UI/Unsorted/icoarchershadowhunter",
        "UI/Unsorted/icothirstofblood",
        "UI/Unsorted/icobloodlifesteal",
        "UI/Unsorted/icobloodscream",
        "UI/Unsorted/icobloodlink",
        "UI/Unsorted/icobloodshield",
        "UI/Unsorted/icobloodbats",
        "UI/Unsorted/icobloodboil",
        "UI/Unsorted/icobloodwave",
        "UI/Unsorted/icobloodcontrol",
        "UI/Unsorted/icobloodvampire",
        "UI/Unsorted/icofireball",
        "UI/Unsorted/icofirewall",
        "UI/Unsorted/icofirewave",
        "UI/Unsorted/icofireboost",
        "UI/Unsorted/icofirerings",
        "UI/Unsorted/icofireshield",
        "UI/Unsorted/icofiremortar",
        "UI/Unsorted/icofirepillarofflame",
        "UI/Unsorted/icofirephoenix",
        "UI/Unsorted/icofirebeam",
        "UI/Unsorted/icofirepyroblast",
        "UI/Unsorted/icodragon",
        "UI/Unsorted/icofirespray",
        "UI/Unsorted/icoelectricball",
        "UI/Unsorted/icoelectriclightning",
        "UI/Unsorted/icoelectricrush",
        "UI/Unsorted/icoelectriccage",
        "UI/Unsorted/icoelectrictower",
        "UI/Unsorted/icoelectricring",
        "UI/Unsorted/icoelectricspear",
        "UI/Unsorted/icoelectricgun",
        "UI/Unsorted/icoelectricclone",
        "UI/Unsorted/icoelectricwave",
        "UI/Unsorted/icoelectricshield",
        "UI/Unsorted/icoelectricpush",
        "UI/Unsorted/icofrostball",
        "UI/Unsorted/icofrostvolleyofice",
        "UI/Unsorted/icofrosticewall",
        "UI/Unsorted/icofrosticeroad",
        "UI/Unsorted/icofrostshield",
        "UI/Unsorted/icofrostcrystalization",
        "UI/Unsorted/icofrosticestorm",
        "UI/Unsorted/icofrosticebomb",
        "UI/Unsorted/icofrostnova",
        "UI/Unsorted/icofrostblizzard",
        "UI/Unsorted/icofrostsnowball",
        "UI/Unsorted/icofrostmasscrystalization",
        "UI/Unsorted/iconinjaattack",
        "UI/Unsorted/iconinjaautoattack",
        "UI/Unsorted/iconinjaattackpoison",
        "UI/Unsorted/iconinjasecondattack",
        "UI/Unsorted/iconinjastealth",
        "UI/Unsorted/iconinjabladedance",
        "UI/Unsorted/iconinjasmokegrenade",
        "UI/Unsorted/iconinjashuriken",
        "UI/Unsorted/iconinjasomersault",
        "UI/Unsorted/iconinjastealth2",
        "UI/Unsorted/iconinjashadowattack",
        "UI/Unsorted/iconinjajudgment",
        "UI/Unsorted/iconinjakick",
        "UI/Unsorted/iconinjamassstealth",
        "UI/Unsorted/icoincspeedpassive",
        "UI/Unsorted/icowarriorattack",
        "UI/Unsorted/icowarriorspearthrow",
        "UI/Unsorted/icowarriorcharge",
        "UI/Unsorted/icowarriorshieldbash",
        "UI/Unsorted/icowarriorshieldcover",
        "UI/Unsorted/icowarriorlaststand",
        "UI/Unsorted/icowarriorreflection",
        "UI/Unsorted/icowarrioronslaught",
        "UI/Unsorted/icowarriorscream",
        "UI/Unsorted/icowarriorrush",
        "UI/Unsorted/icowarriorhymn",
        "UI/Unsorted/icowarriorregeneration",
        "UI/Unsorted/icowarriorblock",
        "UI/Unsorted/icowaterball",
        "UI/Unsorted/icowaterwave",
        "UI/Unsorted/icowatersphere",
        "UI/Unsorted/icowaterwaveform",
        "UI/Unsorted/icowatercleanse",
        "UI/Unsorted/icowatershield",
        "UI/Unsorted/icowaterkarmashield",
        "UI/Unsorted/icowatercloud",
        "UI/Unsorted/icowaterbomb",
        "UI/Unsorted/icowaterspray",
        "UI/Unsorted/icowaterhealingwave",
        "UI/Unsorted/icowaterhealingrain",
        "UI/Unsorted/icoearthballs",
        "UI/Unsorted/icoearthloosen",
        "UI/Unsorted/icoearthpush",
        "UI/Unsorted/icoearthundergroundwalk",
        "UI/Unsorted/icoearthshield",
        "UI/Unsorted/icoearthfall",
        "UI/Unsorted/icoearthstones",
        "UI/Unsorted/icoearthstonerun",
        "UI/Unsorted/icoearthlastword",
        "UI/Unsorted/icoearthshake",
        "UI/Unsorted/icoearthshakestun",
        "UI/Unsorted/icoearthstonesstun",
        "UI/Unsorted/icoearthcocoon",
        "UI/Unsorted/icoearthcocoonslowdown",
        "UI/Unsorted/icoearthcactus",
        "UI/Unsorted/icoearthroots",
        "UI/Unsorted/icoearthrootsdebuff",
        "UI/Unsorted/icoearthrun",
        "UI/Unsorted/icoearthworm",
        "UI/Unsorted/icodruidbodyguard",
        "UI/Unsorted/icodruidearthshield",
        "UI/Unsorted/icodruidgladeofflowers",
        "UI/Unsorted/icodruidleaves",
        "UI/Unsorted/icodruidlifelink",
        "UI/Unsorted/icodruidpollen",
        "UI/Unsorted/icodruidroots",
        "UI/Unsorted/icodruidtreeoflife",
        "UI/Unsorted/icodruidvine",
        "UI/Unsorted/icodruidattack",
        "UI/Unsorted/icoreturntotheship",
        "UI/Unsorted/icocrystals",
        "UI/Unsorted/icotrap",
        "UI/Unsorted/icotime",
        "UI/Unsorted/icofire",
        "UI/Unsorted/icowater",
        "UI/Unsorted/icohuman",
        "UI/Unsorted/winopen",
        "UI/Unsorted/winclose",
        "UI/Unsorted/btnshop",
        "UI/Unsorted/mobwave",
        "UI/Unsorted/mobwavenew",
        "UI/Unsorted/chatmessage",
        "UI/Unsorted/btntallearn",
        "UI/Unsorted/icospell",
        "UI/Unsorted/icospellsomersault",
        "UI/Unsorted/icospellcharge",
        "UI/Unsorted/icospellprice",
        "UI/Unsorted/icobuff",
        "UI/Unsorted/pnlpartyisready",
        "UI/Unsorted/pnlforummessage",
        "UI/Unsorted/tglchar",
        "UI/Unsorted/tglcharsmall",
        "UI/Unsorted/mobinfo",
        "UI/Unsorted/pickcharinfo",
        "UI/Unsorted/icoenergy",
        "UI/Unsorted/objlifestripe",
        "UI/Unsorted/tutorial",
        "UI/Unsorted/talentgridnew",
        "UI/Unsorted/visualgridnew",
        "UI/Unsorted/talentarrownew",
        "UI/Unsorted/btntalent",
        "UI/Unsorted/btnmatechat",
        "UI/Unsorted/guigestures",
        "UI/Unsorted/leagueplayerinfo",
        "UI/Unsorted/leagueguildinfo",
        "UI/Unsorted/leaguepveinfo",
        "UI/Unsorted/arenamapdefense",
        "UI/Unsorted/arenamapmob",
        "UI/Unsorted/arenamapchar",
        "UI/Unsorted/arenamapgobhouse",
        "UI/Unsorted/arenamapcart",
        "UI/Unsorted/arenamapstatstr",
        "UI/Unsorted/arenamapstatfn",
        "UI/Unsorted/arenamapflag",
        "UI/Unsorted/guiping",
        "UI/Unsorted/guifriendentry",
        "UI/Unsorted/guifriendentrysmall",
        "UI/Unsorted/guiguildmateentrysmall",
        "UI/Unsorted/battleannounce",
        "UI/Unsorted/guimessagestack",
        "UI/Unsorted/languageselect",
        "UI/Unsorted/resolutionselect",
        "UI/Unsorted/accountselect",
        "UI/Unsorted/chatroomselectinfo",
        "UI/Unsorted/achievementinfo",
        "UI/Unsorted/tglachievementgroup",
        "UI/Unsorted/arenaselectinfo",
        "UI/Unsorted/profileherostat",
        "UI/Unsorted/achievementpanel",
        "UI/Unsorted/count",
    };

    /// <summary>
    /// Read both by enum and by raw int through GetStringFromEnumStoneType, so valid indices are 0
    /// to 4.
    /// </summary>
    static string[] m_StoneType = new string[]
    {
        "Power", "Time", "Dark", "Friends", "Count"
    };

    /// <summary>
    /// Indexed by PrefabManager.ChestType, with "None" at 0 and no "Count" entry. The last valid
    /// index is 9.
    /// </summary>
    static string[] m_ChestType = new string[]
    {
        "None",
        "Chest_1",
        "Chest_2",
        "Chest_3",
        "Chest_4",
        "Chest_5",
        "Chest_6",
        "LeagueChest1",
        "LeagueChest2",
        "PresentChest"
    };

    /// <summary>
    /// Indexed by PrfUIUnsortBuffered. The paths share the "UI/Unsorted/" folder with
    /// m_PrefabUnsortedPath, but the two tables count from 0 independently. The GetUnsortedPath
    /// overload is chosen by the argument's enum type.
    /// </summary>
    static string[] m_PrfUIUnsortBufferedPath = new string[]
    {
        "UI/Unsorted/talscrollinfo",
        "UI/Unsorted/btnchar",
        "UI/Unsorted/tglcharhero",
        "UI/Unsorted/tglcharcounttimepre",
        "UI/Unsorted/tglcharcounttimescroll",
        "UI/Unsorted/tglcharnew",
        "UI/Unsorted/questinfobutton",
        "UI/Unsorted/questarrow",
        "UI/Unsorted/moblifebar",
        "UI/Unsorted/mobbuildinglifebar",
        "UI/Unsorted/objlifebar",
        "UI/Unsorted/badgeinfo",
        "UI/Unsorted/playerbadgeinfo",
        "UI/Unsorted/btnshop_big",
        "UI/Unsorted/btnplanetskin",
        "UI/Unsorted/texteffectstatusinfo",
        "UI/Unsorted/silenceeffectstatusinfo",
        "UI/Unsorted/mailresourceinfo",
        "UI/Unsorted/mailattachicon",
        "UI/Unsorted/inboxmailinfo",
        "UI/Unsorted/inboxmailinfotworow",
        "UI/Unsorted/informationlinksinfo",
        "UI/Unsorted/statisticinfo",
        "UI/Unsorted/tglarenastat",
        "UI/Unsorted/btnstatistictype",
        "UI/Unsorted/tglcharherostatistic",
        "UI/Unsorted/tglcharherohouseinfo",
        "UI/Unsorted/damageflyoutnumbers",
        "UI/Unsorted/planethistoryinfo",
        "UI/Unsorted/arenahistoryinfo",
        "UI/Unsorted/btnemoji",
        "UI/Unsorted/btninventitem",
        "UI/Unsorted/btnflooritem",
        "UI/Unsorted/btnplayerresurrect",
        "UI/Unsorted/tglarenabuild",
        "UI/Unsorted/buildingtypeinbuild"
    };

    /// <summary>
    /// Indexed by HexGridFlatModel.SpecialPointType, with "None" at 0.
    /// </summary>
    static string[] m_SpecialPointType = new string[] { "None", "Team_Respawn", "Boss_Respawn", "Goblin_Base", "Station_Start", "Station_Finish", "Train_Cart", "Flag" };

    /// <summary>
    /// Indexed by the GuildBonus enum nested under CommonParameters. It has six entries and no
    /// trailing "Count", so the last valid value is 5, which gives "ScrollTaskTimeLeft".
    /// </summary>
    static string[] m_GuildBonus = new string[]
    {
        "CoreMiningSpeed",
        "CoreStorageSize",
        "ArenaChest",
        "MembersLimit",
        "PlanetMovementSpeed",
        "ScrollTaskTimeLeft"
    };

    /// <summary>
    /// Indexed by IxvotraNotifications.IxvotraNotificationType. It has seven entries, from 0
    /// "PlanetWaiting" to 6 "BuildingIsReady", with no "Count" entry, so value 7 already throws.
    /// </summary>
    static string[] m_IxvotraNotifications = new string[]
    {
        "PlanetWaiting",
        "PlanetAlmostDestroyed",
        "FullMines",
        "ResearchComplete",
        "LeagueUpdate",
        "Task",
        "BuildingIsReady"
    };

    /// <summary>
    /// Indexed by LocalizedStuff. Only value 0, "Announcer", names an item; value 1 gives "Count",
    /// and anything higher throws.
    /// </summary>
    static string[] m_PrefabLocalizedStuff = new string[] { "Announcer", "Count" };
    /// <summary>
    /// Indexed by PrefabTutorial. It has seven entries, 0 to 6, and unlike most prefab tables no
    /// trailing "Count". A seventh member at the end of that enum would therefore throw here
    /// instead of returning a string.
    /// </summary>
    static string[] m_PrefabTutorial = new string[] { "EvilRing", "EvilBigBall", "Evil_Ball_SpellEffect", "Evil_Ring_SpellEffect", "FairySpell", "EvilBall_Hit", "TutorialSounds" };
    /// <summary>
    /// Indexed by RequestManager.QueueState, with "None" at 0 and seven entries in all. The names
    /// are returned exactly as written; for example, value 3 gives "OnArena" and value 6 gives
    /// "AttackingPlanet".
    /// </summary>
    static string[] m_QueueState = new string[] { "None", "InQueue", "InPartyQueue", "OnArena", "WaitingForPlanetToAttack", "DecidingWhetherToAttack", "AttackingPlanet" };
    /// <summary>
    /// Indexed by GuildApi.GuildType. Unlike most tables here, these names are all upper case, so
    /// value 0 gives "PUBLIC". Any code that compares or builds keys from the result must use that
    /// case.
    /// </summary>
    static string[] m_GuildType = new string[] { "PUBLIC", "PRIVATE", "CLOSE" };
    /// <summary>
    /// Indexed by the guild Rank enum. The strings are returned exactly as written, so any key
    /// built from them depends on this spelling.
    /// </summary>
    static string[] m_Rank = new string[] { "Novice", "Private", "Corporal", "Sergeant", "FirstLieutenan", "Captain", "Major", "Colonel",
        "General", "Commander" };
    /// <summary>
    /// Indexed by PartyMember.PartyRole. There are two entries only: 0 gives "Player" and 1 gives
    /// "Spectator".
    /// </summary>
    static string[] m_PartyRoles = new string[] { "Player", "Spectator" };
    /// <summary>
    /// Indexed by the League enum. It has five entries with no "None" or "Count", so 0 is "Bronze"
    /// and 4 is "Champions".
    /// </summary>
    static string[] m_LeagueType = new string[] { "Bronze", "Silver", "Gold", "Platinum", "Champions" };
    /// <summary>
    /// Indexed by ScrollTask.ScrollTaskGroup. It has four entries: 0 "SmallFree", 1 "Small", 2
    /// "Medium", 3 "Big".
    /// </summary>
    static string[] m_ScrollTaskGroup = new string[] { "SmallFree", "Small", "Medium", "Big" };
    /// <summary>
    /// Indexed by ArenaMode, with "None" at 0, so the table has 9 entries.
    /// </summary>
    static string[] m_ArenaMode = new string[]
    {
        "None", "FreeForAll", "TeamDeathMatch",
        "CaptureTheFlag",
        "TerritoryControl",
        "Dungeon",
        "MOBA",
        "BattleRoyale",
        "Train"
    };
    /// <summary>
    /// Indexed by Room.RoomType. There are six entries with "None" at 0, so values 0 to 5 are
    /// valid; for example, 3 gives "Arena".
    /// </summary>
    static string[] m_RoomType = new string[] { "None", "MyPlanet", "PlanetInvasion", "Arena", "Dungeon", "BattleRoyale" };
    /// <summary>
    /// Indexed by GUICanvasLeague.BattleActivities. There are four entries, from 0
    /// "StatisticForAll" to 3 "PVE".
    /// </summary>
    static string[] m_BattleActivities = new string[] { "StatisticForAll", "League", "Guilds", "PVE" };
    /// <summary>
    /// Indexed by GUICanvasPreArena.BattleType. There are four entries, from 0 "Arenas" to 3
    /// "TestAttack", with no "None" at the start.
    /// </summary>
    static string[] m_BattleType = new string[] { "Arenas", "BattleRoyal", "Planet", "TestAttack" };
    /// <summary>
    /// Indexed by CharacteristicInfo.ParamType, ending with "Count" at index 14.
    /// </summary>
    static string[] m_ChrtParamType = new string[] {	"Armor",
            "Resistance",
            "ArmorPentr",
            "SpellPentr",
            "Hitpoints",
            "Speed",
            "Cooldown",
            "DamPhys",
            "DamMag",
            "DamStun",
            "Duration",
            "Damage",
            "Distance",
            "Radius",
            "Count"};
    /// <summary>
    /// Indexed by GUICanvasShop.UIPriceType. There are five entries with "None" at 0, so 1 gives
    /// "Magic" and 4 gives "Scrolls".
    /// </summary>
    static string[] m_UIPriceType = new string[] { "None", "Magic", "Crystals", "Unics", "Scrolls" };
    /// <summary>
    /// Indexed by HexGridEditable.EditMode, with "None" at 0 and "Count" last.
    /// </summary>
    static string[] m_PlanetEditMode =
    {
        "None",
        "Landscape",
        "LandscapeAlt",
        "AddTree",
        "RemoveTree",
        "TextureSelection",
        "Texture",
        "Road",
        "Availability",
        "Count"
    };
    /// <summary>
    /// Indexed by HexGridEditable.Errors. The strings are returned exactly as written.
    /// </summary>
    static string[] m_PlanetEditErrors =
    {
        "None",
        "CantUseThisTextureForMountain",
        "CantUseThisTextureForValley",
        "CantAddRoadOnMountain",
        "ThisFeatureIsInDevelopment",
        "TheMoutainIsTooHigh",
        "CantAddRoadOnPentagon",
        "CantAddRoadOnTree",
        "CantPlaceTreeOnRoad",
        "MaximumTreeTypeReached",
        "NoEnoughEnergy",
        "CantDoThatOnBuildings"
    };
    /// <summary>
    /// Indexed by ScrollRarity. There are five entries, ending with "Count" at 4, so 3 gives
    /// "Legendary" and 5 throws.
    /// </summary>
    static string[] m_ScrollRarity = new string[] { "Common", "Rare", "Epic", "Legendary", "Count" };
    /// <summary>
    /// Indexed by MailMessage.MessageType. There are three entries, 0 to 2, and no "None" entry, so
    /// value 0 already names a real type, "CustomMatchReward".
    /// </summary>
    static string[] m_MailMessageType = new string[] { "CustomMatchReward", "RegularWithAttachments", "SeasonReward" };
    /// <summary>
    /// Indexed by MailMessage.TextInfoType. There are three entries: 0 "None", 1 "Raw", 2 "Locals".
    /// </summary>
    static string[] m_MailMessageTextInfoType = new string[] { "None", "Raw", "Locals" };
    /// <summary>
    /// Indexed by MailMessageWithAttachments.AttachmentType. There are seven entries, from 0
    /// "Crystals" to 6 "Chest"; for example, 5 gives "Hero".
    /// </summary>
    static string[] m_MailMessageAttachmentType = new string[] { "Crystals", "Magic",
        "Unics", "Badge", "Builders",
        "Hero", "Chest" };

    /// <summary>
    /// Indexed by PlayExperience through an extension overload. There are three entries, 0
    /// "Newbie", 1 "Medium" and 2 "Expert".
    /// </summary>
    static string[] m_PlayExperience = new string[] { "Newbie", "Medium", "Expert" };

    /// <summary>
    /// Any number of pieces, each appended as its ToString text; a null piece adds nothing.
    /// </summary>
    public static string GetConcatString (params object[] parts)
    {
   		// Empties the shared builder before reuse, the same first step as every other
   		// GetConcatString overload. Skipping it would prefix each result with whatever the
   		// previous call joined.
   		m_Builder.Length = 0;
	    // With no pieces the loop never runs and the result is an empty string. A null array
	    // itself, unlike a null piece, fails at parts.Length with NullReferenceException.
	    for (int i = 0; i < parts.Length; i++)
	    {
	        // Append(object) writes each piece's ToString text, so value types are boxed and
	        // formatted. For example, ("x", 5, 'y') gives "x5y". That call reaches this overload
	        // because no string or int overload matches a char in the third place.
	        m_Builder.Append (parts[i]);
	    }

	    // ToString copies the buffer into a new string, so the caller's result survives the next
	    // call clearing m_Builder.
	    return m_Builder.ToString ();
    }

    /// <summary>
    /// Joins five pieces in the shared buffer. A null piece adds nothing, because
    /// StringBuilder.Append ignores null strings. The returned string is a new copy, so a later
    /// call does not change it.
    /// </summary>
    public static string GetConcatString (string str1, string str2, string str3, string str4, string str5)
    {
   		// Clears the previous result. Without this, each call would start with the last joined
   		// string.
   		m_Builder.Length = 0;
	    // Pieces are appended in argument order with no separator between them; for example, ("a",
	    // "/", "b", ".", "c") gives "a/b.c".
	    m_Builder.Append (str1);
	    m_Builder.Append (str2);
	    m_Builder.Append (str3);
	    m_Builder.Append (str4);
	    // Only five Append calls run. A caller with six or more pieces has to use the params
	    // overload, which takes them as objects.
	    m_Builder.Append (str5);

	    // Copies the buffer out. The buffer itself is reused and overwritten by the next
	    // GetConcatString call.
	    return m_Builder.ToString ();
    }

    /// <summary>
    /// Same as the five-piece version with four pieces. It also clears and reuses m_Builder.
    /// </summary>
    public static string GetConcatString (string str1, string str2, string str3, string str4)
    {
   		// Clearing matters here for the same reason as in the other overloads: this method shares
   		// m_Builder with every GetConcatString, including the calls the int overloads forward.
   		m_Builder.Length = 0;
	    // For example, ("UI/", "Unsorted/", "btn", "spell") gives "UI/Unsorted/btnspell".
	    m_Builder.Append (str1);
	    m_Builder.Append (str2);
	    m_Builder.Append (str3);
	    m_Builder.Append (str4);

	    // The returned copy is independent of m_Builder, which the next call empties and refills.
	    return m_Builder.ToString ();
    }

	/// <summary>
	/// Three-piece join. For example, ("heroes/", "hero_", "frost") gives "heroes/hero_frost".
	/// </summary>
	public static string GetConcatString (this string str1, string str2, string str3)
	{
   		// Because str1 is marked this, a call can be written as "heroes/".GetConcatString("hero_",
   		// "frost"). Calling it that way on a null string does not throw, because an extension call
   		// on null only passes null as the argument, and Append ignores null strings.
   		m_Builder.Length = 0;
	    m_Builder.Append (str1);
	    m_Builder.Append (str2);
	    m_Builder.Append (str3);

		// The (string, int, string) and (string, string, int) overloads forward here after turning
		// their number into text, so their results come from this same buffer.
		return m_Builder.ToString ();
	}

    /// <summary>
    /// Two-piece join on the shared buffer.
    /// </summary>
    public static string GetConcatString (this string str1, string str2)
    {
   		// This is an extension method too, so "Chest_".GetConcatString("3") gives "Chest_3". With
   		// both pieces null the result is an empty string.
   		m_Builder.Length = 0;
	    m_Builder.Append (str1);
	    m_Builder.Append (str2);

	    // The (string, int) overload forwards here after converting its number.
	    return m_Builder.ToString ();
    }

    /// <summary>
    /// Converts the number first and then uses the three-string join. For example, ("lvl", 5, "x")
    /// gives "lvl5x".
    /// </summary>
    public static string GetConcatString (string str1, int str2, string str3)
    {
        // The number is turned into text before the forwarded call clears m_Builder, so the
        // three-string overload receives three ready strings. int.ToString uses the current
        // culture's format, which for an int only affects how a negative sign is written.
        return GetConcatString(str1, str2.ToString(), str3);
    }

    /// <summary>
    /// Like the overload above, with the number as the last piece.
    /// </summary>
    public static string GetConcatString (string str1, string str2, int str3)
    {
        // For example, ("lvl", "_", 7) gives "lvl_7". The conversion happens first, then the
        // three-string join runs on m_Builder.
        return GetConcatString(str1, str2, str3.ToString());
    }

    /// <summary>
    /// Two-piece join with a number, for example ("Chest_", 3) giving "Chest_3".
    /// </summary>
    public static string GetConcatString (string str1, int str2)
    {
        // The number becomes text, then the two-string extension overload joins it. For example,
        // ("Chest_", 12) gives "Chest_12".
        return GetConcatString(str1, str2.ToString());
    }

    /// <summary>
    /// All GetStringFromEnum overloads follow the same pattern: cast the enum to int and index the
    /// matching table. None of them checks the range, so an out-of-range value throws instead of
    /// returning a fallback.
    /// </summary>
    public static string GetStringFromEnum (this PrefabSpellsCommon type)
    {
        // An extension overload, so callers may write type.GetStringFromEnum(). Value 0 gives
        // "MobAppearEffect", and the trailing "Count" is the last index that returns a string.
        return m_PrefabSpellsCommon[(int)type];
    }

    /// <summary>
    /// Not an extension method, so callers write StringBuffer.GetStringFromEnum(value). The three
    /// entries allow values 0 to 2; for example, 2 gives "CLOSE".
    /// </summary>
    public static string GetStringFromEnum (DorsaLor.Guild.GuildApi.GuildType type)
    {
        return m_GuildType[(int)type];
    }

    /// <summary>
    /// Values 0 to 3 are valid. The argument's enum type alone decides which overload and table are
    /// used.
    /// </summary>
    public static string GetStringFromEnum(DorsaLor.Quests.Info.ScrollTask.ScrollTaskGroup type)
    {
        return m_ScrollTaskGroup[(int)type];
    }

    /// <summary>
    /// Reads m_PrefabTutorial; for example, 4 gives "FairySpell" and 6 gives "TutorialSounds".
    /// </summary>
    public static string GetStringFromEnum (PrefabTutorial type)
	{
		return m_PrefabTutorial[(int)type];
	}

    /// <summary>
    /// Only values 0 and 1 are valid; any other role value throws.
    /// </summary>
    public static string GetStringFromEnum (DorsaLor.Info.PartyMember.PartyRole type)
    {
        return m_PartyRoles[(int)type];
    }
    
    /// <summary>
    /// An extension overload. For example, value 0 gives "CellEnabled" and value 3 gives "Ripples".
    /// </summary>
    public static string GetStringFromEnum (this PrefabPlayerClient type)
    {
        return m_PrefabPlayerClient[(int)type];
    }
        
    /// <summary>
    /// m_HeroType and m_HeroTypeAssets are read with the same index, so a hero's name here and its
    /// GetHeroAssets path come from the same position. For example, 3 gives "Frost" here and
    /// "heroes/hero_frost" there.
    /// </summary>
    public static string GetStringFromEnum (this HeroType type)
    {
        return m_HeroType[(int)type];
    }

    /// <summary>
    /// Index 0 gives "None", and the trailing "Count" is the last index that returns a string;
    /// anything past it throws.
    /// </summary>
    public static string GetStringFromEnum (SpellType type)
    {
        return m_SpellType[(int)type];
    }

    /// <summary>
    /// The trap names here are spelled the same as in m_SpellType but sit at other positions. An
    /// int taken from one enum therefore does not pick the same name in the other table.
    /// </summary>
    public static string GetStringFromEnum (BuildingType type)
    {
        return m_BuildingType[(int)type];
    }

    /// <summary>
    /// For example, 0 gives "Fire" and 4 gives "Human".
    /// </summary>
    public static string GetStringFromEnum (TalentTreeType type)
    {
        return m_TalentTreeType[(int)type];
    }

    /// <summary>
    /// An extension overload. For example, 0 gives "Flag_Blue" and 13 gives "Trampoline".
    /// </summary>
    public static string GetStringFromEnum (this PrefabArenaStuff type)
    {
        return m_PrefabArenaStuff[(int)type];
    }

    /// <summary>
    /// For example, 0 gives "Fairy" and 6 gives "Gladiator".
    /// </summary>
    public static string GetStringFromEnum (PrefabPlanetCharacters type)
    {
        return m_PrefabPlanetCharacters[(int)type];
    }

    /// <summary>
    /// For example, 4 gives "Goblin".
    /// </summary>
    public static string GetStringFromEnum (MobType type)
    {
        return m_MobType[(int)type];
    }

    /// <summary>
    /// For example, 1 gives "Rare". The "Count" entry at 4 is still returned as a string rather
    /// than throwing.
    /// </summary>
    public static string GetStringFromEnum (ScrollRarity type)
    {
        return m_ScrollRarity[(int)type];
    }

    /// <summary>
    /// Three entries, 0 to 2; for example, 2 gives "SeasonReward".
    /// </summary>
    public static string GetStringFromEnum (DorsaLor.Mail.MailMessage.MessageType type)
    {
        return m_MailMessageType[(int)type];
    }

    /// <summary>
    /// Value 0 gives "None", so an unset zero value still yields a string.
    /// </summary>
    public static string GetStringFromEnum(DorsaLor.Mail.MailMessage.TextInfoType type)
    {
        return m_MailMessageTextInfoType[(int)type];
    }

    /// <summary>
    /// For example, 3 gives "Badge" and 6 gives "Chest"; 7 throws.
    /// </summary>
    public static string GetStringFromEnum(DorsaLor.Mail.MailMessageWithAttachments.AttachmentType type)
    {
        return m_MailMessageAttachmentType[(int)type];
    }

    /// <summary>
    /// Shares m_StoneType with GetStringFromEnumStoneType, so the enum value and the raw int give
    /// the same name for the same number.
    /// </summary>
    public static string GetStringFromEnum(StoneType type)
    {
        return m_StoneType[(int)type];
    }

    /// <summary>
    /// An extension overload. There are eight entries, 0 "None" to 7 "Flag", and no "Count", so
    /// value 8 throws.
    /// </summary>
    public static string GetStringFromEnum(this HexGridFlatModel.SpecialPointType type)
    {
        return m_SpecialPointType[(int)type];
    }

    /// <summary>
    /// Takes a raw int instead of StoneType. The caller must keep it within 0 to 4, otherwise the
    /// indexer throws.
    /// </summary>
    public static string GetStringFromEnumStoneType (int type)
    {
        // For example, 2 gives "Dark" and 5 throws. This overload exists under its own name
        // because a call like GetStringFromEnum(0) would not compile: the constant 0 converts to
        // every enum type, so the overloads above would be ambiguous.
        return m_StoneType[type];
    }

    public static string GetStringFromEnum (DorsaLor.League.League type)
    {
        // For example, 2 gives "Gold" and 4 gives "Champions".
        return m_LeagueType[(int)type];
    }

    public static string GetStringFromEnum(ArenaMode mode)
    {
        // For example, 6 gives "MOBA" and 8 gives "Train"; 9 throws.
        return m_ArenaMode[(int)mode];
    }
    
    public static string GetStringFromEnum (Room.RoomType type)
    {
        // For example, 1 gives "MyPlanet" and 5 gives "BattleRoyale".
        return m_RoomType[(int)type];
    }

    public static string GetStringFromEnum (FENNOVO.GUICanvasLeague.BattleActivities type)
    {
        // For example, 1 gives "League".
        return m_BattleActivities[(int)type];
    }

    public static string GetStringFromEnum (FENNOVO.GUICanvasPreArena.BattleType type)
    {
        // For example, 2 gives "Planet".
        return m_BattleType[(int)type];
    }

    public static string GetStringFromEnum (FENNOVO.CharacteristicInfo.ParamType type)
    {
        // For example, 7 gives "DamPhys" and 13 gives "Radius", just before the trailing "Count".
        return m_ChrtParamType[(int)type];
    }

    public static string GetStringFromEnum (FENNOVO.GUICanvasShop.UIPriceType type)
    {
        // For example, 2 gives "Crystals".
        return m_UIPriceType[(int)type];
    }

    public static string GetStringFromEnum (HexGridEditable.EditMode mode)
    {
        // For example, 3 gives "AddTree" and 9 gives "Count".
        return m_PlanetEditMode[(int)mode];
    }

    public static string GetStringFromEnum (HexGridEditable.Errors error)
    {
        // There are twelve entries, 0 "None" to 11 "CantDoThatOnBuildings". The text is returned
        // as written, so any key built from it must match that spelling.
        return m_PlanetEditErrors[(int)error];
    }

    public static string GetStringFromEnum (this DorsaLor.Info.PlayExperience ptype)
    {
        // An extension overload, so a PlayExperience value can call ptype.GetStringFromEnum()
        // directly.
        return m_PlayExperience[(int)ptype];
    }

    public static string GetStringFromEnum (PrefabManager.ChestType type)
    {
        // For example, 3 gives "Chest_3", the same text GetConcatString("Chest_", 3) builds, and 9
        // gives "PresentChest".
        return m_ChestType[(int)type];
    }

    public static string GetStringFromEnum (CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus type)
    {
        // Six entries, 0 to 5; for example, 3 gives "MembersLimit".
        return m_GuildBonus[(int)type];
    }
    
    public static string GetStringFromEnum (IxvotraNotifications.IxvotraNotificationType type)
    {
        // For example, 3 gives "ResearchComplete".
        return m_IxvotraNotifications[(int)type];
    }

    /// <summary>
    /// Returns a path from m_PrefabWindowPath. The zero enum value gives the "none" path, not null.
    /// </summary>
    public static string GetWindowPath (PrefabWindow type)
    {
        // For example, value 1 gives "UI/Windows/winmain". The result is only a path string;
        // loading it is left to the caller.
        return m_PrefabWindowPath[(int)type];
    }

    /// <summary>
    /// Looks up m_PrefabUnsortedPath, which is a different table from the PrfUIUnsortBuffered
    /// overload below.
    /// </summary>
    public static string GetUnsortedPath (PrefabUnsorted type)
    {
        // For example, value 1 gives "UI/Unsorted/loadersplash2" and value 14 gives
        // "UI/Unsorted/btnactive".
        return m_PrefabUnsortedPath[(int)type];
    }

    /// <summary>
    /// Looks up m_PrfUIUnsortBufferedPath. Index 0 here is "talscrollinfo", not a "none" entry.
    /// </summary>
    public static string GetUnsortedPath (PrfUIUnsortBuffered type)
    {
        // For example, value 1 gives "UI/Unsorted/btnchar". This table has no "none" or "count"
        // entry; its last valid entry is "UI/Unsorted/buildingtypeinbuild".
        return m_PrfUIUnsortBufferedPath[(int)type];
    }

    /// <summary>
    /// Table lookup that goes with m_HeroType. For skins, GetHeroAssetsForSkin builds the same kind
    /// of path from text instead.
    /// </summary>
    public static string GetHeroAssets (HeroType type)
    {
        // The trailing entry means the last index returns "heroes/hero_count" rather than
        // throwing.
        return m_HeroTypeAssets[(int)type];
    }

    /// <summary>
    /// Builds the path from text instead of a table, so any skin name is accepted and no range
    /// check applies. A null skin throws NullReferenceException.
    /// </summary>
    public static string GetHeroAssetsForSkin (string skin)
    {
        // For example, "Frost" gives "heroes/hero_frost", the same as the table entry for the
        // Frost hero.
        return "heroes/hero_" + skin.ToLower ();
    }

    /// <summary>
    /// Uses the enum member's declared name, not m_HeroType, so renaming a member changes the path
    /// even if the table stays the same.
    /// </summary>
    public static string GetHeroAssetsForSpells (HeroType hero)
    {
        // For example, a member named AirMaster gives "spells/airmaster".
        return "spells/" + hero.ToString().ToLower();
    }

	/// <summary>
	/// Reads m_PrefabLocalizedStuff, so 0 gives "Announcer" and 1 gives "Count".
	/// </summary>
	public static string GetStringFromEnum (LocalizedStuff type)
	{
		return m_PrefabLocalizedStuff[(int)type];
	}

    /// <summary>
    /// Ten entries, 0 "Novice" to 9 "Commander"; any rank value of 10 or more throws.
    /// </summary>
    public static string GetStringFromEnum (CommonParameters.GuildsInfo.GuildRankInfo.Rank rk)
    {
        return m_Rank[(int)rk];
    }

    /// <summary>
    /// For example, 0 gives "None" and 2 gives "InPartyQueue".
    /// </summary>
    public static string GetStringFromEnum (RequestManager.QueueState state) {
        return m_QueueState[(int)state];
    }

    /// <summary>
    /// Uses its own new builder and leaves m_Builder untouched, so it does not overwrite the result
    /// of a GetConcatString call. Every occurrence of prm is replaced, and matching is
    /// case-sensitive.
    /// </summary>
    public static string Replace(string str, string prm, string value)
    {
        // Strings are immutable, so str is never changed and the result is a new string. For
        // example, Replace("Lvl {n}", "{n}", "5") gives "Lvl 5".
        var builder = new StringBuilder(str);
        // StringBuilder.Replace throws on a null or empty prm. A null value removes every
        // occurrence.
        builder.Replace(prm, value);
        // The local builder goes out of scope here; only the copied string leaves the method.
        return builder.ToString();
    }

    /// <summary>
    /// The replacements run in order, so text inserted by the first replacement is searched by the
    /// second.
    /// </summary>
    public static string Replace(string str, string prm1, string value1, string prm2, string value2)
    {
        // The first step searches the whole of the original text for prm1.
        var builder = new StringBuilder(str);
        // For example, Replace("{a}!", "{a}", "{b}", "{b}", "x") gives "x!", because the second
        // step also matches the "{b}" that the first step inserted.
        builder.Replace(prm1, value1);
        // For example, Replace("ab", "a", "b", "b", "c") gives "cc", not "bc", because the "b"
        // written in the first step is replaced as well.
        builder.Replace(prm2, value2);
        // If either step throws, for example on an empty prm2, the method returns nothing and the
        // partly replaced builder is discarded.
        return builder.ToString();
    }

    /// <summary>
    /// Three replacements in order. Each one sees the output of the replacements before it, so the
    /// order of the pairs can change the result.
    /// </summary>
    public static string Replace(string str, string prm1, string value1, string prm2, string value2, string prm3, string value3)
    {
        // For example, Replace("{x} {y} {z}", "{x}", "1", "{y}", "2", "{z}", "3") gives "1 2 3".
        // Here no value contains a later key, so the order has no effect.
        var builder = new StringBuilder(str);
        // The first replacement sees only the original str.
        builder.Replace(prm1, value1);
        // The second replacement runs on the output of the first, so a value1 containing prm2 is
        // rewritten here.
        builder.Replace(prm2, value2);
        // The third replacement sees both earlier results. An empty or null prm3 throws at this
        // point, and the earlier work is lost with the local builder.
        builder.Replace(prm3, value3);
        // Returns the text after all three steps; m_Builder is never touched by any Replace
        // overload.
        return builder.ToString();
    }
}
