/*
 * Adds nothing to DungeonTrap, so it keeps the base pause handling and the empty trap update.
 */
using UnityEngine;
using SimpleJSONExt;

public class FireTrap : DungeonTrap
{
    
}
