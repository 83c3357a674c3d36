/*
 * Displays a news popup with a title, a description, a fixed banner image and an optional button
 * that opens a web link. The parameterless Init override sets the localized captions, wires the
 * visit button, loads the banner from Resources and shows the window. The three-argument Init then
 * fills in the actual news text and URL. Start shrinks the window on narrow screens and makes the
 * close button call Hide. The banner texture is unloaded when the controller reports that the
 * screen has disappeared, pairing the Resources.Load in Init with an UnloadAsset.
 */
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace melritec.unity.pirates.ui.island
{
    //##############################################################################################################################################################
    //##############################################################################################################################################################
    public class NewsInformation : DropDownWindow
    {
        public UIButtonClick Close;
        public TextMeshPro Title;
        public UILabel LabelTitle;
        public UILabel LabelDescription;
        public UITexture ImageTexture;
        public UIButtonClick VisitButton;
        public UILabel VisitButtonLabel;

        /// <summary>
        /// Target of the visit button; only the three-argument Init sets it, so it stays null until
        /// that call.
        /// </summary>
        private string m_URL;
        private const string m_TEXTURE_TEXTURE_RPATH = "Textures/Island/UI/Tutorial_title";

        //==========================================================================================================================================================
        private void Start()
        {
            NewsInfoWinScale();
            Close.AddCallback(ClosePressHandler);
        }

        //==========================================================================================================================================================
        public override void Init()
        {
            base.Init();
            Title.text = LocalizationManager.GetText("InfoNewsTitle");
            VisitButtonLabel.text =  LocalizationManager.GetText("VisitTitle");
            VisitButton.AddCallback(VisitButtonPressHandler);
            // Resources.Load returns null when nothing exists at this path, and the as cast also
            // gives null for an asset that is not a texture; either way the image is left empty.
            ImageTexture.mainTexture = Resources.Load(m_TEXTURE_TEXTURE_RPATH) as Texture;
            // Subscribing here lets the texture loaded on the line above be released once the
            // screen goes away.
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
            Show();
        }

        //==========================================================================================================================================================
        public void Init(string titleKey, string textKey, string url)
        {
            // Both strings are displayed exactly as passed, with no localization lookup despite
            // the parameter names.
            LabelTitle.text = titleKey;
            LabelDescription.text = textKey;
            m_URL = url;
            // The visit button is hidden when the URL is empty. url must not be null, because
            // Equals is called on it.
            VisitButton.gameObject.SetActive(!m_URL.Equals(string.Empty));
        }

        //==========================================================================================================================================================
        private void VisitButtonPressHandler(object sender)
        {
            Application.OpenURL(m_URL);
        }

        //==========================================================================================================================================================
        private void ClosePressHandler(object sender)
        {
            Hide();
        }

        //==========================================================================================================================================================
        private void NewsInfoWinScale()
        {
            // The float cast avoids integer division; a 1024x768 screen, for example, gives about
            // 1.333.
            var currentDisplayScale = (float) Screen.width/Screen.height;
            if (currentDisplayScale < 1.77f)
            {
                // Continuing the example, 1.333 / 1.77 is about 0.753, and all three axes are
                // multiplied by it. Screens with a ratio of 1.77 or more keep their scale
                // unchanged.
                var scale = currentDisplayScale/1.77f;
                transform.localScale = new Vector3(transform.localScale.x*scale, transform.localScale.y*scale, transform.localScale.z*scale);
            }
        }
        private void m_Controller_OnScreenDisappeared(object sender)
        {
            Resources.UnloadAsset(this.ImageTexture.mainTexture);
        }
    }
}
