/*
 * Static geometry helpers for mobs: a random point on a horizontal circle and a distance measured
 * only in the XZ plane.
 */
using UnityEngine;

using System;

namespace DorsaLor.Mobs.Welrora
{
    public class Utils
    {
        public Utils()
        {

        }

        public static Vector3 RandomOnCircle(Vector3 point, float radius)
        {
            // The integer Range excludes 360, so the angle is a whole degree from 0 to 359.
            int r1= UnityEngine.Random.Range(0, 360);
            Vector3 v = new Vector3(radius, 0, 0);
            
            v = Quaternion.Euler(0, r1, 0) * v;
            v += point;
            return v;
        }

        public static  float GetDistanceWithoutY(Vector3 v1, Vector3 v2)
        {
            // Example: (0,5,0) and (3,9,4) give sqrt(9+16) = 5, and the y difference is ignored.
            return (float)Math.Sqrt(Math.Pow(v1.x - v2.x, 2) + Math.Pow(v1.z - v2.z, 2));
        }

    }
}
