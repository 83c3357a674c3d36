// Stand-in for UnityEngine.AI.NavMeshAgent and NavMeshObstacle (Unity engine): no navigation mesh; a destination is reached at once.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public NavMeshPathStatus pathStatus { get; private set; }
        public float remainingDistance { get; private set; }
        public int avoidancePriority { get; set; } = 50;

        public bool SetDestination(Vector3 target)
        {
            transform.position = target;
            pathStatus = NavMeshPathStatus.PathComplete;
            remainingDistance = 0f;
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour { }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
}
