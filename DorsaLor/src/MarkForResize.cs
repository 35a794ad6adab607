/*
 * Empty component with no fields or methods; its presence alone marks an object.
 */
using UnityEngine;

public class MarkForResize : MonoBehaviour
{

}
