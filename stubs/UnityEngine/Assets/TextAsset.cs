// Stand-in for UnityEngine.TextAsset (Unity engine): text or bytes of a data file.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text, byte[] bytes) { this.text = text; this.bytes = bytes; }

        public string text { get; }
        public byte[] bytes { get; }
        public override string ToString() { return text; }
    }
}
