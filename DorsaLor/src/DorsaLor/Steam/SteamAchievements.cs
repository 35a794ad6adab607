/*
 * An empty class with no fields, methods or state of its own.
 */
using UnityEngine;

namespace DorsaLor.Steam
{
    public class SteamAchievements
    {
    }
}
