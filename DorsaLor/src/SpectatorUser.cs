using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A user who watches an arena; Player is the hero the spectator follows.
/// </summary>
public class SpectatorUser 
{
	public GamePlayer Player;
}
