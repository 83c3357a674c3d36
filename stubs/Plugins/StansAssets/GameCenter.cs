// Stand-in for Stan's Assets iOS Native Game Center and remote notifications (GameCenterManager, ISN_RemoteNotificationsController): not authenticated, notifications not available.
using System;
using SA.Common.Models;

public static class GameCenterManager
{
    public static event Action<Result> OnAuthFinished;
    public static event Action<Result> OnAchievementsLoaded;

    public static bool IsPlayerAuthenticated { get { return false; } }

    public static void Init()
    {
        if (OnAuthFinished != null)
            OnAuthFinished(new Result(false));
    }

    public static void LoadAchievements()
    {
        if (OnAchievementsLoaded != null)
            OnAchievementsLoaded(new Result(false));
    }
}

public class ISN_DeviceToken
{
    public string DeviceId;
}

public class ISN_RemoteNotificationsRegistrationResult : Result
{
    public ISN_RemoteNotificationsRegistrationResult() : base(false)
    {
    }

    public ISN_DeviceToken Token { get; private set; }
}

public class ISN_RemoteNotificationsController
{
    public void RegisterForRemoteNotifications(Action<ISN_RemoteNotificationsRegistrationResult> callback)
    {
        if (callback != null)
            callback(new ISN_RemoteNotificationsRegistrationResult());
    }
}
