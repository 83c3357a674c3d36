// Stand-in for UnityEngine.Renderer and its kinds (Unity engine): keep materials and flags; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = { new Material(Shader.Find("Standard")) };

        public bool enabled { get; set; } = true;
        public Material material { get { return m_materials[0]; } set { m_materials = new[] { value }; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return m_materials; } set { m_materials = value; } }
        public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }
}
