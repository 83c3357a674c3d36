/*
 * Drives the level-up popup: on Start it fills localized texts and the player's level, copies the
 * global sound settings onto its audio sources and logs an analytics event. For a player logged in
 * to Facebook it also shows either a share button or a social like button, chosen by a countdown
 * kept in PlayerPrefs. Pressing OK plays a close animation and waits for it to finish. It then
 * raises OnEndAnimation, may open a rate-me popup, and destroys the popup object. A subclass can
 * fill in league details through LoadLevelUpLeagueData.
 */
using UnityEngine;
using System.Collections;
using melritec.unity;
using melritec.unity.analytics;
using melritec.unity.pirates;
using melritec.unity.popup;

public class LevelUp : MonoBehaviour
{
    /// <summary>
    /// Signature of OnEndAnimation, raised with no arguments once the close animation has had time
    /// to finish.
    /// </summary>
    public delegate void EndAnimationHandler();

    public UIButtonClick OK;
    public UIButtonClick ShareButton;
    public UIButtonClick LikeButton;
    public UILabel Title;
    public UILabel OkTitle;

    public UILabel Level;
    public UILabel ShareTitle;
    public UILabel LikeTitle;

    public UISprite SocialNetworkLikeButtonIcon;

    public AudioSource[] AudioSources;

    public event EndAnimationHandler OnEndAnimation;

    /// <summary>
    /// Length of the share/like rotation: with 3, three level-ups offer Share and the fourth offers
    /// Like, then the countdown starts again.
    /// </summary>
    private const int m_ShowLikeAfterCount = 3;
    /// <summary>
    /// PlayerPrefs key holding the countdown to the next Like offer; a missing key reads as the
    /// full count.
    /// </summary>
    private const string m_SHOW_LIKE_KEY = "LevelUp_Like";
    /// <summary>
    /// PlayerPrefs key where a stored 1 stops the rate-me popup from showing again; any other
    /// value, or no value, lets it show.
    /// </summary>
    private const string m_DONT_SHOW_RATEME_KEY = "DontShowRateMe";
    private string m_LikeURL = string.Empty;
    private AnalyticsEvents.AnalyticsEventTypes m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.FacebookLike;
    /// <summary>
    /// OK button's normal position, saved before the button is shifted aside and restored after a
    /// successful share; it stays zero when the player is not logged in.
    /// </summary>
    private Vector3 m_OkInitPosition = Vector3.zero;

