// Stand-in for UnityEngine.Material and Shader (Unity engine): keep colour, textures, keywords and named values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get; set; } = new string[0];

        T Get<T>(string name) { object v; return m_values.TryGetValue(name, out v) ? (T)v : default(T); }

        public bool HasProperty(string name) { return m_values.ContainsKey(name); }
        public void SetColor(string name, Color value) { m_values[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetFloat(string name, float value) { m_values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetVector(string name, Vector4 value) { m_values[name] = value; }
        public void SetTexture(string name, Texture value) { m_values[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_values[name + "@offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "@offset"); }
        public void SetTextureScale(string name, Vector2 value) { m_values[name + "@scale"] = value; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }

        public int maximumLOD { get; set; }
    }
}
