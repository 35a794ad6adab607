using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Declares no members; only the type name is defined here.
/// </summary>
public class SpectatorUser : INetUser
{
}
