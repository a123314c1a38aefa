// Stand-in for the engine's colliders and Physics queries, on world-space bounding boxes (Unity is not on this machine)
using System;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// A shape on an object; its bounds are the world box around the shape as the transform places it.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center = Vector3.zero;

        // The shape's half sizes in local space, around center.
        internal abstract Vector3 LocalExtents { get; }

        public virtual Bounds bounds
        {
            get
            {
                Vector3 e = LocalExtents;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalExtents => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 LocalExtents => new Vector3(radius, radius, radius);

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    // Upright along the local y axis.
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 LocalExtents => new Vector3(radius, Math.Max(height * 0.5f, radius), radius);
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider whose bounds the segment enters; one holding the start point
        /// is not hit, as a ray from inside a shape does not hit it.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 d = end - start;
            float best = float.MaxValue;
            foreach (Collider c in Engine.LiveColliders())
            {
                Bounds b = c.bounds;
                if (b.Contains(start) || !Enters(b, start, d, out float t) || t >= best)
                {
                    continue;
                }
                best = t;
                hitInfo.collider = c;
                hitInfo.point = start + d * t;
                hitInfo.distance = d.magnitude * t;
            }
            return hitInfo.collider != null;
        }

        // Slab test: the part 0..1 of start + d * t at which the segment enters the box.
        static bool Enters(Bounds b, Vector3 start, Vector3 d, out float enter)
        {
            float[] s = { start.x, start.y, start.z };
            float[] dir = { d.x, d.y, d.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            enter = 0f;
            float exit = 1f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (s[i] < lo[i] || s[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - s[i]) / dir[i];
                float t2 = (hi[i] - s[i]) / dir[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
