/*
 * Shows a starter crystal pack offer window on the island. Init loads three background textures
 * from Resources and hooks the controller's disappear event so they are unloaded again. Start
 * fills the labels from the pack data and subscribes to the island's starter-pack timer. Pressing
 * Buy first asks the player object for server time; the reply records an in-app attempt,
 * subscribes to the billing success and error events, starts the purchase and hides the window.
 * Either billing callback removes both subscriptions, clears the external-showing flag, records
 * analytics and reloads the current level.
 */
using System;
using melritec.unity.analytics;
using melritec.unity.billing;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandBeginersPack : DropDownWindow
    {
        #region public Fields

        public UIButtonClick Close;
        public UIButtonClick Buy;
        public TextMeshPro TitleLabel;
        public UILabel      BuyLabel;
        public UITexture    Plus;

        [Header("Timer")]
        public UILabel TimerTitleLabel;
        public UILabel TimerLeftTimeLabel;

        [Header("General")] public CrystallPacksData.CrystalPackTypes AndroidPackType = CrystallPacksData.CrystalPackTypes.Android_Pack_Starter;
        public CrystallPacksData.CrystalPackTypes IOSPackType = CrystallPacksData.CrystalPackTypes.IOS_Pack_Starter;
        /// <summary>
        /// ID is appended to "MoneyType" to form the title localization key and is passed as the
        /// item identifier in each TrackAnalytics call of this window.
        /// </summary>
        public string ID = "1";

        [Header("Icons")]
        public UILabel CrystalLabel;
        public UILabel ShipLabel;

        public UITexture CrystalBG;
        public UITexture ShipBG;
    

        #endregion

        #region non-public fields

        /// <summary>
        /// Set in Start and then used for the pack data lookup, the billing product name and
        /// analytics; m_PackData must be loaded before ServerTimeReceived runs, because that method
        /// reads its Price.
        /// </summary>
        private CrystallPacksData.CrystalPackTypes m_PackType;
        private CrystallPacksData.CrystalPackData m_PackData;


        public UILabel RemoveLabel;

        /// <summary>
        /// Resource paths that Init loads and that the controller's OnScreenDisappeared handler
        /// releases again.
        /// </summary>
        private const string m_CRYSTAL_TEXTURE_RPATH = "Textures/Island/UI/crystals_plashka";
        private const string m_SHIP_TEXTURE_RPATH = "Textures/Island/UI/ship_plashka";
        private const string m_PLUS_TEXTURE_RPATH = "Textures/Island/UI/+";

        #endregion

        #region Methods

        #region public Methods

        /// <summary>
        /// The textures are loaded on every call; they are released only when the controller
        /// reports that the screen has disappeared.
        /// </summary>
        public override void Init()
        {
            CrystalBG.mainTexture = Resources.Load(m_CRYSTAL_TEXTURE_RPATH) as Texture;
            ShipBG.mainTexture    = Resources.Load(m_SHIP_TEXTURE_RPATH) as Texture;
            Plus.mainTexture      = Resources.Load(m_PLUS_TEXTURE_RPATH) as Texture;
            base.Init();
            
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        private void Start()
        {

            m_PackType = AndroidPackType;


            // m_PackData supplies the crystal amount and the price string shown below.
            m_PackData = CrystallPacksData.GetCrystallPackData(m_PackType);

            Buy.AddCallback(BuyButtonHandler);
            Close.AddCallback(CloseButtonHandler);
            TitleLabel.text = LocalizationManager.GetText("MoneyType" + ID);
            TimerTitleLabel.text = LocalizationManager.GetText("CrystalPackTimerTitle");
            CrystalLabel.text = m_PackData.CrystalsAmount.ToString();
            ShipLabel.text = LocalizationManager.GetText("Light");
            RemoveLabel.text = LocalizationManager.GetText("RemoveAdsTitle");
            BuyLabel.text = m_PackData.Price;

            // The label gets the current remaining time right away instead of waiting for the next
            // timer step; both handlers stay attached until Hide removes them.
            UpdateTime(IslandUIManager.Instance.StarterPackTimer.CurTime);
            IslandUIManager.Instance.OnStarterPackTimerStep += UpdateTime;
            IslandUIManager.Instance.OnStarterPackTimerElapsed += TimeElapsed;
        }


        private void m_Controller_OnScreenDisappeared(object sender)
        {
            Resources.UnloadAsset(CrystalBG.mainTexture);
            Resources.UnloadAsset(ShipBG.mainTexture);
            Resources.UnloadAsset(Plus.mainTexture);
        }

        private void UpdateTime(float time)
        {
            TimerLeftTimeLabel.text = Utils.TimeToStringHoursMinutesSeconds(time);
        }

        /// <summary>
        /// When the starter pack timer runs out, the offer closes itself.
        /// </summary>
        private void TimeElapsed()
        {
            Hide();
        }

        /// <summary>
        /// Runs once the server time request made in BuyButtonHandler returns, so the purchase only
        /// begins after the server has answered; the market type is always Google here.
        /// </summary>
        private void ServerTimeReceived(SFSObject data)
        {
            AnalyticsEvents.AnalyticsSubEventTypes marketType =
                AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeGoogle;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.InAppTry),
                AnalyticsEvents.SubEventName(marketType),
                ID,
                m_PackData.Price);

            // The flag is set before the purchase starts and is cleared again by both billing
            // callbacks.
            InformationWindowsManager.IsShowingExternal = true;
            // The handlers are subscribed before Purchase so a result is not missed; each handler
            // removes both subscriptions so that a later purchase does not trigger them a second
            // time.
            BillingManager.OnTransactionCompletePurchased += MarketConnection_OnTransactionCompletePurchased;
            BillingManager.OnTransactionCompleteError += MarketConnection_OnTransactionCompleteError;

            BillingManager.Purchase(CrystallPacksData.GetCrystalPackNameByType(m_PackType));

            // The window hides while the purchase is still pending; the billing handlers stay
            // subscribed to BillingManager until a result arrives.
            Hide();
        }

        /// <summary>
        /// Passing true turns off both buttons' colliders and closing by Esc; passing false turns
        /// them back on.
        /// </summary>
        private void DisableInput(bool state)
        {
            Close.GetComponent<Collider>().enabled = !state;
            Buy.GetComponent<Collider>().enabled = !state;
            CloseByEsc = !state;
        }


        #endregion

        #region non-public Methods

        private void BuyButtonHandler(object sender)
        {
            // The purchase flow continues in ServerTimeReceived.
            GameSettings.Instance.Player.RequestServerTime(ServerTimeReceived);
        }

        private void CloseButtonHandler(object sender)
        {
            Hide();
        }

        private void MarketConnection_OnTransactionCompletePurchased(string transactionIdentifier, string currencyCode,
            float price)
        {
            BillingManager.OnTransactionCompletePurchased -= MarketConnection_OnTransactionCompletePurchased;
            BillingManager.OnTransactionCompleteError -= MarketConnection_OnTransactionCompleteError;

            InformationWindowsManager.IsShowingExternal = false;

            // A failure in MAT is only logged. The finally block still records the success with
            // the real price, product name, transaction id and currency, then sends a second event
            // with price "0", dispatches and reloads the current level.
            try
            {
                MAT(m_PackType);
            }
            catch (Exception ex)
            {
                Debug.LogError("ERROR IN MAT: " + ex.Message);
            }
            finally
            {
                AnalyticsEvents.AnalyticsSubEventTypes marketType =
                    AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeGoogle;
                Analytics.TrackRealPaymentAnalytics(
                    AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.InAppSuccess),
                    price,
                    CrystallPacksData.GetCrystalPackNameByType(m_PackType),
                    AnalyticsEvents.SubEventName(marketType),
                    transactionIdentifier,
                    currencyCode);
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.InAppSuccess),
                    AnalyticsEvents.SubEventName(marketType),
                    ID.ToString(),
                    0.ToString());
                Analytics.Dispatch();
                Application.LoadLevel(Application.loadedLevel);
            }
            Debug.Log("Complete");
        }

        /// <summary>
        /// The error path mirrors the success path: it unsubscribes both handlers, clears the flag,
        /// records an InAppError event with price "0", reloads the level and dispatches.
        /// </summary>
        private void MarketConnection_OnTransactionCompleteError()
        {
            BillingManager.OnTransactionCompletePurchased -= MarketConnection_OnTransactionCompletePurchased;
            BillingManager.OnTransactionCompleteError -= MarketConnection_OnTransactionCompleteError;

            InformationWindowsManager.IsShowingExternal = false;

            AnalyticsEvents.AnalyticsSubEventTypes marketType =
                AnalyticsEvents.AnalyticsSubEventTypes.MarketTypeGoogle;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.InAppError),
                AnalyticsEvents.SubEventName(marketType),
                ID.ToString(),
                0.ToString());

            Application.LoadLevel(Application.loadedLevel);

            Analytics.Dispatch();
            Debug.LogError("Error in transaction");
        }

        /// <summary>
        /// Looks up the pack data for the given type and rethrows any lookup failure as a plain
        /// Exception, which the purchase handler catches and logs.
        /// </summary>
        private void MAT(CrystallPacksData.CrystalPackTypes type)
        {
            CrystallPacksData.CrystalPackData packData = null;
            try
            {
                packData = CrystallPacksData.GetCrystallPackData(type);
            }
            catch
            {
                throw new Exception();
            }

            var eventId = string.Empty;
            var informationLine = string.Empty;
            double revenue = 0;
        }

        /// <summary>
        /// Input is disabled first, so no further Close or Buy clicks arrive while the base hide
        /// runs. The timer handlers added in Start are removed here, so a hidden window no longer
        /// updates its label or reacts to the timer elapsing.
        /// </summary>
        public override void Hide()
        {
            DisableInput(true);
            IslandUIManager.Instance.OnStarterPackTimerStep -= UpdateTime;
            IslandUIManager.Instance.OnStarterPackTimerElapsed -= TimeElapsed;
            base.Hide();
        }

        #endregion

        #endregion
    }
}
