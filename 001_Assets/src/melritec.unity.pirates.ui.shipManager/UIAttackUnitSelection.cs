/*
 * Runs the pre-battle step in which the player drags attack ships from a cell panel onto the
 * battle map and then starts the battle. Show must be called first: it supplies the BattlePlayer
 * and the SceneUnitPlacer that the placement, removal and start code all use. Start works out the
 * quota: a regular limit taken from the Pirate Port level, plus a separate count of living guild
 * units. Each placement or removal updates both counters, the guild icons on cells, the start
 * button and the subscriber events. StartBattle then moves the placed ships into the battle and
 * sends their positions in an enter-battle request.
 */
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.ui.shipManager
{
    public class UIAttackUnitSelection : UIUnitSceneTilePlacer
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened selection screen.
        /// </summary>
        public static UIAttackUnitSelection AttackSelectionInstance;
        /// <summary>
        /// Both events receive the number of ships on the map after the change.
        /// </summary>
        public event Action<int> OnAddUnitToScene;
        public event Action<int> OnRemoveUnitFromScene;

        public UIPanel SelectionPanel;

        public UILabel StartBattleLabel;

        public UIButtonClick StartBattleButton;

        public bool DeprecateStartBattleButtonEnable { set { m_DeprecateStartBattleButtonEnable = value; } }

        public GameObject GuildUnitsCountAnchor;
        public GameObject GuildUnitCountTextPrefab;

        private BattlePlayer m_Player;

        private bool m_DeprecateStartBattleButtonEnable = false;

        private List<Ship> m_PlacedUnits = new List<Ship>();

        /// <summary>
        /// Total living guild units counted in Start; kept fixed so it can be added to the regular
        /// limit for the auto-start check.
        /// </summary>
        private int m_GuldMaxUnitAvailable;
        /// <summary>
        /// Guild units still left to place; it goes down on placement and up on removal.
        /// </summary>
        private int m_GuildUnitAvailable;

        private GameObject m_GuilUnitsAvailableIcon;

        protected override void Awake()
        {
            base.Awake();

            AttackSelectionInstance = this;
        }

        protected override void Start()
        {
            m_Cam = SelectionPanel.root.transform.GetComponentInChildren<Camera>();
            // The first Pirate Port found sets the regular limit; with no port, m_MaxUnitAvailable
            // keeps whatever value it already had.
            foreach (BuildingData building in GameSettings.Instance.Player.PlayerBuildings.Values)
                if (building.StructureType == (int)StructureTypes.PiratePort)
                {
                    m_MaxUnitAvailable = Port.GetPiratePorthUpgradeData(building.StructureLevel).AttackUnitsCount;
                    break;
                }

            // Guild units with zero health are skipped, so only living ones count toward the guild
            // quota.
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.status == UnitStatus.Guild && unit.currentHealth > 0)
                {
                    ++m_GuildUnitAvailable;
                    ++m_GuldMaxUnitAvailable;
                }
            }
            // The guild count label is created only when a guild unit exists, and the counter code
            // touches it only for guild units.
            if (m_GuildUnitAvailable > 0)
                m_GuilUnitsAvailableIcon = NGUITools.AddChild(GuildUnitsCountAnchor, GuildUnitCountTextPrefab);

            base.Start();

            UpdateLeftUnitsLabel();
            
            InputManager.Instance.EnableMovingInput = false;

            StartBattleLabel.text = LocalizationManager.GetText("StartBattleWPS");
            StartBattleButton.AddCallback(StartBattleBeforeAllUnitsPlacedHandler);

            EnableInput = false;
        }

        protected override int GetCellsCount()
        {
            PlayerData player = GameSettings.Instance.Player;
            int availableCountForCells = 0;

            // One cell for each living, non-defence unit that is either available or lent by the
            // guild.
            foreach (UnitData unit in player.PlayerUnits.Values)
                if (unit.currentHealth > 0)
                    if (unit.status == UnitStatus.Available || unit.status == UnitStatus.Guild)
                        if (!unit.isDefence)
                            ++availableCountForCells;

            return availableCountForCells;
        }

        protected override int ShowAvailableUnits(int index)
        {
            // Living guild units take the first cells from index onward; the base call then fills
            // the cells after them, starting at the advanced index.
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.status == UnitStatus.Guild)
                {
                    if (unit.currentHealth > 0)
                        AddToCell(CreateUIUnit(unit.id, unit.shipType), m_Cells[index++]);
                }
            }

            return base.ShowAvailableUnits(index);
        }

		protected override void AddToCell(UIShipManagerUnit unit, UIShipManagerCell cell)
		{
            base.AddToCell(unit, cell);

            UnitData shipData = GameSettings.Instance.Player.PlayerUnits[unit.UnitID];
            if (shipData != null && shipData.status == UnitStatus.Guild)
                cell.SetIsGuildUnit();
		}

		protected override void MoveCellUnit(UIShipManagerCell from, UIShipManagerCell to)
		{
			// Moves are ignored once both the regular and the guild allowances are used up.
			if (m_CurUnitAvailable > 0 || m_GuildUnitAvailable > 0)
			{
				base.MoveCellUnit(from, to);
				
				// The guild icon travels with the unit: it leaves the source cell and appears on
				// the target, and a target that held a guild marker without receiving one loses
				// it.
				if (from.GuildIcon.activeSelf)
				{
					from.HideIsGuildUnit();
					to.SetIsGuildUnit();
				}
				else if (to.GuildIcon.activeSelf)
				{
					to.HideIsGuildUnit();
				}
			}
		}

        protected override void ClearCell(UIShipManagerCell cell)
        {
            base.ClearCell(cell);

            if (cell.GuildIcon.activeSelf)
                cell.HideIsGuildUnit();
        }

		protected override float GetSlideOffset()
		{
			return base.GetSlideOffset() + 100f;
		}

		protected override float GetUnitPanelWidth()
		{
			// The panel is updated before its view size is read, so the width matches the current
			// layout.
			AllUnitsPanel.Update();
			return AllUnitsPanel.GetViewSize().x;
		}
		
		protected override void AddUnitToScene(Ship u)
        {
            base.AddUnitToScene(u);

            UnitData unit = GameSettings.Instance.Player.GetUnit(u.ID);
            // A guild unit is charged to the guild allowance: m_CurUnitAvailable goes up by one
            // while m_GuildUnitAvailable goes down by one.
            if (unit.status == UnitStatus.Guild)
            {
                ++m_CurUnitAvailable;
                --m_GuildUnitAvailable;

                if (m_GuildUnitAvailable <= 0)
                    m_GuilUnitsAvailableIcon.SetActive(false);
            }

            m_PlacedUnits.Add(u);
            // The battle starts by itself when both allowances are spent or the full quota is
            // placed. For example, a port limit of 5 plus 2 guild units starts it on the 7th ship.
            if ((m_CurUnitAvailable <= 0 && m_GuildUnitAvailable <= 0) || m_PlacedUnits.Count >= m_MaxUnitAvailable + m_GuldMaxUnitAvailable)
                StartBattle();

            if (StartButtonAvailable() && !m_DeprecateStartBattleButtonEnable)
                StartBattleButton.gameObject.SetActive(true);

            if (OnAddUnitToScene != null)
                OnAddUnitToScene(m_PlacedUnits.Count);

            UpdateLeftUnitsLabel();
        }

        protected override void RemoveUnitFromScene(Ship u)
        {
            base.RemoveUnitFromScene(u);

            UnitData unit = GameSettings.Instance.Player.GetUnit(u.ID);
            // Reverses the guild accounting done in AddUnitToScene and shows the guild counter
            // again.
            if (unit.status == UnitStatus.Guild)
            {
                --m_CurUnitAvailable;
                ++m_GuildUnitAvailable;

                if (!m_GuilUnitsAvailableIcon.activeSelf)
                    m_GuilUnitsAvailableIcon.SetActive(true);
            }

            m_PlacedUnits.Remove(u);
            UpdateLeftUnitsLabel();

            // The grid is cleared and redrawn, so the freed tile becomes available again.
            m_UnitScenePlacer.ClearPlacementGrid();
            m_UnitScenePlacer.ShowPlacementGrid();

            // The start button is only hidden here; only AddUnitToScene shows it again.
            if (!StartButtonAvailable())
                StartBattleButton.gameObject.SetActive(false);

            if (OnRemoveUnitFromScene != null)
                OnRemoveUnitFromScene(m_PlacedUnits.Count);
        }

        protected override bool CanPickUnit(UIShipManagerCell cell)
		{
            if (base.CanPickUnit(cell))
                return true;

            // Cells the base rules reject can still be picked if they hold a guild unit and guild
            // allowance remains.
            UnitData unit = GameSettings.Instance.Player.GetUnit(cell.UnitInCell.UnitID);

            return m_GuildUnitAvailable > 0 && unit.status == UnitStatus.Guild;
        }

        protected override void PickupUnitInCell(UIShipManagerCell cell)
        {
            base.PickupUnitInCell(cell);

            // m_Player comes from Show, so Show must run before any ship is picked.
            m_SelectedUnit.SetPlayer(m_Player);
        }

        private void StartBattle()
        {
            EndUnitPlacement();

            m_UnitScenePlacer.enabled = false;

            InputManager.Instance.EnableMovingInput = true;

            if (StartBattleButton.gameObject.activeSelf)
                StartBattleButton.gameObject.SetActive(false);

            // Ship IDs are the keys of this map, so two placed ships with the same ID would make
            // Add throw.
            Dictionary<int, Point> shipPoints = new Dictionary<int, Point>();
            foreach (Ship ship in m_PlacedUnits)
            {
                m_Player.AddShip(ship);
                ship.InitHealthBarController();
                // The ship's tile obstacle is reset before the ship is registered as an object on
                // the battle map.
                MapManager.Instance.SetCellObstacleType(ship.MapPosition, ObstacleType.None);
                BattleMapManager.BattleInstance.AddObject(ship, ship.MapPosition);

                shipPoints.Add(ship.ID, ship.MapPosition);
            }

            GameSettings.Instance.Player.RequestEnterToBattle(shipPoints);

            HideWindow();
        }

        private void EndUnitPlacement()
        {
            m_UnitScenePlacer.ClearPlaceTiles();
            m_UnitScenePlacer.ClearPlacementGrid();
        }

        private void HideAttackSelection()
        {
            m_UnitScenePlacer.ClearPlacementGrid();

            // Destroys the placer component after clearing its grid. The camera zoom below runs
            // once the next automatic camera move ends.
            Destroy(m_UnitScenePlacer);
            Hide();

            CameraManager.Instance.OnEndCameraAutoMove += ZoomCameraAfterMoveToUnit;
        }

        private void ZoomCameraAfterMoveToUnit()
        {
            CameraManager.Instance.ZoomCameraToValue(CameraManager.CameraHeight, ZoomEndHandler);
        }

        private void ZoomEndHandler()
        {
            // Unlocks moving, rotating and zooming once the zoom has finished.
            CameraManager.BlockMoving   = false;
            CameraManager.BlockRotation = false;
            CameraManager.BlockZooming  = false;
        }

        private void StartBattleBeforeAllUnitsPlacedHandler(object sender)
        {
            // Starting early needs confirmation; Cancel and the close button both just dismiss the
            // dialog.
            InformationWindowsManager.Instance.ShowInfoWindowWithOkCancelClose(LocalizationManager.GetText("StartBattleWPS"), LocalizationManager.GetText("StartBattleWPSDes"),
                                                                               LocalizationManager.GetText("ExitConfirmationOk"), LocalizationManager.GetText("ExitConfirmationCancell"),
                                                                               OkHandler, CancelHandler, CancelHandler);
        }

        private void OkHandler(object sender)
        {
            // StartBattle hides this selection window, then the confirmation dialog on top is
            // closed.
            StartBattle();
            InformationWindowsManager.Instance.HideWindowOnTop();
        }

        private void CancelHandler(object sender)
        {
            InformationWindowsManager.Instance.HideWindowOnTop();
        }

        private bool StartButtonAvailable()
        {
            // True only with regular allowance left, at least 3 ships placed and a character level
            // of 4 or more. For example, 3 ships at level 4 with 2 slots left passes, while the
            // same at level 3 fails.
            return !(m_CurUnitAvailable == 0 || m_PlacedUnits.Count < 3 || GameSettings.Instance.Player.PlayerCharacter.level < 4);
        }

        public void Show(BattlePlayer player)
        {
            m_Player = player;
            // The placer is taken from this same GameObject, and the grid is shown right away so
            // ships can be placed.
            m_UnitScenePlacer = GetComponent<SceneUnitPlacer>();

            m_UnitScenePlacer.ShowPlacementGrid();
        }
    }
}
