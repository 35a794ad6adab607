/// <summary>
/// Names UI entries numbered from 0 in declaration order; unlike PrefabUnsorted, it has neither a
/// None member nor a closing Count.
/// </summary>
public enum PrfUIUnsortBuffered
{
	TalScrollInfo,
	BtnChar,
	TglCharHero,
	TglCharCountTimePre,
	TglCharCountTimeScroll,
	TglCharNew,
	QuestInfoButton,
	QuestArrow,
	MobLifeBar,
	MobBuildingLifeBar,
	ObjLifeBar,
	BadgeInfo,
	PlayerBadgeInfo,
	BtnShop_Big,
	BtnPlanetSkin,
	TextEffectStatusInfo,
	SilenceEffectStatusInfo,
	MailResourceInfo,
	MailAttachIcon,
	InboxMailInfo,
	InboxMailInfoTwoRow,
	InformationLinksInfo,
	StatisticInfo,
	TglArenaStat,

	/// <summary>
	/// The blank line above is only spacing; BtnStatisticType continues the sequence at 24.
	/// </summary>
	BtnStatisticType,
	TglCharHeroStatistic,
	TglCharHeroHouseInfo,
	DamageFlyOutNumbers,
	PlanetHistoryInfo,
	ArenaHistoryInfo,
	BtnEmoji,
	BtnInventItem,
	BtnFloorItem,
	BtnPlayerResurrect,
	TglArenaBuild,
	BuildingTypeInBuild,

}
