/*
 * Runs the in-game countdown panel and lets the player buy extra time with crystals. Awake creates
 * the Timer component and hooks the step handler. HideUIInfo then slides the window away, starts
 * the countdown, and enables the buy button if the player can afford it. Each step writes the
 * label and, once the window is hidden and under 30 seconds remain, shows the time-is-up warning.
 * A purchase goes through a confirmation window and a server request; OnTimeUpRecived resets the
 * timer and Update plays a count animation before the countdown resumes. SetTimeUpData must fill
 * the static cost table before HideUIInfo or a buy click, because both index it by
 * Mission.GameType.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using melritec.unity.animation;
using melritec.unity.iTweens;
using melritec.unity.pirates.server;
using melritec.unity.pirates.ui;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.timer;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public abstract class UITimerInfo : BaseUIInfo
    {
        //Single instance of this class
        public static UITimerInfo TimerInfoInstance;

        //ui elements for this type of window
        public UIButtonClick BuyTimeButton;
        public UILabel TimerLabel;
        public UISprite TimerIcon;
        public UILabel TimeisUpText;

        //slide settings
        public GameObject SlideObject;
        public Vector3 WindowSlideOffset;

        public Animation TimeUpAnimation;

        //timer settings
        protected Timer m_Timer;       
        /// <summary>
        /// While this is non-null, a buy click does not open another confirmation window.
        /// </summary>
        private BaseWindow m_ShowedConfirmWnd;

        /// <summary>
        /// Set by ShowTimeIsUp so the warning fires once, and cleared when bought time lifts the
        /// timer back to 30 seconds or more.
        /// </summary>
        private bool m_TimeIsUpShowed = false;
        private bool m_TimeIsUpAnim = false;
        private bool m_TimeUpAnim = false;
        /// <summary>
        /// Set by HideUIInfo; the under-30-second warning only fires after it is set.
        /// </summary>
        private bool m_Hided = false;

        private float m_TimeIsUpAnimTime;
        private float m_TimeUpAnimTime;
        /// <summary>
        /// Start and end seconds the label counts between while the bought-time animation plays.
        /// </summary>
        private float m_TimeUpStartVal;
        private float m_TimeUpEndVal;

        //time up settings
        private static float m_TIMEUP_SHOW_TIME = 3f;
        private static float m_TIMEUP_DISAPEAR_TIME = 2f;
        private static float m_TIMEUP_ANIM_SHOW_TIME = 2f;
        
        /// <summary>
        /// Shared by all instances, keyed by game type, and filled only by SetTimeUpData.
        /// </summary>
        private static Dictionary<GameTypes, TimeUpParams> m_TimeUpParam = new Dictionary<GameTypes, TimeUpParams>();

        private class TimeUpParams
        {
            public int TimeUpAmount;
            public int CrystalCost;

            public TimeUpParams(int timeUpAmount, int crystalCost)
            {
                TimeUpAmount = timeUpAmount;
                CrystalCost = crystalCost;
            }
        }

        
#region public properties
        public string TimerText
        {
            set
            {
                TimerLabel.text = value;
            }
        }

        public int LeftSeoconds
        {
            // The cast drops the fractional part, so 12.9 seconds reads as 12.
            get { return (int)m_Timer.CurTime; }
        }
#endregion

#region Mono

        protected virtual void Awake()
        {
            TimerInfoInstance = this;
            SetBuyButtonEnableState(false);
            // Must run before HideUIInfo, which initialises and starts this timer.
            m_Timer = gameObject.AddComponent<Timer>();
            m_Timer.OnStep += new Timer.TimeElapsedHandler(m_Timer_OnStep);

            TimeisUpText.text = LocalizationManager.GetText("BattleTimeIsUp");
            TimeisUpText.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            BuyTimeButton.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(BuyTimeButton_OnMouseUpClick);
            base.Start();
        }

        protected virtual void Update()
        {            
            if (m_TimeUpAnim)
            {
                m_TimeUpAnimTime += Time.deltaTime;
                // The value is interpolated from start to end over two seconds, with t clamped at
                // 1. With start 20 and end 78, at one second the value is 49. TimeSpan gives
                // "00:00:49", and removing the first three characters leaves "00:49".
                TimeSpan loTimeSpan = new TimeSpan(0, 0, (int)Mathf.Lerp(m_TimeUpStartVal, m_TimeUpEndVal, m_TimeUpAnimTime / m_TIMEUP_ANIM_SHOW_TIME));
                TimerLabel.text = loTimeSpan.ToString().Remove(0, 3);

                // The countdown was stopped when the reply arrived, so it resumes here from the
                // left time it was re-initialised with.
                if (m_TimeUpAnimTime >= m_TIMEUP_ANIM_SHOW_TIME)
                {
                    m_TimeUpAnim = false;
                    m_TimeUpAnimTime = 0f;
                    TimeUpAnimation.Stop();
                    TimeUpAnimation.Rewind();
                    m_Timer.StartCountdown();
                }
            }
            
            if (m_TimeIsUpAnim)
            {
                m_TimeIsUpAnimTime += Time.deltaTime;

                // The text stays fully opaque for three seconds and then fades over two. At four
                // seconds the alpha is Lerp(1, 0, 0.5) = 0.5.
                if (m_TimeIsUpAnimTime >= m_TIMEUP_SHOW_TIME)
                {
                    TimeisUpText.alpha = Mathf.Lerp(1f, 0f, (m_TimeIsUpAnimTime - m_TIMEUP_SHOW_TIME) / m_TIMEUP_DISAPEAR_TIME);

                    if (m_TimeIsUpAnimTime >= m_TIMEUP_SHOW_TIME + m_TIMEUP_DISAPEAR_TIME)
                    {
                        TimeisUpText.gameObject.SetActive(false);
                        m_TimeIsUpAnim = false;
                        m_TimeIsUpAnimTime = 0f;
                    }
                }
            }
        }
#endregion

        /// <summary>
        /// Subscribed in HideUIInfo and virtual so subclasses can add end-of-time behaviour.
        /// </summary>
        protected virtual void m_Timer_OnTotalTimeElapsed(Timer sender)
        {
            StopTimer();
        }

        /// <summary>
        /// Handler for timer step
        /// </summary>
        /// <param name="sender"></param>
        private void m_Timer_OnStep(Timer sender)
        {
            // While the bought-time animation runs, Update owns the label, so steps do not
            // overwrite it.
            if (!m_TimeUpAnim)
            {
                TimeSpan loTimeSpan = new TimeSpan(0, 0, (int)sender.CurTime);
                TimerLabel.text = loTimeSpan.ToString().Remove(0, 3);
            }

            //last 30 seconds
            if (m_Hided && !m_TimeIsUpShowed && sender.CurTime < 30)
            {
                // Runs once per low-time phase because ShowTimeIsUp sets m_TimeIsUpShowed.
                ShowTimeIsUp();
                
                // The button pulses only when its collider is enabled, which happens only when the
                // player could afford a purchase.
                if (BuyTimeButton.GetComponent<Collider>().enabled)
                {                    
                    BuyTimeButton.GetComponent<Animation>().Play();
                }
            }
        }

        /// <summary>
        /// Show time is up label
        /// </summary>
        private void ShowTimeIsUp()
        {
            m_TimeIsUpShowed = true;
                    
            m_TimeIsUpAnim = true;
            TimerLabel.color = Color.red;
            TimeisUpText.alpha = 1f;
            TimeisUpText.gameObject.SetActive(true);
        }

        public void StopTimer()
        {           
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
        }

        public override void Close()
        {
            StopTimer();
        }
        /// <summary>
        /// Hide window to top, show timer
        /// </summary>
        public override void HideUIInfo()
        {
            // Uses the mission's time from the base class as the starting countdown.
            HideUIInfo(GetMissionTime());
        }
  
        /// <summary>
        /// Hide window to top and show timer
        /// </summary>
        /// <param name="leftTime">left time in game</param>
        public void HideUIInfo(int leftTime)
        {
            UIWindowController UIWindowAnim = SlideObject.AddComponent<UIWindowController>();
            UIWindowAnim.HideWindow(WindowSlideOffset, iTween.EaseType.linear);              
        
            // Order matters: the timer is initialised, then the elapsed handler is added, then the
            // countdown starts.
            m_Timer.Init(leftTime);
            m_Timer.OnTotalTimeElapsed += m_Timer_OnTotalTimeElapsed;
            m_Timer.StartCountdown();
        
            // Awake leaves the button disabled; it is enabled only when crystals cover the cost
            // for the current game type.
            if(GameSettings.Instance.Player.PlayerResources.CrystalMoney >= m_TimeUpParam[Mission.GameType].CrystalCost)
            { 
                SetBuyButtonEnableState(true);
            }

            m_Hided = true;
        }

        private void SetBuyButtonEnableState(bool state)
        {
            // An inactive button is left untouched. The first UIWidget found among its children is
            // tinted grey when the button is disabled.
            if (BuyTimeButton.gameObject.activeSelf)
            {
                BuyTimeButton.GetComponent<Collider>().enabled = state;
                UIWidget btnLabel = BuyTimeButton.GetComponentInChildren<UIWidget>();
                btnLabel.color = state ? Color.white : Color.grey;
            }
        }
    /// <summary>
    /// show window for time up confirmation
    /// </summary>
    /// <param name="sender"></param>
        private void BuyTimeButton_OnMouseUpClick(object sender)
        {
            if(m_ShowedConfirmWnd == null)
            {
                // This lookup supplies both the seconds shown in the localized text and the
                // crystal price on the confirm button.
                TimeUpParams loParam = m_TimeUpParam[Mission.GameType];
                m_ShowedConfirmWnd = InGameWindowsManager.Instance.ShowWindowCurrencyButton(LocalizationManager.GetText("TimeUpTitle"), string.Format(LocalizationManager.GetText("TimeUpText"), loParam.TimeUpAmount), loParam.CrystalCost.ToString(), ConfirmBuyClick, CancelBuyClick, ResourceTypes.Crystals);
            }
        }

        /// <summary>
        /// request time up
        /// </summary>
        /// <param name="sender"></param>
        private void ConfirmBuyClick(object sender)
        {
            if(m_ShowedConfirmWnd != null)
            {
                m_ShowedConfirmWnd.Hide();
            }              
            // The handler is registered before the request so the reply reaches OnTimeUpRecived.
            GameSettings.Instance.Player.SetTimeUpHandler(OnTimeUpRecived);
            GameSettings.Instance.Player.RequestTimeUp();
        }

        private void CancelBuyClick(object sender)
        {
            if (m_ShowedConfirmWnd != null)
            {
                m_ShowedConfirmWnd.Hide();
            }
        }

        private void OnTimeUpRecived(SFSObject data)
        {
            // The reply has three outcomes: NoResources throws, battleWasEnd stops the timer and
            // ends the mission, and anything else carries the new left time.
            if (!data.ContainsKey("NoResources"))
            {
				if(data.ContainsKey("battleWasEnd"))
				{
					StopTimer();
					Mission.Instance.MissionEnd();
				}
				else
				{
	        
	                // The old seconds are captured before re-initialising and become the
	                // animation's start value.
	                int liOldTime = (int)m_Timer.CurTime;
	                int liLeftTime = (int)data.GetLong("leftTime");

	                m_Timer.StopCountdown();
	                m_Timer.Init(liLeftTime);          
	                int liOldCrystal = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
	                // The server's crystal count replaces the local one, and the info bar is
	                // refreshed to show it.
	                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");//Save crystal resource
	                UIInfoBar.Instance.UpdateResources();

	                // The button is disabled when no uses remain or the new balance no longer
	                // covers the next purchase.
	                if (data.GetInt("useAmountLeft") <= 0 || GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_TimeUpParam[Mission.GameType].CrystalCost)
	                {
	                    SetBuyButtonEnableState(false);
	                }

	                // Restoring the label colour and clearing the flag lets the warning fire again
	                // if time later drops under 30.
	                if (m_Timer.CurTime >= 30)
	                {
	                    m_TimeIsUpShowed = false;
	                    TimerLabel.color = Color.black;
	                    TimeisUpText.gameObject.SetActive(false);
	                }

	                TimeUpAnimation.Play();
	                BuyTimeButton.GetComponent<Animation>().Stop();

	                // With 20 seconds left and a reply of 80, the label counts from 20 to 78 over
	                // two seconds.
	                m_TimeUpStartVal = liOldTime;
	                //timeup animation 
	                m_TimeUpEndVal = liLeftTime - m_TIMEUP_ANIM_SHOW_TIME;
	                m_TimeUpAnim = true;
	            }
            }
            else
            {
                //processing error
                throw new UnityException("NoResources");
            }
        }

        /// <summary>
        /// Stop countdown if app brought to backround and not connceted to server
        /// </summary>
        /// <param name="state"></param>
        private void OnApplicationPause(bool state)
        {
            // A false state means the app is resuming; the countdown stops if the player is not
            // connected at that point.
            if (!state && !GameSettings.Instance.Player.IsConnected)
            {
                StopTimer();
            }
        }
        /// <summary>
        /// Initialization relative to resourses mission
        /// </summary>
        /// <param name="data">time up data(missionType, timeUpAmount, crystalCost)</param>
        public static void SetTimeUpData(ISFSArray data)
        {
            // The table is rebuilt from scratch. An unknown missionType makes Enum.Parse throw,
            // and a duplicate type makes Dictionary.Add throw.
            m_TimeUpParam.Clear();
            foreach (SFSObject iter in data)
            {
                GameTypes loType = (GameTypes)Enum.Parse(typeof(GameTypes), iter.GetUtfString("missionType"));
                m_TimeUpParam.Add(loType, new TimeUpParams(iter.GetInt("timeUpAmount"), iter.GetInt("crystalCost")));
            }
        }
    }
}
