/*
 * An empty subclass of BaseObject with no members of its own.
 */
using UnityEngine;

public class MOBA_Object : BaseObject
{
}
