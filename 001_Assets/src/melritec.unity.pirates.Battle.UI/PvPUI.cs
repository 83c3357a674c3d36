/*
 * Drives the next-enemy control on the PvP attack-selection screen. Awake labels the button and
 * sets its rum price from the upgrade data of the first pirate-port building. BeginBattle hides
 * the button and the start button once fighting begins. A click blocks input and asks the server
 * for another opponent, paid in rum. StartNextPvPBattle then loads the enemy island, offers to buy
 * the missing rum with crystals, or reports that no enemy was found. The window handlers turn
 * input back on unless they start another request or a login.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.island;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.analytics;
using melritec.unity.pirates.island.freeGiftsSystem;

namespace melritec.unity.pirates.Battle.UI
{
	public class PvPUI : MainUIAttackSelection
	{
		public UILabel ButtonNextEnemyTitle;
		public UILabel ButtonNextEnemyCost;

		public UIButtonClick ButtonNextEnemy;

        /// <summary>
        /// Crystal price taken from the last "NoResources" reply. The buy handler checks it again
        /// before repeating the search with crystals.
        /// </summary>
        private int m_CrstalCost = 0;

		public bool EnableButtonNextEnemy
		{
			get
			{
				return ButtonNextEnemy.gameObject.activeSelf;
			}

			set
			{
				ButtonNextEnemy.gameObject.SetActive(value);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			
			ButtonNextEnemy.OnMouseUpClick += ClickNextEnemyHandler;

            ButtonNextEnemyTitle.text = LocalizationManager.GetText("NextEnemy");

			// Only the first pirate-port building found sets the cost label. If the player has
			// none, the label keeps whatever text it already had.
			foreach( BuildingData building in GameSettings.Instance.Player.PlayerBuildings.Values )
			{
				if ( building.StructureType == (int)StructureTypes.PiratePort )
				{
					PiratePortUpgradesData data = Port.GetPiratePorthUpgradeData( building.StructureLevel );

					ButtonNextEnemyCost.text = data.RumRequiredForSearch.ToString();
					break;
				}
			}
		}

        public override void BeginBattle()
		{
			base.BeginBattle();
            EnableButtonNextEnemy = false;

            // The static selection instance can be null, so the start-button changes are guarded.
            if (UIAttackUnitSelection.AttackSelectionInstance != null)
            {
                UIAttackUnitSelection.AttackSelectionInstance.DeprecateStartBattleButtonEnable = true;
                UIAttackUnitSelection.AttackSelectionInstance.StartBattleButton.gameObject.SetActive(false);
            }
        }

		#region Events

		private void ClickNextEnemyHandler(object sender)
		{
            // Both button colliders go off before the request, so further clicks can't send a
            // second search or leave for the island while a reply is pending. Each reply branch or
            // window handler decides when to turn them back on.
            DisableInput(true);
			GameSettings.Instance.Player.RequestStartNextPvPBattle(StartNextPvPBattle, ResourceTypes.Rum);
		}

		private void StartNextPvPBattle( SFSObject data )
		{
			// The reply is handled in four cases. With no "Error" and no "NoResources", an
			// opponent was found. "NoResources" means rum was short, and the reply carries
			// "crystalsCost". An "EnemyNotFound" error shows a notice. Any other error only
			// restores input.
			if(!data.ContainsKey("Error"))
			{
				if(!data.ContainsKey("NoResources"))
				{
                    ISFSObject resources = data.GetSFSObject("resources");

                    GameSettings.Instance.Player.PlayerResources.Rum = resources.GetInt( "rum" );

                    // The analytics call runs before the balance is overwritten, because it
                    // reports the amount spent from the old balance. For example, 50 held and 30
                    // returned reports 20.
                    if(resources.ContainsKey("crystals"))
                    {
                        int crystals = resources.GetInt("crystals");

                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                                           AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattlePvPSearch),
                                                           (GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystals).ToString(),
                                                           GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());

                        GameSettings.Instance.Player.PlayerResources.CrystalMoney = crystals;
                    }

                    Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.BattlePvPSearch ) );

                    // The whole reply is stored in the static BattleData before the scene load, so
                    // the enemy island scene can read it.
                    MissionCreateObjects.BattleData = data;

                    Application.LoadLevel("Enemy_island");
				}
				else
				{
                    m_CrstalCost = data.GetInt("crystalsCost");

                    // The description shows the rum shortfall for the port's current level. For
                    // example, 100 rum required with 60 held shows 40.
                    InformationWindowOkCancelClose window = (InformationWindowOkCancelClose)WindowsManager.Instance.ShowBuyRumForCrystalsWindow( LocalizationManager.GetText( "BuyForCrystallsTitle" ),
                                                                                                                                                string.Format( LocalizationManager.GetText( "BuyForCrystallsDescription" ),
                                                                                                                                                              Port.GetPiratePorthUpgradeData(Port.Instance.CurLevel).RumRequiredForSearch - GameSettings.Instance.Player.PlayerResources.Rum),
                                                                                                                                                LocalizationManager.GetText("BuyForCrystallsFriends"),
                                                                                                                                                m_CrstalCost.ToString(),
                                                                                                                                                AskRumHandler,
                                                                                                                                                BuyRumForCrystallsPvPHandler,
                                                                                                                                                ShowBuyRumForCrystalsCloseHandler );

                    // Red cancel text marks a balance below the price, but the button stays
                    // usable. BuyRumForCrystallsPvPHandler compares the balance with the price
                    // again.
                    if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_CrstalCost)
                    {
                        window.ButtonCancelText.color = Color.red;
                    }
				}
			}
			else if(data.GetUtfString("Error").Equals("EnemyNotFound"))
            {
                // Input stays off while the notice is open. EnemyNotFoundHandler is wired to both
                // the button and the close action, and it turns input back on.
                DisableInput(true);

                WindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("SearchPvPNotFoundTitle"),
																  LocalizationManager.GetText("SearchPvPNotFoundDesc"),
																  LocalizationManager.GetText("SearchPvPNotFoundButton"),
                                                                  EnemyNotFoundHandler,
                                                                  EnemyNotFoundHandler);
            }
			else
			{
				DisableInput(false);
			}
		}

        private void EnemyNotFoundHandler(object sender)
        {
            WindowsManager.Instance.HideWindowOnTop();

            DisableInput(false);
        }

        private void BuyRumForCrystallsPvPHandler(object sender)
		{
            WindowsManager.Instance.HideWindowOnTop();

            // With enough crystals, the search is sent again with crystals as payment, and input
            // stays off until that reply arrives. Otherwise input is restored and every window is
            // closed.
            if (m_CrstalCost <= GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                GameSettings.Instance.Player.RequestStartNextPvPBattle(StartNextPvPBattle, ResourceTypes.Crystals);
            }
            else
            {
                DisableInput(false);

                WindowsManager.Instance.DisableAllWindows();
            }
		}

        private void AskRumHandler(object sender)
        {
            // If already logged in, the top window is disabled and the ask-gift window opens at
            // once. If not, input and the Esc button stay off during login. Both login callbacks
            // turn them back on.
            if (FacebookUtils.IsLoggedIn())
            {
                WindowsManager.Instance.GetWindowOnTop().DisableWindow();
                
                DisableInput(false);
                ShowAskRum();
            }
            else
            {
                DisableInput(true);

                WindowsManager.Instance.HideWindowOnTop();
                WindowsManager.Instance.EnableEscButton = false;

                FacebookUtils.Login(SocialLoginReceivedHandler, SocialLoginCancellHandler);
            }
        }

        private void SocialLoginReceivedHandler()
        {
            DisableInput(false);
            WindowsManager.Instance.EnableEscButton = true;

            ShowAskRum();
        }

        private void SocialLoginCancellHandler()
        {
            WindowsManager.Instance.EnableEscButton = true;
            DisableInput(false);
        }

        private void ShowBuyRumForCrystalsCloseHandler(object sender)
		{
            WindowsManager.Instance.HideWindowOnTop();

            DisableInput(false);
		}

        private void ShowAskRum()
        {
            WindowsManager.Instance.DisableAllWindows();

            // ShowAskRum disables all other windows first, then shows the ask-gift window as an
            // IslandAskGiftsManager.
            IslandAskGiftsManager manager = WindowsManager.Instance.ShowAskGiftWindow() as IslandAskGiftsManager;

            manager.Show();
        }

        private void DisableInput( bool state )
        {
            // The argument is inverted: true turns off the colliders of both the next-enemy and
            // to-island buttons, so clicks on them are ignored.
            ButtonNextEnemy.GetComponent<Collider>().enabled = !state;
            ButtonToIsland.GetComponent<Collider>().enabled = !state;
        }

		#endregion
	}
}
