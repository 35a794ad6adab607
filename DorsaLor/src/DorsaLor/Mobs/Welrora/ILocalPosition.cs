/*
 * Anything that can report a local position as a Vector3.
 */
using UnityEngine;

namespace DorsaLor.Mobs.Welrora
{
    public interface ILocalPosition
    {
        Vector3 GetLocalPosition();
    }
}
