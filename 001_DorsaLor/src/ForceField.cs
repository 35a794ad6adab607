using UnityEngine;

/// <summary>
/// The barrier around a level; PhysicsManager finds it among its children and keeps its collider.
/// </summary>
public class ForceField : MonoBehaviour
{
}
