using UnityEngine;

#region Resources
/// <summary>
/// Values are implicit and index StringBuffer's m_PrefabPlayerClient, so the order follows it.
/// BuildHelper and BuildHelperRed load the "HelperGreen" and "HelperRed" prefabs.
/// </summary>
public enum PrefabPlayerClient
{
	CellEnabled,
	CellDisabled,
	CellWhite,
	Ripples,
	Rain,
	SnowFall,
	SnowStorm,
	BuildingComplete,
	Builder,
	WaterInMedium,
	WaterOutMedium,
	WaterInBig,
	WaterOutBig,
	SpaceSphere,
	PlanetAmbientSounds,
	PABackgroundMusic,
	BackgroundMusic,
	ResurrectionAnimation,
	AttackLong,
	AttackShort,
	PlanetTeleport,
	BlobShadowProjector,
	BlobShadowProjector_Plane,
	NewGestures,
	TapEffect,
	Planets,
	SelectArrow,

	TutorialArrows,
	TutorialRing,

	BuildHelper,
	BuildHelperRed,
	ZoneDanger,
	ZoneEnemy,
	ZoneFriend,

	Fireworks_BuySkin,

	Victory,
	Defeat,
	Draw,
	FlawlessVictory,

	DigitsCountdown,

	GetAqiumAnim,
	GetCrystalAnim,
	GetIxvotraCoinsAnim,
	Get_MineResources,

	StoneSpark,

	Train_Rocket,
	CartProgress,

	AutoAttackRing,
	AutoAttackAim,

	GUIBackground,
	BuildBuildingEffect,

	GameOverCamera,
	WinCamAnim,
	DefeatCamAnim,

	GUIChestBackground,

	AchieveEffect,

	Death_Effect,
	GemBuyEffect,
	DeathFinal_Effect,
	Resurrect_Effect,
	Count,
}
#endregion
