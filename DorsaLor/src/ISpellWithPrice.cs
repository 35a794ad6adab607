/// <summary>
/// A spell that costs charges of another spell (blood or leaf charges) to cast.
/// </summary>
public interface ISpellWithPrice
{
	SpellPriceType GetPriceType();

	int GetPriceValue();

	ISpellForPrice GetSpellTypeForPrice();
}
