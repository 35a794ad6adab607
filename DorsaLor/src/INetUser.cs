/// <summary>
/// A user connected to the game server, as a player's info reaches it (PlayerInfo.User): a
/// spectator or a playing user.
/// </summary>
public interface INetUser
{
}
