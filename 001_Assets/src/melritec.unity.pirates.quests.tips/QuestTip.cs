/*
 * Base for tutorial tips, holding a target object and a finish callback. Subclasses implement
 * Execute to show a hint and ExecuteHandler to tear it down, usually ending with CallEvent.
 * IsTarget lets the controller test whether a click hit this tip.
 */
using UnityEngine;

namespace melritec.unity.pirates.quests.tips
{
    abstract class QuestTip : iQuestTip
    {
        protected event System.Action m_OnFinished;
        protected GameObject m_Target;

        public QuestTip(System.Action onFinished, GameObject target){
            m_Target = target;
            m_OnFinished = onFinished;
        }
        public abstract void Execute();
        public abstract void ExecuteHandler(System.Object sender);

        virtual public bool CanShow(){
            return true;
        }
        public virtual void CallEvent(){
            if (m_OnFinished != null){
                m_OnFinished.Invoke();
            }
        }
        /// <summary>
        /// The callback is cleared before cleanup, so breaking runs the teardown without signalling
        /// completion.
        /// </summary>
        public virtual void Break(){
            m_OnFinished = null;
            ExecuteHandler(null);
        }
        public bool IsTarget(GameObject ob){
            return ob != null && ob.Equals(m_Target);
        }
        protected void ClearEvent(){
            m_OnFinished = null;
        }
    }
}
