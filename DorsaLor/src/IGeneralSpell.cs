/// <summary>
/// Marks a spell that every hero has (teleport, food, resurrection ...), not one of the hero's own.
/// </summary>
public interface IGeneralSpell
{
}
