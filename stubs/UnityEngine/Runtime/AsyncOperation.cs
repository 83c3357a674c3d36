// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation that completes at once.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }
}
