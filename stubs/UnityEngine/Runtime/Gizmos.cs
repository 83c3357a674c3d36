// Stand-in for UnityEngine.Gizmos and GUI (Unity engine): editor/immediate drawing, nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class GUI
    {
        public static void Label(Rect position, string text) { }
    }
}
