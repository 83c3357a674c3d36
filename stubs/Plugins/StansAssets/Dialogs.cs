// Stand-in for Stan's Assets native dialogs (AndroidDialog, IOSDialog): keep their texts; no one answers them.
using System;

public enum AndroidDialogResult { YES, NO }

public enum IOSDialogResult { YES, NO }

public class AndroidDialog
{
    public event Action<AndroidDialogResult> ActionComplete;

    public string Title, Message, Yes, No;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        return new AndroidDialog { Title = title, Message = message, Yes = yes, No = no };
    }
}

public class IOSDialog
{
    public event Action<IOSDialogResult> OnComplete;

    public string Title, Message, Yes, No;

    public static IOSDialog Create(string title, string message, string yes, string no)
    {
        return new IOSDialog { Title = title, Message = message, Yes = yes, No = no };
    }
}
