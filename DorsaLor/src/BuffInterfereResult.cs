/// <summary>
/// Answer of a buff already on a target when another buff or debuff is about to be applied.
/// Apply is the same answer as ApplyBuff.
/// </summary>
public enum BuffInterfereResult
{
	None,
	ApplyBuff,
	DontApply,
	Apply = ApplyBuff,
}
