/*
 * Runs the island window where the player chooses between a local PvP raid and an online
 * multiplayer battle. SetHandler wires up both action buttons, the close button and the screen
 * events. Localize fills in the labels and locks the online button below the required character
 * level. Each button handler sets m_Click so repeated presses are ignored, then asks the player
 * object to request a battle. The server reply reaches StartPvPBattle or StartMultiplayerBattle,
 * which loads a battle scene, offers to buy the missing rum with crystals, or shows an error or
 * waiting window, while DisableInput blocks and restores the controls along the way.
 */
using System;

using UnityEngine;
using TMPro;

using melritec.unity.pirates.windows;
using melritec.unity.pirates.island;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.analytics;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// PVPData, ButtonClose, m_Click, m_CrystallRumCost, m_PVP_TEXTURE_RPATH and LoadScene are not
    /// declared here and come from the SelectBattleType base; this class adds the online panel and
    /// its flow.
    /// </summary>
    public class SelectPvPType : SelectBattleType
    {
        #region Static variable
        /// <summary>
        /// Assigned in Awake, so it holds whichever instance woke last.
        /// </summary>
        public static SelectPvPType SelectPvPTypeInstance;
        #endregion

        #region Public variable
        /// <summary>
        /// Online panel widgets (title, labels, icon, action button), filled by Localize and wired
        /// in SetHandler.
        /// </summary>
        public PvPInfo OnlinePVPData;
        #endregion

        #region Private variable
        /// <summary>
        /// Minimum character level for online battles. Both Localize and DisableInput check it, so
        /// re-enabling input never unlocks the online button early.
        /// </summary>
        private const int m_ONLINE_PVP_ENABLE_LVL = 4;
        /// <summary>
        /// Seconds handed to the opponent search window while the server waits for more players.
        /// </summary>
        private const int m_WAIT_ENEMY_TIME = 15;
        private const string 			m_ONLINE_PVE_TEXTURE_RPATH 				= "Textures/Island/UI/fin_art_PVP";
        #endregion

        protected override void Awake()
        {
            SelectPvPTypeInstance = this;
        }

        protected override void SetHandler()
        {
            Localize();
            // Both panels share the same button callback mechanism; m_Click in each handler keeps
            // the two from starting battles at once.
            PVPData.ActionButton.AddCallback(PvPButtonHandler);
            OnlinePVPData.ActionButton.AddCallback(OnlinePvPButtonHandler);
            ButtonClose.OnMouseUpClick += Close_OnMouseUpClick;
            PVPData.Icon.mainTexture = Resources.Load(m_PVP_TEXTURE_RPATH) as Texture;
            // The texture loaded here is released again in m_Controller_OnScreenDisappeared.
            OnlinePVPData.Icon.mainTexture = Resources.Load(m_ONLINE_PVE_TEXTURE_RPATH) as Texture;
            m_Controller.OnScreenAppeared += m_Controller_OnScreenAppeared;
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        protected override void m_Controller_OnScreenDisappeared(object sender)
        {
            Resources.UnloadAsset(OnlinePVPData.Icon.mainTexture);
        }

        protected override void Localize()
        {
            Title.text = Title.text = LocalizationManager.GetText("SelectPvPTypeTitle");
            PVPData.Title.text =  LocalizationManager.GetText("SelectPvPTypeIsland");
            PVPData.ButtonLabel.text = LocalizationManager.GetText("MTPvPButtonTitle");
            PVPData.RequireTitleLabel.text =  LocalizationManager.GetText("MTPvPRequire");
            PVPData.RewardTitleLabel.text =  LocalizationManager.GetText("MTPvPReward");
            // Rum costs come from the port upgrade table row for the port's current level, so they
            // change as the port is upgraded.
            PVPData.RequireRumLabel.text = Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredPvP.ToString();

            OnlinePVPData.Title.text =  LocalizationManager.GetText("MTSeaPvPTitle");
            OnlinePVPData.RequireTitleLabel.text = LocalizationManager.GetText("MTSeaPvPRequire");
            OnlinePVPData.RewardTitleLabel.text = LocalizationManager.GetText("MTSeaPvPReward");
            OnlinePVPData.RequireRumLabel.text = Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredOnlinePvP.ToString();

            // Below the level the label shows the requirement in red and the collider is turned
            // off, so the button cannot be clicked at all.
            if (GameSettings.Instance.Player.PlayerCharacter.level >= m_ONLINE_PVP_ENABLE_LVL) {
                OnlinePVPData.ButtonLabel.text = LocalizationManager.GetText("MTSeaPvPButtonTitle");
            } else {
                // With the constant at 4 this reads as the localized "Level" text followed by 4.
                OnlinePVPData.ButtonLabel.text = string.Format("{0} {1}",LocalizationManager.GetText("Level"),m_ONLINE_PVP_ENABLE_LVL);
                OnlinePVPData.ButtonLabel.color = Color.red;
                OnlinePVPData.ActionButton.GetComponent<Collider>().enabled = false;
            }
        }

        #region PVP Handler
        protected override void PvPButtonHandler(object sender)
        {
            // m_Click stays true until DisableInput(false) or ResetClickState, so presses made
            // while a request or dialog is pending return here.
            if (m_Click)
                return;

            m_Click = true;
            // A shielded player is first asked to confirm dropping the shield; the disabled event
            // of that window is hooked so the base class can react when it closes.
            if (GameSettings.Instance.Player.PlayerCharacter.IsShield)
            {
                IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("CancelShieldTitle"),
				                                                        LocalizationManager.GetText("CancellShieldDescription"),
				                                                        LocalizationManager.GetText("ButtonOk"),
				                                                        OnCancelShield,
				                                                        OnCancelShieldScreen);
                IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += SelectBattleType_OnWindowDisabled;
            }
            else
            {
                // Locks every control until the server reply arrives in StartPvPBattle.
                DisableInput(true);
                GameSettings.Instance.Player.RequestStartPvPBattle(StartPvPBattle, ResourceTypes.Rum);
            }
        }

        /// <summary>
        /// Handles the server reply. With no "Error" key, either "NoResources" triggers the crystal
        /// offer or the "resources" object is applied and the enemy island loads. The
        /// "EnemyNotFound" error shows a notice, and any other error just unlocks input.
        /// </summary>
        private void StartPvPBattle (SFSObject data)
        {
            if (!data.ContainsKey("Error")) {
                if (!data.ContainsKey ("NoResources")) {
                    ISFSObject resources = data.GetSFSObject("resources");
                    int rumBefore = GameSettings.Instance.Player.PlayerResources.Rum;
                    // The server's rum value replaces the local one, since the server has already
                    // deducted the battle cost.
                    GameSettings.Instance.Player.PlayerResources.Rum = resources.GetInt ("rum");
                    // A "crystals" key means crystals were spent. The event reports local balance
                    // minus server balance as spent; for example, local 50 and server 30 log "20"
                    // and "50". The local balance is then overwritten.
                    if (resources.ContainsKey("crystals"))
                    {
                        int CrystalBefore = resources.GetInt ("crystals");
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                 AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvP),
                                                 (GameSettings.Instance.Player.PlayerResources.CrystalMoney - CrystalBefore).ToString(),
                                                 GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = CrystalBefore;
                        // Logs the rum bought as the required cost minus the rum held before, e.g.
                        // 100 required and 60 held log 40.
                        Analytics.TrackCurrencyAccrualAnalytics((Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredPvP - rumBefore),
                                                                "rum",
                                                                Analytics.AccuralTypes.Purchased);
                    }
                    IslandUIManager.Instance.UpdateUIResources ();
					Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleStart),
				                         AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvP));
                    // The flag and the raw reply are stored statically before the scene change so
                    // the enemy island scene can read them.
                    IslandManager.WasInBattle = true;
                    MissionCreateObjects.BattleData = data;
                    LoadScene("Enemy_island");
                }
                else
                {
                    // Kept so BuyRumForCrystallsPvPHandler can recheck affordability when the buy
                    // button is pressed.
                    m_CrystallRumCost = data.GetInt("crystalsCost");
					// The description shows the shortfall, the required rum minus the rum held
					// now.
					IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText("BuyForCrystallsTitle"),
					                                                          string.Format(LocalizationManager.GetText("BuyForCrystallsDescription"), (Port.GetPiratePorthUpgradeData (Port.Instance.CurLevel).RumRequiredPvP - GameSettings.Instance.Player.PlayerResources.Rum)),
                                                                              LocalizationManager.GetText("BuyForCrystallsFriends"),
                                                                              m_CrystallRumCost.ToString(),
					                                                          AskRumHandler,
					                                                          BuyRumForCrystallsPvPHandler,
					                                                          ShowBuyRumForCrystalsCloseHandler);

                    // Red cancel text flags that the player cannot afford the offer; the cast
                    // relies on the buy window being the top window.
                    if(GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_CrystallRumCost)
                    {
                        (IslandWindowsManager.Instance.GetWindowOnTop() as InformationWindowOkCancelClose).ButtonCancelText.color = Color.red;
                    }
                }
            }
            else if (data.GetUtfString("Error").Equals("EnemyNotFound")) {
                // Input stays locked while this notice is open; EnemyNotFoundHandler unlocks it
                // when the notice is closed either way.
                IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("SearchPvPNotFoundTitle"),
                                                                         LocalizationManager.GetText("SearchPvPNotFoundDesc"),
                                                                         LocalizationManager.GetText("SearchPvPNotFoundButton"),
                                                                         EnemyNotFoundHandler, EnemyNotFoundHandler);
                DisableInput(true);
            }
            else {
                // Any other error unlocks the window at once so the player can retry.
                DisableInput(false);
            }
        }

        private void EnemyNotFoundHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
            DisableInput(false);
        }

		/// <summary>
		/// The balance is checked again at click time. If it is enough, the same request is sent
		/// paying with crystals; otherwise the windows close and the treasure screen opens.
		/// </summary>
		private void BuyRumForCrystallsPvPHandler(object sender)
		{
			if (m_CrystallRumCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
			{
				WindowsManager.Instance.HideWindowOnTop();
                GameSettings.Instance.Player.RequestStartPvPBattle(StartPvPBattle, ResourceTypes.Crystals);
			}
			else
			{
				DisableInput(false);
				IslandWindowsManager.Instance.DisableAllWindows();
				IslandUIManager.Instance.ShowTreasure();
            }
        }

		/// <summary>
		/// Asking friends for rum needs a Facebook session, so a login is started first when there
		/// is none.
		/// </summary>
		private void AskRumHandler(object sender)
		{
			if (FacebookUtils.IsLoggedIn())
			{
				IslandWindowsManager.Instance.GetWindowOnTop().DisableWindow();
                ShowAskRum();
			}
			else
			{
				DisableInput(true);
				IslandWindowsManager.Instance.HideWindowOnTop();
                // Esc closing is off while the login is pending; both login callbacks turn it back
                // on.
                IslandWindowsManager.Instance.EnableEscButton = false;
				FacebookUtils.Login(SocialLoginReceivedHandler, SocialLoginCancellHandler);
			}
		}

        private void ShowAskRum()
        {
            IslandWindowsManager.Instance.DisableAllWindows();
            // The cast assumes ShowAskGiftWindow returns the island gift window.
            IslandAskGiftsManager window = IslandWindowsManager.Instance.ShowAskGiftWindow() as IslandAskGiftsManager;
            window.Show();
        }

		private void SocialLoginReceivedHandler()
		{
            DisableInput(false);
            IslandWindowsManager.Instance.EnableEscButton = true;
            ShowAskRum();
		}

		private void SocialLoginCancellHandler()
		{
            IslandWindowsManager.Instance.EnableEscButton = true;
            DisableInput(false);
		}
        #endregion

        #region PVP Online Handler
        /// <summary>
        /// The same method is registered through SetStartMultiplayerBattleHandler and passed as the
        /// request callback, so both paths lead into StartMultiplayerBattle.
        /// </summary>
        private void OnlinePvPButtonHandler(object sender)
        {
            if (m_Click)
                return;

            m_Click = true;
            GameSettings.Instance.Player.SetStartMultiplayerBattleHandler(StartMultiplayerBattle);
			GameSettings.Instance.Player.RequestStartMultiplayerBattle(StartMultiplayerBattle, ResourceTypes.Rum);
		}

		private void StartMultiplayerBattle(SFSObject data)
		{
            if (!data.ContainsKey ("Error")) {
                if (!data.ContainsKey ("NoResources")) {
                    // "WaitAnotherPlayers" means no match yet. A search window with a countdown of
                    // m_WAIT_ENEMY_TIME seconds is shown and no battle data is stored.
                    if (data.ContainsKey("WaitAnotherPlayers")) {
                        IslandWindowsManager.Instance.DisableAllWindows();
                        IslandOpponentSearch window = IslandWindowsManager.Instance.ShowOpponentSearchInformationWindow() as IslandOpponentSearch;
                        window.SetTime(m_WAIT_ENEMY_TIME);
                        window.Show ();

                    } else {
                        IslandManager.WasInBattle = true;
                        MissionCreateObjects.BattleData = data;
                        // Loads the multiplayer scene with Application.LoadLevel directly instead
                        // of the inherited LoadScene.
                        Application.LoadLevel ("Multiplayer_map");
                    }
                } else {
                    // Same crystal offer as the local flow, but priced from the online rum
                    // requirement.
                    m_CrystallRumCost = data.GetInt ("crystalsCost");
                    IslandWindowsManager.Instance.ShowBuyRumForCrystalsWindow(LocalizationManager.GetText ("BuyForCrystallsTitle"),
					                                                          string.Format(LocalizationManager.GetText ("BuyForCrystallsDescription"),(Port.GetPiratePorthUpgradeData (Port.Instance.CurLevel).RumRequiredOnlinePvP - GameSettings.Instance.Player.PlayerResources.Rum)),
                                                                              LocalizationManager.GetText ("BuyForCrystallsFriends"),
                                                                              m_CrystallRumCost.ToString(),
					                                                          AskRumHandler,
					                                                          BuyRumForCrystallsOnlinePvPHandler,
					                                                          ShowBuyRumForCrystalsCloseHandler);
                    if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_CrystallRumCost) {
                        (IslandWindowsManager.Instance.GetWindowOnTop () as InformationWindowOkCancelClose).ButtonCancelText.color = Color.red;
                    }
                }
            } else {
                Debug.Log (data.GetDump ());
            }
        }

        private void BuyRumForCrystallsOnlinePvPHandler(object sender)
        {
            // Unlike the local handler, the buy window is not hidden before the crystal request is
            // sent.
            if (m_CrystallRumCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                GameSettings.Instance.Player.RequestStartMultiplayerBattle(StartMultiplayerBattle, ResourceTypes.Crystals);
            }
            else
            {
                DisableInput(false);
                IslandWindowsManager.Instance.DisableAllWindows();
                IslandUIManager.Instance.ShowTreasure();
            }
        }
        #endregion

        /// <summary>
        /// true locks the close button, both action buttons and Esc, and sets m_Click so the
        /// handlers ignore presses. false unlocks them, but the online button only reopens at or
        /// above the required level.
        /// </summary>
        public override void DisableInput(bool state)
        {
            ButtonClose.GetComponent<Collider>().enabled = !state;
            PVPData.ActionButton.GetComponent<Collider>().enabled = !state;
            OnlinePVPData.ActionButton.GetComponent<Collider>().enabled = !state && GameSettings.Instance.Player.PlayerCharacter.level >= m_ONLINE_PVP_ENABLE_LVL;
            CloseByEsc = !state;
            m_Click = state;
        }

        #region Event Handler
        /// <summary>
        /// Clears only the click guard, leaving the colliders and Esc as they are.
        /// </summary>
        public void ResetClickState()
        {
            m_Click = false;
        }
        #endregion

        #region Timer Buy For Crystall Close
        /// <summary>
        /// Closing the crystal offer returns the window to a usable state.
        /// </summary>
        private void ShowBuyRumForCrystalsCloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
            DisableInput(false);
        }
        #endregion
    }
}
