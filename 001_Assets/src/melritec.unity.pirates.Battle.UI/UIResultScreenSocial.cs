/*
 * Extends the result window with social sharing, a like button, replay sharing and an asynchronous
 * return to the island. Start chooses which extra buttons to show and where to put them from the
 * Facebook login state, a countdown kept in PlayerPrefs and whether a replay was recorded. The
 * reward overrides fill a share description template, leaving "{0}" and "{1}" in place so that
 * AddPlayer can later insert the local player's and the enemy's names; SetResult picks the share
 * title. Leaving goes through LoadIslandScene, which starts Resources.UnloadUnusedAssets, and
 * Update loads the island scene once that operation reports done.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Help;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.UI.Tutorial;
using melritec.unity.pirates.Staging;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.analytics;
using melritec.unity.pirates.replay;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.Battle.UI
{
    public class UIResultScreenSocial : UIResultScreen
    {
        public UILabel FacebookShareTitle;
        public UILabel LikeButtonTitle;
        public UILabel ReplayShareLabel;
        public UISprite SocialNetworkLikeButtonIcon;
        public UIButtonClick FacebookShareButton;
        public UIButtonClick SocialNetworkLikeButton;
        public UIButtonClick ReplayShareButton;

        /// <summary>
        /// m_OkClicked records that Ok was pressed so a failed interstitial can still lead off the
        /// screen; m_ReplayOverview keeps the recorded video when the player opened replay sharing.
        /// </summary>
        private bool m_OkClicked;
        private bool m_UnloadingAssets;
        private bool m_ReplayOverview;
        /// <summary>
        /// The countdown stored under m_SHOW_LIKE_KEY starts at 3 when nothing is saved yet.
        /// </summary>
        private const int m_ShowLikeAfterCount = 3;
        private const string m_SHOW_LIKE_KEY = "ResultScreen_Show_Like";
        private AsyncOperation m_UnloadAssetsAsyncOperation;
        private string m_TitleShareString = string.Empty;
        private string m_DescriptionShareString = string.Empty;
        private string m_LikeURL = string.Empty;
        /// <summary>
        /// Ok's position from the scene, saved before Start moves it so the share and replay
        /// handlers can put it back.
        /// </summary>
        private Vector3 m_OkInitPosition = Vector3.zero;
        /// <summary>
        /// Set by InterstitialCachedHandler; while true, pressing Ok requests a keep-alive instead
        /// of leaving.
        /// </summary>
        private bool m_CanShowInterstitle;
        private AnalyticsEvents.AnalyticsEventTypes m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.FacebookLike;

        protected override void Start()
        {
            base.Start();
            ReplayShareButton.OnMouseUpClick += ReplayShareButton_OnMouseUpClick;

            if (FacebookUtils.IsLoggedIn())
            {
                // Countdown trace: saved values 3, 2 and 1 show the share button and save 2, 1 and
                // 0; the value 0 shows the like button, drops to -1 and is reset to 3, so three
                // share screens are followed by one like screen.
                int showLikeAfter = PlayerPrefs.GetInt(m_SHOW_LIKE_KEY, m_ShowLikeAfterCount);
                if (showLikeAfter > 0)
                {
                    // When a replay was recorded, the replay share button also appears, so the
                    // share button moves to x = -420 to make room.
                    if (ReplayManager.Instance.IsRecorded())
                    {
                        FacebookShareButton.transform.localPosition = new Vector3(-420f,
                         FacebookShareButton.transform.localPosition.y, FacebookShareButton.transform.localPosition.z);
                    }

                    // The share button is only wired up and shown when the map has no
                    // PvPMissionReplay component.
                    if (MapManager.Instance.GetComponent<PvPMissionReplay>() == null)
                    {
                        FacebookShareButton.OnMouseUpClick += ShareButtonHandler;
                        FacebookShareButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // The like target, its analytics event and its icon depend on the current
                    // language; Russian gets a different community page from every other language.
                    if (LocalizationManager.CurrentLanguage == (int)LocalizationLanguage.Rus)
                    {
                        m_LikeURL = "https://community-vk.example/game";
                        m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.VKLike;
                        SocialNetworkLikeButtonIcon.spriteName = "Vkontakte_y";
                    }
                    else
                    {
                        m_LikeURL = "https://community-fb.example/game";
                        m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.FacebookLike;
                        SocialNetworkLikeButtonIcon.spriteName = "facebook";
                    }

                    if (ReplayManager.Instance.IsRecorded())
                    {
                        SocialNetworkLikeButton.transform.localPosition = new Vector3(-420f,
                         SocialNetworkLikeButton.transform.localPosition.y, SocialNetworkLikeButton.transform.localPosition.z);
                    }
                    SocialNetworkLikeButton.OnMouseUpClick += SocialNetworkLikeButtonHandler;
                    SocialNetworkLikeButton.gameObject.SetActive(true);
                }

                // Ok's position is saved before moving it: without a replay Ok moves to x = 200,
                // beside the share or like button; with a replay Ok stays put and the replay share
                // button appears.
                m_OkInitPosition = OkButton.transform.localPosition;
                if (!ReplayManager.Instance.IsRecorded())
                {
                    OkButton.transform.localPosition = new Vector3(200f,
                     OkButton.transform.localPosition.y, OkButton.transform.localPosition.z);
                }
                else
                {
                    ReplayShareButton.gameObject.SetActive(true);
                }

                // The countdown is saved on every logged-in visit, whichever button was shown.
                showLikeAfter--;
                if (showLikeAfter < 0)
                {
                    showLikeAfter = m_ShowLikeAfterCount;
                }
                PlayerPrefs.SetInt(m_SHOW_LIKE_KEY, showLikeAfter);
            }
            else if (ReplayManager.Instance.IsRecorded())
            {
                // Logged-out players with a recorded replay see only Ok at x = -200 and replay
                // share at x = 200; logged out without a replay, nothing changes.
                m_OkInitPosition = OkButton.transform.localPosition;
                OkButton.transform.localPosition = new Vector3(-200f,
                 OkButton.transform.localPosition.y, OkButton.transform.localPosition.z);

                ReplayShareButton.transform.localPosition = new Vector3(200f,
                    ReplayShareButton.transform.localPosition.y, ReplayShareButton.transform.localPosition.z);
                ReplayShareButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Polls the unload started by LoadIslandScene; m_UnloadingAssets is set only after the
        /// operation is assigned, so the operation is never null here.
        /// </summary>
        private void Update()
        {
            if(m_UnloadingAssets && m_UnloadAssetsAsyncOperation.isDone)
            {
                // The flag is cleared first so the island scene is requested only once.
                m_UnloadingAssets = false;
                Application.LoadLevel("Player_island");
            }
        }

        public override void SetResult(MissionActions.FinishResult result, MissionActions.FinishReason reason)
        {
            base.SetResult(result, reason);
            if (FacebookUtils.IsLoggedIn())
            {
                // When a TutorialManager instance exists, the Facebook session is logged out; the
                // share title is still chosen below for this call.
                if(TutorialManager.Instance != null && FacebookUtils.IsLoggedIn())
                {
                    FacebookUtils.Logout();
                }

                // Win and lose or draw pick a share title; any other result leaves it empty.
                switch(result)
                {
                    case MissionActions.FinishResult.BattleWin:
                        m_TitleShareString = LocalizationManager.GetText("FeedResultBattleTitleWin");
                        break;
                    case MissionActions.FinishResult.BattleLose:
                    case MissionActions.FinishResult.Draw:
                        m_TitleShareString = LocalizationManager.GetText("FeedResultBattleTitleLost");
                        break;
                }
            }
        }

        public override UICharacter AddPlayer(int id, string heroName, int level, int exp, int trophy, UISprite icon, Texture texture)
        {
            // Only the enemy's call fills the template, so the reward method must run before the
            // enemy's AddPlayer, or the placeholders are not there to replace.
            if (id != GameSettings.Instance.Player.PlayerCharacter.ID)
            {
                // Replaces the "{0}" and "{1}" kept by the reward methods with the local player's
                // character name and the enemy hero name.
                m_DescriptionShareString = string.Format(m_DescriptionShareString,
                    GameSettings.Instance.Player.PlayerCharacter.characterName, heroName);
            }
            return base.AddPlayer(id, heroName, level, exp, trophy, icon, texture);
        }

        protected override void Localize()
        {
            base.Localize();
            FacebookShareTitle.text = LocalizationManager.GetText("FacebookShare");
            LikeButtonTitle.text = LocalizationManager.GetText("SocialNetworkLike");
            ReplayShareLabel.text = LocalizationManager.GetText("FacebookShare");
        }

        /// <summary>
        /// Ok always sets m_OkClicked; with an interstitial ready, Ok consumes it and requests a
        /// keep-alive instead of leaving, and the interstitial handlers then call LoadIslandScene.
        /// </summary>
        protected override void ButtonOk_PressHandler(System.Object sender)
        {
            m_OkClicked = true;
            if (m_CanShowInterstitle)
            {
                m_CanShowInterstitle = false;
                GameSettings.Instance.Player.RequestKeepAlive();
            }
            else
            {
                base.ButtonOk_PressHandler(sender);
            }
        }

        /// <summary>
        /// Runs the base cleanup, discards the recorded video unless replay sharing was opened,
        /// then starts unloading unused assets; Update changes the scene when the unload finishes.
        /// </summary>
        protected override void LoadIslandScene()
        {
            base.LoadIslandScene();
            if (!m_ReplayOverview)
            {
                ReplayManager.Instance.DiscardRecordedVideo();
            }

            m_UnloadAssetsAsyncOperation = Resources.UnloadUnusedAssets();
            m_UnloadingAssets = true;
        }

        public override void SetSingleReward(bool isWin, int gold)
        {
            base.SetSingleReward(isWin, gold);
            if (FacebookUtils.IsLoggedIn())
            {
                string description = isWin ? "FeedResultBattleDescriptionSingleWin" : "FeedResultBattleDescriptionLost";
                // Passing "{0}" and "{1}" as the first two arguments writes those placeholders
                // back unchanged, so {2} gets the gold; for example "{0} beat {1}, {2} gold" with
                // 50 gold becomes "{0} beat {1}, 50 gold".
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(description), "{0}", "{1}", gold);
            }
        }

        public override void SetBonusReward(bool isWin, int gold, string itemType)
        {
            base.SetBonusReward(isWin, gold, itemType);
            if (FacebookUtils.IsLoggedIn())
            {
                string description = isWin ? "FeedResultBattleDescriptionBonusWin" : "FeedResultBattleDescriptionLost";
                // Bonus templates take the gold as {2} and the localized item name as {3}.
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(description),
                    "{0}", "{1}", gold, LocalizationManager.GetText(itemType));
            }
        }

        public override void SetBossReward(bool isWin, int gold, int trophy)
        {
            base.SetBossReward(isWin, gold, trophy);
            if (FacebookUtils.IsLoggedIn())
            {
                string description = isWin ? "FeedResultBattleDescriptionBossPvPWin" : "FeedResultBattleDescriptionLost";
                // Boss templates take gold as {2} and trophies as {3}.
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(description),
                    "{0}", "{1}", gold, trophy);
            }
        }

        public override void SetPVPReward(bool isWin, int gold, int rum, int trophy)
        {
            base.SetPVPReward(isWin, gold, rum, trophy);
            if (FacebookUtils.IsLoggedIn())
            {
                string description = isWin ? "FeedResultBattleDescriptionBossPvPWin" : "FeedResultBattleDescriptionLost";
                // PvP shares the boss template key, so only gold and trophies are passed and rum
                // does not appear in the text.
                m_DescriptionShareString = string.Format(LocalizationManager.GetText(description),
                    "{0}", "{1}", gold, trophy);
            }
        }

        private void ShareButtonHandler(System.Object sender)
        {
            // The title and description are whatever SetResult, the reward method and AddPlayer
            // left; both start as empty strings.
            FacebookUtils.Share(m_TitleShareString, m_DescriptionShareString, FeedApprovedHandler, FeedCancelHandler);
        }

        private void SocialNetworkLikeButtonHandler(System.Object sender)
        {
            // Tracks the like with the player's level as the event value before opening the
            // community page chosen in Start.
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(m_CurAnalyticsEventType),
                GameSettings.Instance.Player.PlayerCharacter.level.ToString(),
                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SocialActionFromResultScreen));
            Application.OpenURL(m_LikeURL);
        }

        private void ReplayShareButton_OnMouseUpClick(System.Object sender)
        {
            // Marks replay sharing as used so LoadIslandScene keeps the recorded video, hides the
            // button so it can't be pressed twice, and returns Ok to its saved position.
            m_ReplayOverview = true;
            ReplayShareButton.gameObject.SetActive(false);
            OkButton.transform.localPosition = m_OkInitPosition;
            ReplayManager.Instance.ShowShareDialog();
        }

        private void FeedApprovedHandler()
        {
            // After a confirmed post the share button and title disappear so the same result can't
            // be posted again, and Ok goes back to its saved position.
            FacebookShareButton.gameObject.SetActive(false);
            FacebookShareTitle.gameObject.SetActive(false);
            OkButton.transform.localPosition = m_OkInitPosition;
            Analytics.TrackPostingToSocialNetworkAnalytics(Analytics.SocialNetworks.Facebook,
                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SocialActionFromResultScreen));
        }

        /// <summary>
        /// A cancelled share leaves the screen as it is, so the player can try again.
        /// </summary>
        private void FeedCancelHandler()
        {
        }

        private void InterstitialCachedHandler()
        {
            m_CanShowInterstitle = true;
        }

        /// <summary>
        /// Once the interstitial closes, external display is marked over, success is tracked, and
        /// the island load starts.
        /// </summary>
        private void InterstitialClosedHandler()
        {
            InformationWindowsManager.IsShowingExternal = false;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.AdShowSuccess));
            LoadIslandScene();
        }

        private void InterstitialClickedHandler()
        {
        }

        private void InterstitialDisplayedHandler()
        {
            // Marks an external window as showing and starts the unload and scene change while the
            // interstitial is on screen.
            InformationWindowsManager.IsShowingExternal = true;
            LoadIslandScene();
        }

        private void InterstitialFailedHandler()
        {
            // With no interstitial, the screen leaves only if Ok was already pressed; before that,
            // a later Ok press takes the normal exit.
            m_CanShowInterstitle = false;
            if (m_OkClicked)
            {
                LoadIslandScene();
            }
        }

        private void InterstitialDismissHandler()
        {
        }
    }
}
