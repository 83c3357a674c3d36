/*
 * UI tip that, on click, cleans up and then polls WaitWhile each frame on a throwaway host object.
 * It signals completion only when WaitWhile returns false.
 */
using System.Collections;
using UnityEngine;

namespace melritec.unity.pirates.quests.tips
{
    abstract class UIQuestTipWaitable : UIQuestTip, iWaitable
    {
        public UIQuestTipWaitable(System.Action onFinished, GameObject target)
            : base(onFinished, target)
        {
        }

        protected GameObject m_EnumeratorObj;

        protected abstract bool WaitWhile();

        public override void ExecuteHandler(System.Object sender)
        {
            base.ExecuteHandler(sender);
            m_EnumeratorObj = new GameObject();
            m_EnumeratorObj.AddComponent<UIButtonClick>().StartCoroutine(WaitFinish());

        }

        public override void Break()
        {
            // Clears the callback, then calls the base cleanup directly and skips the coroutine,
            // so the CallEvent after it invokes nothing.
            ClearEvent();
            base.ExecuteHandler(null);
            CallEvent();
        }

        public IEnumerator WaitFinish()
        {
            while (WaitWhile())
            {
                yield return null;
            }
            Object.Destroy(m_EnumeratorObj);
            CallEvent();
        }
    }
}
