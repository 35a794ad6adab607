/*
 * A defense building that adds nothing to its base behaviour.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingMagicWall : DefenseBuilding
{


}
