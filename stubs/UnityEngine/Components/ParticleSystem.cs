// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps its settings; nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startDelay { get; set; }
        public float duration { get; set; } = 5f;
        public ShapeModule shape { get; } = new ShapeModule();
        public void Play() { }
        public void Stop() { }

        public class ShapeModule
        {
            public Vector3 scale { get; set; } = Vector3.one;
        }
    }
}
