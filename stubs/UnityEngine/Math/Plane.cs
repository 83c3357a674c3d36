// Stand-in for UnityEngine.Plane and GeometryUtility (Unity engine): there is no view, so everything counts as inside the camera's frustum.
namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) { return new Plane[6]; }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) { return true; }
    }
}
