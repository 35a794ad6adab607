using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using DorsaLor;
using DorsaLor.Scripts;
using DorsaLor.Network;
using Action = System.Action;
using Random = UnityEngine.Random;
using SimpleJSONExt;
using DorsaLor.Guild;

/// <summary>
/// Room kinds; None comes first, so it is the default of an unset RoomType.
/// </summary>
public class Room
{
    public enum RoomType
    {
        None,
        MyPlanet,
        PlanetInvasion,
        Arena,
        Dungeon,
        BattleRoyale,
        // The portal's names for a member who asked for an arena or a battle royale.
        NONE = None,
        ARENA_REQUEST = Arena,
        ARENA_BATTLE_ROYAL_REQUEST = BattleRoyale
    }
}
