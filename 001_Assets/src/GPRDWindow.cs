using System;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using melritec.unity.pirates;
using UnityEngine;


public class GPRDWindow : MonoBehaviour
{
    #region Constants
    const string m_DIALOG_TITLE = "Privacy Policy";
    const string m_DIALOG_TEXT = "Greetings, Pirates!\nThanks you play the PIRATE BATTLES: CORSAIRS BAY! " +
        "We appreciate your privacy and want you understand what the data we collect. For these reasons we have updated our Privacy Policy, effective as of 04th of July 2018. " +
        "This policy describes what your data is collected, how it is used, and how you can manage it. " +
        "Please contact support@pirates-studio.example with any questions.\n" +
        "Tap \"Read More\" to review the document now.";
    const string m_OK_BUTTON = "Got it!";
    const string m_READ_MORE_BUTTON = "Read More";
    const string m_URL = "http://pirates-studio.example/ua/privacy_policy";
    #endregion

    #region Fields
    private static DialogWindow m_Dialog;
    private static Action action;
    private static ResponseReciver.DataRecivedHandler responseReciver;
    #endregion

    #region Methods
    public static bool CanCreateWindow()
    {
        return !GameSettings.Instance.Player.PlayerCharacter.GDPRAccepted;
    }

    public static void CreateWindow(Action onClose = null)
    {
#if UNITY_IPHONE || UNITY_IOS
        m_Dialog = new IOSDialogWindow();
#endif

#if UNITY_ANDROID
        m_Dialog = new AndroidDialogWindow();
#endif

        if (m_Dialog != null)
        {
            m_Dialog.OnOK += SetWindowShowed;
            m_Dialog.OnClose += onClose;
            m_Dialog.ShowDialog();
        }
        else if (onClose != null)
        {
            onClose();
        }
    }

    private static void SetWindowShowed()
    {
        GameSettings.Instance.Player.RequestSetConfirmGDPR(SetConfirmGDPRReceived);
    }

    static void SetConfirmGDPRReceived(SFSObject data)
    {
        GameSettings.Instance.Player.PlayerCharacter.GDPRAccepted = true;
    }
    #endregion

    #region Classes
    abstract class DialogWindow
    {
        public event Action OnClose;
        public event Action OnOK;

        public abstract void ShowDialog();

        protected void OpenURL()
        {
            Application.OpenURL(m_URL);
        }

        protected void Close()
        {
            if (OnClose != null)
            {
                OnClose();
            }
        }

        protected void CallOkEvent()
        {
            if (OnOK != null)
            {
                OnOK();
            }
        }
    }

    class AndroidDialogWindow : DialogWindow
    {
        public override void ShowDialog()
        {
            AndroidDialog dialog = AndroidDialog.Create(m_DIALOG_TITLE, m_DIALOG_TEXT, GPRDWindow.m_OK_BUTTON, GPRDWindow.m_READ_MORE_BUTTON);
            dialog.ActionComplete += OnDialogClose;
        }

        void OnDialogClose(AndroidDialogResult result)
        {
            switch (result)
            {
                case AndroidDialogResult.YES:
                    this.CallOkEvent();
                    break;
                case AndroidDialogResult.NO:
                    this.OpenURL();
                    break;
                default:
                    break;
            }

            this.Close();
        }
    }

    class IOSDialogWindow : DialogWindow
    {
        public override void ShowDialog()
        {
            IOSDialog dialog = IOSDialog.Create(m_DIALOG_TITLE, m_DIALOG_TEXT, GPRDWindow.m_OK_BUTTON, GPRDWindow.m_READ_MORE_BUTTON);
            dialog.OnComplete += OnDialogClose;
        }

        void OnDialogClose(IOSDialogResult result)
        {
            switch (result)
            {
                case IOSDialogResult.YES:
                    this.CallOkEvent();
                    break;
                case IOSDialogResult.NO:
                    this.OpenURL();
                    break;
                default:
                    break;
            }

            this.Close();
        }
    }
    #endregion
}
