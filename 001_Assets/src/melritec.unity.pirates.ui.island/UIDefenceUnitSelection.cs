/*
 * Runs the island screen where the player drags ships from a panel of cells onto tiles to make
 * them island defenders, or sends them all back at once. On enable it counts current defenders
 * against the port upgrade's limit, shows the placement grid and rebuilds the cells. The base
 * placer then calls the AddUnitToScene and RemoveUnitFromScene overrides here. Each placement or
 * removal locks input and the close and collect buttons until the unit placer raises
 * OnDefenceShipPlaced or the server answers the place request. Visibility is kept in a static flag
 * so other code can read isShowing without a reference to the window.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.shipManager;
using System;
using UnityEngine;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.ui.island.shipUpgrade;

namespace melritec.unity.pirates.ui.island
{
    /// <summary>
    /// Holds a caption label and a timer label as inspector references, with no logic of its own.
    /// </summary>
    public class TimerInfo : MonoBehaviour
    {
        public UILabel Text;
        public UILabel TimerText;
    }

    public class UIDefenceUnitSelection : UIUnitSceneTilePlacer
    {
        public UIButtonClick CollectShipsButton;
        public UILabel CollectShipsButtonText;

        public GameObject CloseButtonPrefab;
        public ButtonFlag CloseFlagPrefab;
        public GameObject ButtonCloseAnchor;
        public DefenceUnitPlacer UnitPlacer;
        public UIAnchor BottomLeftAnchor;

        /// <summary>
        /// Set in Awake, so it points at whichever instance awoke last.
        /// </summary>
        public static UIDefenceUnitSelection UIDefenceUnitSelectionInstance = null;

        /// <summary>
        /// Counted in Start, raised on each add, lowered on each removal and zeroed on collect; it
        /// only decides whether the collect button is shown.
        /// </summary>
        private int m_DefUnitsCount;
        private static bool m_isShowing;
        private UIButtonClick m_buttonClose;
        private ScaleObject m_ScaleObj;
        /// <summary>
        /// Built from the player's character in Awake and handed to each picked-up ship, so placed
        /// ships carry the character's passive skill levels.
        /// </summary>
        private melritec.unity.pirates.Battle.BattlePlayer m_Player;

        /// <summary>
        /// One-shot callback: it is cleared right after it fires.
        /// </summary>
        public Action OnScreenAppeared;

        public static bool isShowing
        {
            get { return m_isShowing; }
        }

        /// <summary>
        /// Toggles the button's GameObject, so a disabled button is hidden, not just greyed.
        /// </summary>
        public bool CollectButtonEnable
        {
            get { return CollectShipsButton.gameObject.activeSelf; }
            set { CollectShipsButton.gameObject.SetActive(value); }
        }
        public UIButtonClick ButtonClose
        {
            get { return m_buttonClose; }
        }

        void OnEnable()
        {
            m_isShowing = true;
            // Blocks the rest of the island UI while open; DisableWindow releases it.
            IslandUIManager.Instance.DisableInputAndAllUI = true;
            WindowsController.Instance.WindowsList.Add(gameObject);
            m_MaxUnitAvailable = Port.Instance.CurrentUpgrade.DefenceUnitsCount;

            // m_UnitScenePlacer is only assigned in Start, which Unity runs after the first
            // OnEnable, so the first showing skips this block and Start does the grid setup
            // instead.
            if (m_UnitScenePlacer != null)
            {
                int defCount = 0;
                foreach (var data in GameSettings.Instance.Player.PlayerUnits.Values)
                    if (data.isDefence)
                        defCount++;
                // For example, a limit of 5 with 2 ships already defending leaves 3 free slots.
                m_CurUnitAvailable = m_MaxUnitAvailable - defCount;

                UpdateLeftUnitsLabel();
                m_UnitScenePlacer.ShowPlacementGrid();
                m_UnitScenePlacer.MoveCameraToPlacementTiles();

                // Cells are rebuilt on every showing because unit states may have changed while
                // the window was hidden.
                DestroyAllCells();
                ShowUnits();

                ShowWindow();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            UIDefenceUnitSelectionInstance = this;
            UnitPlacer.OnUnitPlace += PlaceSceneUnit;
            m_Player = new Battle.BattlePlayer(GameSettings.Instance.Player.PlayerCharacter.ID,
                                               GameSettings.Instance.Player.PlayerCharacter.characterName,
                                               GameSettings.Instance.Player.PlayerCharacter.level,
                                               GameSettings.Instance.Player.PlayerCharacter.experience,
                                               0, 0, 0, 0, 0, 0, 0, string.Empty, 0, 0);

            // Casts 0 to 11 to ship types and copies the character's passive skill level for each
            // into the battle player.
            for (int i = 0; i < 12; i++)
                m_Player.AddPassiveSkill((Battle.BattleObjects.Ships.ShipTypes)i, GameSettings.Instance.Player.PlayerCharacter.GetPassiveSkillLvl((Battle.BattleObjects.Ships.ShipTypes)i));
        }

        protected override void Start()
        {
            // The camera, click offset and placer must be set before base.Start, which relies on
            // them.
            m_Cam = IslandUIManager.Instance.cam;
            m_ClickDeltaUnit = new Vector3(0f, 0f, 1f);
            m_UnitScenePlacer = UnitPlacer;

            foreach (var data in GameSettings.Instance.Player.PlayerUnits.Values)
                if (data.isDefence)
                    m_DefUnitsCount++;

            Localize();

            // Shown only when at least one ship is already defending.
            CollectButtonEnable = m_DefUnitsCount > 0;

            base.Start();

            UpdateLeftUnitsLabel();
            m_UnitScenePlacer.ShowPlacementGrid();
            m_UnitScenePlacer.MoveCameraToPlacementTiles();

        }

        void Localize()
        {
            CollectShipsButtonText.text = LocalizationManager.GetText("CollectShips");
        }

        protected override void m_WindowController_OnScreenAppeared(object sender)
        {
            base.m_WindowController_OnScreenAppeared(sender);
            if (OnScreenAppeared != null)
            {
                OnScreenAppeared.Invoke();
                OnScreenAppeared = null;
            }
        }

        protected override void SetupHandlers()
        {
            base.SetupHandlers();
            // The close button is created at runtime under its anchor, and its click hides the
            // window.
            m_buttonClose = NGUITools.AddChild(ButtonCloseAnchor, CloseButtonPrefab).GetComponentInChildren<UIButtonClick>();
            m_buttonClose.OnMouseUpClick += CloseButton_OnMouseUpClick;

            // The flag sits 55 units below the anchor, with the title at depth 5 so it draws above
            // the background at depth 4.
            var btnFlag = Instantiate(CloseFlagPrefab);
            btnFlag.transform.parent = ButtonCloseAnchor.transform;
            btnFlag.transform.localScale = Vector3.one;
            btnFlag.transform.localPosition = new Vector3(0, -55, 0);

            btnFlag.BG.depth = 4;
            btnFlag.Title.depth = 5;
            btnFlag.Title.text = LocalizationManager.GetText("GoHomeSelectMissionButtonTitle");

            CollectShipsButton.OnMouseUpClick += ClickCollectShipsHandler;
            UnitPlacer.OnDefenceShipPlaced += UnitPlacer_OnDefenceShipPlaced;
        }

        /// <summary>
        /// Counts ships that are available, repairing or upgrading and either still have health or
        /// already defend. As a side effect it refreshes m_CurUnitAvailable. For example, 4 such
        /// ships with 1 defender and a limit of 3 returns 4 cells and leaves 2 slots.
        /// </summary>
        protected override int GetCellsCount()
        {
            int DefUnitsCount = 0;
            int unitCount = 0;
            foreach (var data in GameSettings.Instance.Player.PlayerUnits.Values)
                if (data.status == UnitStatus.Available || data.status == UnitStatus.Repair || data.status == UnitStatus.Upgrade)
                    if (data.currentHealth > 0 || data.isDefence)
                    {
                        unitCount++;

                        if (data.isDefence)
                            DefUnitsCount++;
                    }

            m_CurUnitAvailable = m_MaxUnitAvailable - DefUnitsCount;

            return unitCount;
        }

        protected override float GetSlideOffset()
        {
            return base.GetSlideOffset() + 50f;
        }

        protected override float GetUnitPanelWidth()
        {
            // The panel is updated first so the view size matches its current layout.
            AllUnitsPanel.Update();
            return AllUnitsPanel.GetViewSize().x;
        }

        protected override void AddUnitToScene(melritec.unity.pirates.Battle.BattleObjects.Ships.Ship u)
        {
            // Input stays locked until the placer reports the ship placed through
            // OnDefenceShipPlaced.
            EnableInput = false;
            ButtonClose.GetComponent<Collider>().enabled = false;
            CollectShipsButton.GetComponent<Collider>().enabled = false;

            base.AddUnitToScene(u);
            UpdateLeftUnitsLabel();
            u.InitHealthBarController();
            UnitData data = GameSettings.Instance.Player.PlayerUnits[u.ID];

            // The defence flag is set locally here; the server is not called in this method.
            data.isDefence = true;
            m_DefUnitsCount++;
            UnitPlacer.PlacedUnits.Add(m_SelectedUnit);

            // Keyed by ship ID; RemoveUnitFromScene removes the same key.
            UnitPlacer.DefenceUnits.Add(m_SelectedUnit.ID, m_SelectedUnit.gameObject.AddComponent<IslandDefenceUnit>());

            // A ship placed while repairs run gets its repair display attached at once.
            if (ShipUpgrater.Instance.isAnyShipRepairing || RepairQueueBuilder.Instance.QueueStarted)
            {
                foreach (var ud in GameSettings.Instance.Player.PlayerUnits.Values)
                {

                    if (ud.status == UnitStatus.Repair && u.ID == ud.id)
                    {
                        // Full repair time is the missing health divided by the type's repair
                        // rate. For example, 1000 health, 400 current and 20 per second give 30
                        // seconds.
                        int repairDelta = data.health - data.currentHealth;
                        int repairSeconds = (int)(repairDelta / ShipBuilder.GetShipParam(data.shipType).RepairHealthPerSecond);
                        TimeSpan tsec = new TimeSpan(repairSeconds * TimeSpan.TicksPerSecond);

                        // Passes the time left on the running repair and this ship's full repair
                        // duration.
                        UnitPlacer.DefenceUnits[u.ID].ShowProgressBar((int)ShipUpgrater.Instance.RepairTimeLeft.TotalSeconds, (int)(tsec.TotalSeconds));
                        break;
                    }

                    // A ship queued for repair shows the queue timer only if it is first in the
                    // queue; otherwise it shows the repairing animation.
                    if (ud.status == UnitStatus.OrderRepair && u.ID == ud.id)
                    {
                        if (RepairQueueBuilder.Instance.IsFirstUnitInQueue(ud.id))
                            RepairQueueBuilder.Instance.ShowDefenceUnitTimer();
                        else
                            DefenceUnitPlacer.Instance.ShowRepairingAnimation(ud.id);
                    }
                }
            }

            // An idle water effect is parented to the ship at its origin, tilted -90 degrees on X.
            GameObject waterEffect = Instantiate(IslandManager.Instance.ShipWaterIdleEffect) as GameObject;
            waterEffect.transform.parent = m_SelectedUnit.transform;
            waterEffect.transform.localPosition = Vector3.zero;
            waterEffect.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            // The first placed defender makes the collect button visible.
            if (!CollectButtonEnable)
                CollectButtonEnable = true;
        }

        /// <summary>
        /// Ends the lock set by PlaceSceneUnit and AddUnitToScene.
        /// </summary>
        void UnitPlacer_OnDefenceShipPlaced(melritec.unity.pirates.Battle.BattleObjects.Ships.Ship ship)
        {
            EnableInput = true;
            ButtonClose.GetComponent<Collider>().enabled = true;
            CollectShipsButton.GetComponent<Collider>().enabled = true;
        }

        protected override void RemoveUnitFromScene(melritec.unity.pirates.Battle.BattleObjects.Ships.Ship u)
        {
            // Input stays locked until the server replies in PlaceDefenceShipRecived.
            EnableInput = false;
            ButtonClose.GetComponent<Collider>().enabled = false;
            CollectShipsButton.GetComponent<Collider>().enabled = false;

            base.RemoveUnitFromScene(u);
            UpdateLeftUnitsLabel();
            if (u.HealthBarController != null)
                Destroy(u.HealthBarController.gameObject);

            // The grid is redrawn so the tiles the ship held show as free.
            m_UnitScenePlacer.ClearPlacementGrid();
            m_UnitScenePlacer.ShowPlacementGrid();

            // A position of (-1, -1) asks the server to take the ship off the map, the same value
            // the reply handlers write locally.
            GameSettings.Instance.Player.RequestPlaceDefenceShip(PlaceDefenceShipRecived, u.ID, new Point(-1, -1));

            UnitPlacer.PlacedUnits.Remove(u);
            UnitPlacer.DefenceUnits.Remove(u.ID);

            m_DefUnitsCount--;

            // Hides the collect button once no defender is left.
            if (m_DefUnitsCount <= 0)
                CollectButtonEnable = false;
        }

        /// <summary>
        /// The ship is only picked up if it has health and placed ships are below the limit;
        /// otherwise the click does nothing.
        /// </summary>
        protected override void PickupUnitInCell(UIShipManagerCell cell)
        {
            UnitData data = GameSettings.Instance.Player.PlayerUnits[cell.UnitInCell.UnitID];
            if (data.currentHealth > 0 && UnitPlacer.PlacedUnits.Count < m_MaxUnitAvailable)
            {
                base.PickupUnitInCell(cell);
                m_SelectedUnit.SetPlayer(m_Player);
            }
        }

        /// <summary>
        /// Raised by the placer's OnUnitPlace and locks input while the ship is being placed.
        /// </summary>
        void PlaceSceneUnit(melritec.unity.pirates.Battle.BattleObjects.Ships.Ship ship)
        {
            EnableInput = false;
            ButtonClose.GetComponent<Collider>().enabled = false;
            CollectShipsButton.GetComponent<Collider>().enabled = false;
        }

        void CloseButton_OnMouseUpClick(object sender)
        {
            Hide();
        }

        void ClickCollectShipsHandler(object sender)
        {
            GameSettings.Instance.Player.RequestCollectAllShips(CollectShipsRecived);
        }

        /// <summary>
        /// Reply to the collect request; if it has no "ships" key nothing changes and the button
        /// stays shown.
        /// </summary>
        void CollectShipsRecived(SFSObject data)
        {
            if (data.ContainsKey("ships"))
            {
                int[] shipsId = data.GetIntArray("ships");
                for (int i = 0; i < shipsId.Length; i++)
                {
                    UnitData unit = GameSettings.Instance.Player.GetUnit(shipsId[i]);
                    unit.isDefence = false;
                    unit.MapPosition = new Point(-1, -1);
                }
                DestroyAllCells();
                ShowUnits();
                // The counter is zeroed before GetCellsCount, which is called only to recompute
                // the free slots; its return value is dropped.
                m_DefUnitsCount = 0;
                GetCellsCount();
                UpdateLeftUnitsLabel();
                CollectButtonEnable = false;

                // The placer reloads its units so the returned ships leave the scene.
                UnitPlacer.LoadUnits();

                m_UnitScenePlacer.ClearPlacementGrid();
                m_UnitScenePlacer.ShowPlacementGrid();
            }
        }

        /// <summary>
        /// Clears the local defence flag and position of the ship the server names, then lifts the
        /// lock from the removal.
        /// </summary>
        void PlaceDefenceShipRecived(SFSObject data)
        {
            int shipId = data.GetInt("shipId");
            PlayerData player = GameSettings.Instance.Player;
            UnitData unit = player.GetUnit(shipId);
            unit.isDefence = false;
            unit.MapPosition = new Point(-1, -1);

            EnableInput = true;
            ButtonClose.GetComponent<Collider>().enabled = true;
            CollectShipsButton.GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Undoes what OnEnable set up: it releases the island UI, clears the grid and drops the
        /// static showing flag.
        /// </summary>
        public override void DisableWindow()
        {
            IslandUIManager.Instance.DisableInputAndAllUI = false;
            m_UnitScenePlacer.ClearPlacementGrid();
            m_isShowing = false;
            gameObject.SetActive(false);
            WindowDisabled();
        }

        protected override void ShowDefenceToolTip()
        {
            base.ShowDefenceToolTip();
            // The tooltip is anchored on the unit count label, and m_CanShowToolTip is set again
            // only when its scale animation ends.
            TipManager.Instance.ShowDefenceShipUnavailableToolTip(m_UnitCountTextInst.gameObject, OnShowDefenceToolTipScaleAnimationFinished);
        }

        void OnShowDefenceToolTipScaleAnimationFinished()
        {
            m_CanShowToolTip = true;
        }
    }
}
