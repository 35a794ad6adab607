/// <summary>
/// Marks a scene object that a spell created (clone, gun, stone, bats).
/// </summary>
public interface ISpellObject
{
}
