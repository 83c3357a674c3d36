/*
 * Extends the OK/close window with a label for required rum. Show runs the full OK/close setup
 * first, then writes the given rum amount into that label as text.
 */
using UnityEngine;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindowPvPSearch : InformationWindowOkClose
    {
        //===================================================================== 
        public UILabel RumRequired;

        //===================================================================== 
        public void Show(string title, string text, string buttonText, string rumRequired,
                            UIButtonClick.MouseUpClickHeadler okButtonPressHandler, UIButtonClick.MouseUpClickHeadler closeButtonPressHandler)
        {
            Show(title, text, buttonText, okButtonPressHandler, closeButtonPressHandler);
            RumRequired.text = rumRequired;
        }

    }

}
