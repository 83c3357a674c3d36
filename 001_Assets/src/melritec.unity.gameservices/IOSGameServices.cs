/*
 * Implements iGameServices on iOS, using Game Center for sign-in and remote notifications for push
 * registration. The constructor hooks Game Center's authentication and achievement events, and
 * Connect starts Game Center. A successful authentication then loads achievements. RegisterDevice
 * asks for a device token, which is sent to the game server when it differs from the token saved
 * under "notID". The token waits in m_PendingNotID until the server reply contains "success", and
 * only then is it written to PlayerPrefs.
 */
using UnityEngine;
using SA.Common.Pattern;
using melritec.unity.pirates;

namespace melritec.unity.gameservices
{
    public class IOSGameServices : iGameServices
    {

        public IOSGameServices()
        {
            GameCenterManager.OnAuthFinished += OnAuthFinished;
            GameCenterManager.OnAchievementsLoaded += GameCenterManager_OnAchievementsLoaded;
        }
        public event System.Action OnConnected = null;
        public event System.Action OnDisconnected = null;

        public void Connect()
        {
            GameCenterManager.Init();
        }

        public void Disconnect()
        {
        }
        public void RegisterDevice()
        {
            Singleton<ISN_RemoteNotificationsController>.Instance.RegisterForRemoteNotifications(OnDeviceTokenReceived);
        }

        public bool IsConnected()
        {
            // Here "connected" means the Game Center player is authenticated.
            return GameCenterManager.IsPlayerAuthenticated;
        }

        public string DeviceID()
        {
            return KeyChainIDSave.GetDeviceID();
        }

        public string GetPlatformIconName()
        {
            return "GameCenter";
        }
        public string GetAchivementsIconName()
        {
            return "GameCenter";
        }
        public Vector2 GetPlatformIconDimensions()
        {
            return new Vector2(60, 60);
        }
        public Vector2 GetAchivementsIconDimensions()
        {
            return new Vector2(75, 75);
        }

        private void OnAuthFinished(SA.Common.Models.Result res)
        {
            if (res.IsSucceeded)
            {
                Debug.Log("IOSMarketConnector : Connected!");

                //Loading achievements progress
                GameCenterManager.LoadAchievements();
            }
            else
            {
                Debug.Log("IOSMarketConnector :  Connection failed!");
            }
        }

        void GameCenterManager_OnAchievementsLoaded(SA.Common.Models.Result result)
        {
            if (result.IsSucceeded)
            {
            }
        }

        private void OnDeviceTokenReceived(ISN_RemoteNotificationsRegistrationResult result)
        {
            Debug.Log("OnTokenReceived");
            // An empty token is handled like a failed registration and is not sent.
            if (result.IsSucceeded && result.Token.DeviceId != string.Empty)
            {
                if (PlayerPrefs.GetString("notID", string.Empty) != result.Token.DeviceId)
                {
                    string curLanguage = ((LocalizationManager.Languages)LocalizationManager.CurrentLanguage).ToString();
                    // Kept before the request goes out, so the reply handler can save the exact
                    // token that was submitted.
                    m_PendingNotID = result.Token.DeviceId;
                    GameSettings.Instance.Player.RequestRegisterNotificationsID(RegisterNotificationsIDRecived, result.Token.DeviceId, curLanguage);
                }
            }
            else
            {
                Debug.Log("GCM Registration failed :(");
            }
        }

        private void RegisterNotificationsIDRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            Debug.Log("DeviceID save success: " + data.ContainsKey("success"));
            // The reply only carries a success flag, so the token to save comes from the pending
            // field. The empty check stops an empty value from being stored.
            if (data.ContainsKey("success") && !string.IsNullOrEmpty(m_PendingNotID))
            {
                PlayerPrefs.SetString("notID", m_PendingNotID);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Holds the token waiting for server confirmation. It stays null until a new token arrives
        /// and keeps its value after it is saved.
        /// </summary>
        private string m_PendingNotID = null;
    }
}
