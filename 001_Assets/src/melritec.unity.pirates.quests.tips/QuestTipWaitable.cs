/*
 * Base for tips that finish through a coroutine; subclasses supply WaitFinish and keep its host
 * object in m_EnumeratorObj.
 */
using System.Collections;
using UnityEngine;

namespace melritec.unity.pirates.quests.tips
{
    abstract class QuestTipWaitable : QuestTip, iWaitable
    {
        public QuestTipWaitable(System.Action onFinished, GameObject target)
            : base(onFinished, target)
        {
        }

        protected GameObject m_EnumeratorObj;

        public abstract IEnumerator WaitFinish();
    }
}
