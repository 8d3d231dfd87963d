// Stand-in for the Unity engine: box colliders (unit size, scaled and turned with their transform) and raycasts.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        public bool Raycast(Ray inRay, out RaycastHit outHit, float inMaxDistance)
        {
            outHit = new RaycastHit();
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(inRay.origin);
            Vector3 through = t.InverseTransformPoint(inRay.origin + inRay.direction);
            Vector3 dir = through - origin;
            double near = double.NegativeInfinity;
            double far = double.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < -0.5f || o[i] > 0.5f)
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (-0.5 - o[i]) / d[i];
                double t2 = (0.5 - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // The ray runs one world unit for each unit of the parameter, so the parameter is the distance.
            double distance = Math.Max(near, 0);
            if (near > far || far < 0 || distance > inMaxDistance)
            {
                return false;
            }
            // A ray that starts inside a box hits it at distance 0 here; Unity's raycasts miss a
            // collider they start inside.
            outHit = new RaycastHit { collider = this, distance = (float)distance, point = inRay.GetPoint((float)distance) };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray inRay, out RaycastHit outHit)
        {
            return Raycast(inRay, out outHit, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray inRay, out RaycastHit outHit, float inMaxDistance)
        {
            return Raycast(inRay, out outHit, inMaxDistance, DefaultRaycastLayers);
        }

        /// <summary>
        /// The nearest hit among the enabled colliders of active objects on the mask's layers.
        /// </summary>
        public static bool Raycast(Ray inRay, out RaycastHit outHit, float inMaxDistance, int inLayerMask)
        {
            outHit = new RaycastHit();
            bool found = false;
            foreach (GameObject go in Runtime.LiveObjects().Where(g => g.activeInHierarchy && ((1 << g.layer) & inLayerMask) != 0))
            {
                foreach (Collider collider in go.Components.OfType<Collider>())
                {
                    if (collider.enabled && !collider.Destroyed && collider.Raycast(inRay, out RaycastHit hit, inMaxDistance) && (!found || hit.distance < outHit.distance))
                    {
                        outHit = hit;
                        found = true;
                    }
                }
            }
            return found;
        }
    }
}
