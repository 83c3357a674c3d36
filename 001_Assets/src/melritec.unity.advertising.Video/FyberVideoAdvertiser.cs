namespace melritec.unity.advertising.Video
{
    using System;
    using Object = System.Object;
    using UnityEngine;

#if UNITY_IOS || UNITY_ANDROID || UNITY_EDITOR
    using FyberPlugin;
#endif

    /// <summary>
    /// Fyber basic video ad handler
    /// </summary>
    public class FyberVideoAdvertiser : VideoAdvertiser
    {
        #region Variables

        private static bool m_WantToShow = false;

        /// <summary>
        /// What Music Volume was before ad showing
        /// </summary>
        private float m_MusicVolume;
        /// <summary>
        /// What Sound Volume was before ad showing
        /// </summary>
        private float m_SoundVolume;

        private static bool m_EventsInitialized = false;

        #endregion

        #region Constructor

        public FyberVideoAdvertiser(string id) : base(id)
        {
            Debug.Log("FyberVideoAdvertiser: Create");

            // Subsribe for every
            if (!m_EventsInitialized)
            {
                m_EventsInitialized = true;
            }
        }
        #endregion

        #region Public Methods

        public override event System.Action DidComplete;

        public override event Action DidDisplay;

        public override event Action DidCache;

        public override event Action DidClick;

        public override event Action DidClose;

        public override event Action DidDismiss;

        public override event Func<bool, bool> ShouldDisplay;

        public override event Predicate<object> CanDisplay;

        public override Action GetDidComplete { get { return this.DidComplete; } }

        public override Action GetDidDisplay { get { return this.DidDisplay; } }
        public override Action GetDidCache { get { return this.DidCache; } }
        public override Action GetDidClick { get { return this.DidClick; } }
        public override Action GetDidClose { get { return this.DidClose; } }
        public override Action GetDidDismiss { get { return this.DidDismiss; } }
        public override Func<bool, bool> GetShouldDisplay { get { return this.ShouldDisplay; } }
        public override Predicate<object> GetCanDisplay { get { return this.CanDisplay; } }

        public override void AppEnabled()
        {

            Debug.Log("FyberVideoAdvertiser: AppEnabled");

        }

        public override void AppDisabled()
        {
            Debug.Log("FyberVideoAdvertiser: AppDisabled");
        }

        /// <summary>
        /// Marks that a full screen video should be shown to the user.
        /// </summary>
        public override void Show()
        {
            Debug.Log("FyberVideoAdvertiser Show");

            m_WantToShow = true;
        }

        /// <summary>
        /// Makes sure that a full screen ad is ready to be served up.
        /// </summary>
        public override void Cache()
        {
            Debug.Log("FyberVideoAdvertiser Cache");
        }

        public override void ClearPluginEvents()
        {
            Debug.Log("FyberVideoAdvertiser: ClearPluginEvents");
            base.ClearPluginEvents();
        }

        public override void ClearLocalEvents()
        {
            base.ClearLocalEvents();
            Debug.Log("FyberVideoAdvertiser: ClearLocalEvents");
            this.DidClose = null;
            this.DidClick = null;
            this.DidCache = null;
            this.DidDisplay = null;
            this.DidDismiss = null;
            this.DidComplete = null;
            this.ShouldDisplay = null;
            this.CanDisplay = null;
        }

        #endregion
    }
}
