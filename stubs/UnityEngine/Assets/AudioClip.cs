// Stand-in for UnityEngine.AudioClip (Unity engine): a silent clip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
