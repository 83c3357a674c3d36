// Stand-in for UnityEngine.Physics and Physics2D (Unity engine): rays hit the box colliders of active objects (their
// axis-aligned bounds); a 2D ray of zero direction hits the 2D box under its origin.
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float nearest = float.MaxValue;
            foreach (GameObject go in EngineLoop.Objects.ToArray())
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    float t;
                    if (go.activeInHierarchy && box.enabled && Hit(ray, box.bounds, out t) && t < nearest)
                    {
                        nearest = t;
                        hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * t };
                    }
                }
            return hitInfo.collider != null;
        }

        static bool Hit(Ray ray, Bounds b, out float near)
        {
            near = 0f;
            float far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], min = b.min[i], max = b.max[i];
                if (Mathf.Abs(d) < 1e-6f)
                {
                    if (o < min || o > max) return false;
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (GameObject go in EngineLoop.Objects.ToArray())
                foreach (BoxCollider2D box in go.GetComponents<BoxCollider2D>())
                {
                    Vector3 half = Vector3.Scale(box.size, go.transform.lossyScale) * 0.5f, at = go.transform.position;
                    if (go.activeInHierarchy && box.enabled && Mathf.Abs(origin.x - at.x) <= half.x && Mathf.Abs(origin.y - at.y) <= half.y)
                        return new RaycastHit2D { collider = box, point = origin };
                }
            return default(RaycastHit2D);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }
}
