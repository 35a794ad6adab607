/// <summary>
/// A shield spell whose absorbed damage talents can change.
/// </summary>
public interface IAbsortDamageSpell
{
	void DecDamage(int damageDecrease);
}
