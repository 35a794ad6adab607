/// <summary>
/// A spell that holds several attacks before its cooldown starts.
/// </summary>
public interface IChargeElement
{
	int GetChargesLeft();

	float GetTimeLeftForAttackBeforeCooldown();
}
