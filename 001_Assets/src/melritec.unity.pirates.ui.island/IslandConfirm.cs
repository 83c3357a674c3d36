/*
 * Runs a confirmation dialog for island purchases, speed-ups, repairs, cancels and sales. Each
 * setup method fills the title, description and cost label from localized text and the player's
 * resources. It then copies the action's parameters onto the sibling ConfirmScreenTools component
 * and registers that component's matching method as the OK callback, with CloseWindowHandler on
 * Close. The Click flag is shared by the close and OK handlers, so only the first press is
 * handled; UpdateResources re-arms it through CancellClick. The first instance to run Start
 * becomes the static Instance.
 */
using melritec.unity.pirates.battle;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.windows;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class IslandConfirm : DropDownWindow
    {
        #region public Fields

        public UIButtonClick OK;

        public UIButtonClick Close;

        public UISprite Icon;

        public TextMeshPro Title;

        public UILabel Description;

        public UILabel Cost;

        public delegate void OnCloseWindowsDelegate();

        /// <summary>
        /// Set by the first IslandConfirm whose Start runs; later instances find it non-null and
        /// leave it pointing at the first one.
        /// </summary>
        public static IslandConfirm Instance;

        #endregion

        #region non-public Fields

        /// <summary>
        /// Amount shown in Cost and compared against the player's balance to colour that label.
        /// CancelConstruction and SellConstruction do not set it, so it keeps the value from the
        /// previous setup.
        /// </summary>
        private int m_cost;

        /// <summary>
        /// True means the next Close or OK press will be handled. A handled press sets it to false,
        /// and any further press is ignored until CancellClick sets it back to true.
        /// </summary>
        private bool m_click = true;

        #endregion

        #region Properties

        public bool Click
        {
            get { return m_click; }
            set { m_click = value; }
        }

        #endregion

        #region Methods

        #region public Methods

        private void Start()
        {
            // Keeps the first registered instance; a second copy does not replace it.
            if (Instance != null)
            {
                return;
            }
            Instance = this;
        }

        /// <summary>
        /// ReleaseBuidler also attaches these subscribers to the OK button's mouse-up event, and
        /// OkPressHandler raises them.
        /// </summary>
        public event UIButtonClick.MouseUpClickHeadler OnOkPress;
        /// <summary>
        /// Raised by CloseWindowHandler with the pressing button as sender, before OnCloseEvent and
        /// Hide.
        /// </summary>
        public event UIButtonClick.MouseUpClickHeadler OnCancelPress;

        /// <summary>
        /// One-shot: CloseWindowHandler raises it once and then clears it, so subscribers must
        /// re-register for each showing.
        /// </summary>
        public event OnCloseWindowsDelegate OnCloseEvent;

        /// <summary>
        /// The building passed to the tools comes from IslandManager's current selection, not from
        /// structureId. For example, cost 0 shows the localized "FreeTitle" text instead of "0".
        /// </summary>
        public void SpeedUpRepairingStructure(int cost, int structureId)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = cost;

            Title.text = LocalizationManager.GetText("SpeedUpTitle");
            Description.text = LocalizationManager.GetText("SpeedUp");
            Cost.text = m_cost > 0
                ? m_cost.ToString()
                : LocalizationManager.GetText("FreeTitle");

            // Colours Cost against crystal money and re-arms Click for this showing.
            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            tools.BuildCost = m_cost;
            tools.StructureID = structureId;
            tools.BuildingIsConstructing = melritec.unity.pirates.island.IslandManager.Instance.SelectedBuilding;
            OK.AddCallback(tools.FinishRepairingStructure);
        }

        public void RepairStructure(int repairCrystallCost, int repairGoldCost, int id, DataRecivedHandler reciveHandler)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = repairCrystallCost;

            Title.text = LocalizationManager.GetText("CrystalTitle");
            // Appends the gold shortfall to the description, e.g. repairGoldCost 500 with 320 gold
            // gives " 180", while Cost shows the crystal price.
            Description.text = LocalizationManager.GetText("CrystalDescritionGold") + " " + (repairGoldCost - GameSettings.Instance.Player.PlayerResources.Gold);
            Cost.text = m_cost.ToString();
            Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
            // Switches the icon to the crystals sprite at 65 by 81.
            Icon.SetDimensions(65, 81);
            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            tools.StructureID = id;
            tools.BuyResourceType = ResourceTypes.Crystals;
            tools.ReciveHandler = reciveHandler;
            OK.AddCallback(tools.RepairStructure);
        }

        public void RepairAllStructures(int repairCost, StructureTypes structureType, ResourceTypes resourceType, DataRecivedHandler reciveHandler)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = repairCost;

            // Buoy structures get the buoy text key; every other structure type gets the bombs
            // text key.
            string description = structureType == StructureTypes.Buoy ? "RepairAllStructuresBuoys" : "RepairAllStructuresTextBombs";

            Title.text = LocalizationManager.GetText("RepairAllStructuresTitle");
            Description.text = LocalizationManager.GetText(description);                          
            Cost.text = m_cost.ToString();
            Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
            Icon.SetDimensions(65, 81);
            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            tools.StructureType = structureType;
            tools.ReciveHandler = reciveHandler;

            OK.AddCallback(tools.RepairAllStructures);
        }

        public void ReleaseBuidler(int buildCost, int structureId)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = buildCost;

            Title.text = LocalizationManager.GetText("ReleaseBuilderTitle");
            Description.text = LocalizationManager.GetText("ReleaseBuilder");
            Cost.text = m_cost.ToString();
            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            // Looks up the building by structureId in the scene dictionary rather than using the
            // current selection.
            tools.BuildingIsConstructing = melritec.unity.pirates.island.IslandManager.Instance.BuildingsInScene[structureId];
            tools.BuildCost = m_cost;
            tools.StructureID = structureId;
            tools.ReleaseBuilder = true;
            // A building that is under repair is finished through the repair path; otherwise
            // construction is finished.
            if (melritec.unity.pirates.island.IslandManager.Instance.BuildingsInScene[structureId].BuildingIsRepairing)
            {
                OK.AddCallback(tools.FinishRepairingStructure);
            }
            else
            {
                OK.AddCallback(tools.FinishConstructionStructure);
            }

            // Only handlers subscribed at the time of this call are attached; later subscribers
            // are not added to the button.
            if (OnOkPress != null)
            {
                OK.OnMouseUpClick += OnOkPress;
            }
        }

        public void SpeedUpConstructionStructure(int cost, int structureId)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = cost;

            Title.text = LocalizationManager.GetText("SpeedUpTitle");
            Description.text = LocalizationManager.GetText("SpeedUp");
            // Tests the parameter, which holds the same value as m_cost at this point.
            Cost.text = cost > 0
                ? m_cost.ToString()
                : LocalizationManager.GetText("FreeTitle");

            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            tools.BuildCost = m_cost;
            tools.StructureID = structureId;
            tools.BuildingIsConstructing = melritec.unity.pirates.island.IslandManager.Instance.SelectedBuilding;
            OK.AddCallback(tools.FinishConstructionStructure);
        }

        public void BuyStructureForPremiumCurrency(int crystalsCost, int cost, ResourceTypes resourceType, DataRecivedHandler reciveHandler, StructureTypes structureType, Point mapPoint, ResourceTypes currency)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = crystalsCost;

            // Only Gold and Rum update the title and description; any other resource type leaves
            // the text from the previous use.
            if (resourceType == ResourceTypes.Gold)
            {
                Title.text = LocalizationManager.GetText("CrystalTitle");
                Description.text = LocalizationManager.GetText("CrystalDescritionGold") + " " + (cost - GameSettings.Instance.Player.PlayerResources.Gold);
            }
            else if (resourceType == ResourceTypes.Rum)
            {
                Title.text = LocalizationManager.GetText("CrystalTitle");
                Description.text = LocalizationManager.GetText("CrystalDescritionRum") + " " + (cost - GameSettings.Instance.Player.PlayerResources.Rum);
            }
            
            Cost.text = m_cost.ToString();
            UpdateResources(false);
            var tools = GetComponent<ConfirmScreenTools>();           
            // The tools receive the resource cost, while the crystal price lives only in m_cost
            // for display and colouring.
            tools.BuildCost = cost;
            tools.ReciveHandler = reciveHandler;
            tools.StructureType = structureType;
            tools.MapPoint = mapPoint;
            // currency is the type being paid with and resourceType is the one being bought, kept
            // as separate tools fields.
            tools.BuyResourceType = currency;
            tools.CurResourceType = resourceType;
            OK.AddCallback(tools.BuyStructureForPremiumCurrency);
        }

        public void UpgradeStructureForPremiumCurrency(int crystalCost, int goldCost, DataRecivedHandler reciveHandler, int structureId, ResourceTypes currency)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = crystalCost;

            Title.text = LocalizationManager.GetText("CrystalTitle");
            Description.text = LocalizationManager.GetText("CrystalDescritionGold") + " " + (goldCost - GameSettings.Instance.Player.PlayerResources.Gold);
            Cost.text = m_cost.ToString();
            UpdateResources(false);
            var tools = GetComponent<ConfirmScreenTools>();
            tools.BuildCost = goldCost;
            tools.ReciveHandler = reciveHandler;
            tools.StructureID = structureId;
            tools.BuyResourceType = currency;
            OK.AddCallback(tools.UpgradeStructureForPremiumCurrency);
        }

        public void CancelConstruction(DataRecivedHandler reciveHandler, int structureId)
        {
            Close.AddCallback(CloseWindowHandler);

            Title.text = LocalizationManager.GetText("CancelConstructionTitle");
            Description.text = LocalizationManager.GetText("CancelConstructionlDescrition");
            Cost.text = LocalizationManager.GetText("ButtonOk");
            // Hides the icon, and Cost shows the OK text instead of a number. UpdateResources is
            // not called here, so the Click state and the label colour carry over from earlier
            // use.
            Icon.gameObject.SetActive(false);
            var tools = GetComponent<ConfirmScreenTools>();
            tools.ReciveHandler = reciveHandler;
            tools.StructureID = structureId;
            OK.AddCallback(tools.CancelConstruction);
        }

        public void SellConstruction(DataRecivedHandler reciveHandler, int structureId)
        {
            Close.AddCallback(CloseWindowHandler);

            Title.text = LocalizationManager.GetText("SellConstructionTitle");
            Description.text = LocalizationManager.GetText("SellConstructionlDescrition");
            Cost.text = LocalizationManager.GetText("ButtonOk");
            // Same layout as CancelConstruction: no price, no icon, and no call to
            // UpdateResources.
            Icon.gameObject.SetActive(false);

            var tools = GetComponent<ConfirmScreenTools>();           
            tools.ReciveHandler = reciveHandler;
            tools.StructureID = structureId;
            OK.AddCallback(tools.SellConstruction);
        }

        public void BuyEquipmentForPremiumCurrency(int crystalCost, int goldCost, DataRecivedHandler reciveHandler, InventoryItemType itemType, ResourceTypes currency)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = crystalCost;

            Title.text = LocalizationManager.GetText("CrystalTitle");
            Description.text = LocalizationManager.GetText("CrystalDescritionGold") + " " + (goldCost - GameSettings.Instance.Player.PlayerResources.Gold);
            Cost.text = Cost.text = m_cost.ToString();
            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            tools.ReciveHandler = reciveHandler;
            tools.ItemType = itemType;
            tools.BuyResourceType = currency;
            OK.AddCallback(tools.BuyEquipmentForPremiumCurrency);
        }

        public void BuySkillForPremiumCurrency(int crystalCost, int goldCost, DataRecivedHandler reciveHandler, ShipTypes shipType, ResourceTypes resourceType)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = crystalCost;
            // Runs before the text is set, but m_cost is already assigned, so the colour reflects
            // crystalCost.
            UpdateResources(false);

            Title.text = LocalizationManager.GetText("CrystalTitle");
            Description.text = LocalizationManager.GetText("CrystalDescritionGold") + " " + (goldCost - GameSettings.Instance.Player.PlayerResources.Gold);
            Cost.text = Cost.text = m_cost.ToString();

            var tools = GetComponent<ConfirmScreenTools>();
            tools.ReciveHandler = reciveHandler;
            tools.BuyResourceType = resourceType;
            tools.UnitType = shipType;
            tools.BuildCost = goldCost;
            // Unlike the other premium purchases, the crystal price is passed to the tools as well
            // as the gold cost.
            tools.CrystalCost = crystalCost;
            OK.AddCallback(tools.BuySkillForPremiumCurrency);
        }

        public void SpeedUpSkill(DataRecivedHandler reciveHandler , int cost)
        {
            Close.AddCallback(CloseWindowHandler);
            m_cost = cost;

            Title.text = LocalizationManager.GetText("SpeedUpTitle");
            Description.text = LocalizationManager.GetText("SpeedUp");
            Cost.text = cost > 0
                ? m_cost.ToString()
                : LocalizationManager.GetText("FreeTitle");

            UpdateResources(false);

            var tools = GetComponent<ConfirmScreenTools>();
            // Speed-up cost goes through BuildCost, the same field the structure speed-ups use.
            tools.BuildCost = m_cost;
            tools.ReciveHandler = reciveHandler;
            OK.AddCallback(tools.FinishSkill);
        }

        /// <summary>
        /// gold selects which balance the cost is checked against; every caller here passes false,
        /// so crystals are used.
        /// </summary>
        public void UpdateResources(bool gold = false)
        {
            if (gold == true)
            {
                UpdateResourceGold();
            }
            else
            {
                UpdateResourceCrystals();
            }

            CancellClick();
        }

        private void UpdateResourceGold()
        {
            // Strict comparison: a cost of 50 with 50 gold stays white, and 51 turns red.
            if (m_cost > GameSettings.Instance.Player.PlayerResources.Gold)
            {
                Cost.color = Color.red;
            }
            else
            {
                Cost.color = Color.white;
            }
        }

        private void UpdateResourceCrystals()
        {
            // Same rule against crystal money: a cost above the balance is red, and an equal or
            // lower cost is white.
            if (m_cost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                Cost.color = Color.red;
            }
            else
            {
                Cost.color = Color.white;
            }
        }

        /// <summary>
        /// Re-arms the press guard so the next Close or OK press is handled.
        /// </summary>
        public void CancellClick()
        {
            if (Click == false)
            {
                Click = true;
            }
        }

        #endregion

        #region non-public Methods

        /// <summary>
        /// Hides directly, without touching Click or raising any events.
        /// </summary>
        public void CloseWindow()
        {
            Hide();
        }

        /// <summary>
        /// The first press takes the guard, then notifies cancel listeners, fires and clears the
        /// one-shot close event, and hides. Later presses return at once until the guard is
        /// re-armed.
        /// </summary>
        public void CloseWindowHandler(object sender)
        {
            if (Click == true)
            {
                Click = false;
            }
            else
            {
                return;
            }     

            if (OnCancelPress != null)
            {
                OnCancelPress(sender);
            }

            if (OnCloseEvent != null)
            {
                OnCloseEvent();
                OnCloseEvent = null;
            }
            Hide();
        }

        /// <summary>
        /// Shares the Click guard with CloseWindowHandler, so once either has handled a press, both
        /// ignore input until CancellClick runs.
        /// </summary>
        private void OkPressHandler(object sender)
        {
            if (Click == true)
            {
                Click = false;
            }
            else
            {
                return;
            }

            if (OnOkPress != null)
            {
                OnOkPress(sender);
            }
            Hide();
        }

        #endregion

        #endregion
    }
}
