/*
 * A building type that adds nothing to its base behaviour.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingLaboratory : BuildingBase {

}
