/*
 * A window with a title and a body text; Show only fills them in.
 */
using TMPro;
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindow : BaseWindow
    {
        public UILabel Description;
        public TextMeshPro Title;

        public void Show(string title, string text)
        {
            Title.text = title;
            Description.text = text;
        }
    }
}