    void Start()
    {
        OK.AddCallback(new UIButtonClick.MouseUpClickHeadler(OnOK));

        Title.text = LocalizationManager.GetText("LevelUpTitle");
        OkTitle.text = LocalizationManager.GetText("LevelUpOKTitle");
        ShareTitle.text = LocalizationManager.GetText("FacebookShare");
        LikeTitle.text = LocalizationManager.GetText("SocialNetworkLike");

        Level.text = GameSettings.Instance.Player.PlayerCharacter.level.ToString();

        if (FacebookUtils.IsLoggedIn())
        {
            // Worked cycle from a fresh install: no stored value, so 3 is read, Share shows and 2
            // is saved; 2 and then 1 also show Share; on reading 0 the Like button shows, the
            // decrement gives -1 and the reset stores 3 again.
            int showLikeAfterCount = PlayerPrefs.GetInt(m_SHOW_LIKE_KEY, m_ShowLikeAfterCount);

            if (showLikeAfterCount > 0)
            {
                ShareButton.gameObject.SetActive(true);
                ShareButton.AddCallback(ShareHandler);
            }
            else
            {
                // Language index 1 selects the VK page, analytics type and icon; every other
                // language uses the Facebook ones.
                if (LocalizationManager.CurrentLanguage == 1)
                {
                    m_LikeURL = "https://vk.com/examplegame";
                    m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.VKLike;
                    SocialNetworkLikeButtonIcon.spriteName = "Vkontakte_y";
                }
                else
                {
                    m_LikeURL = "https://www.facebook.com/examplegame/";
                    m_CurAnalyticsEventType = AnalyticsEvents.AnalyticsEventTypes.FacebookLike;
                    SocialNetworkLikeButtonIcon.spriteName = "facebook";
                }

                LikeButton.OnMouseUpClick += LikeHandler;
                LikeButton.gameObject.SetActive(true);
            }

            // One of the two buttons now shares the row with OK, so OK moves to x = 120 and keeps
            // its y and z.
            m_OkInitPosition = OK.gameObject.transform.localPosition;
            OK.gameObject.transform.localPosition = new Vector3(120, OK.gameObject.transform.localPosition.y, OK.gameObject.transform.localPosition.z);

            showLikeAfterCount--;

            if (showLikeAfterCount < 0)
            {
                showLikeAfterCount = m_ShowLikeAfterCount;
            }

            PlayerPrefs.SetInt(m_SHOW_LIKE_KEY, showLikeAfterCount);
        }

        // Volume and mute are copied only once here, so changes made in AudioManager while the
        // popup is open are not picked up.
        if (AudioSources != null)
        {
            foreach (AudioSource audioSource in AudioSources)
            {
                audioSource.volume = AudioManager.Instance.SoundVolume;
                audioSource.mute = AudioManager.Instance.Mute;
            }
        }

        // Logs the new hero level with the count of open single missions and the gold and crystal
        // balances, all passed as strings.
        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.NewHeroLvl),
            GameSettings.Instance.Player.PlayerCharacter.level.ToString(),
            GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen.ToString(),
            GameSettings.Instance.Player.PlayerResources.Gold.ToString(),
            GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
    }

    /// <summary>
    /// Empty hook in the base popup; LevelUpLeagues overrides it to fill the league labels.
    /// </summary>
    public virtual void LoadLevelUpLeagueData(int playerLeague, int playerDivision)
    {
        
    }

    private void OnOK(object sender)
    {
        // The wait uses the length of the Animation component's default clip, not necessarily the
        // length of LevelUp_close, so the popup closes on time only when the two match.
        this.GetComponent<Animation>().Play("LevelUp_close");
        StartCoroutine(WaitAnimationTime(this.GetComponent<Animation>().clip.length));
    }

    private void ShareHandler(object sender)
    {
        FacebookUtils.Share(LocalizationManager.GetText("FeedLevelUpTitle"),
            string.Format(LocalizationManager.GetText("FeedLevelUpDescription"),
            GameSettings.Instance.Player.PlayerCharacter.characterName,
            GameSettings.Instance.Player.PlayerCharacter.level),
            FeedApprovedHandler,
            FeedCancellHandler);
    }

    /// <summary>
    /// Logs the like with the analytics type chosen in Start, then opens m_LikeURL in the platform
    /// browser.
    /// </summary>
    private void LikeHandler(object sender)
    {
        Analytics.TrackAnalytics(AnalyticsEvents.EventName(m_CurAnalyticsEventType),
            GameSettings.Instance.Player.PlayerCharacter.level.ToString(),
            AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SocialActionFromLvlUp));

        Application.OpenURL(m_LikeURL);
    }

    /// <summary>
    /// After a share is approved, hides the share button and its title, puts OK back in its saved
    /// spot and logs the post.
    /// </summary>
    private void FeedApprovedHandler()
    {
        ShareButton.gameObject.SetActive(false);
        ShareTitle.gameObject.SetActive(false);
        OK.gameObject.transform.localPosition = m_OkInitPosition;

        Analytics.TrackPostingToSocialNetworkAnalytics(Analytics.SocialNetworks.Facebook,
            AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SocialActionFromLvlUp));
    }

    private void FeedCancellHandler(){ }

    /// <summary>
    /// Order matters: listeners get OnEndAnimation and the rate-me popup is requested before this
    /// object is destroyed as the last step.
    /// </summary>
    private IEnumerator WaitAnimationTime(float time)
    {
        yield return new WaitForSeconds(time);

        if (OnEndAnimation != null)
        {
            OnEndAnimation();
        }

        if (PopupManager.Instance != null)
        {
            Debug.Log(PlayerPrefs.GetInt(m_DONT_SHOW_RATEME_KEY, 0));

            if(PlayerPrefs.GetInt(m_DONT_SHOW_RATEME_KEY, 0) != 1)
            {
                PopupManager.Instance.ShowRateMe(LocalizationManager.GetText("RateMeTitle"),
                    LocalizationManager.GetText("RateMeDescription"),
                    LocalizationManager.GetText("RateMeRate"),
                    LocalizationManager.GetText("RateMeLater"),
                    LocalizationManager.GetText("RateMeNeverShow"),
                    RateMeClickHandler);
            }
        }

        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// RATED and DECLINED both store 1 under the rate-me key so the popup is not offered again;
    /// REMIND stores nothing, so the popup returns the next time a level-up popup closes.
    /// </summary>
    private void RateMeClickHandler(PopupManager.RatemeResult result)
    {
        switch (result)
        {
            case PopupManager.RatemeResult.RATED:
                PlayerPrefs.SetInt(m_DONT_SHOW_RATEME_KEY, 1);
                break;

            case PopupManager.RatemeResult.REMIND:
                break;

            case PopupManager.RatemeResult.DECLINED:
                PlayerPrefs.SetInt(m_DONT_SHOW_RATEME_KEY, 1);
                break;
        }
    }
}
