/*
 * Converts spherical coordinates given in degrees into a Cartesian vector, either from a
 * SphereCoord or from loose values; both overloads use the same formulas.
 */
using UnityEngine;

namespace SoltaVio
{
    public class MathExtentions
    {
        public static readonly float HALF_PI = (Mathf.PI * 0.5f);
        public static readonly float TWO_PI = Mathf.PI * 2.0f;

        public static Vector3 Sphere2Cart(ref SphereCoord p)
        {
            Vector3 v = Vector3.zero;
            float pitch = p.pitch * Mathf.Deg2Rad;
            float yaw = p.yaw * Mathf.Deg2Rad;
            // Since sin(p+π/2) = cos p and cos(p+π/2) = −sin p, a positive pitch points down. Dist
            // 10 with pitch 0 and yaw 0 gives (0,0,10); yaw 90 gives about (10,0,0); pitch 90
            // gives about (0,−10,0).
            v.x = p.dist * Mathf.Sin(yaw) * Mathf.Sin(pitch + HALF_PI);
            v.y = p.dist * Mathf.Cos(pitch + HALF_PI);
            v.z = p.dist * Mathf.Cos(yaw) * Mathf.Sin(pitch + HALF_PI);
            return v;
        }

        public static Vector3 Sphere2Cart(float dist, float pitch, float yaw)
        {
            Vector3 v = Vector3.zero;
            float yawRad = yaw * Mathf.Deg2Rad;
            float pitchRad = pitch * Mathf.Deg2Rad;
            v.x = dist * Mathf.Sin(yawRad) * Mathf.Sin(pitchRad + HALF_PI);
            v.y = dist * Mathf.Cos(pitchRad + HALF_PI);
            v.z = dist * Mathf.Cos(yawRad) * Mathf.Sin(pitchRad + HALF_PI);
            return v;
        }
    }
}
