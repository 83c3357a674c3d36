/*
 * Gates interstitial and video ads by accumulated play time and forwards show, cache and
 * handler-subscription calls to one current advertiser object per ad kind. SetData turns server
 * rows into per-language time ranges and sets the language. InitInterstitial and InitVideo then
 * each pick one range set, read the stored next-show threshold from PlayerPrefs and start a Fyber
 * advertiser, so SetData must run before them for its language and ranges to be used. ShowAd and
 * ShowVideo compare play seconds against the first range start and the threshold, then push the
 * threshold forward by the matching range's repeat period. Redirect and network-specific show
 * methods swap in a new advertiser and re-add the old one's handlers to it, because every Add*
 * method targets whichever advertiser is current.
 */
namespace melritec.unity.advertising
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Main Class for handle advertising
    /// </summary>
    public class AdvertisingManager : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Single handler, replaced rather than combined by SetDidFailedToLoadEvent; invoked when a
        /// redirect reaches the end of the network list or when TestModeAd is set.
        /// </summary>
        private Action OnFailedToLoad;
        /// <summary>
        /// Video counterpart of OnFailedToLoad, set by SetDidFailedToLoadVideoEvent and raised by
        /// RedirectVideo.
        /// </summary>
        private Action OnFailedToLoadVideo;

        #endregion

        #region Variables

        /// <summary>
        /// Set in Awake, where the most recent Awake wins; Instance is null until one runs.
        /// </summary>
        private static AdvertisingManager m_Instance;

        /// <summary>
        /// When set, RedirectAd skips network switching and only raises the failed-to-load handler.
        /// </summary>
        public static bool TestModeAd;
        /// <summary>
        /// When set, RedirectVideo skips network switching and only raises the video failed-to-load
        /// handler.
        /// </summary>
        public static bool TestModeVideo;

        /// <summary>
        /// Static, so the language chosen by SetData is shared across instances. Until SetData runs
        /// it stays none, which matches none of the default TimeBounds entries, so initialization
        /// falls back to the other-languages bounds.
        /// </summary>
        private static LocalizationManager.Languages m_Language = LocalizationManager.Languages.none;

        #region Banner And Interstitial

        /// <summary>
        /// Bypasses all time gating in ShowAd and CantShowAd; SetData also turns it on when the
        /// server sends no rows.
        /// </summary>
        public bool IntertitialShowAlways;

        /// <summary>
        /// Per-language bound sets searched by InitInterstitial; SetData replaces the whole array
        /// with a single Russian entry when it receives Russian rows.
        /// </summary>
        public LanguageTimeBound[] TimeBounds = new LanguageTimeBound[]
        {
            new LanguageTimeBound(LocalizationManager.Languages.russian)
        };

        /// <summary>
        /// Used when no TimeBounds entry matches m_Language; SetData overwrites it from rows whose
        /// region is Default.
        /// </summary>
        public LanguageTimeBound TimeBoundOtherLanguages;

        private bool m_IsInterstitialInit;
        /// <summary>
        /// Play-seconds threshold below which no interstitial is shown; persisted under
        /// m_SHOW_AD_AFTER_KEY so it survives restarts, with 5 as the default.
        /// </summary>
        private int m_ShowAdAfter;
        /// <summary>
        /// Play seconds accumulated before this launch, as passed to InitInterstitial.
        /// </summary>
        private int m_TotalPlayTime;
        /// <summary>
        /// Cached by CantShowAd as seconds since init plus m_TotalPlayTime; ShowAd reads it right
        /// after that call.
        /// </summary>
        private int m_SessionTotalPlayTime;

        private IAdvertiser m_Advertiser;
        /// <summary>
        /// A struct copy picked once at init, so later replacements of TimeBounds do not reach it.
        /// </summary>
        private LanguageTimeBound m_TimeBound;
        private string m_AdvertiserID = string.Empty;
        // TimeSpan on App Launch;
        private DateTime m_LocalTimeOnAppLaunch;

        /// <summary>
        /// Network of the current advertiser; RedirectAd steps from the sender's value it is given,
        /// not from this field.
        /// </summary>
        private AdNetworks m_CurAdNetwork;

        private const string m_DEFAULT_REGION = "Default";
        private const string m_SHOW_AD_AFTER_KEY = "show_ad_after";

        #endregion

        #region Videos

        /// <summary>
        /// Bypasses time gating in ShowVideo; SetData never sets it.
        /// </summary>
        public bool VideoShowAlways;

        /// <summary>
        /// Searched by InitVideo only; SetData and ValidateTimePeriods do not touch this array.
        /// </summary>
        public LanguageTimeBound[] TimeBoundsVideo = new LanguageTimeBound[]
        {
            new LanguageTimeBound(LocalizationManager.Languages.russian)
        };

        public LanguageTimeBound TimeBoundVideoOtherLanguages;

        private bool m_IsVideoInit;
        /// <summary>
        /// Read from PlayerPrefs at init but, unlike m_ShowAdAfter, updated only in memory by
        /// ShowVideo.
        /// </summary>
        private int m_ShowVideoAfter;
        private int m_TotalPlayTimeVideo;
        private IVideoAdvertiser m_VideoAdvertiser;
        private LanguageTimeBound m_VideoTimeBound;
        private string m_VideoAdvertiserID = string.Empty;
        // TimeSpan on App Launch;
        private DateTime m_LocalTimeOnAppLaunchVideo;

        private VideoNetworks m_CurVideoNetwork;

        private const string m_SHOW_VIDEO_AFTER_KEY = "show_video_after";

        #endregion

        #endregion

        #region Properties

        public bool InterstitialInitialized
        {
            get { return m_IsInterstitialInit; }
        }

        public bool VideoInitialized
        {
            get { return m_IsVideoInit; }
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static AdvertisingManager Instance
        {
            get { return m_Instance; }
        }

        #endregion

        #region MonoBehaviour

        void Awake()
        {
            // Validation only logs errors, so invalid bounds are still kept and used.
            m_Instance = this;
            ValidateTimePeriods();
        }

        #endregion

        #region Public API

        #region Banner And Interstitial

        /// <summary>
        /// Init Ad Manager Page (Interstitial)
        /// </summary>
        /// <param name="totalTime">Total time sec</param>
        /// <param name="id">ID</param>
        public void InitInterstitial(int totalTime, string id)
        {
            // Repeated calls are ignored, so the id, language choice and play time from the first
            // call stay in effect.
            if (m_IsInterstitialInit)
            {
                return;
            }

            // Set ad page ID from sFS
            m_AdvertiserID = id;
            // Get default time multiplyer
            m_TimeBound = new LanguageTimeBound(true);

            // Takes the first entry whose language equals m_Language; m_TimeBound starts as a
            // null-flagged placeholder so the check below can tell whether any entry matched.
            for (int i = 0; i < TimeBounds.Length; i++)
            {
                if (m_Language == TimeBounds[i].SysLanguage)
                {
                    m_TimeBound = TimeBounds[i];
                    break;
                }
            }

            if (m_TimeBound.IsNull)
            {
                m_TimeBound = TimeBoundOtherLanguages;
            }

            // With the default of 5, a fresh install can show its first ad once play time passes 5
            // seconds and the first bound's start.
            m_ShowAdAfter = PlayerPrefs.GetInt(m_SHOW_AD_AFTER_KEY, 5);
            // Every init starts on Fyber; other advertisers are created only in RedirectAd and
            // ShowAd(network, id).
            m_Advertiser = new Interstitial.FyberAdvertiser(m_AdvertiserID);
            m_CurAdNetwork = AdNetworks.Fyber;
            // Elapsed time is measured from here with DateTime.Now, so a change of the device
            // clock shifts the computed play time.
            m_LocalTimeOnAppLaunch = DateTime.Now;
            m_TotalPlayTime = totalTime;
            m_IsInterstitialInit = true;
        }

        /// <summary>
        /// Show Ad
        /// </summary>
        public void ShowAd()
        {
            // Logs an error and does nothing if InitInterstitial has not run, because m_Advertiser
            // would still be null.
            if (!IsInterstitialInit())
            {
                return;
            }

            // check if we have to show ad anyway
            if (IntertitialShowAlways)
            {
                Debug.Log("Show Ad Always");
                m_Advertiser.Show();
                return;
            }

            // Cant Show Ad. return
            if (CantShowAd())
                return;

            // dynamic repeat period
            m_ShowAdAfter = m_SessionTotalPlayTime + m_TimeBound.IsInRange(m_SessionTotalPlayTime).RepeatPeriod;
            // The threshold line above relies on CantShowAd having just refreshed
            // m_SessionTotalPlayTime. Example: ranges 300..1200 every 180 and 1200..infinite every
            // 120, session time 720: IsInRange gives the first range, so the next ad is allowed
            // from 900. Saving it lets InitInterstitial reload it after a restart.
            PlayerPrefs.SetInt(m_SHOW_AD_AFTER_KEY, m_ShowAdAfter);
            Debug.Log("Show ad. Total time " + m_SessionTotalPlayTime + " Period " + m_TimeBound.IsInRange(m_SessionTotalPlayTime).RepeatPeriod + " Show next after " + m_ShowAdAfter);
            m_Advertiser.Show();
        }

        /// <summary>
        /// Show Ad
        /// </summary>
        public void CacheAd()
        {
            Debug.Log("Cache Ad");
            // Has no initialization check, so InitInterstitial must have run to create
            // m_Advertiser.
            m_Advertiser.Cache();
        }

        /// <summary>
        /// Redirect ad
        /// </summary>
        /// <param name="senderNetwork">Sender Advertising Id enum</param>
        public void RedirectAd(AdNetworks senderNetwork, bool cacheVideo)
        {
            // Test mode goes straight to the failure handler without touching the current
            // advertiser.
            if (TestModeAd)
            {
                Debug.Log("RedirectAd TEST MODE. Calling  Fail event");
                if (OnFailedToLoad != null)
                {
                    OnFailedToLoad();
                }
                return;
            }
            // Go Next for ID
            m_CurAdNetwork = (AdNetworks)Mathf.Clamp((int)senderNetwork + 1, 0, (int)AdNetworks.Max);

            // The step above relies on the enum values Fyber=0, Max=1, Chartboost=2 and caps at
            // Max: a Fyber sender gives 0+1=1, which is Max, and a Chartboost sender gives 3,
            // clamped to 1.
            Debug.Log("Trying redirect to " + m_CurAdNetwork);

            // Check limit
            if (m_CurAdNetwork == AdNetworks.Max)
            {
                // Reaching Max resets to a fresh Fyber advertiser with the stored id, re-adds the
                // old advertiser's handlers and then reports failure through OnFailedToLoad.
                Debug.Log("Redirection newtwork not found. Failed to load");
                m_CurAdNetwork = AdNetworks.Fyber;
                // The old advertiser is kept only to read its handlers; the Add* methods subscribe
                // to m_Advertiser, so the new one must be assigned before they run.
                IAdvertiser oldAdvertiser = m_Advertiser;
                m_Advertiser = new Interstitial.FyberAdvertiser(m_AdvertiserID);
                // Copy events
                AddDidCacheEvent(oldAdvertiser.GetDidCache);
                AddDidClickEvent(oldAdvertiser.GetDidClick);
                AddDidCloseEvent(oldAdvertiser.GetDidClose);
                AddDidDismissEvent(oldAdvertiser.GetDidDismiss);
                AddDidDisplayEvent(oldAdvertiser.GetDidDisplay);
                AddShouldDisplayEvent(oldAdvertiser.GetShouldDisplay);

                if (OnFailedToLoad != null)
                {
                    OnFailedToLoad();
                }
                return;
            }

            // cacheVideo chooses between caching and showing on the new advertiser.
            if (cacheVideo)
                Debug.Log("Trying to cache redirected ad from " + m_CurAdNetwork);
            else
                Debug.Log("Trying to show redirected ad from " + m_CurAdNetwork);


            // Captured before the switch so its handlers can be copied onto whichever advertiser
            // the switch installs.
            IAdvertiser oldAd = m_Advertiser;

            switch (m_CurAdNetwork)
            {
                case AdNetworks.Chartboost:
                    m_Advertiser = new Interstitial.ChartboostAdvertiser(m_AdvertiserID);
                    break;
                case AdNetworks.Fyber:
                    m_Advertiser = new Interstitial.FyberAdvertiser(m_AdvertiserID);
                    break;
            }

            // Copy events
            AddDidCacheEvent(oldAd.GetDidCache);
            AddDidClickEvent(oldAd.GetDidClick);
            AddDidCloseEvent(oldAd.GetDidClose);
            AddDidDismissEvent(oldAd.GetDidDismiss);
            AddDidDisplayEvent(oldAd.GetDidDisplay);
            AddShouldDisplayEvent(oldAd.GetShouldDisplay);
            AddCanDisplayEvent(oldAd.GetCanDisplay);

            if (!cacheVideo)
            {
                m_Advertiser.Show();
            }
            else
            {
                m_Advertiser.Cache();
            }
        }

        /// <summary>
        /// For old plugin we cannot change remove setted events
        /// Will clear local events setted up
        /// m_Advertiser.ClearLocalEvents()
        /// </summary>
        public void ResetAdEvents()
        {
            Debug.Log("Reset Ad Events");
            // Affects only the current advertiser object.
            m_Advertiser.ClearLocalEvents();
        }

        /// <summary>
        /// Check if we can show ad by periods
        /// return True if cant show ad
        /// </summary>
        /// <returns></returns>
        public bool CantShowAd()
        {
            // With IntertitialShowAlways set, the time is not recomputed, so
            // m_SessionTotalPlayTime keeps its last value.
            if (IntertitialShowAlways)
                return false;

            DateTime now = DateTime.Now;

            // Whole seconds since InitInterstitial; the int cast truncates fractions.
            int curTime = (int)(now - m_LocalTimeOnAppLaunch).TotalSeconds;

            // Session total playing time
            m_SessionTotalPlayTime = curTime + m_TotalPlayTime;

            // Only Bound[0] supplies the start, so the earliest range must come first. Example:
            // start 300, threshold 900: session 720 gives true and blocks the ad, session 950
            // gives false.
            try
            {
                // Show ad if play time is more then start time && more then show ad after
                return m_SessionTotalPlayTime < m_TimeBound.Bound[0].StartAtMinute || m_SessionTotalPlayTime < m_ShowAdAfter;
            }
            catch
            {
                // If Bound is empty or null, the index throws and the ad is allowed, without the
                // m_ShowAdAfter check either.
                return false;
            }
        }

        /// <summary>
        /// Reset Ad Manager state
        /// </summary>
        public void Reset()
        {
            // Handlers added to the replaced advertiser are not carried over, so callers must add
            // them again; the threshold and launch time are left unchanged.
            m_Advertiser = new Interstitial.FyberAdvertiser(m_AdvertiserID);
            m_CurAdNetwork = AdNetworks.Fyber;
        }

        #endregion

        #region Videos

        /// <summary>
        /// Initialize of Video Manager
        /// </summary>
        /// <param name="totalTime">Total time</param>
        /// <param name="id">Video ID</param>
        public void InitVideo(int totalTime, string id)
        {
            // Repeated calls are ignored, keeping the first call's id, bounds and play time.
            if (m_IsVideoInit)
            {
                return;
            }

            // Set ad page ID from sFS
            m_VideoAdvertiserID = id;

            // Same placeholder lookup as InitInterstitial, but over TimeBoundsVideo and
            // TimeBoundVideoOtherLanguages.
            m_VideoTimeBound = new LanguageTimeBound(true);

            for (int i = 0; i < TimeBoundsVideo.Length; i++)
            {
                if (m_Language == TimeBoundsVideo[i].SysLanguage)
                {
                    m_VideoTimeBound = TimeBoundsVideo[i];
                    break;
                }
            }

            if (m_VideoTimeBound.IsNull)
            {
                m_VideoTimeBound = TimeBoundVideoOtherLanguages;
            }

            // Same default of 5 as interstitials, but under its own key.
            m_ShowVideoAfter = PlayerPrefs.GetInt(m_SHOW_VIDEO_AFTER_KEY, 5);
            m_VideoAdvertiser = new Video.FyberVideoAdvertiser(m_VideoAdvertiserID);
            m_CurVideoNetwork = VideoNetworks.Fyber;
            m_LocalTimeOnAppLaunchVideo = DateTime.Now;
            m_TotalPlayTimeVideo = totalTime;
            m_IsVideoInit = true;

            Debug.Log("AdvertisingManager Video: Initialized. System Language " + Application.systemLanguage);
        }

        /// <summary>
        /// Show Video
        /// </summary>
        public void ShowVideo()
        {
            // Logs an error and returns if InitVideo has not created m_VideoAdvertiser.
            if (!IsVideoInit())
            {
                return;
            }

            // check if we have to show ad anyway
            if (VideoShowAlways)
            {
                Debug.Log("AdvertisingManager ShowVideo VideoShowAlways");
                m_VideoAdvertiser.Show();
                return;
            }

            // Cant Show Video. return
            DateTime now = DateTime.Now;

            // Computed inline from the video launch time, so the video path does not touch
            // m_SessionTotalPlayTime.
            int curTime = (int)(now - m_LocalTimeOnAppLaunchVideo).TotalSeconds;

            // Total playing time
            int total = curTime + m_TotalPlayTimeVideo;

            Debug.Log("cur " + curTime + " total " + total + " after " + m_ShowVideoAfter);
            // Gating is skipped when the bound set is empty, so the video then shows on every
            // call. Example: start 300, threshold 900: total 720 returns early, total 950 goes on
            // to show.
            if (m_VideoTimeBound.Bound.Length > 0 && (total < m_VideoTimeBound.Bound[0].StartAtMinute || total < m_ShowVideoAfter))
            {
                return;
            }

            // dynamic repeat period

            m_ShowVideoAfter = total + m_VideoTimeBound.IsInRange(total).RepeatPeriod;
            Debug.Log("Show video. Total time " + total + " Period " + m_VideoTimeBound.IsInRange(total).RepeatPeriod + " Show next after " + m_ShowVideoAfter);
            m_VideoAdvertiser.Show();
        }

        /// <summary>
        /// Cache Video
        /// </summary>
        public void CacheVideo()
        {
            Debug.Log("AdvertisingManager CacheVideo");
            // Like CacheAd, this assumes InitVideo has run.
            m_VideoAdvertiser.Cache();
        }

        /// <summary>
        /// Redirect ad
        /// </summary>
        /// <param name="senderNetwork">Sender Advertising Id enum</param>
        public void RedirectVideo(VideoNetworks senderNetwork, bool cacheVideo)
        {
            // Test mode goes straight to the video failure handler.
            if (TestModeVideo)
            {
                if (OnFailedToLoadVideo != null)
                {
                    OnFailedToLoadVideo();
                }
                return;
            }

            // Go Next for ID
            m_CurVideoNetwork = (VideoNetworks)Mathf.Clamp((int)senderNetwork + 1, 0, (int)VideoNetworks.Max);

            Debug.Log("Trying redirect to " + m_CurVideoNetwork);

            // Check limit
            if (m_CurVideoNetwork == VideoNetworks.Max)
            {
                // Same enum arithmetic as RedirectAd; reaching Max restores a Fyber advertiser
                // with the stored video id, re-adds the old handlers and reports failure.
                Debug.Log("Redirection newtwork not found. Failed to load");
                m_CurVideoNetwork = VideoNetworks.Fyber;
                IVideoAdvertiser oldAdvertiser = m_VideoAdvertiser;
                m_VideoAdvertiser = new Video.FyberVideoAdvertiser(m_VideoAdvertiserID);
                // Copy events

                AddDidCacheVideoEvent(oldAdvertiser.GetDidCache);
                AddDidClickVideoEvent(oldAdvertiser.GetDidClick);
                AddDidCloseVideoEvent(oldAdvertiser.GetDidClose);
                AddDidDismissVideoEvent(oldAdvertiser.GetDidDismiss);
                AddDidCompleteVideoEvent(oldAdvertiser.GetDidComplete);
                AddShouldDisplayVideoEvent(oldAdvertiser.GetShouldDisplay);
                AddCanDisplayVideoEvent(oldAdvertiser.GetCanDisplay);

                if (OnFailedToLoadVideo != null)
                {
                    OnFailedToLoadVideo();
                }
                return;
            }
            if (cacheVideo)
                Debug.Log("Trying to cache redirected ad from " + m_CurVideoNetwork);
            else
                Debug.Log("Trying to show redirected ad from " + m_CurVideoNetwork);

            // The Chartboost case installs nothing, so the current advertiser stays in place for
            // that network.
            IVideoAdvertiser oldAd = m_VideoAdvertiser;
            switch (m_CurVideoNetwork)
            {
                case VideoNetworks.Chartboost:
                    break;
                case VideoNetworks.Fyber:
                    m_VideoAdvertiser = new Video.FyberVideoAdvertiser(m_VideoAdvertiserID);
                    break;
            }

            // Copy events
            AddDidCacheVideoEvent(oldAd.GetDidCache);
            AddDidClickVideoEvent(oldAd.GetDidClick);
            AddDidCloseVideoEvent(oldAd.GetDidClose);
            AddDidDismissVideoEvent(oldAd.GetDidDismiss);
            AddDidCompleteVideoEvent(oldAd.GetDidComplete);
            AddShouldDisplayVideoEvent(oldAd.GetShouldDisplay);

            if (!cacheVideo)
            {
                m_VideoAdvertiser.Show();
            }
            else
            {
                m_VideoAdvertiser.Cache();
            }
        }

        #endregion

        #endregion

        #region Ad Manager Events

        #region Banner and Interstitial

        /// <summary>
        /// Subscribe to the Did Display event to add your own listeners to it.
        /// </summary>
        public void AddDidDisplayEvent(Action e)
        {
            // Requires an advertiser, so call InitInterstitial first; handlers combine with any
            // already added.
            m_Advertiser.DidDisplay += e;
        }

        /// <summary>
        ///  Subscribe to the Did Cache event to add your own listeners to it.
        /// </summary>
        public void AddDidCacheEvent(Action e)
        {
            m_Advertiser.DidCache += e;
        }

        /// <summary>
        ///  Subscribe to the Did Click event to add your own listeners to it.
        /// </summary>
        public void AddDidClickEvent(Action e)
        {
            m_Advertiser.DidClick += e;
        }

        /// <summary>
        /// Subscribe to the Did Close event to add your own listeners to it.
        /// </summary>
        public void AddDidCloseEvent(Action e)
        {
            m_Advertiser.DidClose += e;
        }

        /// <summary>
        /// Subscribe to the Did Fail To Load event to add your own listeners to it.
        /// </summary>
        public void SetDidFailedToLoadEvent(Action e)
        {
            // Assignment replaces any previous handler, unlike the Add* methods, which accumulate.
            OnFailedToLoad = e;
        }

        /// <summary>
        /// Subscribe to the Did Dismiss event to add your own listeners to it.
        /// </summary>
        public void AddDidDismissEvent(Action e)
        {
            m_Advertiser.DidDismiss += e;
        }

        /// <summary>
        /// You can check if the full screen view can be displayed or not.
        /// </summary>
        public void AddShouldDisplayEvent(Func<bool, bool> e)
        {
            m_Advertiser.ShouldDisplay += e;
        }

        /// <summary>
        /// Return true or false if the view can be displayed or not. Object is the Chartboost Event type if you want to check it.
        /// </summary>
        /// <param name="e"></param>
        public void AddCanDisplayEvent(Predicate<object> e)
        {
            m_Advertiser.CanDisplay += e;
        }

        /// <summary>
        /// Will clear plugin events setted up
        /// </summary>
        public void ClearPluginEvents()
        {
            // ShowAd(network, id) also calls this on the outgoing advertiser before replacing it.
            m_Advertiser.ClearPluginEvents();
        }

        /// <summary>
        /// Will clear plugin events setted up
        /// </summary>
        public void ClearLocalEvents()
        {
            m_Advertiser.ClearLocalEvents();
        }

        #endregion

        #region Video

        /// <summary>
        /// The video Add* methods mirror the interstitial ones and likewise need InitVideo to have
        /// created m_VideoAdvertiser.
        /// </summary>
        public void AddDidDisplayVideoEvent(Action e)
        {
            m_VideoAdvertiser.DidDisplay += e;
        }

        public void AddDidCacheVideoEvent(Action e)
        {
            m_VideoAdvertiser.DidCache += e;
        }

        public void AddDidClickVideoEvent(Action e)
        {
            m_VideoAdvertiser.DidClick += e;
        }

        public void AddDidCloseVideoEvent(Action e)
        {
            m_VideoAdvertiser.DidClose += e;
        }

        /// <summary>
        /// Replaces rather than adds, like SetDidFailedToLoadEvent.
        /// </summary>
        public void SetDidFailedToLoadVideoEvent(Action e)
        {
            OnFailedToLoadVideo = e;
        }

        public void AddDidDismissVideoEvent(Action e)
        {
            m_VideoAdvertiser.DidDismiss += e;
        }

        public void AddShouldDisplayVideoEvent(Func<bool, bool> e)
        {
            m_VideoAdvertiser.ShouldDisplay += e;
        }

        public void AddDidCompleteVideoEvent(Action e)
        {
            m_VideoAdvertiser.DidComplete += e;
        }

        public void AddCanDisplayVideoEvent(Predicate<object> e)
        {
            m_VideoAdvertiser.CanDisplay += e;
        }

        /// <summary>
        /// Will clear plugin events setted up
        /// </summary>
        public void ClearPluginVideoEvents()
        {
            m_VideoAdvertiser.ClearPluginEvents();
        }

        /// <summary>
        /// Will clear plugin events setted up
        /// </summary>
        public void ClearLocalVideoEvents()
        {
            m_VideoAdvertiser.ClearLocalEvents();
        }


        #endregion

        #endregion

        #region Monos

        /// <summary>
        /// Before InitInterstitial there is no advertiser, so enable and disable are not forwarded;
        /// the video advertiser is not notified here.
        /// </summary>
        void OnEnable()
        {
            if (m_Advertiser != null)
                m_Advertiser.AppEnabled();
        }

        void OnDisable()
        {
            if (m_Advertiser != null)
                m_Advertiser.AppDisabled();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Checks only TimeBounds; failures are logged and the entry is still used.
        /// </summary>
        private void ValidateTimePeriods()
        {
            for (int i = 0; i < TimeBounds.Length; i++)
            {
                if (!TimeBounds[i].IsValid())
                {
                    Debug.LogError("Time bounds in the " + i + " element is wrong");
                }
            }
        }

        /// <summary>
        /// Logs and returns the flag, so callers can return in one step.
        /// </summary>
        private bool IsInterstitialInit()
        {
            if (!m_IsInterstitialInit)
            {
                Debug.LogError("Ad Manager is not initialized");
            }
            return m_IsInterstitialInit;
        }

        private bool IsVideoInit()
        {
            if (!m_IsVideoInit)
            {
                Debug.LogError("Video Manager is not initialized");
            }
            return m_IsVideoInit;
        }

        /// <summary>
        /// A poor method to show same ad again
        /// Касается только баннеров и интерстишлов
        /// </summary>
        /// <param name="network"></param>
        /// <param name="id"></param>
        public void ShowAd(AdNetworks network, string id)
        {
            // Clears the outgoing advertiser's plugin events first, then re-adds its handlers to
            // the new one. Uses the given id instead of m_AdvertiserID and skips both the
            // initialization and time checks.
            m_Advertiser.ClearPluginEvents();
            IAdvertiser oldAdvertiser = m_Advertiser;
            switch (network)
            {
                case AdNetworks.Chartboost:
                    m_Advertiser = new Interstitial.ChartboostAdvertiser(id);
                    break;
                case AdNetworks.Fyber:
                    m_Advertiser = new Interstitial.FyberAdvertiser(id);
                    break;
            }
            // Copy events
            AddDidCacheEvent(oldAdvertiser.GetDidCache);
            AddDidClickEvent(oldAdvertiser.GetDidClick);
            AddDidCloseEvent(oldAdvertiser.GetDidClose);
            AddDidDismissEvent(oldAdvertiser.GetDidDismiss);
            AddDidDisplayEvent(oldAdvertiser.GetDidDisplay);
            AddShouldDisplayEvent(oldAdvertiser.GetShouldDisplay);
            AddCanDisplayEvent(oldAdvertiser.GetCanDisplay);

            m_Advertiser.Show();
        }

        /// <summary>
        /// Video counterpart without the plugin-event clearing; a Chartboost request keeps the
        /// current advertiser and shows it.
        /// </summary>
        public void ShowVideo(VideoNetworks network, string id)
        {
            IVideoAdvertiser oldAdvertiser = m_VideoAdvertiser;
            switch (network)
            {
                case VideoNetworks.Chartboost:
                    break;
                case VideoNetworks.Fyber:
                    m_VideoAdvertiser = new Video.FyberVideoAdvertiser(id);
                    break;
            }

            // Copy events
            AddDidCacheVideoEvent(oldAdvertiser.GetDidCache);
            AddDidClickVideoEvent(oldAdvertiser.GetDidClick);
            AddDidCloseVideoEvent(oldAdvertiser.GetDidClose);
            AddDidDismissVideoEvent(oldAdvertiser.GetDidDismiss);
            AddDidCompleteVideoEvent(oldAdvertiser.GetDidComplete);
            AddShouldDisplayVideoEvent(oldAdvertiser.GetShouldDisplay);
            AddCanDisplayVideoEvent(oldAdvertiser.GetCanDisplay);

            m_VideoAdvertiser.Show();
        }

        #endregion

        #region SFS Data

        /// <summary>
        /// Rows carry sessionLenSec, intervalSec and region, and within a region they should be in
        /// ascending sessionLenSec order, because consecutive rows become range boundaries.
        /// </summary>
        public void SetData(Sfs2X.Entities.Data.ISFSArray data, LocalizationManager.Languages language)
        {
            List<TempTimeBounds> russianBounds = null;
            List<TempTimeBounds> otherBounds = null;
            // Stored even when data is empty, and static, so it applies to the next
            // InitInterstitial and InitVideo.
            m_Language = language;

            // Default Times
            if (data.Count == 0)
            {
                // No rows means no limits: interstitials then show on every ShowAd call, and the
                // existing bounds are left as they are.
                IntertitialShowAlways = true;
                return;
            }

            foreach (Sfs2X.Entities.Data.SFSObject obj in data)
            {
                int sessionLen = obj.GetInt("sessionLenSec");
                int interval = obj.GetInt("intervalSec");

                string reg = obj.GetUtfString("region");

                // Other regions
                if (reg.Equals(m_DEFAULT_REGION))
                {
                    if (otherBounds == null)
                        otherBounds = new List<TempTimeBounds>();
                    otherBounds.Add(new TempTimeBounds(sessionLen, interval));
                }
                else
                {
                    // Any region other than Default is parsed as a SystemLanguage name, and
                    // Enum.Parse throws on an unknown name; only Russian rows are kept.
                    if ((SystemLanguage)Enum.Parse(typeof(SystemLanguage), reg) == SystemLanguage.Russian)
                    {
                        if (russianBounds == null)
                            russianBounds = new List<TempTimeBounds>();
                        russianBounds.Add(new TempTimeBounds(sessionLen, interval));
                    }
                }
            }

            // Interstitials
            if (otherBounds != null)
            {
                // Only interstitial bounds are rebuilt; the video bounds keep their existing
                // values.
                TimeBoundOtherLanguages = new LanguageTimeBound(otherBounds, LocalizationManager.Languages.max);
            }

            if (russianBounds != null)
            {
                // Replaces the whole array, dropping any other language entries it held.
                TimeBounds = new LanguageTimeBound[1];
                TimeBounds[0] = new LanguageTimeBound(russianBounds, LocalizationManager.Languages.russian);
            }
        }

        /// <summary>
        /// Time Bound for defined Languages
        /// </summary>
        [Serializable]
        public struct LanguageTimeBound
        {
            /// <summary>
            /// Time bounds Language
            /// </summary>
            public LocalizationManager.Languages SysLanguage;
            /// <summary>
            /// Bounds of time
            /// </summary>
            public TimeBound[] Bound;
            /// <summary>
            /// Flag if finded
            /// </summary>
            private bool m_IsNull;

            /// <summary>
            /// Set Language
            /// </summary>
            /// <param name="sLanguage"></param>
            public LanguageTimeBound(LocalizationManager.Languages sLanguage)
            {
                m_IsNull = false;
                this.SysLanguage = sLanguage;
                this.Bound = new TimeBound[0];
            }

            /// <summary>
            /// Placeholder constructor: passing true marks a lookup that found nothing, and IsValid
            /// reports false for it.
            /// </summary>
            public LanguageTimeBound(bool isNull)
            {
                this.SysLanguage = LocalizationManager.Languages.english;
                this.Bound = new TimeBound[0];
                m_IsNull = isNull;
            }

            /// <summary>
            /// Create new language bound with temporal times
            /// </summary>
            /// <param name="languageTempData"></param>
            public LanguageTimeBound(List<TempTimeBounds> languageTempData, LocalizationManager.Languages language)
            {
                // Each row's start becomes its range start and the next row's start becomes its
                // stop; the last range runs to TO_INFINITE. Example: rows (300,180),(1200,120)
                // give 300..1200 every 180 and 1200..99999 every 120.
                m_IsNull = false;
                this.SysLanguage = language;
                this.Bound = new TimeBound[languageTempData.Count];

                for (int i = 0; i < languageTempData.Count; i++)
                {
                    this.Bound[i].StartAtMinute = languageTempData[i].SessionLenSec;
                    this.Bound[i].StopAtMinute = i < languageTempData.Count - 1 ? languageTempData[i + 1].SessionLenSec : TimeBound.TO_INFINITE;
                    this.Bound[i].RepeatPeriod = languageTempData[i].IntervalSec;
                }
            }


            public bool IsNull
            {
                get { return m_IsNull; }
            }

            /// <summary>
            /// Check if time in the time bound range. Return last founded TimeBound
            /// </summary>
            /// <param name="time"></param>
            /// <returns></returns>
            public TimeBound IsInRange(int time)
            {
                TimeBound rBound = new TimeBound();
                // Scans from the last range down and keeps overwriting, so when ranges overlap the
                // lowest-index match wins. No match leaves every field 0, so RepeatPeriod is 0 and
                // the caller's next threshold equals the current time. Example with the ranges
                // above: time 720 returns 300..1200, time 100 returns zeros.
                for (int i = Bound.Length - 1; i >= 0; i--)
                {
                    // Min Time
                    if (time >= Bound[i].StartAtMinute)
                    {
                        // If greater than min time and less than max
                        if ((Bound[i].StopAtMinute != TimeBound.TO_INFINITE && time < Bound[i].StopAtMinute) || Bound[i].StopAtMinute == TimeBound.TO_INFINITE)
                        {
                            rBound = Bound[i];
                        }
                    }
                    else
                    { continue; }
                }
                return rBound;
            }

            /// <summary>
            /// Checks time bound is valid
            /// </summary>
            /// <returns></returns>
            public bool IsValid()
            {
                // The placeholder is never valid; an empty Bound array counts as valid.
                if (IsNull) return false;

                for (int i = 0; i < Bound.Length; i++)
                {
                    if (!Bound[i].IsValid())
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// TimeBounds struct. The ad must be shown from StartAtMinute time to StopAtMinute time every RepeatPeriod.
        /// </summary>
        [Serializable]
        public struct TimeBound
        {
            /// <summary>
            /// From what time should show.
            /// </summary>
            public int StartAtMinute;
            /// <summary>
            /// Until what time
            /// </summary>
            public int StopAtMinute;
            /// <summary>
            /// From what time to show ad repeat
            /// </summary>
            public int RepeatPeriod;

            /// <summary>
            /// Sentinel stop value; IsInRange treats a range ending here as having no upper limit.
            /// </summary>
            public const int TO_INFINITE = 99999;

            /// <summary>
            /// Check correctnes parameters
            /// </summary>
            /// <returns>Correct or not</returns>
            public bool IsValid()
            {
                // A range must be non-empty and longer than its repeat period. Example: 300..1200
                // with repeat 180 passes; repeat 900 fails because 900 >= 900.
                if (StopAtMinute <= StartAtMinute)
                {
                    return false;
                }
                if (RepeatPeriod >= (StopAtMinute - StartAtMinute))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Temp object for SFS data
        /// </summary>
        public class TempTimeBounds
        {
            /// <summary>
            /// Kept in row order, so LanguageTimeBound can pair each row with the next one.
            /// </summary>
            public int SessionLenSec;
            public int IntervalSec;

            public TempTimeBounds(int sessionLenSec, int intervalSec)
            {
                SessionLenSec = sessionLenSec;
                IntervalSec = intervalSec;
            }
        }

        #endregion

        /// <summary>
        /// Declaration order sets Fyber=0, Max=1, Chartboost=2, which the redirect arithmetic
        /// depends on; Max also serves as the end marker.
        /// </summary>
        public enum AdNetworks { Fyber, Max, Chartboost }

        /// <summary>
        /// Same layout and values as AdNetworks, used by the video path.
        /// </summary>
        public enum VideoNetworks { Fyber, Max, Chartboost }
    }
}
