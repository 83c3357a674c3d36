/*
 * Tutorial text popup. On Awake it loads the localized title sprite and the close-button texture,
 * and hooks the OK button so a click raises OnClose and then destroys the window.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
    /// <summary>
    /// Script contains all data about the tutorial textwindow
    /// </summary>
    public class TutorialTextWindow : MonoBehaviour
    {
        public delegate void CloseHandler();
        public event CloseHandler OnClose;

        public GameObject OkButton;
        public UILabel Text;
        public UILabel TitleText;
        public UISprite Title;
        public UITexture ButtonClose;

        void Awake()
        {
            LocalizationManager.GetSprite(this.Title, "Tutorial_Title_");
            this.ButtonClose.mainTexture = LocalizationManager.GetTexture("Button - Close_I");

            this.OkButton.GetComponent<UIButtonClick>().OnMouseUpClick += (sender) =>
                {
                    // Subscribers run before Destroy, which Unity applies after the current
                    // frame's update, so the window is still intact while they run.
                    if (OnClose != null)
                    {
                        OnClose();
                    }
                    Destroy(this.gameObject);
                };
        }
    }
}
