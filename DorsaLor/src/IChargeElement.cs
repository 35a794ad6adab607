/// <summary>
/// A spell that holds several attacks before its cooldown starts.
/// </summary>
public interface IChargeElement
{
	int GetChargesLeft();

	float GetTimeLeftForAttackBeforeCooldown();

	/// <summary>
	/// The time left before the next attack, as a part of the whole wait (0 to 1).
	/// </summary>
	float GetNormalTimeLeftForAttackBeforeCooldown();
}
