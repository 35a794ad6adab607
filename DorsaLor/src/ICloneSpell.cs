/// <summary>
/// A spell that an electric clone repeats from its own position.
/// </summary>
public interface ICloneSpell
{
	float GetCloneDistance();
}
