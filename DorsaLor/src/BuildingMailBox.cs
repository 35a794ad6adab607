/*
 * A building type that adds nothing to its base behaviour.
 */
using UnityEngine;

public class BuildingMailBox : BuildingBase {

}
