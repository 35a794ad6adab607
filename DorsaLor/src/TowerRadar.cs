/*
 * Declares TowerRadar as a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

public class TowerRadar : MonoBehaviour {
}
