/// <summary>
/// States of a mob's animator.
/// </summary>
public class MobBaseState
{
	/// <summary>
	/// Values of the animator's "Anims" integer (MobAnimation.PlayAnimation). The story gladiator
	/// uses 1 to 3 for the league results (GUICanvasLeagueChange).
	/// </summary>
	public static class EAnimState
	{
		public const int Taunt = 4;
	}
}
