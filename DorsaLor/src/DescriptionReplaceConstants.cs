/// <summary>
/// Placeholders of the buff descriptions, the same ones ElementBase.InsertParamsInLocalization fills.
/// </summary>
public static class DescriptionReplaceConstants
{
	public const string DAMAGE = "[damage]";

	public const string EFFECTVALUE = "[effectvalue]";
}
