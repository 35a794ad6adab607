/// <summary>
/// A spell with visual effects on its caster that must hide while the caster is hidden.
/// </summary>
public interface IHideEffects
{
	void HideEffects();

	void ShowEffects();
}
