/// <summary>
/// A spell whose heal talents can raise.
/// </summary>
public interface IHealSpell
{
	void AddHealVal(int healVal);
}
