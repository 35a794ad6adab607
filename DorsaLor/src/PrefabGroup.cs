/// <summary>
/// Values are implicit and index PrefabManager.PrefabGroupStr, so the order follows it. Scene files
/// name their required groups by member name.
/// </summary>
public enum PrefabGroup
{
	None,
	spells_common,
	arenastuff,
	clientonlygroup,
	storycharacters,
	buildings,
	obstacles,
	bosses,
	mobs_tree,
	localizedstuff,
	tutorial,
	PrefabUnsorted,
	PrfUIUnsortBuffered,
}
