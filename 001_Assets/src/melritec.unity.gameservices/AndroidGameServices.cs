/*
 * Wraps the Google Play connection and cloud messaging plugins behind the iGameServices interface
 * for Android. The constructor subscribes to the plugins' static connection, disconnection and
 * registration events and starts push notifications, so an instance has to exist before any of
 * those results can be handled. Connection results are passed on through OnConnected and
 * OnDisconnected. A successful push registration is sent to the game server only when its id
 * differs from the one saved in PlayerPrefs under "notifID", and that saved value is updated once
 * the server's reply contains "success".
 */
using UnityEngine;

using SA.Common.Pattern;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;

namespace melritec.unity.gameservices
{
    public class AndroidGameServices : iGameServices
    {
        #region Constructor

        /// <summary>
        /// The handlers go onto static plugin events and no method here removes them, so each
        /// instance created adds one more subscriber to each event.
        /// </summary>
        public AndroidGameServices()
        {
            //listening for any action from GooglePlay plugin

            //connection result
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

            //player disconnected from the game
            GooglePlayConnection.ActionPlayerDisconnected += GooglePlayConnection_ActionPlayerDisconnected;

            //Android push notification service reg result
            GoogleCloudMessageService.ActionCMDRegistrationResult += HandleActionCMDRegistrationResult;

            //Initialize push notification service
            Singleton<GoogleCloudMessageService>.Instance.InitPushNotifications();
        }

        #endregion
        public event System.Action OnConnected = null;
        public event System.Action OnDisconnected = null;

        private void GooglePlayConnection_ActionPlayerDisconnected()
        {
            Debug.Log("GOOGLE PLAY DISCONNECTED");
            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }

        public void Connect()
        {
            Singleton<GooglePlayConnection>.Instance.Connect();
        }

        public void Disconnect()
        {
            Singleton<GooglePlayConnection>.Instance.Disconnect();
        }

        public void RegisterDevice()
        {
            Singleton<GoogleCloudMessageService>.Instance.RgisterDevice();
        }

        public bool IsConnected()
        {
            // Reads the plugin's static state, so every instance gives the same answer.
            return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        }

        public string DeviceID()
        {
            return AndroidDeviceIdGenerator.GetDeviceID();
        }

        public string GetPlatformIconName()
        {
            return "Google+_Achivements";
        }

        public string GetAchivementsIconName()
        {
            return "Google+_Achivements+";
        }

        public Vector2 GetPlatformIconDimensions()
        {
            return new Vector2(50, 34);
        }

        public Vector2 GetAchivementsIconDimensions()
        {
            return new Vector2(62, 79);
        }

        /// <summary>
        /// OnConnected is raised after both success and failure, so subscribers must call
        /// IsConnected to tell which one happened.
        /// </summary>
        void ActionConnectionResultReceived(GooglePlayConnectionResult result)
        {
            if (result.IsSuccess)
            {
                Debug.Log("Connected!");
            }
            else
            {
                Debug.Log("Conection failed with code: " + result.code);
            }

            if (OnConnected != null)
            {
                OnConnected();
            }
        }

        void HandleActionCMDRegistrationResult(GP_GCM_RegistrationResult res)
        {
            if (res.IsSucceeded)
            {
                // Comparing with the saved id keeps an unchanged registration from being sent to
                // the server again. On first run the empty default differs from any non-empty id,
                // so a request is made.
                if (PlayerPrefs.GetString("notifID", string.Empty) != Singleton<GoogleCloudMessageService>.Instance.registrationId)
                {
                    if (PlayerPrefs.HasKey("notID"))
                    {
                        PlayerPrefs.DeleteKey("notID");
                    }
                    // The current language index is cast to the Languages enum and sent by name
                    // along with the id.
                    string curLanguage = ((LocalizationManager.Languages)LocalizationManager.CurrentLanguage).ToString();
                    GameSettings.Instance.Player.RequestRegisterNotificationsID(RegisterNotificationsIDRecived, Singleton<GoogleCloudMessageService>.Instance.registrationId, curLanguage);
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
            // The id is cached only when the reply contains "success". After a failed request the
            // old value stays, so the next successful registration sends it again.
            if (data.ContainsKey("success"))
            {
                PlayerPrefs.SetString("notifID", Singleton<GoogleCloudMessageService>.Instance.registrationId);
                PlayerPrefs.Save();
            }
        }
    }
}
