/// <summary>
/// A spell whose radius talents can shrink.
/// </summary>
public interface IDecRadiusSpell
{
	void DecreaseRadius(float radius);
}
