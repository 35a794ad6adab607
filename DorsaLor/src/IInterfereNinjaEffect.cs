/// <summary>
/// The name burning buffs use for IInterfereNinja.
/// </summary>
public interface IInterfereNinjaEffect : IInterfereNinja
{
}
