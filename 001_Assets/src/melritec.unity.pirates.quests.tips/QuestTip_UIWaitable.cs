/*
 * Configurable UI tip that, after its button is clicked, waits until the waitWhile predicate turns
 * false before completing. The hooks and target supplier work as in the non-waiting UI tip, and
 * the arrow direction defaults to Top.
 */
using UnityEngine;

namespace melritec.unity.pirates.quests.tips
{
    class QuestTip_UIWaitable : UIQuestTipWaitable
    {
        public System.Action ExecuteFunc;
        public System.Action ExecuteHandlerFunc;
        System.Func<bool> m_WaitWhile;
        System.Func<GameObject> m_SetTargetFunc;

        public QuestTip_UIWaitable(System.Func<bool> waitWhile, System.Action onFinished, GameObject target, System.Func<GameObject> SetTargetFunc = null, melritec.unity.pirates.windows.informationWindows.RelativeDirections dir = melritec.unity.pirates.windows.informationWindows.RelativeDirections.Top)
            : base(onFinished, target)
        {
            m_WaitWhile = waitWhile;
            m_RelativeDirection = dir;
            m_SetTargetFunc = SetTargetFunc;
        }
        public override void Execute()
        {
            if (ExecuteFunc != null)
            {
                ExecuteFunc.Invoke();
            }
            if (m_SetTargetFunc != null)
            {
                m_Target = m_SetTargetFunc.Invoke();
            }
            base.Execute();
        }
        public override void ExecuteHandler(System.Object sender)
        {
            if (ExecuteHandlerFunc != null)
            {
                ExecuteHandlerFunc.Invoke();
            }
            // No CallEvent here; the base starts the coroutine that calls it once the predicate is
            // false.
            base.ExecuteHandler(sender);
        }

        protected override bool WaitWhile()
        {
            // Invoked every frame by WaitFinish; a null predicate would throw here.
            return m_WaitWhile();
        }
    }
}
