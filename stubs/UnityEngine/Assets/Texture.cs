// Stand-in for UnityEngine.Texture and Texture2D (Unity engine): blank images that keep their size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Color32[] Pixels { get; private set; }
        public void SetPixels32(Color32[] colors) { Pixels = colors; }
        public void Apply() { }
    }
}
