/*
 * Drives the window shown while an opponent is searched for. SetPrivateBattleData can mark the
 * search as a private battle. SetTime starts a countdown whose steps update TimerLabel. When the
 * countdown ends, it asks the server to start a multiplayer battle against AI and loads the battle
 * scene if the reply has neither an AlreadyStarted nor an EnemyNotFound key. Init localizes the
 * labels, routes both buttons to Hide and loads the search picture. Whenever the base window
 * reports it was disabled, the picture is unloaded and a cancel request is sent, private or public
 * depending on the flag.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandOpponentSearch : melritec.unity.pirates.windows.DropDownWindow
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the instance that awoke most recently.
        /// </summary>
        public static IslandOpponentSearch Instance;

        public UIButtonClick ButtonClose;
        public UIButtonClick ButtonCancel;

        public TMPro.TextMeshPro TitleLabel;
        public UILabel        ButtonLabel;
        public UILabel        SearchTitleLabel;

        public UILabel TimerLabel;

        public UISprite  Icon;
        public UISprite  SearchIcon;
        public UITexture SearchTexture;

        private long                            m_BattleID;
        /// <summary>
        /// Read only when the window is disabled, to pick and fill the cancel request; nothing in
        /// this class clears the flag again.
        /// </summary>
        private bool                            m_IsPrivateBattle;
        private int[]                           m_PlayerIDs;
        private const string                    m_TEXTURE_RPATH = "Textures/Island/UI/PIC_SEARCH";
        private melritec.unity.pirates.timer.Timer m_Timer;

        public void SetPrivateBattleData(long battleID, int[] playerIDs)
        {
            m_IsPrivateBattle = true;
            m_BattleID = battleID;
            m_PlayerIDs = playerIDs;
        }

        /// <summary>
        /// Each call adds another Timer component to this object; leftTime goes to Timer.Init, the
        /// countdown starts, and then both handlers are attached.
        /// </summary>
        public void SetTime(int leftTime)
        {
            m_Timer = gameObject.AddComponent<melritec.unity.pirates.timer.Timer>();
            m_Timer.Init(leftTime);
            m_Timer.StartCountdown();
            m_Timer.OnTotalTimeElapsed += new melritec.unity.pirates.timer.Timer.TimeElapsedHandler(m_Timer_OnTotalTimeElapsed);
            m_Timer.OnStep += new melritec.unity.pirates.timer.Timer.TimeElapsedHandler(m_Timer_OnStep);
        }

        private void m_Timer_OnStep(melritec.unity.pirates.timer.Timer sender)
        {
            TimerLabel.text = Utils.TimeToStringDays(m_Timer.CurTime);
        }

        private void m_Timer_OnTotalTimeElapsed(melritec.unity.pirates.timer.Timer sender)
        {
            GameSettings.Instance.Player.RequestStartMultiplayerBattleAI(StartMultiplayerBattleAIRecived);
        }

        private void StartMultiplayerBattleAIRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            Debug.Log(data.GetDump());
            // A reply carrying either key is only logged, and no scene change happens.
            if (!data.ContainsKey("AlreadyStarted") && !data.ContainsKey("EnemyNotFound"))
            {
                // The reply is stored on MissionCreateObjects before the scene switch replaces
                // this window.
                Battle.MissionCreateObjects.BattleData = data;
                Application.LoadLevel("MultiplayerAI_map");
            }
        }

        private void EnemyNotFoundHandlerOkButtonClick(object sender)
        {
            melritec.unity.pirates.windows.IslandWindowsManager.Instance.HideWindowOnTop();
        }

        private void OnEnemyNotFoundWndDisabled(melritec.unity.pirates.windows.BaseWindow wnd)
        {
            Hide();
        }

        private void Awake()
        {
            Instance = this;
        }

        public override void Init()
        {
            TitleLabel.text = LocalizationManager.GetText("SearchOpponentTitle");
            SearchTitleLabel.text = LocalizationManager.GetText("SearchOpponentDesc");
            ButtonLabel.text = LocalizationManager.GetText("SearchOpponentButtonCancel");

            ButtonClose.AddCallback(CloseButtonHandler);
            ButtonCancel.AddCallback(CloseButtonHandler);

            // Unloaded again in IslandOpponentSearch_OnWindowDisabled.
            SearchTexture.mainTexture = Resources.Load(m_TEXTURE_RPATH) as Texture;

            base.Init();

            // Subscribed after base.Init, so every later disable of this window sends the cancel
            // request below.
            OnWindowDisabled += new melritec.unity.pirates.windows.BaseWindow.WindowHandler(IslandOpponentSearch_OnWindowDisabled);
        }

        private void IslandOpponentSearch_OnWindowDisabled(melritec.unity.pirates.windows.BaseWindow sender)
        {
            Resources.UnloadAsset(SearchTexture.mainTexture);
            if (!m_IsPrivateBattle)
            {
                GameSettings.Instance.Player.RequestCancelFindBattle(null);
            }
            else
            {
                GameSettings.Instance.Player.RequestCancelPrivateMultiplayerBattle(null, m_BattleID, m_PlayerIDs);
            }
        }

        public void RequestDeclined()
        {
            melritec.unity.pirates.windows.IslandWindowsManager.Instance.ShowMessageString(melritec.unity.pirates.windows.StringShow.StringsType.PvPRequestDecline);
            Hide();
        }

        private void CloseButtonHandler(object sender)
        {
            Hide();
        }

        public override void Hide()
        {
            // m_Timer stays null until SetTime has been called.
            if (m_Timer != null)
            {
                m_Timer.StopCountdown();
                m_Timer.ResetEvents();
            }
            base.Hide();
        }
    }
}
