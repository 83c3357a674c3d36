// Stand-in for UnityEngine.GUIText, TextMesh and Font (Unity engine): keep the text and settings they are given.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public Font font { get; set; } = new Font();
        public int fontSize { get; set; }
        public Vector2 pixelOffset { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Font : Object
    {
        public Material material { get; set; } = new Material((Shader)null);
    }
}
