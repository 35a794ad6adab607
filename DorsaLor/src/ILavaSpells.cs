/// <summary>
/// Marks the earth spells that work with lava.
/// </summary>
public interface ILavaSpells
{
}
