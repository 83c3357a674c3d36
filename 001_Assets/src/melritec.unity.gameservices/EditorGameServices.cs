/*
 * Implements iGameServices with no backing service. Connect and Disconnect only flip a flag and
 * raise the matching event synchronously. The remaining members return fixed icon names and sizes
 * or the Unity device identifier.
 */
using UnityEngine;

namespace melritec.unity.gameservices
{
    public class EditorGameServices : iGameServices
    {

        #region Variables

        /// <summary>
        /// Changed only by Connect and Disconnect.
        /// </summary>
        private bool m_IsConnected;

        #endregion
        #region Constructor

        public EditorGameServices()
        {
            ShowMessage("Create game services");
        }

        #endregion
        public event System.Action OnConnected = null;
        public event System.Action OnDisconnected = null;


        /// <summary>
        /// Sets the flag before raising OnConnected, so subscribers calling IsConnected already see
        /// true.
        /// </summary>
        public void Connect()
        {
            ShowMessage("Connect to game service");
            m_IsConnected = true;
            if(OnConnected != null)
            {
                OnConnected();
            }
        }

        public void Disconnect()
        {
            ShowMessage("Disconnect from game service");
            m_IsConnected = false;
            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }

        public void RegisterDevice()
        {
            ShowMessage("Register device");
        }

        public bool IsConnected()
        {
            return m_IsConnected;
        }

        /// <summary>
        /// Returns Unity's device identifier, so the value depends on the machine the game runs on.
        /// </summary>
        public string DeviceID()
        {
            return SystemInfo.deviceUniqueIdentifier;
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

        /// <summary>
        /// The body is empty, so every message passed here is discarded.
        /// </summary>
        private void ShowMessage(string message)
        {
        }
    }
}
