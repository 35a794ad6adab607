/// <summary>
/// Placeholders of the spell descriptions, filled by InsertParamsInLocalization.
/// DAMAGEPATT is left open so a suffix can follow, as in DAMAGEPATT + "2]".
/// </summary>
public static class BasePropertyStrings
{
	public const string DAMAGEPATT = "[damage";

	public const string DURATIONPATTERN = "[duration]";
}
