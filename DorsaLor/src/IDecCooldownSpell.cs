/// <summary>
/// A spell whose cooldown talents can shorten.
/// </summary>
public interface IDecCooldownSpell
{
	void AddDecreaseCooldownEffect(float value);
}
