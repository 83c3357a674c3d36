/*
 * Confirm-window actions for island buildings, equipment and ship skills. The caller fills the
 * public fields before the window is used: IDs, types, costs, map point and response handler. Each
 * action first consumes IslandConfirm.Instance.Click and returns if it was not set, so one click
 * sends at most one request. Most actions check crystals or warehouse space, send a request
 * through the player object with ReciveHandler, and close the window at once. Finishing a repair
 * or a construction instead passes a local handler and closes the window when that response
 * arrives.
 */
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using melritec.unity.analytics;
using melritec.unity.localnotifications;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.ui.island
{
    public class ConfirmScreenTools : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Handler passed to every request except finish-repair and finish-construction, which use
        /// the local handlers below.
        /// </summary>
        public ResponseReciver.DataRecivedHandler ReciveHandler;

        public IslandBuilding BuildingIsConstructing;

        public StructureTypes StructureType;
        public InventoryItemType ItemType;
        public ResourceTypes BuyResourceType;
        public ResourceTypes CurResourceType;
		public ShipTypes UnitType;
		public Point MapPoint;
		public int StructureID;
		/// <summary>
		/// CrystalCost is checked only when buying a skill. BuildCost is compared with crystals in
		/// the finish-now actions and passed to the warehouse check in the buy and upgrade actions.
		/// </summary>
		public int CrystalCost;
        public int BuildCost;

        /// <summary>
        /// Chooses which analytics event a finished construction sends. It is cleared once that
        /// response is handled.
        /// </summary>
        public bool ReleaseBuilder;
        #endregion

        #region Methods

        public void FinishRepairingStructure(object sender)
        {
            // Click is a one-shot flag. Clearing it means a second call without a new click does
            // nothing.
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }

            if (IslandManager.Instance.SelectedBuilding != null)
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            // Too few crystals opens the treasure screen and leaves this window open. Only
            // otherwise is the request sent.
            if (BuildCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                IslandUIManager.Instance.ShowTreasure(null, IslandConfirm.Instance.UpdateResources);
            }
            else
            {
                GameSettings.Instance.Player.RequestFinishRepairStructure(FinishRepairStructureReceived, StructureID);
            }
        }

        void FinishRepairStructureReceived(SFSObject data)
        {
            // A response without repairData skips the building update but still applies the
            // crystal count and closes the window.
            if (data.GetSFSObject("repairData") != null)
            {
                int structureId = data.GetSFSObject("repairData").GetInt("structureId");

                if (data.GetSFSObject("repairData").ContainsKey("repairComplete"))
                {
                    IslandManager.Instance.BuildingsInScene[structureId].UnselectBuilding();
                    // Health comes from the player's local building data at the time the response
                    // is handled.
                    IslandManager.Instance.BuildingsInScene[structureId].RepairComplete(structureId, GameSettings.Instance.Player.PlayerBuildings[structureId].Health);
                }
            }

            if (data.ContainsKey("playerCrystals"))
            {
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = (data.GetInt("playerCrystals"));
            }

            IslandUIManager.Instance.UpdateUIResources();
            GetComponent<IslandConfirm>().CloseWindow();
        }

        public void RepairStructure(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }
            // The window closes right after sending, before any response; ReciveHandler deals with
            // the result.
            GameSettings.Instance.Player.RequestRepairStructure(ReciveHandler, StructureID, BuyResourceType);
            GetComponent<IslandConfirm>().CloseWindow();
        }

        public void RepairAllStructures(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }
            // Pays in crystals regardless of BuyResourceType.
            GameSettings.Instance.Player.RequestRepairAllStructures(ReciveHandler, StructureType, ResourceTypes.Crystals);
            GetComponent<IslandConfirm>().CloseWindow();
        }

        public void FinishConstructionStructure(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }

            if (BuildCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                IslandUIManager.Instance.ShowTreasure(null, IslandConfirm.Instance.UpdateResources);
            }
            else
            {
                GameSettings.Instance.Player.RequestFinishConstructionStructure(OnFinishConstructionStructureReceived, StructureID);
            }
        }

        void OnFinishConstructionStructureReceived(SFSObject data)
        {
            // A response without finishConstructions only logs an error and leaves the window
            // open.
            if (data.ContainsKey("finishConstructions"))
            {
                ISFSObject objFinishConstr = data.GetSFSObject("finishConstructions");
                int id = objFinishConstr.GetInt("id");

                // An "upgradeComplete" key means an upgrade finished: the new level is stored and
                // the upgrade-end notification is cancelled. Otherwise the construction-end
                // notification is cancelled.
                if (objFinishConstr.ContainsKey("upgradeComplete"))
                {
                    GameSettings.Instance.Player.PlayerBuildings[id].StructureLevel = objFinishConstr.GetInt("level");

                    LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndBuildingUpgrading, objFinishConstr.GetInt("id"));
                }
                else
                {
                    LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndBuildingConstruction, objFinishConstr.GetInt("id"));
                }
                if (data.ContainsKey("playerCrystals"))
                {
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = (data.GetInt("playerCrystals"));
                }
                IslandUIManager.Instance.UpdateUIResources();

                // Analytics runs after the crystal count and any new level have been stored from
                // the response, so it reports the post-purchase balance and level.
                if (!ReleaseBuilder)
                {
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), string.Format(AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuildingConstructionSpeedUp), ((StructureTypes)GameSettings.Instance.Player.PlayerBuildings[id].StructureType).ToString()),
                        BuildCost.ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(),
                        GameSettings.Instance.Player.PlayerBuildings[id].StructureLevel.ToString()
                    );
                }
                else
                {
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuilderRelease),
                        BuildCost.ToString(),
                        GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString()
                    );
                }

                if (ReleaseBuilder)
                {
                    // Clearing the flag makes the next finished construction report as a speed-up
                    // unless the flag is set again.
                    ReleaseBuilder = false;
                }

                if (IslandManager.Instance.SelectedBuilding != null)
                {
                    IslandManager.Instance.SelectedBuilding.UnselectBuilding();
                }
                // BuildingIsConstructing must have been set by the caller before this response
                // arrives.
                BuildingIsConstructing.BuidingComplete();
                GetComponent<IslandConfirm>().CloseWindow();
            }
            else
            {
                Debug.LogError("Error: No finishConstructions key");
            }
        }
        /// <summary>
		/// Buy Structure
		/// </summary>
		/// <param name="sender"></param>
		public void BuyStructureForPremiumCurrency(object sender)
		{
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }

            // Gold and rum costs are checked against warehouse state, and a failed check closes
            // the window without sending. Other resource types skip the check.
            if (CurResourceType == ResourceTypes.Gold)
            {
                if(!IslandManager.Instance.CheckWarehouseStateGold(BuildCost, ResourceTypes.Gold))
                {
                    GetComponent<IslandConfirm>().CloseWindow();
                    return;
                }
            }
            else
            {
                if (CurResourceType == ResourceTypes.Rum)
                {
                    if (!IslandManager.Instance.CheckWarehouseStateGold(BuildCost, ResourceTypes.Rum))
                    {
                        GetComponent<IslandConfirm>().CloseWindow();
                        return;
                    }
                }
            }
            GameSettings.Instance.Player.RequestBuildStructure(ReciveHandler, StructureType, MapPoint, BuyResourceType);
            GetComponent<IslandConfirm>().CloseWindow();
        }


        /// <summary>
        /// Upgrade structure
        /// </summary>
        /// <param name="sender"></param>
        public void UpgradeStructureForPremiumCurrency(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }

            // Cancels any pending upgrade click before the warehouse check.
            if (BuildingUpgrade.Instance != null)
            {
                BuildingUpgrade.Instance.CancelClick();
            }
            // Upgrades always check BuildCost against gold, whatever the buy resource type is.
            if (!IslandManager.Instance.CheckWarehouseStateGold(BuildCost, ResourceTypes.Gold))
            {
                GetComponent<IslandConfirm>().CloseWindow();
                return;
            }

            GameSettings.Instance.Player.RequestUpgradeStructure(ReciveHandler, StructureID, BuyResourceType);
            GetComponent<IslandConfirm>().CloseWindow();
        }

        /// <summary>
        /// Cancel construction structure
        /// </summary>
        /// <param name="sender"></param>
        public void CancelConstruction(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }
            GameSettings.Instance.Player.RequestCancelConstructionStructure(ReciveHandler, StructureID);
            GetComponent<IslandConfirm>().CloseWindow();
        }

        /// <summary>
        /// Sell construction structure
        /// </summary>
        /// <param name="sender"></param>
        public void SellConstruction(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }
            GameSettings.Instance.Player.RequestSellStructure(ReciveHandler, StructureID);
            GetComponent<IslandConfirm>().CloseWindow();

        }



        /// <summary>
        /// Buys Equipment
        /// </summary>
        /// <param name="sender"></param>
        public void BuyEquipmentForPremiumCurrency(object sender)
        {
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }
            GameSettings.Instance.Player.RequestBuyEquipment(ReciveHandler, ItemType, BuyResourceType);
            GetComponent<IslandConfirm>().CloseWindow();
        }

        /// <summary>
        /// Learn ship skill
        /// </summary>
        /// <param name="sender"></param>
        public void BuySkillForPremiumCurrency(object sender)
		{
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }

            // Too few crystals opens the treasure screen and returns with the window still open.
            // The gold warehouse check follows only after the crystals pass.
            if (CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                IslandUIManager.Instance.ShowTreasure(null, IslandConfirm.Instance.UpdateResources);
                return;
            }

			if (!IslandManager.Instance.CheckWarehouseStateGold(BuildCost, ResourceTypes.Gold))
			{
				GetComponent<IslandConfirm>().CloseWindow();
				return;
			}

			// The ship type is sent by its enum name.
			GameSettings.Instance.Player.RequestLearnShipSkill(ReciveHandler, UnitType.ToString(), BuyResourceType);
			GetComponent<IslandConfirm>().CloseWindow();
		}

		/// <summary>
		/// Finish learning Skill
		/// </summary>
		/// <param name="sender"></param>
		public void FinishSkill(object sender)
		{
            if (IslandConfirm.Instance.Click)
            {
                IslandConfirm.Instance.Click = false;
            }
            else
            {
                return;
            }

            if (BuildCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                IslandUIManager.Instance.ShowTreasure(null, IslandConfirm.Instance.UpdateResources);
                return;
            }

            // Sets SkillUpgrader's flag before sending. The finish request itself carries no skill
            // or cost.
            SkillUpgrader.Instance.FinishNowClicked = true;
			GameSettings.Instance.Player.RequestFinishLearnShipSkill(ReciveHandler);
			GetComponent<IslandConfirm>().CloseWindow();
		}
        #endregion
    }
}
