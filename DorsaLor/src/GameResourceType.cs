/// <summary>
/// Positions in a Price's list, for Price.GetResourcesCount(int): the magic price comes first.
/// </summary>
public static class GameResourceType
{
	public const int Magic = 0;
}
