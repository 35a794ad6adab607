/// <summary>
/// Marks a buff that silences its target.
/// </summary>
public interface ISilence
{
}
