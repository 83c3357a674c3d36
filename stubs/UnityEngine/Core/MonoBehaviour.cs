// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script base; lifecycle methods are found by reflection (LifeCycle), coroutines and Invoke run in EngineLoop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        internal override void ActiveChanged(bool active)
        {
            if (!active) EngineLoop.StopCoroutines(this);
            base.ActiveChanged(active);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = LifeCycle.CallWithArg(this, methodName, value, true) as IEnumerator;
            return routine == null ? null : StartCoroutine(routine);
        }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }

        public bool IsInvoking(string methodName = null) { return EngineLoop.IsInvoking(this, methodName); }
    }
}
