/// <summary>
/// Physic damage is reduced by armor, Magic damage by resistance. Saved by name (AreaDamage).
/// </summary>
public enum DamageType
{
	Physic,
	Magic,
}
