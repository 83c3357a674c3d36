/*
 * Runs a queue of quest tips one at a time. Initialize takes the queue and hooks Escape to break
 * the current tip. ExecuteQueue dequeues and starts the next tip, or unhooks Escape when the queue
 * is empty. SetUIHandler listens for UI clicks, and a click on neither the current tip's UI object
 * nor its in-game object breaks the tip and clears the queue.
 */
using System.Collections.Generic;

namespace melritec.unity.pirates.quests.tips
{
	public class QuestsTipController
	{
		iQuestTip m_CurQuestTip;
		Queue<iQuestTip> m_QuestQueue = new Queue<iQuestTip>();

		~QuestsTipController(){
			melritec.unity.pirates.island.IslandInputManager.IslandInputManagerInstance.OnUIClick -= UIClickHandler;
		}
		/// <summary>
		/// Replaces the queue; calling it twice adds the Escape handler twice.
		/// </summary>
		public void Initialize(Queue<iQuestTip> questQueue){
			m_QuestQueue = questQueue;
			melritec.unity.pirates.windows.WindowsManager.Instance.OnEscBtnPress += BreakQuestTip;
		}
		public void ExecuteQueue(){
			if (m_QuestQueue.Count > 0){
				m_CurQuestTip = m_QuestQueue.Dequeue();
				m_CurQuestTip.Execute();
			}else{
				melritec.unity.pirates.windows.WindowsManager.Instance.OnEscBtnPress -= BreakQuestTip;
			}
		}
		public void BreakQuestTip(){
			melritec.unity.pirates.windows.WindowsManager.Instance.OnEscBtnPress -= BreakQuestTip;
			if (m_CurQuestTip != null){
				m_CurQuestTip.Break();
			}
		}
		public void SetUIHandler(){
			// Subscribes only when OnUIClick has no handlers, which avoids a duplicate but also
			// skips subscribing if another listener is attached.
			if (melritec.unity.pirates.island.IslandInputManager.IslandInputManagerInstance.OnUIClick == null)
			{
				melritec.unity.pirates.island.IslandInputManager.IslandInputManagerInstance.OnUIClick += UIClickHandler;
			}
		}
		/// <summary>
		/// True while tips remain queued; the running tip is not counted.
		/// </summary>
		public bool IsShpwingToolTip(){
			return m_QuestQueue.Count > 0;
		}

		void UIClickHandler(UnityEngine.GameObject uiObj, UnityEngine.GameObject ingameObj){
			if (m_CurQuestTip == null) return;
			if (!m_CurQuestTip.IsTarget(uiObj) && !m_CurQuestTip.IsTarget(ingameObj))
			{
				m_CurQuestTip.Break();
				m_QuestQueue.Clear();
				m_CurQuestTip = null;
			}
		}
	}
}
