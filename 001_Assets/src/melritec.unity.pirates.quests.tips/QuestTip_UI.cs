/*
 * Configurable UI tip. An optional hook runs before the tip is shown and another before cleanup. A
 * target supplier can replace the constructor target just before the base class wires up the
 * button and arrow.
 */
using UnityEngine;

namespace melritec.unity.pirates.quests.tips
{
    class QuestTip_UI : UIQuestTip
    {
        public System.Action ExecuteFunc;
        public System.Action ExecuteHandlerFunc;

        System.Func<GameObject> m_SetTargetFunc;

        public QuestTip_UI(System.Action onFinished, System.Func<GameObject> setTargetFunc, GameObject target = null)
            : base(onFinished, target)
        {
            m_SetTargetFunc = setTargetFunc;
        }
        public override void Execute()
        {
            if (ExecuteFunc != null)
            {
                ExecuteFunc.Invoke();
            }
            if (m_SetTargetFunc != null)
            {
                // A supplier returning null makes the base Execute break the quest tip.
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
            base.ExecuteHandler(sender);
            // Completion is signalled here because UIQuestTip.ExecuteHandler only cleans up.
            CallEvent();
        }
    }
}
