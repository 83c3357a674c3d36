using melritec.unity.pirates.quality;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class Settings : DropDownWindow
    {
        public static bool GridIsEnabled = true;

        public UIButtonClick CloseButton;
        public UIButtonClick GridButton;
        public UIButtonClick QualityUpButton;
        public UIButtonClick QualityDownButton;

        public override void Init()
        {
            base.Init();
            CloseButton.AddCallback(CloseHandler);
            GridButton.AddCallback(GridHandler);
            QualityUpButton.AddCallback(QualityUpHandler);
            QualityDownButton.AddCallback(QualityDownHandler);
        }

        private void CloseHandler(object sender)
        {
            Hide();
        }

        private void GridHandler(object sender)
        {
            GridIsEnabled = !GridIsEnabled;
            PlayerPrefs.SetInt("grid_state", GridIsEnabled ? 1 : 0);
            PlayerPrefs.Save();
            IslandManager.Instance.SetGridState(GridIsEnabled);
        }

        private void QualityUpHandler(object sender)
        {
            QualityManager.Instance.AddQualityLevel();
        }

        private void QualityDownHandler(object sender)
        {
            QualityManager.Instance.RemoveQualityLevel();
        }
    }
}
