// Stand-in for TMPro.TextMeshPro (TextMeshPro): a text component that keeps text, colour and alpha.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        Color m_color = Color.white;

        public string text { get; set; }
        public Color color { get { return m_color; } set { m_color = value; } }
        public float alpha { get { return m_color.a; } set { m_color.a = value; } }
    }
}
