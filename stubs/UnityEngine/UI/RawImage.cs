// Stand-in for UnityEngine.UI.RawImage (Unity UI): keeps its texture.
namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }
}
