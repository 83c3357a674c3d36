/*
 * Sell-quantity dialog: an OK/close information window extended with a count title, a count label
 * and left and right arrow buttons.
 */
using melritec.unity.pirates.windows.informationWindows;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class SellCountWindow : InformationWindowOkClose
    {
        public UILabel CountTitle;
        public UILabel CountText;
        public UIButtonClick LeftArrowButton;
        public UIButtonClick RightArrowButton;

        public void Show(string title, string text, string buttonText, string countTitleText, UIButtonClick.MouseUpClickHeadler leftPressHandler, UIButtonClick.MouseUpClickHeadler rightPressHandler, UIButtonClick.MouseUpClickHeadler buttonOkPress, UIButtonClick.MouseUpClickHeadler buttonClosePress)
        {
            // Non-null arrow handlers are attached before the five-argument inherited Show sets
            // the title, the text and the OK and close handlers. The count title is written
            // afterwards.
            if (leftPressHandler != null)
            {
                LeftArrowButton.OnMouseUpClick += leftPressHandler;
            }

            if (rightPressHandler != null)
            {
                RightArrowButton.OnMouseUpClick += rightPressHandler;
            }

            this.Show(title, text, buttonText, buttonOkPress, buttonClosePress);
            this.CountTitle.text = countTitleText;
        }
    }
}
