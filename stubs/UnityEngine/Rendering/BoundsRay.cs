// Stand-in for Bounds.IntersectRay (missing from the math stand-in), as an extension method.
namespace UnityEngine
{
    public static class BoundsRayExtensions
    {
        /// <summary>Whether the ray meets the box; distance is where it enters (negative if it starts inside).</summary>
        public static bool IntersectRay(this Bounds bounds, Ray ray) => IntersectRay(bounds, ray, out _);
        public static bool IntersectRay(this Bounds bounds, Ray ray, out float distance) => IntersectRay(bounds, ray, out distance, out _);

        internal static bool IntersectRay(Bounds bounds, Ray ray, out float distance, out int axis)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = bounds.min, max = bounds.max, o = ray.origin, d = ray.direction;
            distance = 0f;
            axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far || far < 0f) return false;
            }
            distance = near;
            return true;
        }
    }
}
