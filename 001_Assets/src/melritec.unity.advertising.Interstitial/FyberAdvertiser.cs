namespace melritec.unity.advertising.Interstitial
{
    using System;
    using UnityEngine;
    using Object = System.Object;

#if UNITY_IOS || UNITY_ANDROID || UNITY_EDITOR
    using FyberPlugin;
#endif


    /// <summary>
    /// Fyber basic interstitial ad handler
    /// </summary>
    public class FyberAdvertiser : Advertiser
    {
        #region Variables

        private static bool m_WantToShow = false;
        private bool m_AdCached;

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

        public FyberAdvertiser(string id) : base(id)
        {
            Debug.Log("FyberAdvertiser: Create");

            // Subsribe for every
            if (!m_EventsInitialized)
            {
                m_EventsInitialized = true;
            }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Each DidClose has a corresponding DidDismiss call that is either invoked before or after it.
        /// You should resume your game, and may decide to do other things such as call CacheAndShow
        /// </summary>
        public override event System.Action DidClose;

        public override event System.Action DidClick;

        public override event System.Action DidCache;

        public override event System.Action DidDisplay;

        /// <summary>
        /// DidDismiss vs DidClose. I can’t add anything to the Chartboost docs, so let’s take them at their word:
        /// DidDismiss – “Called when the user dismisses the interstitial view and is returned to the application.”
        /// DidClose – “Called when the interstitial view has finished animating closed.”
        /// Each DidClose has a corresponding DidDismiss call that is either invoked before or after it.
        /// </summary>
        public override event System.Action DidDismiss;

        /// <summary>
        /// You can check if the full screen view can be displayed or not.
        /// </summary>
        public override event Func<bool, bool> ShouldDisplay;

        public override event Predicate<object> CanDisplay;

        public override Action GetDidDisplay { get { return this.DidDisplay; } }
        public override Action GetDidCache { get { return this.DidCache; } }
        public override Action GetDidClick { get { return this.DidClick; } }
        public override Action GetDidClose { get { return this.DidClose; } }
        public override Action GetDidDismiss { get { return this.DidDismiss; } }
        public override Func<bool, bool> GetShouldDisplay { get { return this.ShouldDisplay; } }
        public override Predicate<object> GetCanDisplay { get { return this.CanDisplay; } }

        public override void AppEnabled()
        {

            Debug.Log("FyberAdvertiser: AppEnabled");

        }

        public override void AppDisabled()
        {
            Debug.Log("FyberAdvertiser: AppDisabled");
            m_WantToShow = false;
        }

        /// <summary>
        /// Marks that a full screen ad should be shown to the user.
        /// </summary>
        public override void Show()
        {
            m_WantToShow = true;
        }

        /// <summary>
        /// Makes sure that a full screen ad is ready to be served up.
        /// </summary>
        public override void Cache()
        {
            Debug.Log("FyberAdvertiser Cache Want to show " + m_WantToShow);
        }

        public override void ClearPluginEvents()
        {
            Debug.Log("FyberAdvertiser: ClearPluginEvents");
            base.ClearPluginEvents();
        }

        public override void ClearLocalEvents()
        {
            base.ClearLocalEvents();
            Debug.Log("FyberAdvertiser: ClearLocalEvents");
            this.DidClose = null;
            this.DidClick = null;
            this.DidCache = null;
            this.DidDisplay = null;
            this.DidDismiss = null;
            this.ShouldDisplay = null;
            this.CanDisplay = null;
        }

        #endregion

        #region Private Methods

        private void DisplayAd()
        {
            Debug.Log("FyberAdvertiser: " + " DisplayAd");
            m_WantToShow = false;

            if (CanDisplay != null)
            {
                if (!CanDisplay(null))
                {
                    return;
                }
            }

            Debug.Log("FyberAdvertiser: " + " Still want to DisplayAd");
        }

        #endregion
    }
}
