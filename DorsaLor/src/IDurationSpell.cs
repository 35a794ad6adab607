/// <summary>
/// A spell whose duration talents can lengthen.
/// </summary>
public interface IDurationSpell
{
	void AddDuration(float duration);

	float GetDuration();
}
