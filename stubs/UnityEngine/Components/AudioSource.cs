// Stand-in for UnityEngine.AudioSource (Unity engine): keeps clip and settings; Play is silent and ends at once.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public void Play() { }
        public void PlayScheduled(double time) { }
        public void PlayDelayed(float delay) { }
        public void Stop() { }
    }
}
