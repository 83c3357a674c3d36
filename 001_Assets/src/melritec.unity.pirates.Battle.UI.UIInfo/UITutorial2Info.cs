/*
 * Tutorial countdown panel that does not finish the battle on expiry. Instead it hides the
 * tutorial helpers, blocks selection input and shows a time-elapsed message. The next left mouse
 * press, polled in Update, requests a fresh tutorial battle and loads the tutorial map with the
 * returned data.
 */
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
    public class UITutorial2Info : UITimerInfo
    {
        delegate void ClickHandler();
        event ClickHandler OnMouseClick;

        protected override void Update()
        {
            base.Update();
            // Before expiry there are no subscribers, so clicks are ignored.
            if (Input.GetMouseButtonDown(0) && OnMouseClick != null)
                OnMouseClick();
        }

        protected override void m_Timer_OnTotalTimeElapsed(Timer sender)
        {
            ShowResrartText();
        }
        
        private void ShowResrartText()
        {
            TutorialUtils.Instance.HideTutorialGirl();
            TutorialUtils.Instance.HideTutorialMovingObject ();
            
            Inputs.InputManager.Instance.SetState(Inputs.InputManager.Instance.BlockSelectState);

            TutorialUtils.Instance.ShowTutorialGirl("TutorialTimeInBattleElapsed", RelativeDirections.Right);

            // Click handling starts only from here.
            OnMouseClick += UITutorial2Info_OnMouseClick;
        }

        void UITutorial2Info_OnMouseClick()
        {
            HideRestartText();
        }

        private void HideRestartText()
        {
            GameSettings.Instance.Player.RequestStartTutorialBattle2(StartBattleRecived);
            TutorialUtils.Instance.HideTutorialGirl();
        }

        private void StartBattleRecived(SFSObject data)
        {
            // The battle data is stored in a static field before the tutorial map scene is loaded.
            MissionCreateObjects.BattleData = data;
            Application.LoadLevel ("Tutorial2_map");
        }
	}
}
