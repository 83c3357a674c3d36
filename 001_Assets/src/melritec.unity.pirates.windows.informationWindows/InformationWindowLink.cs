/*
 * An OK window whose button opens a stored URL. Show keeps the link and hands the inherited OK
 * overload a handler that passes it to Application.OpenURL.
 */
using UnityEngine;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindowLink : InformationWindowOk
    {
        public void Show(string title, string text, string buttonLinkText, string link)
        {
            m_Link = link;
            base.Show(title, text, buttonLinkText, ButtonLinkPress);
        }

        private void ButtonLinkPress(object sender)
        {
            Application.OpenURL(m_Link);
        }

        private string m_Link;
    }
}
