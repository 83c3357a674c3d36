// Stand-in for Stan's Assets Android Native Google Play services (GooglePlayConnection, GoogleCloudMessageService): connection fails, push registration not available.
using System;
using SA.Common.Models;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public enum GP_ConnectionResultCode { SERVICE_MISSING }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code = GP_ConnectionResultCode.SERVICE_MISSING;

    public bool IsSuccess { get { return false; } }
}

public class GooglePlayConnection
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
    public static event Action ActionPlayerDisconnected;

    public static GPConnectionState State { get; private set; }

    public void Connect()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
        if (ActionConnectionResultReceived != null)
            ActionConnectionResultReceived(new GooglePlayConnectionResult());
    }

    public void Disconnect()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
    }
}

public class GP_GCM_RegistrationResult : Result
{
    public GP_GCM_RegistrationResult() : base(false)
    {
    }
}

public class GoogleCloudMessageService
{
    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult;

    public string registrationId { get; private set; }

    public void InitPushNotifications()
    {
    }

    public void RgisterDevice()
    {
        if (ActionCMDRegistrationResult != null)
            ActionCMDRegistrationResult(new GP_GCM_RegistrationResult());
    }
}
