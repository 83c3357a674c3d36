using System;

namespace melritec.unity.pirates.windows.informationWindows
{
    public class InformationWindowRename : InformationWindowOkClose
    {
        public UIInput NameInput;

        private Action<string> m_OnOk;
        private Action m_OnClose;
        private Action m_OnValidationFailed;
        private Func<string, bool> m_IsInvalid;
        private string m_Title;
        private int m_Cost;

        public void Init(Action<string> onOk, Action onClose, Action onValidationFailed, Func<string, bool> isInvalid, string title, string currentName, int cost)
        {
            m_OnOk = onOk;
            m_OnClose = onClose;
            m_OnValidationFailed = onValidationFailed;
            m_IsInvalid = isInvalid;
            m_Title = title;
            m_Cost = cost;
            NameInput.value = currentName;
        }

        public void Show()
        {
            Show(m_Title, string.Empty, m_Cost.ToString(), null, ClosePress);
            ButtonOkHandler.AddCallback(OkPress);
            ActionButtonIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
            ActionButtonIcon.gameObject.SetActive(true);
        }

        private void OkPress(object sender)
        {
            if (m_IsInvalid(NameInput.value))
            {
                m_OnValidationFailed();
            }
            else
            {
                m_OnOk(NameInput.value);
            }
        }

        private void ClosePress(object sender)
        {
            m_OnClose();
        }
    }
}
