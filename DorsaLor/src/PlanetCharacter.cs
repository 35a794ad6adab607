/// <summary>
/// Heroes the planet's story scenes are written for.
/// </summary>
public static class PlanetCharacter
{
	public static class CharacterType
	{
		/// <summary>
		/// The player's own hero in the story: the hero every account starts with.
		/// </summary>
		public const HeroType Player = HeroType.Main;
	}
}
