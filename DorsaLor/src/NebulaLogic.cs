/*
 * Gets the projection-matrix update from CameraProjectionFix unchanged, for nebula objects.
 */
using UnityEngine;

public class NebulaLogic : CameraProjectionFix {
}
