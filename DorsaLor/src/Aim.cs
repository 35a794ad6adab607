/// <summary>
/// Which targets a mob goes for; read by name from the NPC list ("aim", "favorite").
/// </summary>
public enum Aim
{
	None,
	Any,
	Town,
	Hero,
}
