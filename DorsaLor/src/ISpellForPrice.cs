/// <summary>
/// A spell that gathers the charges ISpellWithPrice spells pay with.
/// </summary>
public interface ISpellForPrice
{
	int GetChargesCount();

	void TakePrice(int price);
}
