/*
 * Tracks whether an interstitial ad is wanted and holds the callbacks an ad integration would
 * raise. Show asks the CanDisplay predicate, if one is subscribed, and records the answer in
 * m_WantToShow. Cache resets that request. The Get properties hand the current subscriber lists to
 * callers, and ClearLocalEvents drops them after the base class clears its own.
 */
namespace melritec.unity.advertising.Interstitial
{
    using System;
    using Object = System.Object;
    using UnityEngine;

    /// <summary>
    /// Chartboost basic interstitial ad handler
    /// </summary>
    public class ChartboostAdvertiser : Advertiser
    {
        #region Variables

        /// <summary>
        /// Only Show sets this to true, and only when display is allowed; a refusing CanDisplay or
        /// a call to Cache resets it to false.
        /// </summary>
        protected bool m_WantToShow;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="melritec.unity.advertising.Interstitial.ChartboostAdvertiser"/> class.
        /// </summary>
        /// <param name="id">Ad ID.</param>
        public ChartboostAdvertiser(string id) : base(id)
        {
            Debug.Log("ChartboostAdvertiser: Create");
        }

        #endregion

        #region Public Methods

        public override event System.Action DidClose;

        public override event System.Action DidClick;

        public override event System.Action DidCache;

        public override event System.Action DidDisplay;

        public override event System.Action DidDismiss;

        public override event Func<bool, bool> ShouldDisplay;

        public override event Predicate<object> CanDisplay;

        /// <summary>
        /// These return the raw delegates, so each is null when nothing is subscribed and callers
        /// must check before invoking.
        /// </summary>
        public override Action GetDidDisplay { get { return this.DidDisplay; } }
        public override Action GetDidCache { get { return this.DidCache; } }
        public override Action GetDidClick { get { return this.DidClick; } }
        public override Action GetDidClose { get { return this.DidClose; } }
        public override Action GetDidDismiss { get { return this.DidDismiss; } }
        public override Func<bool, bool> GetShouldDisplay { get { return this.ShouldDisplay; } }
        public override Predicate<object> GetCanDisplay { get { return this.CanDisplay; } }

        public override void AppEnabled()
        {

            Debug.Log("ChartboostAdvertiser: AppEnabled");

        }

        public override void AppDisabled()
        {
            Debug.Log("ChartboostAdvertiser: AppDisabled");
        }

        /// <summary>
        /// Serve up a full screen ad to the user. If an ad is available, it will be presented.
        /// </summary>
        public override void Show()
        {
            Debug.Log("ChartboostAdvertiser: Show");
            // With no CanDisplay subscriber the request is accepted without a check. CanDisplay is
            // always called with null, and with several handlers subscribed only the last one's
            // result counts.
            if (CanDisplay != null)
            {
                if (!CanDisplay(null))
                {
                    m_WantToShow = false;
                    return;
                }
            }
            m_WantToShow = true;
        }

        /// <summary>
        /// Makes sure that a full screen ad is ready to be served up.
        /// </summary>
        public override void Cache()
        {
            Debug.Log("ChartboostAdvertiser: Cache");
            // Caching cancels any pending show request, so Show must be called again after Cache
            // for the flag to be true.
            m_WantToShow = false;
        }

        public override void ClearPluginEvents()
        {
            Debug.Log("ChartboostAdvertiser: ClearPluginEvents");
            base.ClearPluginEvents();
        }

        public override void ClearLocalEvents()
        {
            // Base handlers are cleared first, then this class's own events, including CanDisplay,
            // so a later Show accepts without a check.
            base.ClearLocalEvents();
            Debug.Log("ChartboostAdvertiser: ClearLocalEvents");
            this.DidClose = null;
            this.DidClick = null;
            this.DidCache = null;
            this.DidDisplay = null;
            this.DidDismiss = null;
            this.ShouldDisplay = null;
            this.CanDisplay = null;
        }
        #endregion
    }
}
