/*
 * Base for tips on a clickable UI target. Execute hooks ExecuteHandler to the target's
 * UIButtonClick, enables its collider and shows an arrow. ExecuteHandler removes the callback and
 * hides the arrow but does not signal completion, which is left to subclasses.
 */
using UnityEngine;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.island.tutorial;

namespace melritec.unity.pirates.quests.tips
{
    abstract class UIQuestTip : QuestTip
    {
        protected UIButtonClick m_UIButton;
        protected RelativeDirections m_RelativeDirection = RelativeDirections.Top;

        public UIQuestTip(System.Action onFinished, GameObject target)
            : base(onFinished, target)
        {
        }
        public override void Execute()
        {
            // With no target, the player's quest tip controller breaks the current tip instead.
            if (m_Target == null){
                GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.BreakQuestTip();
                return;
            }
            m_UIButton = m_Target.GetComponent<UIButtonClick>();
            m_UIButton.AddCallback(ExecuteHandler);
            m_UIButton.GetComponent<Collider>().enabled = true;
            TutorialUtils.Instance.ShowGUITutorialArrow(m_Target, m_RelativeDirection);
        }
        public override void ExecuteHandler(System.Object sender)
        {
            // m_UIButton is null if cleanup runs before Execute found a button.
            if (m_UIButton != null)
            {
                m_UIButton.RemoveCallback(ExecuteHandler);
            }
            TutorialUtils.Instance.HideTutorialMovingObject();
        }
    }
}
