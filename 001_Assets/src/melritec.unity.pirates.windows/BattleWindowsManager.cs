using melritec.unity.pirates.Battle.UI;

namespace melritec.unity.pirates.windows
{
    public class BattleWindowsManager : WindowsManager
    {
        public static new BattleWindowsManager Instance = null;

        public UIResultScreen ResultScreenPrefab;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public BaseWindow ShowResultScreen()
        {
            return CreateWindow(ResultScreenPrefab.gameObject);
        }

        public void ShowToIslandWindow()
        {
            ShowInfoWindowWithOkClose(LocalizationManager.GetText("ToIslandConfirmTitle"), LocalizationManager.GetText("ToIslandConfirmText"),
                LocalizationManager.GetText("ConfirmButtonText"), ToIslandOkPress, ToIslandClosePress);
        }

        private void ToIslandOkPress(object sender)
        {
            DisableAllWindows();
            if (Mission.EnterToBattle)
            {
                GameSettings.Instance.Player.RequestLeaveBattle();
            }
            else
            {
                GameSettings.Instance.Player.RequestExitFromBattle();
            }
        }

        private void ToIslandClosePress(object sender)
        {
            HideWindowOnTop();
        }
    }
}
